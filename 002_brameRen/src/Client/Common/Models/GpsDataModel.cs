using System.ComponentModel;
using Caliburn.Micro;
using brameRen.Common.Capturing;

namespace brameRen.Client.Common.Models
{
    /// <summary>
    /// GPS data of the last capture shown by the GPS panel.
    /// </summary>
    public interface IGpsDataModel : INotifyPropertyChanged
    {
        ICaptureImageProperties LastCapture { get; set; }
    }

    public class GpsDataModel : PropertyChangedBase, IGpsDataModel
    {
        private ICaptureImageProperties _lastCapture;

        public ICaptureImageProperties LastCapture
        {
            get => _lastCapture;
            set => Set(ref _lastCapture, value);
        }
    }
}
