using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.Commanding;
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
            WeakEventHandler.CollectionChanged(settings?.Items, this, (s, @this, e) => @this.NotifyOfPropertyChange(nameof(Items)));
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

        public IEnumerable<AutoExposureItemViewModel> Items => _settings?.Items?.Select(i => new AutoExposureItemViewModel(_settings.Items, i)).ToList();
    }

    /// <summary>
    /// One item of the auto-exposure order: Up/Down move it in the settings' Items, which writes
    /// the camera's AE order.
    /// </summary>
    public class AutoExposureItemViewModel : IOrderChanger
    {
        private readonly IObservableList<IAutoExposureProperty> _items;

        public AutoExposureItemViewModel(IObservableList<IAutoExposureProperty> items, IAutoExposureProperty item)
        {
            _items = items;
            Item = item;
            UpCommand = ActionCommand.When(() => Index > 0).Do(() => _items.Move(Index - 1, Item));
            DownCommand = ActionCommand.When(() => Index < _items.Count - 1).Do(() => _items.Move(Index + 1, Item));
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => _items.CollectionChanged += value;
            remove => _items.CollectionChanged -= value;
        }

        public IAutoExposureProperty Item { get; }
        public IActionCommand UpCommand { get; }
        public IActionCommand DownCommand { get; }
        public int Index => _items.IndexOf(Item);
    }

    public class AutoExposureViewModel : ObjectViewModel<AutoExposureModel>
    {
        public AutoExposureViewModel(AutoExposureModel model) : base(model)
        {
        }
    }
}
