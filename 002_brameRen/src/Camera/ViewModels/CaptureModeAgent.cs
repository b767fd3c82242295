using System.ComponentModel;
using System.Threading;
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;

namespace brameRen.Camera.ViewModels
{
    /// <summary>
    /// Presentation state of one camera tile: play mode, zoom, white-balance measuring and the
    /// auxiliary controls over the image.
    /// </summary>
    public interface ICaptureModeAgent : INotifyPropertyChanged
    {
        /// <summary>
        /// The image plays (follows the camera); off while zooming interactively or measuring white balance.
        /// </summary>
        bool IsPlayMode { get; set; }
        bool NotInZoom { get; }
        bool IsAuxControlsVisible { get; }
        bool IsMeasuringWhiteBalance { get; set; }
        void StopPlayModeVisibilityTimer();
        void StartPlayModeVisibilityTimer();
        /// <summary>
        /// Called on every change between zoom and no zoom.
        /// </summary>
        void SwitchPresentationLogic();
        void TapImage();
    }

    /// <summary>
    /// In play mode a tap shows the auxiliary controls, which hide again after AuxControlsTimeout
    /// unless frozen; out of play mode they stay shown. Live view ends white-balance measuring.
    /// </summary>
    public class CaptureModeAgent : PropertyChangedBase, ICaptureModeAgent
    {
        public const int AuxControlsTimeout = 5000;
        private readonly Timer _hideTimer;
        private bool _isPlayMode = true;
        private bool _notInZoom = true;
        private bool _isAuxControlsVisible;
        private bool _isMeasuringWhiteBalance;

        public CaptureModeAgent(IXCamera camera)
        {
            _hideTimer = new Timer(_ => IsAuxControlsVisible = false);
            if (camera != null)
                WeakEventHandler.PropertyChanged(camera, this, (c, @this, e) =>
                {
                    if (e.PropertyName == nameof(c.IsLiveViewEnabled) && c.IsLiveViewEnabled) @this.IsMeasuringWhiteBalance = false;
                });
        }

        public bool IsPlayMode
        {
            get => _isPlayMode;
            set
            {
                if (!Set(ref _isPlayMode, value)) return;
                if (value) StartPlayModeVisibilityTimer();
                else
                {
                    StopPlayModeVisibilityTimer();
                    IsAuxControlsVisible = true;
                }
            }
        }

        public bool NotInZoom
        {
            get => _notInZoom;
            private set => Set(ref _notInZoom, value);
        }

        public bool IsAuxControlsVisible
        {
            get => _isAuxControlsVisible;
            private set => Set(ref _isAuxControlsVisible, value);
        }

        public bool IsMeasuringWhiteBalance
        {
            get => _isMeasuringWhiteBalance;
            set => Set(ref _isMeasuringWhiteBalance, value);
        }

        public void StopPlayModeVisibilityTimer() => _hideTimer.Change(Timeout.Infinite, Timeout.Infinite);

        public void StartPlayModeVisibilityTimer()
        {
            if (IsPlayMode) _hideTimer.Change(AuxControlsTimeout, Timeout.Infinite);
        }

        public void SwitchPresentationLogic() => NotInZoom = !NotInZoom;

        public void TapImage()
        {
            IsAuxControlsVisible = !IsAuxControlsVisible || !IsPlayMode;
            if (IsAuxControlsVisible) StartPlayModeVisibilityTimer();
        }
    }
}
