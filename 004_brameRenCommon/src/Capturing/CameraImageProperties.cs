/*
 * Declares the contracts for camera control and captured images in the capture layer. IXCamera
 * joins ICameraImageProvider, ICameraPropertyProvider and IProcessingRecipeProvider with change
 * notification into one camera type. The two internal interfaces let code in this assembly map
 * property ids and register observers per property id. ICameraPropertyProvider is the large
 * settings and status surface, and ICaptureImage and ILiveViewImage build on IImage. The aliases
 * pin Point and Size to System.Drawing, since the imported System.Windows also declares types with
 * those names, and pin ColorRGB to the one in GARTARO.C1.Common.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using ImgCore;
using brameRen.Common.Contracts;
using brameRen.Common.Core;
using brameRen.Common.FMS;
using brameRen.Common.Helpers;
using brameRen.Utils;
using GARTARO.C1.Common;
using GARTARO.C1.Common.ImageCore;
using P1.CaptureCore;
using brameRen.Common.Utils;
using ColorRGB = GARTARO.C1.Common.ColorRGB;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace brameRen.Common.Capturing
{
    /// <summary>
    /// Adds shutter, black reference and live view control to the joined interfaces. ShutterRelease
    /// and TakeBlackReference report their outcome as a bool rather than through a Task, so the
    /// caller has the result as soon as the call returns. CanTakeBlackReference is the matching
    /// query, and IAppCore exposes all-camera counterparts of both.
    /// </summary>
    public interface IXCamera : ICameraImageProvider, INotifyPropertyChanged, ICameraPropertyProvider, IProcessingRecipeProvider
    {
        event GenericEvent<IXCamera, CameraEventArgs>.Handler Events;
        bool ShutterRelease();
        bool TakeBlackReference();
        bool CanTakeBlackReference { get; }
        bool IsLiveViewEnabled { get; }
        bool IsLiveViewAvailable { get; }
        IBindingCameraProperty<bool> CaptureEnabled { get; }
        IBindingCameraProperty<bool> CanEnterLiveView { get; }
        /// <summary>
        /// IsLiveViewEnabled has no setter, so this method is the only way the contract offers to
        /// change live view state.
        /// </summary>
        void SetLiveViewEnabled(bool newValue);
        void AddFlightPlanData(TakenImageData data);
    }

    /// <summary>
    /// Recipes come as an ICollectionView, so consumers get its current item, sorting and filtering
    /// rather than a plain list. Processing here resolves to brameRen.Common.Processing through the
    /// enclosing namespace.
    /// </summary>
    public interface IProcessingRecipeProvider : INotifyPropertyChanged
    {
        ICollectionView ProcessingRecipes { get; }
        Processing.CameraType ProcessingCameraType { get; }
    }

    /// <summary>
    /// Declared without an access modifier, so this interface and the next two are internal to the
    /// assembly. Both callbacks carry the camera and the uint property id, the same id that is
    /// passed when an observer is registered through IXCameraPropertyProvider.
    /// </summary>
    interface IXCameraPropertyObserver
    {
        void OnCameraPropertyChanged(ICamera camObject, uint pId);
        void OnPropertyDescriptorChange(ICamera camObject, uint pId);
    }

    interface IXCameraInternal : IXCameraPropertyProvider
    {
        /// <summary>
        /// As a dictionary, this holds at most one core id for each HackedPropertyId key.
        /// </summary>
        IDictionary<HackedPropertyId, UInt32> HackedToCorePropertyId { get; }
        void SetCustomWhiteBalance(ColorRGB wb);
        UInt32 GetNumberOfImagesTaken();
        void NotifyOnLowResources(bool isLow);
    }
    interface IXCameraPropertyProvider
    {
        bool IsIxm { get; }
        void RegisterObserver(uint pId, IXCameraPropertyObserver observer);
        void UnregisterObserver(uint pId, IXCameraPropertyObserver observer);
    }
    /// <summary>
    /// Most settings are exposed as IBindingCameraProperty&lt;T&gt;, ICameraValuePropertyEnumerable
    /// or ICameraEnumPropertyEnumerable&lt;TEnum&gt; wrappers, each carrying its own enabled and
    /// available flags and change notification. Change notification arrives both through
    /// INotifyPropertyChanged and through the decimal-typed PropertyDataChanged event.
    /// </summary>
    public interface ICameraPropertyProvider : ICameraData, ICameraInfo, INotifyPropertyChanged, ICameraActions, INotifyPropertyDataChanged<decimal>
    {
        ModelId Model { get; }
        ICameraEnumPropertyEnumerable<DarkCalibrationKind> BlackReferenceKind { get; }
        ICameraEnumPropertyEnumerable<DarkCalibrationMode> BlackReferenceMode { get; }
        ICameraValuePropertyEnumerable ImageCompression { get; }
        ICameraValuePropertyEnumerable WhiteBalanceMode { get; }
        ICameraValuePropertyEnumerable GpsReceiver { get; }
        ICameraValuePropertyEnumerable GpsBaudRate { get; }
        IBindingCameraProperty<bool> GpsEnabled { get; }
        ICameraValuePropertyEnumerable CameraOrientationMode { get; }
        ICameraValuePropertyEnumerable HdmiLayout { get; }
        IBindingCameraProperty<bool> HdmiEnableLiveView { get; }
        IBindingCameraProperty<bool> HdmiEnableOverlay { get; }
        IBindingCameraProperty<uint> HdmiTransparency { get; }
        ICameraValuePropertyEnumerable HdmiPreviewTime { get; }
        ICameraValuePropertyEnumerable HdmiPreviewOrientation { get; }
        ICameraValuePropertyEnumerable HdmiPreviewSize { get; }
        ICameraEnumPropertyEnumerable<StorageMode> CaptureSetupLocalStorage { get; }
        ICameraEnumPropertyEnumerable<StorageMode> CaptureSetupHostStorage { get; }
        ICameraValuePropertyEnumerable AntiFlickering { get; }
        ICameraValuePropertyEnumerable SerialDeviceType { get; }
        ICameraValuePropertyEnumerable SerialLinkMode { get; }
        ICameraValuePropertyEnumerable DjiPositioningMode { get; }
        ICameraValuePropertyEnumerable LowPowerMode { get; }
        IBindingCameraProperty<bool> RestoreWhiteBalance { get; }
        IBindingCameraProperty<bool> RestoreNetworkSetup { get; }
        IBindingCameraProperty<bool> NetStaticSetup { get; }
        IBindingCameraProperty<string> NetIpAddress { get; }
        IBindingCameraProperty<string> NetAddressMask { get; }
        IBindingCameraProperty<string> NetGateway { get; }
        IBindingCameraProperty<bool> NetDhcpEnabled { get; }
        IBindingCameraProperty<string> NetDhcpAddress { get; }
        string NetSettingsStatus { get; }
        IBindingCameraProperty<bool> NetBonjourStatus { get; }
        IBindingCameraProperty<bool> NetEnableBonjour { get; }
        IBindingCameraProperty<bool> NetEnableBonjourOnRestart { get; }
        IBindingCameraProperty<string> CameraMessage { get; }
        IBindingCameraProperty<bool> CameraMessageAcknowledge { get; }
        IBindingCameraProperty<bool> Enable10G { get; }
        ICameraValuePropertyEnumerable CapturePreviewSize { get; }
        IBindingCameraProperty<double> FocusDistance { get; }
        IBindingCameraProperty<double> FocusDriveDistanceTarget { get; }
        IBindingCameraProperty<uint> FocusEncoder { get; }
        IBindingCameraProperty<uint> FocusDriveEncoderTarget { get; }
        IBindingCameraProperty<bool> FocusPeaking { get; }
        IBindingCameraProperty<uint> FocusPeakingThreshold { get; }
        bool ImageTransferInProgress { get; }
        /// <summary>
        /// The four image counters are Decimal, matching the type argument of
        /// INotifyPropertyDataChanged&lt;decimal&gt; and the totals in IAppCore.
        /// </summary>
        Decimal PendingImageCount { get; }
        Decimal TakenImageCount { get; }
        Decimal SavedImageCount { get; }
        Decimal FailedImageCount { get;  }
        string CaptureDirectory { get; set; }
        string CaptureDirectorySlave { get; set; }
        /// <summary>
        /// The prefix is computed per image from its ICaptureImageProperties.
        /// IProcessingSettings.ProcessingFilenamePrefix has the same delegate shape.
        /// </summary>
        Func<ICaptureImageProperties, string> FilenamePrefix { get; set; }
        SavedImageData LastSavedImageData { get; }
        bool ShouldSwitchToLastCapture { get; set; }
        int PreferableIndex { get; set; }
        bool IsOnline { get; }
        bool IsActive { get; set; }
        bool IsExifLogEnabled { get; }
        bool IsErrorLogEnabled { get; set; }
        bool UseWeekSecGpsTimeFormat { get; set; }

        // Capture interval
        TimeSpan MinCaptureInterval { get; }
        TimeSpan CaptureInterval { get; set; }

        // Time
        DateTime GetCameraTime();
        void SetCameraTime(DateTime time);
        bool IsCameraTimeAvailable { get; }

        // Multihead
        Processing.CameraType CameraType { get; set; }
    }

    /// <summary>
    /// Work on the image is asynchronous: the proxy check, draft completion, bitmap, exposure,
    /// histogram and file output all return a Task. CompleteDraftImageAsync returns an
    /// ICaptureImage, and the type allows it to be a different object from the one it was called
    /// on.
    /// </summary>
    public interface ICaptureImage : IImage, INotifyPropertyChanged
    {
        ICaptureImageProperties CaptureImageProperties { get; }
        double FstopExposureLevel { get; }
        string Filename { get; }
        string Path { get; }
        bool IsDarkCalibrated { get; }
        /// <summary>
        /// This takes the CancellationTokenSource itself rather than a token, so the method can
        /// cancel as well as observe it.
        /// </summary>
        Task<bool> CheckForProxyAsync(CancellationTokenSource cancellation, int proxyWidth);
        Task<ICaptureImage> CompleteDraftImageAsync();
        Task ProcessToBitmapAsync();
        Task UpdateExposureLevelAsync();
        Task<ColorRGB> PickWhiteBalance(Point wbPoint);
        Task<IC_Result> PreloadImage(IC_ProcessSettings settings, IC_FileDestination destination);
        /// <summary>
        /// The callback is optional and defaults to null. PreloadImage takes the same settings and
        /// destination but has no callback.
        /// </summary>
        Task<IC_Result> ProcessToFile(IC_ProcessSettings settings, IC_FileDestination destination, ICPStatusCallback callback = null);
        Task UpdateHistogramAsync();
        Processing.BatchJobFileType BatchFileType { get; }
    }

    public interface ICaptureImageProperties : INotifyPropertyChanged
    {
        string CameraSerial { get; }
        string Iso { get; }
        string Aperture { get; }
        string ShutterSpeed { get; }
        string FocalLength { get; }
        GeoAngle Latitude { get; }
        GeoAngle Longitude { get; }
        string Altitude { get; }
        FlightAngle Pitch { get; }
        FlightAngle Roll { get; }
        FlightAngle Yaw { get; }
        string YawRef { get; }
        UInt64 GpsId { get; }
        string GpsTimescale { get; }
        DateTime GpsDateTime { get; }
        DateTime CameraTime { get; }
        string FmcMode { get; }
        string FmcGsd { get; }
        string FmcGroundSpeed { get; }
        string XmpMetadata { get; }
        FilteredFileTypes FileType { get; }
        GpsImageId GpsImageId { get; }
        uint LineNumber { get; }
        uint NumberInLine { get; }
        uint CaptureNumber { get; }
        float Rotation { get; }
    }

    public interface ILiveImageAggregator
    {
        WriteableBitmap WriteableThumbnail { get; }
        Int32Rect WillLockThumbnailBitmapFor(IBitmapEngine multiLiveBitmapEngine, int width, int height);
    }
    public interface IImage : IDisposable, INotifyPropertyChanged
    {
        HistogramRepresentation Hist { get; }
        BitmapSource Thumbnail { get; }
        BitmapSource ZoomedImageSource { get; }
        Size Dimensions { get; }
        /// <summary>
        /// C# requires an out parameter to be assigned before the method returns and does not allow
        /// out parameters on async methods. So cancelaSource is handed back synchronously, while
        /// the returned Task may still be running.
        /// </summary>
        Task<BitmapSource> ProcessZoomedImageAsync(System.Drawing.Rectangle sourceRect, System.Drawing.Rectangle destinationRect, out CancellationTokenSource cancelaSource);
        void ResetZoomedImage();
    }

    /// <summary>
    /// Live frames add orientation, source area, requested crop and a WriteableThumbnail next to
    /// the inherited Thumbnail. ILiveImageAggregator declares the same WriteableBitmap property.
    /// </summary>
    public interface ILiveViewImage : IImage
    {
        int OrientationAngle { get; }
        Size SourceArea { get; }
        System.Drawing.Rectangle RequestedCrop { get; }
        bool IsZoomedImage { get; }
        double FstopExposureLevel { get; }
        WriteableBitmap WriteableThumbnail { get; }
    }

    /// <summary>
    /// Disable has the value 0, so it is the default of an unset StorageMode field.
    /// </summary>
    public enum StorageMode
    {
        Disable,
        Enable,
        IfPresent
    }
    /// <summary>
    /// A default SavedImageData has exposure 0, IsDarkCalibrated false and a null Path.
    /// </summary>
    public struct SavedImageData
    {
        public double FstopExposureLevel;
        public bool IsDarkCalibrated;
        public string Path;
    }
    /// <summary>
    /// None is 0 and the default.
    /// </summary>
    public enum SettingsSaveRestore
    {
        None,
        Backup,
        Restore
    }

    /// <summary>
    /// DescriptionAttribute carries the display text. It differs from the member name for
    /// OnRestart, Failed, ActivateNow and ForOnRestart, so matching on display text must use the
    /// description. Disabled is 0 and the default.
    /// </summary>
    public enum NetSettingsStatusAction
    {
        [Description("Disabled")]
        Disabled,
        [Description("Unknown")]
        Unknown,
        [Description("Processing")]
        Processing,
        [Description("Applied")]
        Applied,
        [Description("Applied On Restart")]
        OnRestart,
        [Description("Changed")]
        Changed,
        [Description("Configuration Error")]
        Failed,
        [Description("Revert")]
        Revert,
        [Description("Apply Now")]
        ActivateNow,
        [Description("Apply On Restart")]
        ForOnRestart,
    }

}
