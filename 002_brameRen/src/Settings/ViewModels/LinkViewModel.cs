/*
 * Builds the serial-link settings page, exposing a selectable list and an enabled flag for
 * binding. If the provider's serial device type is enabled, both come from that property;
 * otherwise an OFF/GPS list mirrors the GPS flag and writes selections back to it.
 */
namespace brameRen.Settings.ViewModels {
    using System;
    using System.ComponentModel;
    using brameRen.Common.Capturing;
    using brameRen.Common.Core;
    using brameRen.Common.Preferences;
    using brameRen.Common.Utils;
    using brameRen.Properties;

    [CamerasContainer(typeof(Settings), "Default.Cameras")]
    public class LinkViewModel : CameraPreferencesVmBase<LinkViewModel, ICameraPropertyProvider>
    {
        public LinkViewModel(ICameraPropertyProvider model)
        {
            PropertyProvider = model;

            if (model.SerialDeviceType.IsEnabled) {
                SerialDeviceTypes = model.SerialDeviceType.CollectionView;
                IsSerialDeviceTypesEnabled = PropertyProxy.Create(model.SerialDeviceType,
                    e => e.IsEnabled);
            }
            else {
                // Fallback: the list becomes a true/false choice standing for the GPS flag.
                var values = new[] {true, false};
                Func<bool, string> func = (v) => v.ToString();
                // Keys are each boolean's string form, so false shows as OFF and true as GPS.
                var presValues = new TupleList<string, string> {{false.ToString(), "OFF"}, {true.ToString(), "GPS"}};
                
                var presenter = new CollectionPresenter<bool>(values, func, presValues, null);
                // Selection starts on the current GPS value.
                presenter.MoveCurrentTo(b => b == PropertyProvider.GpsEnabled.Value);

                // A weak handler writes selection changes to GpsEnabled, skipped while it is
                // disabled; no current item means false.
                WeakEventHandler.CurrentChanged(presenter.NativeView, this, (view, n, args) => {
                    var currentItem = (IBindingCameraProperty<bool>) n.PropertyProvider.GpsEnabled;
                    if (!currentItem.IsEnabled)
                        return;
                    currentItem.Value = (bool) (view.CurrentItem ?? false);
                });

                IsSerialDeviceTypesEnabled = PropertyProxy.Create(model.GpsEnabled, e => e.IsEnabled);
                SerialDeviceTypes = presenter.PresentationView;
            }
        }

        public override string MenuTitle => "LINK";
        public override string DisplayName => "SERIAL LINK";

        public ICollectionView SerialDeviceTypes { get; }
        public PropertyProxy<bool> IsSerialDeviceTypesEnabled { get; }
    }
}
