/*
 * Declares the application core contract. IAppCore joins hardware control and web server settings
 * with camera lists, processing recipes, aggregate capture totals, live view and black reference
 * actions, and error events. It ends with OnApplicationExit as its shutdown call.
 * SavingToCaptureRate is a separate four-level enum.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Contracts;
using brameRen.Common.Multimedia;
using brameRen.Common.Processing;
using brameRen.Utils;
using brameRen.WebProtocol;
using brameRen.Common.Utils;

namespace brameRen.Common.Core
{
    public interface IHardwareController
    {
        bool IsHardwareControlEnabled { get; }
        bool IsHardwarePowerControlEnabled { get; }
        bool UseHardwareControl { get; set; }
        Int32 HardwareCaptureInterval { get; set; }
        Int32 HardwareCaptureTimeout { get; }
        bool IsHardwareCameraPowerOn { get; set; }
        bool IsHardwareAccessoriesPowerOn { get; set; }
    }

    public interface IWebServerHolder : INotifyPropertyChanged
    {
        bool UseWebServer { get; set; }
        string WebServerIp { get; set; }
        ushort WebServerPort { get; set; }
        string WebServerStatus { get; }
        IWebProtocol IxFlightClient { get; }
    }

    public interface IAppCore : IHardwareController, IWebServerHolder, INotifyPropertyChanged
    {
        string LogFilePath { get; }
        /// <summary>
        /// Typed as object, so users must cast it to the concrete capture core they expect.
        /// </summary>
        object CaptureCore { get; set; }
        bool IsTimerRunning { get; set; }
        CameraCaptureMode CaptureMode { get; set; }
        bool IsCaptureModeEnabled { get; }
        /// <summary>
        /// Cameras is a plain IEnumerable, while OfflineCameras is a Caliburn.Micro
        /// BindableCollection, which raises collection change notifications.
        /// </summary>
        IEnumerable<IXCamera> Cameras { get; }
        BindableCollection<ICameraPropertyProvider> OfflineCameras { get; }
        BindingList<IProcessingRecipe> ProcessResipes { get; }
        ICollectionView TraceLevels { get; }
        ICollectionView FocusDistanceUnits { get; }
        bool IsOpenCLEnabled { get; set; }
        bool IsOpenCLCalulating { get; }
        void CaptureAllCamerasImages();
        bool IsAnyCameraCanTakeBlackReference { get; }
        void CaptureBlackReferenceAllCameras();
        void ToggleLiveView();
        /// <summary>
        /// The totals are decimal, matching the per-camera counters of ICameraPropertyProvider.
        /// </summary>
        decimal TotalCapturesSavedCount { get; }
        decimal TotalCapturesTakenCount { get; }
        decimal TotalPendingImageCount { get; }
        decimal TotalCapturesFailedCount { get; }
        bool IsLiveViewEnabled { get; }
        bool IsLiveViewAvailable { get; }
        /// <summary>
        /// The decision is passed as Func&lt;Task&lt;bool&gt;&gt;, so the implementation can await
        /// an asynchronous answer before it restores the queue.
        /// </summary>
        void TryToRestoreBatchQueue(Func<Task<bool>> shouldRestoreQueue);
        void AddNewRecipe();
        Task RemoveRecipe(IProcessingRecipe p);
        Task RemoveCameraPropertyProvider(ICameraPropertyProvider p);
        ICameraCouplingService CameraCouplingService { get; set; }
        SavingStatusInfo SavingStatus { get; }
        // Events
        event GenericEvent<IAppCore, GenericErrorEventArgs>.Handler GenericError;
        event GenericEvent<IAppCore, CaptureTimerErrorEventArgs>.Handler CaptureTimerError;
        event GenericEvent<IAppCore, LeafShutterMaintenanceEventArgs>.Handler LeafShutterMaintenance;

        bool IsLineDeviationVisible { get; set; }
        // app
        void OnApplicationExit();
    }

    /// <summary>
    /// Normal is 0 and the default.
    /// </summary>
    public enum SavingToCaptureRate
    {
        Normal,
        Delayed,
        Slow,
        Critical
    }
}
