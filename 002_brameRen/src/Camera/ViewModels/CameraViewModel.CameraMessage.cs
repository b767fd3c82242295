using System.ComponentModel;
using brameRen.Common.Core;

namespace brameRen.Camera.ViewModels
{
    public partial class CameraViewModel
    {
        private string _cameraMessage;

        /// <summary>
        /// The camera's current message; empty when it has none.
        /// </summary>
        public string CameraMessage
        {
            get => _cameraMessage;
            private set => Set(ref _cameraMessage, value);
        }

        public bool HasCameraMessage => !string.IsNullOrEmpty(CameraMessage);

        // Static so the weak subscription does not capture the tile.
        private static void CameraMessageChanged(IBindingCameraProperty<string> property, CameraViewModel @this, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(property.Value) && !string.IsNullOrEmpty(e.PropertyName)) return;
            @this.CameraMessage = property?.Value;
            @this.NotifyOfPropertyChange(nameof(HasCameraMessage));
        }
    }
}
