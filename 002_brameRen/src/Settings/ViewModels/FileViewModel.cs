/*
 * Backs the FILE, FMC and GPS settings pages for one camera. FileViewModel exposes preference
 * proxies for the master and slave capture folders, the camera name and type, and a file name
 * builder. The builder is stored in preferences as a serialized string and handed to the camera as
 * a naming function. It folds the provider's host and local storage modes into one of four list
 * entries and writes a chosen entry back as a pair of modes. PathSelectorViewModel wraps a string
 * proxy for the folder pickers, checks each new value and can fill it from a file dialog. The
 * builder screen is activated and deactivated with this one and rebuilt when the context changes.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Configuration;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Client.Common.Behaviors;
using brameRen.Client.Common.Converters;
using brameRen.Client.Common.Models.SegmentedString;
using brameRen.Client.Common.UIServices;
using brameRen.Client.Shared;
using brameRen.Client.Shared.Behaviors;
using brameRen.Common.Capturing;
using brameRen.Common.Core;
using brameRen.Common.Preferences;
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using brameRen.Settings.Common;
using brameRen.Settings.FileNameBuilder;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel;
using LogoFX.Client.Mvvm.ViewModel.Contracts;
using Microsoft.WindowsAPICodePack.Dialogs;
using GARTARO.C1.Framework;

namespace brameRen.Settings.ViewModels
{
    [CamerasContainer(typeof(brameRen.Properties.Settings), "Default.Cameras")]
    public class FileViewModel : CameraPreferencesVmBase<FileViewModel, ICameraPropertyProvider>, IHaveContext
    {
        #region Constants
        /// <summary>
        /// Storage list entries. CameraStoragePropertiesChanged and StorageListOnSelectionChanged
        /// compare against these exact strings, so a renamed constant changes the mapping in both
        /// directions.
        /// </summary>
        private const string Auto = "AUTO";
        private const string Host = "HOST";
        private const string Local = "LOCAL";
        private const string Both = "BOTH";
        /// <summary>
        /// Serialized form of the default builder: free text "cap-", then a bindable segment shown
        /// as [CAP NUM], then empty free text. DeserializeFileNameService reads this string when no
        /// preference is stored yet.
        /// </summary>
        private const string DefaultFilenameTemplate = "<?xml version=\"1.0\" encoding=\"utf-16\"?><SegmentCollection><FreeTextSegment><Content>cap-</Content></FreeTextSegment><BindableSegment><Content>XXXXXX</Content><DisplayName>[CAP NUM]</DisplayName></BindableSegment><FreeTextSegment><Content /></FreeTextSegment></SegmentCollection>";
        #endregion

        #region Fields

        /// <summary>
        /// Lazy cache behind StorageList. CameraStoragePropertiesChanged sets it to null when the
        /// provider is null, so the next read rebuilds it.
        /// </summary>
        private WrappingCollection _storageList;
        private string _selectedStorage;
        /// <summary>
        /// Lazy cache behind FileNameBuildingOptions. ContextChanged sets it to null so that the
        /// next read builds it again from the current service.
        /// </summary>
        private FileNameBuilderViewModel _fileNameBuildingOptions;
        private IObjectViewModel<PropertyProxy<string>> _masterImageSaveFolderSelector;
        private IObjectViewModel<PropertyProxy<string>> _slaveImageSaveFolderSelector;

        #endregion // Fields

        #region Ctor
        /// <summary>
        /// The provider is assigned before the cross-links below are set up, because
        /// IsSlavePathVisible reads model.CameraType here.
        /// </summary>
        public FileViewModel(ICameraPropertyProvider model) : base()
        {
            PropertyProvider = model;
            // The slave folder is shown only for multi-head cameras.
            IsSlavePathVisible = model.CameraType == brameRen.Common.Processing.CameraType.MultiHead;

            // When the master folder is cleared, it takes the slave folder's value. For example,
            // if the master is set to "" while the slave holds D:\cap, the master becomes D:\cap.
            WeakEventHandler.PropertyChanged(
                CaptureDirectory,
                this,
                (proxy, a, args) =>
                {
                    if (args.PropertyName != "Value") return;
                    if (String.IsNullOrEmpty(proxy.Value))
                        proxy.Value = a.CaptureDirectorySlave.Value;
                });
            
            // Mirror of the handler above. An emptied slave folder takes the master folder's
            // value, so a cleared field is filled from the other one.
            WeakEventHandler.PropertyChanged(
                CaptureDirectorySlave,
                this,
                (proxy, b, args) =>
                {
                    if (args.PropertyName != "Value") return;
                    if (String.IsNullOrEmpty(proxy.Value))
                        proxy.Value = b.CaptureDirectory.Value;
                });
        }

        #endregion // Ctor

        #region Common Preferences
        [PrefsProperty(
            "brameRen.Client.Screens.Settings.ViewModels.FileViewModel.Recipe",
            typeof(IProcessingRecipeProvider),
            nameof(IProcessingRecipeProvider.ProcessingRecipes)
        )]
        public PropertyProxy<ICollectionView> Recipes { get; private set; }

        #endregion

        #region Camera Preferences
        /// <summary>
        /// The master folder goes through DirectoryPerCameraConverter in both directions. Its
        /// default comes from DefaultCaptureDirectory.
        /// </summary>
        [PrefsProperty(
            "brameRen.Screens.File.FileViewModel.CaptureDirectory",
            typeof(ICameraPropertyProvider),
            "CaptureDirectory",
            ValueToCameraConverterType = typeof(DirectoryPerCameraConverter),
            ValueToCameraConverterProperty = nameof(DirectoryPerCameraConverter.Convert),
            CameraToValueConverterProperty = nameof(DirectoryPerCameraConverter.ConvertBack),
            DefaultPreferenceProviderType = typeof(FileViewModel),
            DefaultPreferenceProviderProperty = nameof(DefaultCaptureDirectory)
        )]
        public PropertyProxy<string> CaptureDirectory { get; set; }

        /// <summary>
        /// The slave folder uses the same converter and the same DefaultCaptureDirectory default as
        /// the master folder.
        /// </summary>
        [PrefsProperty(
            "brameRen.Screens.File.FileViewModel.CaptureDirectorySlave",
            typeof(ICameraPropertyProvider),
            "CaptureDirectorySlave",
            ValueToCameraConverterType = typeof(DirectoryPerCameraConverter),
            ValueToCameraConverterProperty = nameof(DirectoryPerCameraConverter.Convert),
            CameraToValueConverterProperty = nameof(DirectoryPerCameraConverter.ConvertBack),
            DefaultPreferenceProviderType = typeof(FileViewModel),
            DefaultPreferenceProviderProperty = nameof(DefaultCaptureDirectory)
        )]
        public PropertyProxy<string> CaptureDirectorySlave { get; set; }

        [PrefsProperty("CameraName", typeof(ICameraPropertyProvider), "CameraName", DefaultPreferenceValue = "")]
        public PropertyProxy<string> CameraName { get; set; }

        [PrefsProperty(
            "brameRen.Screens.File.FileViewModel.CameraType",
            typeof(ICameraPropertyProvider),
            "CameraType")]
        public PropertyProxy<CameraType> CameraType { get; set; }

        /// <summary>
        /// Prefs-side writer for FileNameBuildingService. The service is cast with as to
        /// FileNameBuildingService, so any other implementation reaches the serializer as null.
        /// </summary>
        public static string SerializeFileNameService(IFileNameBuildingService<ICaptureImageProperties> service, ICameraPropertyProvider a)
        {
            return FileNameBuilderSerializer.Serialize(service as FileNameBuildingService);
        }

        public static IFileNameBuildingService<ICaptureImageProperties> DeserializeFileNameService(string pref, ICameraPropertyProvider camera)
        {
            // For a multi-head serial, the predicate rejects segments shown as [CAM TIME] or [CAM
            // DATE]. For any other serial it accepts every segment.
            var fileNameBuilder = new FileNameBuildingService(s =>
                !camera.CameraSerial.IsMultiHead() ||
                (s.DisplayName != "[CAM TIME]" && s.DisplayName != "[CAM DATE]"))
            {ExampleFileNameExtension = ".IIQ"};
            
            // Fills the new builder from the stored XML. If nothing is stored yet, the stored XML
            // is DefaultFilenameTemplate.
            FileNameBuilderSerializer.Deserialize(pref, fileNameBuilder);

            return fileNameBuilder;
        }

        public static Func<ICaptureImageProperties, string> FileNameServiceToFilenameTemplate(IFileNameBuildingService<ICaptureImageProperties> service, ICameraPropertyProvider a)
        {
            // Hands the camera a delegate bound to the service instance.
            // FilenameTemplateToFileNameService relies on that binding to get the service back.
            return service.GetBuildingListAsString;
        }

        public static IFileNameBuildingService<ICaptureImageProperties> FilenameTemplateToFileNameService(Func<ICaptureImageProperties, string> prefixFunc, ICameraPropertyProvider a)
        {
            // Inverse of the method above. The delegate's Target is the service that
            // GetBuildingListAsString was bound to, so the cast returns that same instance. It
            // only works for delegates made that way.
            return (IFileNameBuildingService<ICaptureImageProperties>)prefixFunc.Target;
        }

        /// <summary>
        /// Two conversion chains meet here. The prefs string becomes a service through
        /// DeserializeFileNameService and goes back through SerializeFileNameService. The camera's
        /// FilenamePrefix function becomes a service through FilenameTemplateToFileNameService and
        /// goes back through FileNameServiceToFilenameTemplate.
        /// </summary>
        [PrefsProperty(
            "brameRen.Screens.File.FileViewModel.ProcessingFilenameTemplate",
            typeof(ICameraPropertyProvider),
            "FilenamePrefix",
            DefaultPreferenceValue = DefaultFilenameTemplate,
            ValueToCameraConverterType = typeof(FileViewModel),
            CameraToValueConverterProperty = nameof(FilenameTemplateToFileNameService),
            ValueToCameraConverterProperty = nameof(FileNameServiceToFilenameTemplate),
            PrefsToValueConverterType = typeof(FileViewModel),
            PrefsToValueConverterProperty = nameof(DeserializeFileNameService),
            ValueToPrefsConverterProperty = nameof(SerializeFileNameService)
        )]
        public PropertyProxy<IFileNameBuildingService<ICaptureImageProperties>> FileNameBuildingService { get; set; }

        #endregion // Camera Preferences

        #region Storage

        public WrappingCollection StorageList => _storageList ?? (_storageList = CreateStorageList());

        private WrappingCollection CreateStorageList()
        {
            // Each source string is wrapped in an ObjectViewModel<string> for display.
            var storageList = new WrappingCollection { FactoryMethod = o => new ObjectViewModel<string>(o as string) };
            // All four entries are added only when host storage is enabled. Otherwise the list
            // stays empty.
            if (PropertyProvider != null && PropertyProvider.CaptureSetupHostStorage.IsEnabled)
            {
                storageList.AddSource(new[] { Auto, Host, Local, Both });
            }

            return storageList;
        }

        public string SelectedStorage
        {
            get => _selectedStorage;
            set
            {
                // Set returns true only when the value really changes. Picking the current entry
                // again therefore writes nothing to the providers.
                if (Set(ref _selectedStorage, value))
                {
                    StorageListOnSelectionChanged();
                }
            }
        }
        #endregion // Storage

        #region Model Provider Overrides

        /// <summary>
        /// Runs the mapping before the null check, so a null provider also clears the storage list
        /// cache.
        /// </summary>
        protected override void OnProviderChanged()
        {
            base.OnProviderChanged();

            CameraStoragePropertiesChanged();

            if (PropertyProvider == null)
            {
                return;
            }

            // Recomputes the shown entry whenever the current mode of either storage collection
            // view moves, including moves made by StorageListOnSelectionChanged.
            WeakEventHandler.CurrentChanged(
                PropertyProvider.CaptureSetupHostStorage.CollectionView,
                this,
                (_, b, args) => b.CameraStoragePropertiesChanged());

            WeakEventHandler.CurrentChanged(
               PropertyProvider.CaptureSetupLocalStorage.CollectionView,
                this,
                (_, c, args) => c.CameraStoragePropertiesChanged());
        }

        /// <summary>
        /// Turns the host and local storage modes into one list entry. Checks run in order and the
        /// first match wins: host IfPresent/Enable with local Disable gives HOST; local
        /// IfPresent/Enable with host Disable gives LOCAL; both Enable gives BOTH. Anything
        /// else, including either side not IsEnabled or null, gives AUTO.
        /// </summary>
        private void CameraStoragePropertiesChanged()
        {
            if (PropertyProvider != null)
            {
                var hostStorage = PropertyProvider.CaptureSetupHostStorage;
                var localStorage = PropertyProvider.CaptureSetupLocalStorage;

                if (hostStorage != null)
                {
                    if (hostStorage.IsEnabled)
                    {
                        // Enable/Enable fails this branch and the next one because neither side is
                        // Disable. It only reaches BOTH in the third check, so that check has
                        // to stay after these two.
                        if (hostStorage.IsCurrentEquals(StorageMode.IfPresent) || hostStorage.IsCurrentEquals(StorageMode.Enable))
                        {
                            if (localStorage != null && localStorage.IsEnabled)
                            {
                                if (localStorage.IsCurrentEquals(StorageMode.Disable))
                                {
                                    ShowStorageFromProvider(Host);
                                    return;
                                }
                            }
                        }
                    }
                }

                if (localStorage != null)
                {
                    if (localStorage.IsEnabled)
                    {
                        if (localStorage.IsCurrentEquals(StorageMode.IfPresent) || localStorage.IsCurrentEquals(StorageMode.Enable))
                        {
                            if (hostStorage != null && hostStorage.IsEnabled)
                            {
                                if (hostStorage.IsCurrentEquals(StorageMode.Disable))
                                {
                                    ShowStorageFromProvider(Local);
                                    return;
                                }
                            }
                        }
                    }

                    if (localStorage.IsEnabled)
                    {
                        if (localStorage.IsCurrentEquals(StorageMode.Enable))
                        {
                            if (hostStorage != null && hostStorage.IsEnabled)
                            {
                                if (hostStorage.IsCurrentEquals(StorageMode.Enable))
                                {
                                    ShowStorageFromProvider(Both);
                                    return;
                                }
                            }
                        }
                    }
                }

                ShowStorageFromProvider(Auto);
            }
            else
            {
                // With no provider there is nothing to map, so the list is dropped and rebuilt
                // lazily on the next StorageList read.
                _storageList = null;
            }
        }

        /// <summary>
        /// Shows the entry read from the providers without writing it back to them.
        /// </summary>
        private void ShowStorageFromProvider(string value)
        {
            // Sets the field directly instead of going through the SelectedStorage setter. The
            // setter would call StorageListOnSelectionChanged and rewrite the modes. For example,
            // host Enable with local Disable reads as HOST but would be rewritten as host
            // IfPresent with local Disable.
            _selectedStorage = value;
            NotifyOfPropertyChange(() => SelectedStorage);
        }

        #endregion // Model Provider Overrides

        #region Storage Mode Property

        /// <summary>
        /// Inverse of CameraStoragePropertiesChanged. Each choice written here maps back to the
        /// same entry, for example HOST sets host IfPresent and local Disable, which reads back as
        /// HOST. Nothing is written unless both storages are enabled.
        /// </summary>
        private void StorageListOnSelectionChanged()
        {
            var hostStorage = PropertyProvider?.CaptureSetupHostStorage;
            var localStorage = PropertyProvider?.CaptureSetupLocalStorage;

            // Either storage being null stops the write.
            if (hostStorage == null || localStorage == null)
                return;

            // An empty selection also stops the write.
            if (string.IsNullOrEmpty(SelectedStorage))
                return;

            if (hostStorage.IsEnabled && localStorage.IsEnabled)
            {
                if (SelectedStorage.Equals(Host))
                {
                    hostStorage.MoveCurrentTo(StorageMode.IfPresent);
                    localStorage.MoveCurrentTo(StorageMode.Disable);
                    return;
                }

                if (SelectedStorage.Equals(Local))
                {
                    hostStorage.MoveCurrentTo(StorageMode.Disable);
                    localStorage.MoveCurrentTo(StorageMode.IfPresent);
                    return;
                }

                if (SelectedStorage.Equals(Both))
                {
                    hostStorage.MoveCurrentTo(StorageMode.Enable);
                    localStorage.MoveCurrentTo(StorageMode.Enable);
                    return;
                }

                // AUTO writes IfPresent to both sides. That pair matches none of the HOST, LOCAL
                // or BOTH checks, so it reads back as AUTO. A string that is none of the four
                // constants writes nothing.
                if (SelectedStorage.Equals(Auto))
                {
                    hostStorage.MoveCurrentTo(StorageMode.IfPresent);
                    localStorage.MoveCurrentTo(StorageMode.IfPresent);
                }
            }
        }

        #endregion // Storage Mode Property

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // The builder screen is activated after this screen. Reading FileNameBuildingOptions
            // here creates it from the current service if needed.
            await ScreenExtensions.TryActivateAsync(FileNameBuildingOptions);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Shutdown runs in the reverse order: the builder screen is deactivated before this
            // screen.
            await ScreenExtensions.TryDeactivateAsync(FileNameBuildingOptions, close);
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        public override string DisplayName => "FILE";

        public string CameraDescription
        {
            // Reads the description from the settings entry for this camera's serial, defaulting
            // to "". With no provider it returns "" without touching settings.
            get => PropertyProvider != null
                ? brameRen.Properties.Settings.Default.Cameras[PropertyProvider.CameraSerial][
                    "brameRen.Screens.File.FileViewModel.CameraDescription",
                    ""]
                : "";
            set
            {
                // Any failure while writing, including a missing provider, is logged and
                // swallowed. A null value is logged as "NULL".
                try
                {
                    brameRen.Properties.Settings.Default.Cameras[PropertyProvider.CameraSerial][
                        "brameRen.Screens.File.FileViewModel.CameraDescription"] = value;
                }
                catch (Exception ex)
                {
                    Log.LogLine(Log.TraceLevel.Error, 0, "Failed to set camera description to " + (value ?? "NULL"));
                    Log.LogException(Log.TraceLevel.Error, 0, ex, "Exception: ");
                }
            }
        }

        /// <summary>
        /// Built once from the service value held at first read. Later changes to
        /// FileNameBuildingService.Value are not picked up until ContextChanged clears the cache.
        /// </summary>
        public FileNameBuilderViewModel FileNameBuildingOptions => _fileNameBuildingOptions ?? (_fileNameBuildingOptions = new FileNameBuilderViewModel(FileNameBuildingService.Value));

        public IObjectViewModel<PropertyProxy<string>> MasterImageFolderSelector
        {
            get
            {
                // PrefValue is the same proxy that the selector edits, so the dialog opens in the
                // current master folder when that folder exists.
                return _masterImageSaveFolderSelector ?? (_masterImageSaveFolderSelector =
                    new PathSelectorViewModel(
                        CaptureDirectory,
                        true,
                        "Folder to save captured images to",
                        _ =>
                        {
                            // An empty path throws. PathSelectorViewModel.ValidatePath turns the
                            // exception message into an error on Path instead of letting it
                            // escape.
                            if (string.IsNullOrEmpty(_))
                            {
                                throw new Exception("Capture folder can't be empty.");
                            }
                        }) {PrefValue = CaptureDirectory});
            }
        }

        public IObjectViewModel<PropertyProxy<string>> SlaveImageFolderSelector
        {
            get
            {
                // Slave counterpart of MasterImageFolderSelector, with the same empty-path check
                // and the same shared proxy for the dialog's starting folder.
                return _slaveImageSaveFolderSelector ?? (_slaveImageSaveFolderSelector =
                    new PathSelectorViewModel(
                        CaptureDirectorySlave,
                        true,
                        "Folder to save captured images to",
                        _ =>
                        {
                            if (string.IsNullOrEmpty(_))
                            {
                                throw new Exception("Capture folder can't be empty.");
                            }
                        }) {PrefValue = CaptureDirectorySlave});
            }
        }

        /// <summary>
        /// Fixed in the constructor from the provider's camera type. It does not follow later
        /// provider changes.
        /// </summary>
        public bool IsSlavePathVisible { get; }

        public static string DefaultCaptureDirectory
        {
            get
            {
                try
                {
                    // GetFullPath throws when the setting is missing or empty. Every exception
                    // falls back to an Images folder under the default images path.
                    return Path.GetFullPath(ConfigurationManager.AppSettings["DefaultCaptureDirectory"]);
                }
                catch (Exception)
                {
                    return Path.Combine(CaptureCoreSettings.DefaultImagesPath, "Images");
                }
            }
        }

        /// <summary>
        /// Drops the current builder screen so the next read builds one for the new context.
        /// </summary>
        public void ContextChanged(object context)
        {
            if (_fileNameBuildingOptions != null)
            {
                // Deactivation is started but not awaited, and the cache is cleared right after.
                ScreenExtensions.TryDeactivateAsync(_fileNameBuildingOptions, true);
            }

            _fileNameBuildingOptions = null;

            NotifyOfPropertyChange(() => FileNameBuildingOptions);

            // Activates a builder only if something re-created it through the lazy getter in
            // response to the notification above.
            if (_fileNameBuildingOptions != null)
            {
                ScreenExtensions.TryActivateAsync(_fileNameBuildingOptions);
            }
        }
    }

    [CamerasContainer(typeof(brameRen.Properties.Settings), "Default.Cameras")]
    public class FmcViewModel : CameraPreferencesVmBase<FmcViewModel, ICameraPropertyProvider>
    {
        public FmcViewModel() : base()
        {
        }
        public FmcViewModel(ICameraPropertyProvider model) : this()
        {
            PropertyProvider = model;
        }

        public override string DisplayName => "FMC";

        /// <summary>
        /// Reading this requires PropertyProvider to be set. The parameterless constructor leaves
        /// it unset.
        /// </summary>
        public override bool IsEnabled => PropertyProvider.FmcMode.IsAvailable;
    }

    [CamerasContainer(typeof(brameRen.Properties.Settings), "Default.Cameras")]
    public class GpsViewModel : CameraPreferencesVmBase<GpsViewModel, ICameraPropertyProvider>
    {
        public GpsViewModel(ICameraPropertyProvider model) : base()
        {
            PropertyProvider = model;
        }

        /// <summary>
        /// Stored as text, with "False" as the default before conversion to bool.
        /// </summary>
        [PrefsProperty(
            "brameRen.Screens.Settings.ViewModels.FmcViewModel.UseWeekSecGpsTimeFormat",
            typeof(ICameraPropertyProvider),
            nameof(ICameraPropertyProvider.UseWeekSecGpsTimeFormat),
            DefaultPreferenceValue = "False")]
        public PropertyProxy<bool> UseWeekSecGpsTimeFormat { get; private set; }

        public override string DisplayName => "GPS";
    }

    public class PathSelectorViewModel : ObjectViewModel<PropertyProxy<string>>
    {
        /// <summary>
        /// Optional check. It signals an invalid path by throwing, and ValidatePath uses the
        /// exception message as the error text.
        /// </summary>
        private readonly Action<string> _checkPathAction;
        private ICommand _choosePathCommand;
        private readonly bool _isFolderSelector;
        private readonly string _title;

        public PathSelectorViewModel(
            PropertyProxy<string> path,
            bool isFolderSelector,
            string title,
            Action<string> checkPathAction = null)
            : base(path)
        {
            _isFolderSelector = isFolderSelector;
            _title = title;
            _checkPathAction = checkPathAction;

            // External writes to the proxy refresh Path and run validation. The weak subscription
            // does not keep this selector alive through the proxy.
            WeakEventHandler.PropertyChanged(
                path,
                this,
                (proxy, vm, args) =>
                {
                    if (args.PropertyName != "Value") return;
                    vm.NotifyOfPropertyChange(() => vm.Path);
                    vm.ValidatePath();
                });

            // Runs the same refresh and validation once for the initial value, so an empty
            // starting path is flagged immediately.
            OnPathChanged(path, this, new PropertyChangedEventArgs("Value"));
        }

        #region Path Property

        public string Path
        {
            get => Model.Value;
            set
            {
                // An unchanged value returns early: no write, no notification, no validation.
                if (value == Model.Value) return;

                Model.Value = value;
                NotifyOfPropertyChange(() => Path);
                ValidatePath();
            }
        }

        private static void OnPathChanged(PropertyProxy<string> proxy, PathSelectorViewModel vm, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != "Value") return;
            vm.NotifyOfPropertyChange(() => vm.Path);
            vm.ValidatePath();
        }

        private void ValidatePath()
        {
            try
            {
                // Clears the error when the check passes or is absent. Any exception replaces it
                // with that exception's message.
                _checkPathAction?.Invoke(Path);
                ClearErrorFromProperty(() => Path);
            }
            catch (Exception ex)
            {
                AddErrorForProperty(() => Path, ex.Message);
            }
        }

        #endregion // Path Property

        #region ChoosePath Command

        /// <summary>
        /// Used only by ChoosePath, to pick the dialog's starting folder and to receive the chosen
        /// path.
        /// </summary>
        public PropertyProxy<string> PrefValue { get; set; }
        public CommonFileDialogFilter FileFilter { get; set; }

        public ICommand ChoosePathCommand
        {
            // The command passes its parameter as the view model, and ChoosePath reads every
            // setting from that parameter.
            get { return _choosePathCommand ?? (_choosePathCommand = new ActionCommand<PathSelectorViewModel>(ChoosePath)); }
        }

        private void ChoosePath(PathSelectorViewModel vm)
        {
            var dialog = new CommonOpenFileDialog
            {
                Title = vm._title,
                IsFolderPicker = vm._isFolderSelector,
                EnsurePathExists = true,
                EnsureValidNames = true,
            };
            if (vm.PrefValue != null)
            {
                // A folder picker starts in PrefValue when that directory exists. A file picker
                // starts in the directory of PrefValue when that file exists. Otherwise the
                // dialog's own default is used.
                if (vm._isFolderSelector && Directory.Exists(vm.PrefValue.Value))
                {
                    dialog.InitialDirectory = vm.PrefValue.Value;
                    dialog.RestoreDirectory = true;
                }
                if (!vm._isFolderSelector && File.Exists(vm.PrefValue.Value))
                {
                    dialog.InitialDirectory = System.IO.Path.GetDirectoryName(vm.PrefValue.Value);
                    dialog.RestoreDirectory = true;
                }
            }
            if (vm.FileFilter != null)
            {
                dialog.Filters.Add(FileFilter);
            }

            // The dialog is owned by the application's main window. Cancelling leaves both proxies
            // unchanged.
            if (dialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Ok)
            {
                // Writing the model triggers the weak handler from the constructor, which
                // refreshes and validates Path. PrefValue receives the same path; in FileViewModel
                // it is the same proxy.
                vm.Model.Value = dialog.FileName;
                if (vm.PrefValue != null)
                {
                    vm.PrefValue.Value = dialog.FileName;
                }
            }
        }

        #endregion // ChoosePath Command
    }
}
