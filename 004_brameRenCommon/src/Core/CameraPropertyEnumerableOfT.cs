using System.Linq;
using brameRen.Common.Capturing;
using P1.CaptureCore;
using static brameRen.Common.Core.HackedCaptureCoreProperties;

namespace brameRen.Common.Core
{
    /// <summary>
    /// An enumerable camera property read and chosen as the enum T; the converter maps T to the
    /// camera's enum value and back.
    /// </summary>
    internal class CameraPropertyEnumerable<T> : CameraPropertyEnumerable, ICameraEnumPropertyEnumerable<T>
    {
        private readonly P1SdkEnumConverter<T> _converter;

        public CameraPropertyEnumerable(EnumCameraPropertyId property, IXCameraPropertyProvider camera, P1SdkEnumConverter<T> converter = null, string valueStringFormat = null, int offValue = -1)
            : base((uint)property, camera, valueStringFormat, property.ToString(), offValue) => _converter = converter;

        public CameraPropertyEnumerable(EnumIxdeVikCameraPropertyId property, IXCameraPropertyProvider camera, P1SdkEnumConverter<T> converter = null, string valueStringFormat = null, int offValue = -1)
            : base((uint)property, camera, valueStringFormat, property.ToString(), offValue) => _converter = converter;

        public CameraPropertyEnumerable(IHackedCaptureCoreProperty property, IXCameraPropertyProvider camera, P1SdkEnumConverter<T> converter = null, string valueStringFormat = null, int offValue = -1)
            : base(property.Id, camera, valueStringFormat, property.Descriptor.Names.FirstOrDefault(), offValue) => _converter = converter;

        private P1SdkEnumConverter<T> Converter => _converter ?? P1SdkEnumConverter<T>.Direct;

        public T Current
        {
            get
            {
                var native = CurrentImpl?.NativeValue;
                return native == null ? default(T) : Converter.FromCamera(native.GetValueEnum());
            }
        }

        public bool MoveCurrentTo(T val) => MoveCurrentTo(sv => Is(sv, val));

        public bool IsCurrentEquals(T val) => Is(CurrentImpl, val);

        public bool Contains(T val) => ValueList.Any(sv => Is(sv, val));

        private bool Is(SettingsValue sv, T val) => sv?.NativeValue != null && sv.NativeValue.GetValueEnum() == Converter.ToCamera(val);
    }
}
