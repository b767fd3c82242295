using System.ComponentModel;
using brameRen.Common.Core;
using brameRen.Common.Utils;
using global::P1.CaptureCore;

namespace brameRen.Common.Capturing
{
    /// <summary>
    /// One row of the auto-exposure list: the camera value and its min/max limits. Active while the
    /// camera lets the limits be changed (auto exposure on).
    /// </summary>
    internal class AutoExposureProperty : IAutoExposureProperty, IRangedValue<ICameraValuePropertyEnumerable>
    {
        public AutoExposureProperty(IXCameraPropertyProvider camera, EnumIxdeVikCameraPropertyId min, EnumIxdeVikCameraPropertyId max, EnumCameraPropertyId current, string valueStringFormat)
        {
            Min = new CameraValuePropertyEnumerable(min, camera, valueStringFormat);
            Max = new CameraValuePropertyEnumerable(max, camera, valueStringFormat);
            Current = new CameraValuePropertyEnumerable(current, camera, valueStringFormat);
            Min.PropertyChanged += OnLimitChanged;
            Max.PropertyChanged += OnLimitChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public bool IsActive => Min.IsAvailable && Min.IsEnabled && Max.IsAvailable && Max.IsEnabled;

        public IRangedValue<ICameraValuePropertyEnumerable> Range => this;

        public ICameraValuePropertyEnumerable Min { get; }

        public ICameraValuePropertyEnumerable Max { get; }

        public ICameraValuePropertyEnumerable Current { get; }

        public ICameraValuePropertyEnumerable AuxProperty { get; set; }

        private void OnLimitChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ICameraProperty.IsEnabled) || e.PropertyName == nameof(ICameraProperty.IsAvailable))
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsActive)));
        }

        public void Dispose()
        {
            Min.PropertyChanged -= OnLimitChanged;
            Max.PropertyChanged -= OnLimitChanged;
            Min.Dispose();
            Max.Dispose();
            Current.Dispose();
            AuxProperty?.Dispose();
        }
    }
}
