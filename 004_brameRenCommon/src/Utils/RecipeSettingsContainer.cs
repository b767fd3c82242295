using System.Configuration;
using System.Xml.Serialization;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// Has the same two-level structure and the same add-on-read behaviour as
    /// CameraSettingsContainer, under its own type.
    /// </summary>
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public partial class RecipeSettingsContainer : CameraSettingsContainer
    {
    }
}
