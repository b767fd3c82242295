/*
 * A Caliburn.Micro settings screen for system and capture options. Most public members are
 * PropertyProxy values whose PrefsProperty attributes name a preference key, a target type and a
 * member. BindPreferences passes this view model and four target objects to
 * AppPreferences.BindProperties and keeps the disposables it returns. On activation the screen
 * rebinds if a close dropped those bindings, subscribes to theme changes and activates the lazily
 * built capture-mode and camera-coupling child screens. On deactivation it unsubscribes, disposes
 * the bindings only when closing, and deactivates the children. The camera coupling service moves
 * to and from preferences through the static converter methods named in its attribute.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.UIServices;
using brameRen.Client.Shared.Helpers;
using brameRen.Common.Capturing;
using brameRen.Common.Core;
using brameRen.Common.Preferences;
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using brameRen.MessageBox;
using brameRen.Settings.CameraCoupling.ViewModels;
using LogoFX.Client.Mvvm.Core;
using LogoFX.Client.Theming;
using LogoFX.Core;

namespace brameRen.Settings.ViewModels
{
    [SystemContainer(typeof(Properties.Settings), "Default.System")]
    public class SystemCaptureViewModel : Screen, ISystemCaptureViewModel
    {
        /// <summary>
        /// Holds the disposables returned by the preference bindings. Null means the screen is
        /// unbound: it is set by BindPreferences and nulled after disposal on close, and
        /// OnActivateAsync rebinds whenever it finds it null.
        /// </summary>
        private IEnumerable<IDisposable> _boundPropertyDestroyers;

        private readonly IAppCore _appCore;
        private readonly IThemesManager _themesManager;

        /// <summary>
        /// Backing field for IsBusy, which is true only while SetCurrentTheme is switching themes.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Cached capture mode view model.
        /// </summary>
        private IScreen _captureMode;

        /// <summary>
        /// Cached camera coupping view model.
        /// </summary>
        private IScreen _cameraCoupingViewModel;

        /// <summary>
        /// The order matters. The font presenter must exist before OnFontSizeChanged reads it, and
        /// the hardware and web-server proxies have no PrefsProperty attribute, so they are built
        /// here from the app core rather than by BindPreferences.
        /// </summary>
        public SystemCaptureViewModel(IAppCore appCore, IThemesManager themesManager)
        {
            _appCore = appCore;
            _themesManager = themesManager;

            //Font
            _fontSizeRawThemes = new CollectionPresenter<ICustomTheme>(
                FontThemeHelper.Themes,
                theme => theme.Name);

            IsHardwareControlEnabled = PropertyProxy.Create(_appCore, c => c.IsHardwareControlEnabled);
            IsHardwarePowerControlEnabled = PropertyProxy.Create(_appCore, c => c.IsHardwarePowerControlEnabled);
            IsHardwareCameraPowerOn = PropertyProxy.Create(_appCore, c => c.IsHardwareCameraPowerOn);
            IsHardwareAccessoriesPowerOn = PropertyProxy.Create(_appCore, c => c.IsHardwareAccessoriesPowerOn);
            WebServerStatus = PropertyProxy.Create(_appCore, core => core.WebServerStatus);

            // The handler is static and receives the instance as @this, so the registration passes
            // this view model explicitly instead of capturing it in a closure.
            WeakEventHandler.CurrentChanged<ICollectionView, SystemCaptureViewModel>(_fontSizeRawThemes.NativeView, this, OnFontSizeChanged);
            // Calls the handler once by hand so the font theme already selected is applied at
            // construction, not only on a later selection change.
            OnFontSizeChanged(_fontSizeRawThemes.NativeView, this, EventArgs.Empty);
            BindPreferences();
        }

        /// <summary>
        /// Runs in the constructor, and again when a closed screen is reopened.
        /// </summary>
        private void BindPreferences()
        {
            // Fetched from UIServicesContext rather than using the injected _themesManager field.
            // It is the target for attributes whose type is IThemesManager, such as CurrentIndex.
            var localizationService = UIServicesContext.Current.GetService<IThemesManager>();

            // Collected in a local list and assigned in finally, so whatever bindings succeed
            // before an exception are still kept for disposal on close.
            var tempList = new List<IDisposable>();
            try
            {
                // The four targets (the BatchProcessor singleton, the app core, the themes manager
                // and this view model) correspond to the target types named in the PrefsProperty
                // attributes below. For example, FontSizeRawThemes and GpsLeapSecondsRaw are bound
                // on this view model itself.
                tempList.Add(AppPreferences.BindProperties(this, BatchProcessor.Instance));
                tempList.Add(AppPreferences.BindProperties(this, _appCore));
                tempList.Add(AppPreferences.BindProperties(this, localizationService));
                tempList.Add(AppPreferences.BindProperties(this, this)); // binds new preferences
                // Assigned after the bindings, so it replaces whatever they may have put in this
                // property. The proxy reads and writes IsErrorLogEnabledRaw, which no binding call
                // above targets.
                IsErrorLogEnabled = PropertyProxy.Create(this, s => s.IsErrorLogEnabledRaw);
            }
            catch (Exception)
            {
            }
            finally
            {
                // The field becomes non-null even when a binding threw, so OnActivateAsync does
                // not retry binding until a close nulls it again.
                _boundPropertyDestroyers = tempList;
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // Created at first initialization rather than in the constructor, so this proxy is
            // null until the screen has been initialized.
            IsOpenCLCalulating = PropertyProxy.Create(_appCore, core => core.IsOpenCLCalulating);
        }

        #region Conductor overrides

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // The field is null only after a close, so a plain deactivate followed by an activate
            // keeps the existing bindings. Refresh raises change notifications for all properties,
            // so the view picks up the newly created proxies.
            if (_boundPropertyDestroyers == null)
            {
                BindPreferences();
                Refresh();
            }
            // Subscribed on every activation and removed by name at the start of
            // OnDeactivateAsync, so the subscription stays paired with the activation state.
            _themesManager.NotifyOn("CurrentTheme", CurrentThemeChanged);

            // Reading these properties creates the child screens on first use, so they are only
            // built once this screen is first activated.
            await ScreenExtensions.TryActivateAsync(CaptureMode);
            await ScreenExtensions.TryActivateAsync(CameraCouping);
        }

        /// <summary>
        /// Both arguments are ignored. The handler only tells the view to re-read CurrentTheme from
        /// the themes manager.
        /// </summary>
        private void CurrentThemeChanged(object arg1, object arg2)
        {
            NotifyOfPropertyChange(() => CurrentTheme);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            _themesManager.UnNotifyOn("CurrentTheme");

            // A deactivation without close keeps the bindings alive. Only a close disposes each
            // one and marks the screen unbound.
            if (close && _boundPropertyDestroyers != null)
            {
                _boundPropertyDestroyers.ForEach(disposable => disposable.Dispose());
                _boundPropertyDestroyers = null;
            }

            // Children get the same close flag, and they are deactivated before the base call
            // runs.
            await ScreenExtensions.TryDeactivateAsync(CaptureMode, close);
            await ScreenExtensions.TryDeactivateAsync(CameraCouping, close);

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        #endregion

        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                // Skipping equal values avoids raising a notification for every redundant set.
                if (_isBusy == value)
                    return;

                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        /// <summary>
        /// This method is async void, so the CurrentTheme setter returns before the theme actually
        /// changes. It remembers the focused element, clears keyboard focus, sets the theme, then
        /// restores focus, with a 40 ms await before each of those three steps, so at least about
        /// 120 ms pass with IsBusy true.
        /// </summary>
        private async void SetCurrentTheme(ITheme theme)
        {
            IsBusy = true;
            try
            {
                var focusedControl = Keyboard.FocusedElement;
                await Task.Delay(40);
                Keyboard.ClearFocus();
                await Task.Delay(40);
                _themesManager.CurrentTheme = theme;
                await Task.Delay(40);
                focusedControl?.Focus();

                NotifyOfPropertyChange("SetCurrentTheme");
            }
            finally
            {
                // Runs on both success and exception, so IsBusy does not stay true after a failed
                // switch.
                IsBusy = false;
            }
        }
        
        #region SkinComboBox Property

        /// <summary>
        /// Preference bound to the themes manager's CurrentIndex member, with a stored default of
        /// "1".
        /// </summary>
        [PrefsProperty(
            "brameRen.Screens.SystemPreferences.SystemPreferencesViewModel.AppSkin",
            typeof (IThemesManager),
            "CurrentIndex",
            DefaultPreferenceValue = "1")]
        public PropertyProxy<int> CurrentIndex { get; private set; }
        
        /// <summary>
        /// The getter always reads the themes manager. CurrentThemeChanged keeps the view in step
        /// when the manager changes the theme elsewhere.
        /// </summary>
        public ITheme CurrentTheme
        {
            get { return _themesManager.CurrentTheme; }
            set
            {
                // An equal value does nothing. Any other value starts the asynchronous switch, so
                // reading the property immediately afterwards may still return the old theme.
                if (CurrentTheme == value)
                    return;

                SetCurrentTheme(value);
            }
        }

        public IEnumerable<ITheme> Themes
        {
            get { return _themesManager.Themes; }
        }

        #endregion

        /// <summary>
        /// Created once and cached, so every activation and deactivation acts on the same child
        /// instance.
        /// </summary>
        public IScreen CaptureMode => _captureMode ?? (_captureMode = new CaptureModeViewModel());
        
        /// <summary>
        /// Built on first access from the CameraCouplingService proxy's Value at that moment. The
        /// cached view model keeps the service it was built with.
        /// </summary>
        public IScreen CameraCouping => _cameraCoupingViewModel ?? (_cameraCoupingViewModel =
            new GroupMatrixViewModel(CameraCouplingService.Value));

        #region font size property

        /// <summary>
        /// Font sizes.
        /// </summary>
        private readonly CollectionPresenter<ICustomTheme> _fontSizeRawThemes;

        /// <summary>
        /// Font size.
        /// </summary>
        [PrefsProperty(
            "brameRen.Screens.SystemPreferences.SystemPreferencesViewModel.FontSizeIndex",
            typeof (SystemCaptureViewModel),
            "FontSizeRawThemes",
            DefaultPreferenceValue = "0")]
        public PropertyProxy<ICollectionView> FontSizeThemes { get; private set; }

        /// <summary>
        /// This presentation view is the member that the FontSizeThemes preference binds on this
        /// view model.
        /// </summary>
        public ICollectionView FontSizeRawThemes
        {
            get { return _fontSizeRawThemes.PresentationView; }
        }

        [PrefsProperty(
            "brameRen.Screens.SystemPreferences.SystemPreferencesViewModel.GpsLeapSeconds",
            typeof (SystemCaptureViewModel),
            "GpsLeapSecondsRaw",
            DefaultPreferenceValue = "18")]
        public PropertyProxy<ushort> GpsLeapSeconds { get; private set; }

        /// <summary>
        /// Wraps a static value on DateTimeExtensions, so a change here applies process-wide, not
        /// just to this screen.
        /// </summary>
        public ushort GpsLeapSecondsRaw
        {
            get { return DateTimeExtensions.GpsLeapSeconds; }
            set { DateTimeExtensions.GpsLeapSeconds = value; }
        }

        #endregion

        #region TextSize Property

        /// <summary>
        /// Font size selected notification.
        /// </summary>
        private static void OnFontSizeChanged(ICollectionView a, SystemCaptureViewModel @this, EventArgs args)
        {
            // With no selected font theme there is nothing to apply, and the handler returns
            // without touching the themes manager.
            var selected = @this._fontSizeRawThemes.CurrentItem();
            if (selected == null)
            {
                return;
            }

            var themesManager = @this._themesManager;
            // If no theme is current yet, application is deferred: a one-time CurrentTheme
            // subscription waits for the first non-null theme, removes itself, and then applies
            // the captured selection.
            if (themesManager.CurrentTheme == null)
            {
                themesManager.NotifyOn("CurrentTheme", (newValue, oldValue) =>
                {
                    var theme = newValue as ITheme;
                    if (theme != null)
                    {
                        themesManager.UnNotifyOn("CurrentTheme");
                        theme.ApplyCustomThemes(new[] { selected });
                    }
                });
            }
            else
            {
                // With a current theme present, the selection is applied at once as a one-element
                // array.
                themesManager.CurrentTheme.ApplyCustomThemes(new[] { selected });
            }
        }
        #endregion

        #region EnqueueForBatchProcessing Property

        [PrefsProperty(
            "brameRen.Screens.SystemPreferences.SystemPreferencesViewModel.IsEnqueueForBatchProcessing",
            typeof (BatchProcessor),
            "IsEnqueueForBatchProcessing",
            DefaultPreferenceValue = "False")]
        public PropertyProxy<bool> IsEnqueueForBatchProcessing { get; private set; }

        #endregion

        #region CameraCouplingService Property

        /// <summary>
        /// Converts core service to model service.
        /// </summary>
        /// <param name="service">Core service.</param>
        /// <param name="a">The application core.</param>
        /// <returns>Model service.</returns>
        public static ICameraCouplingService CoreToModel(ICameraCouplingService service, IAppCore a)
        {
            // Identity conversion: the model and core sides share the same service object. The
            // PrefsProperty attribute refers to this method by its name string.
            return service;
        }

        /// <summary>
        /// Converts model service to core service.
        /// </summary>
        /// <param name="service">Model service.</param>
        /// <param name="a">The application core.</param>
        /// <returns>Core service.</returns>
        public static ICameraCouplingService ModelToCore(ICameraCouplingService service, IAppCore a)
        {
            // Identity conversion as well, referenced by name as the value-to-core converter.
            return service;
        }

        /// <summary>
        /// Serializes model service to preferences.
        /// </summary>
        /// <param name="service">Model service.</param>
        /// <param name="a">The application core.</param>
        /// <returns>Serialized data.</returns>
        public static string SerializeCameraCouplingService(ICameraCouplingService service, IAppCore a)
        {
            // Preference text is produced by CameraMatrixSerializer, and
            // DeserializeCameraCouplingService reads it back with the same serializer.
            return CameraMatrixSerializer.Serialize(service);
        }

        /// <summary>
        /// Deserializes preferences to model service.
        /// </summary>
        /// <param name="prefs">Serialized preferences.</param>
        /// <param name="appCore">The application core.</param>
        /// <returns>Deserialized service.</returns>
        public static ICameraCouplingService DeserializeCameraCouplingService(string prefs, IAppCore appCore)
        {
            // The two callbacks handed to the service show message boxes. alertAction shows an
            // error with the given text, and attemptAction reports, using the model's Name.Value,
            // a camera that was removed from its group.
            var messageBoxService = UIServicesContext.Current.GetService<IbrameRenMessageBox>();
            Action<string> alertAction = s => { messageBoxService.ShowError("Camera Settings Error.", s); };
            Action<IPermanentCameraGroupItemModel> attemptAction = model => { messageBoxService.Show("Camera Ungrouped", $"Camera cannot be in group when Auto Exposure is on. To group the camera {model.Name.Value} consider to turn Auto Exposure off.", MessageBoxButton.OK ); };
            var result = new CameraCouplingService(attemptAction, alertAction, 0);
            CameraMatrixSerializer.Deserialize(prefs, result);
            // If the stored data yields fewer than three groups, the deserialized service is
            // discarded entirely. For example, data with two groups is replaced by a fresh service
            // built with 3 as its last argument, losing those two groups.
            if (result.Groups.Count < 3)
            {
                result = new CameraCouplingService(attemptAction, alertAction, 3);
            }
            // Applies to whichever service survived the check, so the returned service observes
            // the app core's camera collection in both cases.
            result.ObserveCameraCollection(appCore.Cameras);
            return result;
        }

        /// <summary>
        /// The converter entries are method-name strings that must match CoreToModel, ModelToCore,
        /// DeserializeCameraCouplingService and SerializeCameraCouplingService. Renaming any of
        /// those methods breaks this binding without a compile error.
        /// </summary>
        [PrefsProperty(
            " brameRen.Client.Screens.Settings.ViewModels.SystemCaptureViewModel.CameraCouplingService",
            typeof (IAppCore),
            "CameraCouplingService",
            DefaultPreferenceValue =
                "<?xml version=\"1.0\" encoding=\"utf-16\"?><CameraGroupCollection></CameraGroupCollection>",
            ValueToCameraConverterType = typeof (SystemCaptureViewModel),
            CameraToValueConverterProperty = "CoreToModel",
            ValueToCameraConverterProperty = "ModelToCore",
            PrefsToValueConverterType = typeof (SystemCaptureViewModel),
            PrefsToValueConverterProperty = "DeserializeCameraCouplingService",
            ValueToPrefsConverterProperty = "SerializeCameraCouplingService")]
        public PropertyProxy<ICameraCouplingService> CameraCouplingService { get; set; }

        #endregion

        #region IsOpenCLEnabled Property

        [PrefsProperty(
            "brameRen.Screens.SystemPreferences.SystemPreferencesViewModel.IsOpenCLEnabled",
            typeof (IAppCore),
            "IsOpenCLEnabled",
            DefaultPreferenceValue = "True")]
        public PropertyProxy<bool> IsOpenCLEnabled { get; private set; }

        /// <summary>
        /// Has no PrefsProperty attribute. It is created in OnInitializeAsync and only mirrors the
        /// app core.
        /// </summary>
        public PropertyProxy<bool> IsOpenCLCalulating { get; private set; }

        #endregion

        #region TraceLevels Property

        [PrefsProperty(
            "brameRen.Screens.SystemPreferences.SystemPreferencesViewModel.TraceLevel",
            typeof (IAppCore),
            "TraceLevels",
            DefaultPreferenceValue = "1")]
        public PropertyProxy<ICollectionView> TraceLevels { get; private set; }

        #endregion

        #region ErrorLog Property

        /// <summary>
        /// One constant serves both the attribute and IsErrorLogEnabledRaw, so both read and write
        /// the same settings entry.
        /// </summary>
        private const string ErrorLogKey = "brameRen.Screens.Settings.ViewModels.SetupViewModel.IsErrorLogEnabled";

        /// <summary>
        /// Each camera takes this preference as it connects (AppCore). No camera is this page's
        /// storage, so the proxy goes through IsErrorLogEnabledRaw.
        /// </summary>
        [PrefsProperty(
            ErrorLogKey,
            typeof (ICameraPropertyProvider),
            "IsErrorLogEnabled",
            DefaultPreferenceValue = "False")]
        public PropertyProxy<bool> IsErrorLogEnabled { get; private set; }

        /// <summary>
        /// Writes the preference and the cameras connected now. Read through the dictionary's
        /// indexer with a default: the container's own two-string indexer reads XML entries.
        /// </summary>
        public bool IsErrorLogEnabledRaw
        {
            // A missing entry falls back to "False". Any text that bool.TryParse rejects also
            // reads as false, so "True" gives true while "yes" gives false.
            get => bool.TryParse(((PreferncesDictionary<string, string>)Properties.Settings.Default.System)[ErrorLogKey, "False"], out var on) && on;
            set
            {
                // Stores "True" or "False", which is the form the getter parses back.
                Properties.Settings.Default.System[ErrorLogKey] = value.ToString();
                // Only cameras in the collection right now are updated.
                foreach (var camera in _appCore.Cameras) camera.IsErrorLogEnabled = value;
                // With no argument, the caller's name is used, so the notification is raised for
                // IsErrorLogEnabledRaw.
                NotifyOfPropertyChange();
            }
        }
        #endregion

        #region DeviatePoint Property
        [PrefsProperty(
            "brameRen.Screens.SystemPreferences.SystemPreferencesViewModel.IsLineDeviationVisible",
            typeof (IAppCore),
            "IsLineDeviationVisible",
            DefaultPreferenceValue = "False")]
        public PropertyProxy<bool> IsLineDeviationVisible { get; private set; }

        #endregion

        #region Setup

        #region UseHardwareControl Property

        [PrefsProperty(
            "brameRen.Screens.Settings.ViewModels.SetupViewModel.UseHardwareControl",
            typeof (IAppCore),
            "UseHardwareControl",
            DefaultPreferenceValue = "False")]
        public PropertyProxy<bool> UseHardwareControl { get; private set; }

        [PrefsProperty(
            "brameRen.Screens.Settings.ViewModels.SetupViewModel.HardwareCaptureInterval",
            typeof (IAppCore),
            "HardwareCaptureInterval",
            DefaultPreferenceValue = "1000")]
        public PropertyProxy<int> HardwareCaptureInterval { get; private set; }

        #endregion

        #region FocusDistanceUnits Property

        [PrefsProperty(
            "brameRen.Screens.Settings.ViewModels.SetupViewModel.FocusDistanceUnits",
            typeof (IAppCore),
            "FocusDistanceUnits",
            DefaultPreferenceValue = "0")]
        public PropertyProxy<ICollectionView> FocusDistanceUnits { get; private set; }

        #endregion

        #region IsHardwareControlEnabled Property

        /// <summary>
        /// Gets whether hardware control is enabled flag.
        /// </summary>
        public PropertyProxy<bool> IsHardwareControlEnabled { get; }

        /// <summary>
        /// Gets whether hardware power contol enabled.
        /// </summary>
        public PropertyProxy<bool> IsHardwarePowerControlEnabled { get; }

        /// <summary>
        /// Gets whether hardware camera power if on.
        /// </summary>
        public PropertyProxy<bool> IsHardwareCameraPowerOn { get; }

        /// <summary>
        /// Gets whether hardware accessories power if on.
        /// </summary>
        public PropertyProxy<bool> IsHardwareAccessoriesPowerOn { get; }

        #endregion

        #endregion

        #region Preferences

        [PrefsProperty(
            "brameRen.Settings.ViewModels.SystemCaptureViewModel.UseWebServer",
            typeof (IAppCore),
            "UseWebServer",
            DefaultPreferenceValue = "False")]
        public PropertyProxy<bool> UseWebServer { get; private set; }

        [PrefsProperty(
            "brameRen.Settings.ViewModels.SystemCaptureViewModel.WebServerAddress",
            typeof (IAppCore),
            "WebServerIp",
            DefaultPreferenceValue = "0.0.0.0")]
        public PropertyProxy<string> WebServerAddress { get; private set; }

        [PrefsProperty(
            "brameRen.Settings.ViewModels.SystemCaptureViewModel.WebServerPort",
            typeof (IAppCore),
            "WebServerPort",
            DefaultPreferenceValue = "9569")]
        public PropertyProxy<ushort> WebServerPort { get; private set; }

        /// <summary>
        /// Read-only status proxy created in the constructor. It has no preference behind it.
        /// </summary>
        public PropertyProxy<string> WebServerStatus { get; }

        #endregion

        public override string DisplayName => "CAPTURE";
    }
}
