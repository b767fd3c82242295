/*
 * Wraps camera properties so they always report as disabled and unavailable. There are three
 * variants: one for value-enumerable properties, one for typed enumerable properties and one for
 * binding properties. Each derives from the normal property class and forwards its constructors,
 * keyed by either of two property-id enums or a hacked property. Each then pins IsEnabled and
 * IsAvailable to false by override. The binding variant also makes Value throw when it is read or
 * written through its own type.
 */
using brameRen.Common.Core;
using static brameRen.Common.Core.HackedCaptureCoreProperties;
using P1.CaptureCore;

namespace brameRen.Common.Capturing
{
    internal class CameraPropertyEnumerableForceDisabled : CameraValuePropertyEnumerable
    {
        /// <summary>
        /// Forwards all arguments unchanged to the matching base constructor, then also passes
        /// false to the inherited IsAvailable setter, so state kept by the base agrees with the
        /// overridden getter.
        /// </summary>
        public CameraPropertyEnumerableForceDisabled(EnumIxdeVikCameraPropertyId property, IXCameraPropertyProvider camera, string valueStringFormat = null, int offValue = -1)
            : base(property, camera, valueStringFormat, offValue)
        {
            // The overrides below keep both flags false whatever later observer callbacks set.
            IsAvailable = false;
        }

        public CameraPropertyEnumerableForceDisabled(EnumCameraPropertyId property, IXCameraPropertyProvider camera, string valueStringFormat = null, int offValue = -1)
            : base(property, camera, valueStringFormat, offValue)
        {
            IsAvailable = false;
        }

        /// <summary>
        /// This overload takes no format or off value; the base receives only the property and
        /// camera.
        /// </summary>
        public CameraPropertyEnumerableForceDisabled(IHackedCaptureCoreProperty property, IXCameraPropertyProvider camera)
            : base(property, camera)
        {
            IsAvailable = false;
        }

        public override bool IsEnabled => false;

        public override bool IsAvailable => false;
    }

    /// <summary>
    /// Typed variant: every constructor passes null as the base's third argument, between camera
    /// and format, and callers have no way to supply it.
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

        /// <summary>
        /// Unlike the non-generic hacked-property overload, this one still accepts a format and an
        /// off value and forwards them.
        /// </summary>
        public CameraPropertyEnumerableForceDisabled(IHackedCaptureCoreProperty property, IXCameraPropertyProvider camera, string valueStringFormat = null, int offValue = -1)
            : base(property, camera, null, valueStringFormat, offValue)
        {
            IsAvailable = false;
        }

        public override bool IsEnabled => false;

        public override bool IsAvailable => false;
    }

    /// <summary>
    /// IsEnabled and IsAvailable are overridden, so they read false through any type. Value is hidden
    /// with "new": its exception applies only when accessed through this type.
    /// </summary>
    internal class BindingCameraPropertyForceDisabled<TValue> : BindingCameraProperty<TValue>
    {
        /// <summary>
        /// These constructors add nothing to the base and never write IsAvailable, so the two
        /// getter overrides alone make the property read as disabled.
        /// </summary>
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

        public override bool IsEnabled
        {
            get { return false; }
        }

        public override bool IsAvailable
        {
            get { return false; }
        }

        /// <summary>
        /// Both the getter and the setter throw InvalidOperationException with the same message, so
        /// even a plain read fails.
        /// </summary>
        public new TValue Value
        {
            get { throw new System.InvalidOperationException("Property not available."); }
            set { throw new System.InvalidOperationException("Property not available."); }
        }
    }
}
