using brameRen.Common.Core;
using brameRen.Common.Core.HackedCaptureCoreProperties;
using P1.CaptureCore;

namespace brameRen.Common.Capturing
{
    /// <summary>
    /// Wraps an enumerable camera property but reports it unavailable from construction on,
    /// whatever the base computed.
    /// </summary>
    internal class CameraPropertyEnumerableForceDisabled : CameraValuePropertyEnumerable
    {
        public CameraPropertyEnumerableForceDisabled(EnumIxdeVikCameraPropertyId property, IXCameraPropertyProvider camera, string valueStringFormat = null, int offValue = -1)
            : base(property, camera, valueStringFormat, offValue)
        {
            // Runs after the base constructor, so any availability the base derived is overwritten
            // with false.
            IsAvailable = false;
        }

        public CameraPropertyEnumerableForceDisabled(EnumCameraPropertyId property, IXCameraPropertyProvider camera, string valueStringFormat = null, int offValue = -1)
            : base(property, camera, valueStringFormat, offValue)
        {
            IsAvailable = false;
        }

        public CameraPropertyEnumerableForceDisabled(IHackedCaptureCoreProperty property, IXCameraPropertyProvider camera)
            : base(property, camera)
        {
            IsAvailable = false;
        }
    }

    /// <summary>
    /// Generic variant of the force-disabled property; every constructor passes null for the extra
    /// base argument and clears IsAvailable right after base construction.
    /// </summary>
    internal class CameraPropertyEnumerableForceDisabled<T> : CameraPropertyEnumerable<T>
    {
        public CameraPropertyEnumerableForceDisabled(EnumIxdeVikCameraPropertyId property, IXCameraPropertyProvider camera, string valueStringFormat = null, int offValue = -1)
            : base(property, camera, null, valueStringFormat, offValue)
        {
            IsAvailable = false;
        }

        public CameraPropertyEnumerableForceDisabled(EnumCameraPropertyId property, IXCameraPropertyProvider camera, string valueStringFormat = null, int offValue = -1)
            : base(property, camera, null, valueStringFormat, offValue)
        {
            IsAvailable = false;
        }

        public CameraPropertyEnumerableForceDisabled(IHackedCaptureCoreProperty property, IXCameraPropertyProvider camera, string valueStringFormat = null, int offValue = -1)
            : base(property, camera, null, valueStringFormat, offValue)
        {
            IsAvailable = false;
        }
    }

    /// <summary>
    /// Hides IsEnabled, IsAvailable and Value with "new", so the false values and exceptions apply
    /// only when accessed through this type; access through the base type or an interface reaches
    /// the base members.
    /// </summary>
    internal class BindingCameraPropertyForceDisabled<TValue> : BindingCameraProperty<TValue>
    {
        public BindingCameraPropertyForceDisabled(EnumIxdeVikCameraPropertyId property, IXCameraPropertyProvider camera)
            : base(property, camera)
        {
        }

        public BindingCameraPropertyForceDisabled(EnumCameraPropertyId property, IXCameraPropertyProvider camera)
            : base(property, camera)
        {
        }

        public BindingCameraPropertyForceDisabled(EnumCameraPropertyId property, IXCameraPropertyProvider camera, string valueStringFormat)
            : base(property, camera, valueStringFormat)
        {
        }

        public BindingCameraPropertyForceDisabled(IHackedCaptureCoreProperty property, IXCameraPropertyProvider camera)
            : base(property, camera)
        {
        }

        public new bool IsEnabled
        {
            get { return false; }
        }

        public new bool IsAvailable
        {
            get { return false; }
        }

        public new TValue Value
        {
            // Reading or writing Value through this type always throws, so bindings must check
            // IsAvailable first.
            get { throw new System.InvalidOperationException("Property not available."); }
            set { throw new System.InvalidOperationException("Property not available."); }
        }
    }
}
