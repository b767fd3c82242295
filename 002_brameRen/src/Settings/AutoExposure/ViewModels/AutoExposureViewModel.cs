using System.Collections.Generic;
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.ViewModel;

namespace brameRen.Settings.AutoExposure.ViewModels
{
    /// <summary>
    /// A camera's auto-exposure settings as the capture data panel shows them.
    /// </summary>
    public class AutoExposureModel : PropertyChangedBase
    {
        private readonly IAutoExposureSettings _settings;

        public AutoExposureModel(IAutoExposureSettings settings)
        {
            _settings = settings;
            if (settings != null)
                WeakEventHandler.PropertyChanged(settings, this, (s, @this, e) => @this.NotifyOfPropertyChange(e.PropertyName));
        }

        public bool IsEnabled => _settings?.IsEnabled ?? false;

        public bool IsActive
        {
            get => _settings?.IsActive ?? false;
            set
            {
                if (_settings == null || _settings.IsActive == value) return;
                _settings.IsActive = value;
                NotifyOfPropertyChange();
            }
        }

        public IEnumerable<IAutoExposureProperty> Items => _settings?.Items;
    }

    public class AutoExposureViewModel : ObjectViewModel<AutoExposureModel>
    {
        public AutoExposureViewModel(AutoExposureModel model) : base(model)
        {
        }
    }
}
