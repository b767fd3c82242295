/*
 * Wraps a camera property that has a list of possible values and returns those values as
 * SettingsValue. Each constructor turns its property identifier into a uint id and a display name
 * before handing everything to the base class. The members below only hide base members with new
 * to give them SettingsValue types, and leave all the work to the base implementation.
 */
using P1.CaptureCore;
using System;
using System.Linq;
using brameRen.Common.Capturing;
using static brameRen.Common.Core.HackedCaptureCoreProperties;

namespace brameRen.Common.Core
{
    /// <summary>
    /// Camera property with a list of possible values.
    /// </summary>
    class CameraValuePropertyEnumerable : CameraPropertyEnumerable, ICameraValuePropertyEnumerable
    {
        /// <summary>
        /// The id is the enum value cast to uint, and the name is the enum member's name, or null
        /// if the value is not a defined member.
        /// </summary>
        public CameraValuePropertyEnumerable(
            EnumIxdeVikCameraPropertyId property,
            IXCameraPropertyProvider camera,
            string valueStringFormat = null,
            int offValue = -1) :
            base((uint)property, camera, valueStringFormat, Enum.GetName(typeof(EnumIxdeVikCameraPropertyId), property), offValue)
        {
        }

        public CameraValuePropertyEnumerable(
            EnumCameraPropertyId property,
            IXCameraPropertyProvider camera,
            string valueStringFormat = null,
            int offValue = -1) :
            base((uint)property, camera, valueStringFormat, Enum.GetName(typeof(EnumCameraPropertyId), property), offValue)
        {
        }

        /// <summary>
        /// The name is the descriptor's first name, or null when it lists none.
        /// </summary>
        public CameraValuePropertyEnumerable(
            IHackedCaptureCoreProperty property,
            IXCameraPropertyProvider camera,
            string valueStringFormat = null,
            int offValue = -1)
            : base(property.Id, camera, valueStringFormat, property.Descriptor.Names.FirstOrDefault(), offValue)
        {
        }

        /// <summary>
        /// Because this hides the base member with new, callers that hold the base type get the
        /// base version.
        /// </summary>
        public new SettingsValue Current => CurrentImpl;

        public MutableSettingsValue MutableCurrent => MutableCurrentImpl;

        public new SettingsValue FindValueInList(IValueRead ethalon) => base.FindValueInList(ethalon);

        public new bool MoveCurrentTo(Func<SettingsValue, bool> predicate) => base.MoveCurrentTo(predicate);
    }
}
