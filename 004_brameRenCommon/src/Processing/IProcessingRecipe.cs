/*
 * Declares a processing recipe: an id, an editable name, its processing settings and style, the
 * system and camera types it applies to, and RGB and NIR watch folders.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using GARTARO.C1.Core;
using GARTARO.C1.Framework;
using brameRen.Common.Contracts;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.Model.Contracts;

namespace brameRen.Common.Processing
{
    public interface IProcessingRecipe : INotifyPropertyChanged
    {
        string Id { get; }
        string Name { get; set; }
        IProcessingSettings ProcessingSettings { get; }
        IStyle Style { get; }
        /// <summary>
        /// SystemType and CameraType bind to the enums in brameRen.Common.Processing, which C#
        /// resolves ahead of same-named types brought in by using directives.
        /// </summary>
        CollectionPresenter<SystemType> SystemTypes { get; }
        CollectionPresenter<CameraType> CameraTypes { get; }
        string RgbWatchFolder { get; set; }
        string NirWatchFolder { get; set; }
    }
}
