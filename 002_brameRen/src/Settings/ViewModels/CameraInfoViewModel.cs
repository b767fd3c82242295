/*
 * Wraps a camera info model in a weak-reference model and exposes its group as an index computed
 * by the camera coupling service. When the themes manager reports a CurrentTheme change,
 * GroupIndex is re-notified so bindings read it again.
 */
using Caliburn.Micro;
using brameRen.Client.Common.Models;
using brameRen.Common.Capturing;
using brameRen.Client.Common.UIServices;
using brameRen.Common.Core;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.ViewModel;

namespace brameRen.Settings.ViewModels
{
    public class CameraInfoViewModel : ObjectViewModel<IWeakReferenceModel<ICameraInfo>>
    {
        public CameraInfoViewModel(ICameraInfo model) : base(new WeakReferenceModel<ICameraInfo>(model))
        {
            IoC.Get<LogoFX.Client.Theming.IThemesManager>().WeakSubscribe(this, (view, a, args) =>
            {
                if (args.PropertyName == "CurrentTheme")
                {
                    a.NotifyOfPropertyChange("GroupIndex");
                }
            });
            var appCore = UIServicesContext.Current.GetService<IAppCore>();
            // GroupIndex reads GroupId and maps it through IndexOfGroup; the proxy has no setter.
            GroupIndex = PropertyProxy.Create(model, c => c.GroupId,
               (id) => appCore.CameraCouplingService.IndexOfGroup(id), null);
        }

        public PropertyProxy<int> GroupIndex { get; private set; }
    }
}
