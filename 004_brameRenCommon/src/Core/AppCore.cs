using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Contracts;
using brameRen.Common.Helpers;
using brameRen.Common.ImageCore;
using brameRen.Common.iXControl;
using brameRen.Common.Model;
using brameRen.Common.Multimedia;
using brameRen.Common.Preferences;
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.Model.Contracts;
using LogoFX.Core;
using Newtonsoft.Json;
using GARTARO.C1.Common;
using GARTARO.C1.Framework;
using P1.COPE.Core;
using brameRen.WebProtocol;
using P1.FourBand;
using brameRen.Web;
using Newtonsoft.Json.Serialization;
using static GARTARO.C1.Framework.Log;
using IxFlightProtocol = brameRen.WebProtocol.IxFlightProtocol;
using Size = System.Windows.Size;
using Timer = brameRen.Common.Multimedia.Timer;


namespace brameRen.Common.Core
{
	public class AppCore : PropertyChangedBase, IAppCore, IHardwareController, IWebServerHolder
	{
		#region IWebServerHolder
		#region UseWebServer Property

		private bool _useWebServer;
		public bool UseWebServer
		{
			get { return _useWebServer; }
			set
			{
				if (value == _useWebServer)
					return;

				_useWebServer = value;
				StopAndOptionallyStartWebServer();
				NotifyOfPropertyChange(nameof(UseWebServer));
			}
		}

		#endregion

		#region WebServerStatus Property

		private string _webServerStatus = "Not running.";
		public string WebServerStatus
		{
			get { return _webServerStatus; }
			private set
			{
				if (value == _webServerStatus)
					return;

				_webServerStatus = value;
				NotifyOfPropertyChange(nameof(WebServerStatus));
			}
		}

		#endregion

		#region WebServerIp Property

		private string _webServerIp;
		public string WebServerIp
		{
			get { return _webServerIp; }
			set
			{
				if (value == _webServerIp)
					return;

				_webServerIp = value;
				StopAndOptionallyStartWebServer();
				NotifyOfPropertyChange(nameof(WebServerIp));
			}
		}

		#endregion

		#region WebServerPort Property

		private ushort _webServerPort;
		public ushort WebServerPort
		{
			get { return _webServerPort; }
			set
			{
				if (value == _webServerPort)
					return;

				_webServerPort = value;
				StopAndOptionallyStartWebServer();
				NotifyOfPropertyChange(nameof(WebServerPort));
			}
		}

		#endregion

		private WebServer _webServer;
		private readonly IDictionary<string, IWebProtocol> _webClients = new Dictionary<string, IWebProtocol>(5);
		private void StopAndOptionallyStartWebServer()
		{
			if (_webServer != null)
			{
				_webServer.ClientDisconnected -= OnWebClientDisconnected;
				_webServer.ClientConnected -= OnWebClientConnected;
				lock (_webClients)
				{
					_webClients.Clear();
				}
				IxFlightClient = null;

				_webServer.Dispose();
				WebServerStatus = "Not running.";
			}

			if (UseWebServer && !string.IsNullOrEmpty(WebServerIp) && WebServerPort != 0)
			{
				_webServer = new WebServer(
					WebServerIp,
					WebServerPort,
					(level, s, ex) =>
					{
						s = $"WS: {s}";
						if (ex != null)
							Log.LogException(level == LogLevel.Debug ? TraceLevel.Debug : TraceLevel.Exception, TraceTag.Application, ex, s);
						else
							Log.LogLine(level == LogLevel.Debug ? TraceLevel.Debug : TraceLevel.Exception, TraceTag.Application, s);
					});

				WebServerStatus = "No connections.";

				_webServer.ClientConnected += OnWebClientConnected;
				_webServer.ClientDisconnected += OnWebClientDisconnected;
			}
			else
				_webServer = null;
		}

		private void OnWebClientConnected(object sender, WebServer.OnClientEventArgs e)
		{
			try
			{
				var protocol = e.Protocol;
				if (protocol.Name == "IXFlight")
					OnIxFlightClientConnected(protocol);
				else
				{
					Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR: unknown web-client connected. Protocol {protocol.Name}");
					return;
				}

				lock (_webClients)
				{
					_webClients[protocol.Name] = protocol;
					WebServerStatus = $"{_webClients.Count} connection(s).";
				}
			}
			catch (ProtocolException protocolException)
			{
				Log.LogException(TraceLevel.Exception, TraceTag.Application, protocolException, $"Failed to subscribe for web protocol {e.Protocol.Name} messages.");
			}
		}

		#endregion

		#region IxFlight interface

		#region IxFlight object

		private IxFlightProtocol.FlightDeviationSetup _flightDeviationSetup;
		public IxFlightProtocol.FlightDeviationSetup FlightDeviationSetup
		{
			get { return _flightDeviationSetup; }
			private set
			{
				if (value.Equals(_flightDeviationSetup))
					return;

				_flightDeviationSetup = value;
				NotifyOfPropertyChange(nameof(FlightDeviationSetup));
			}
		}

		#endregion

		private IWebProtocol _ixFlightClient;
		public IWebProtocol IxFlightClient
		{
			get { return _ixFlightClient; }
			private set { Set(ref _ixFlightClient, value); }
		}

		private void OnIxFlightClientConnected(IWebProtocol client)
		{
			client.RegisterForMessage<AppCore, IxFlightProtocol.TakenImageData>(this, (pThis, data) =>
			{
				var cameraData = new TakenImageData
				{
					GpsEventId = data.GpsEventId,
					LineNumber = data.LineNumber,
					NumberInLine = data.NumberInLine,
					UtcMicroSeconds = data.UtcMicroSeconds
				};
				// For each camera -> add the plan
				pThis.Cameras.ForEach(c =>
				{
					c.AddFlightPlanData(cameraData);
				});
			});
			client.RegisterForMessage<AppCore, IxFlightProtocol.ProtocolError>(this, (pThis, data) => Log.LogLine(TraceLevel.Debug, TraceTag.Application,
				$"IXFlight protocol error: code {data.Code}, message type {data.MessageType}, message ID {data.Id}."));
			client.RegisterForMessage<AppCore, IxFlightProtocol.GpsDateTimeSetup>(this, (pThis, data) =>
			{
				Utils.DateTimeExtensions.UpdateGpsDateTime(data);
				Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"Update GPS date through IXFlight protocol to {Utils.DateTimeExtensions.GpsDate}. Leap seconds {Utils.DateTimeExtensions.GpsLeapSeconds}.");
			});

			IxFlightClient = client;
		}

		private void OnWebClientDisconnected(object sender, WebServer.OnClientEventArgs e)
		{
			var protocol = e.Protocol;
			if (protocol.Name == "IXFlight")
				IxFlightClient = null;
			else
			{
				Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR: unknown web-client connected. Protocol {protocol.Name}");
				return;
			}

			lock (_webClients)
			{
				_webClients.Remove(protocol.Name);
				WebServerStatus = $"{_webClients.Count} connection(s).";
			}
		}

		// Message to the IxFlight clients
		private void OnCameraEvent(IXCamera sender, CameraEventArgs e)
		{
			if (e.Reason != CameraEventArgs.EventType.ImageTaken)
				return;

			var data = new IxFlightProtocol.SavedImageData
			{
				ImageName = e.ImgData.Name,
				GpsEventId = e.ImgData.Properties.GpsId,
				UtcMicroSeconds = Utils.DateTimeExtensions.ToUnixMicroseconds(e.ImgData.Properties.GpsDateTime),
				Longitude = e.ImgData.Properties.Longitude.ToDouble(),
				Latitude = e.ImgData.Properties.Latitude.ToDouble()
			};
			lock (_webClients)
			{
				// Send to each client the filename
				_webClients.Where(p => p.Key == "IXFlight").ForEach(p => p.Value.Send(data));
			}
		}

		#endregion

		#region SavingStatus Property

		private SavingStatusInfo _savingStatus;
		public SavingStatusInfo SavingStatus
		{
			get { return _savingStatus; }
			private set
			{
				if (_savingStatus.Equals(value))
					return;

				OnSavingStatusChanging(_savingStatus, value);
				_savingStatus = value;

				NotifyOfPropertyChange(nameof(SavingStatus));
			}
		}
		private void OnSavingStatusChanging(SavingStatusInfo oldInfo, SavingStatusInfo newInfo)
		{
			if (oldInfo.Rate != newInfo.Rate)
				_dataService.Cameras.Cast<IXCameraInternal>().ForEach(c => c.NotifyOnLowResources(newInfo.Rate == SavingToCaptureRate.Critical));
		}

		#endregion

		#region CaptureMode Property
		private CameraCaptureMode _captureMode;
		public CameraCaptureMode CaptureMode
		{
			get { return _captureMode; }
			set
			{
				if (value == _captureMode)
					return;

				if (!IsCaptureModeEnabled)
					throw new AccessViolationException("CaptureMode property is read-only.");

				_captureMode = value;
				NotifyOfPropertyChange(() => CaptureMode);

				InvalidateTimerRunningAccordingToMode();
			}
		}

		public bool IsCaptureModeEnabled { get { return true; } }

		#endregion

		#region AutoCaptureTimer Property

		private List<IComponent> _autoCaptureTimer;
		private List<IComponent> AutoCaptureTimer
		{
			get { return _autoCaptureTimer; }
			set
			{
				if (Equals(value, _autoCaptureTimer))
					return;

				_autoCaptureTimer?.ForEach(timer => timer.Dispose());

				_autoCaptureTimer = value;
				NotifyOfPropertyChange("AutoCaptureTimer");

			}
		}

		#region CaptureTimerError Event

		public event brameRen.Utils.GenericEvent<IAppCore, CaptureTimerErrorEventArgs>.Handler CaptureTimerError;

		private void NotifyOfCaptureTimerError(CaptureTimerErrorEventArgs args)
		{
			CaptureTimerError?.Invoke(this, args);
		}

		#endregion

		#region IsLineDeviationVisible Property
		private bool _isLineDeviationVisible;
		public bool IsLineDeviationVisible
		{
			get { return _isLineDeviationVisible; }
			set { Set(ref _isLineDeviationVisible, value); }
		}

		#endregion

		public void OnApplicationExit()
		{
			_webServer?.Dispose();
		}

		private void EndTimer()
		{
			AutoCaptureTimer = null;
		}

		private void InvalidateTimerRunningAccordingToMode()
		{
			if (CaptureMode == CameraCaptureMode.Fms)
				IsTimerRunning = false;
		}

		#endregion

		#region Ctor

		private readonly IDataService _dataService;
		private readonly Assembly _screensAssembly;
		private readonly string _batchRequestQueuePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "brameRen", "BatchProcessor", "RequestQueue.txt");
		private readonly ActionBlock<Action> _totalCalculations = new ActionBlock<Action>(action => action());
		private readonly Dictionary<string, IDisposable> _cameraPrefsCache = new Dictionary<string, IDisposable>(10);

		public AppCore(Assembly screensAssembly, IDataService dataService)
		{
			_dataService = dataService;

			_traceLevels = new CollectionPresenter<TraceLevel>(Enum.GetValues(typeof(TraceLevel)).OfType<TraceLevel>(), level => level.ToString());
			_traceLevels.NativeView.MoveCurrentTo(TraceLevel.Debug);
			InitTraceLog();

			// ReSharper disable once AssignNullToNotNullAttribute
			TraceLevels.CurrentChanged += (sender, args) =>
			{
				SetTraceLevel(_traceLevels.CurrentItem());
			};

			_focusDistanceUnits =
				new CollectionPresenter<FocusDistanceUnits>(
					Enum.GetValues(typeof(FocusDistanceUnits)).OfType<FocusDistanceUnits>(),
					u => u == brameRen.Common.Contracts.FocusDistanceUnits.Steps ? "Motor Steps" : u.ToString());

			ImageCoreProcessor.Factory.Initialize();
			// ReSharper disable once AssignNullToNotNullAttribute
			COSEnvironment.Initialize(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
				Path.Combine(CaptureCoreSettings.ApplicationLogsFolder, "ModelCore.log"));

			SavingStatus = new SavingStatusInfo(SavingToCaptureRate.Normal, 0);

			CaptureMode = CameraCaptureMode.Fms;

			ProcessResipes = new BindingList<IProcessingRecipe> { ProcessingRecipe.NoRecipe };
			OfflineCameras = new BindableCollection<ICameraPropertyProvider>();

			_screensAssembly = screensAssembly;

			// ReSharper disable once AssignNullToNotNullAttribute
			_dataService.CamerasNotification.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs args)
			{
				args.NewItems?.Cast<IXCamera>().ForEach(cam =>
				{
					cam.PropertyChanged += CameraOnPropertyChanged;
					CameraOnPropertyDataChanged(cam, new PropertyDataChangedEventArgs<decimal>(nameof(IXCamera.PendingImageCount), 0, cam.PendingImageCount));
					cam.PropertyDataChanged += CameraOnPropertyDataChanged;

					var existingPref = OfflineCameras.FirstOrDefault(cam1 => cam1.CameraSerial == cam.CameraSerial);
					if (existingPref != null)
						OfflineCameras.Remove(existingPref);
				});
				args.OldItems?.Cast<IXCamera>().ForEach(cam =>
				{
					cam.PropertyChanged -= CameraOnPropertyChanged;
					cam.PropertyDataChanged -= CameraOnPropertyDataChanged;
					CameraOnPropertyDataChanged(cam, new PropertyDataChangedEventArgs<decimal>(nameof(IXCamera.PendingImageCount), cam.PendingImageCount, 0));

					var existingPref = OfflineCameras.FirstOrDefault(cam1 => cam1.CameraSerial == cam.CameraSerial);
					if (existingPref == null)
						OfflineCameras.Add(new PrefsCamera(cam.CameraSerial) { Recipes = ProcessResipes });
				});

				CalculateIsLiveViewEnabled();
				CalculateIsLiveViewAvailable();
				CalculateIsAnyCameraCanTakeBlackReference();
			};

			InitIoControl();

			List<string> serilas = new List<string>(10);
			AppPreferences.ParseCameraPerfsAttrForSerial(screensAssembly, s => {
				if (serilas.Contains(s) || SerialNumberAnalyzer.IsRecipeSerial(s))
					return;
				serilas.Add(s);
				OfflineCameras.Add(new PrefsCamera(s) { Recipes = ProcessResipes });
			});
			AppPreferences.ParseRecipePerfsAttrForSerial(screensAssembly, s =>
			{
				if (serilas.Contains(s))
					return;
				serilas.Add(s);
				var recipe = new ProcessingRecipe(s);
				using (AppPreferences.SetPropertiesFromPrefes(screensAssembly, recipe))
				{
				}
				ProcessResipes.Add(recipe);
			});
			InitCaptureCore();

			using (AppPreferences.SetPropertiesFromPrefes(screensAssembly, this))
			{
			}
			using (AppPreferences.SetPropertiesFromPrefes(screensAssembly, BatchProcessor.Instance))
			{
			}
		}

		#region CameraOnPropertyDataChanged

		private void CameraOnPropertyDataChanged(object sender, PropertyDataChangedEventArgs<decimal> propertyChangedEventArgs)
		{
			if (propertyChangedEventArgs.PropertyName.Equals(nameof(IXCamera.SavedImageCount)))
			{
				_totalCalculations.Post(() =>
				{
					TotalCapturesSavedCount += propertyChangedEventArgs.NewValue - propertyChangedEventArgs.OldValue;
					// ReSharper disable once MergeConditionalExpression
					if (TotalPendingImageCount == 0 && TotalCapturesTakenCount == TotalCapturesSavedCount + TotalCapturesFailedCount &&
							BatchProcessorPauser != null)
						BatchProcessorPauser = null;

					CheckSavingToCaptureRatio();
				});
			}
			else if (propertyChangedEventArgs.PropertyName.Equals(nameof(IXCamera.TakenImageCount)))
			{
				_totalCalculations.Post(() =>
				{
					TotalCapturesTakenCount += propertyChangedEventArgs.NewValue - propertyChangedEventArgs.OldValue;
					if (TotalCapturesTakenCount != TotalCapturesSavedCount + TotalCapturesFailedCount && BatchProcessorPauser == null)
						BatchProcessorPauser = BatchProcessor.Instance.Pause("CameraOnPropertyDataChanged");

					CheckSavingToCaptureRatio();
				});
			}
			else if (propertyChangedEventArgs.PropertyName.Equals(nameof(IXCamera.PendingImageCount)))
			{
				_totalCalculations.Post(() =>
				{
					TotalPendingImageCount += propertyChangedEventArgs.NewValue - propertyChangedEventArgs.OldValue;
					if (TotalPendingImageCount > 0 && BatchProcessorPauser == null)
						BatchProcessorPauser = BatchProcessor.Instance.Pause("CameraOnPropertyDataChanged");
				});
			}
			else if (propertyChangedEventArgs.PropertyName.Equals(nameof(IXCamera.FailedImageCount)))
			{
				_totalCalculations.Post(() =>
				{
					decimal diff = propertyChangedEventArgs.NewValue - propertyChangedEventArgs.OldValue;
					TotalCapturesFailedCount += diff;
					if (diff != 0)
						IsTimerRunning = false;
					// ReSharper disable once MergeConditionalExpression
					if (TotalPendingImageCount == 0 && TotalCapturesTakenCount == TotalCapturesSavedCount + TotalCapturesFailedCount &&
							BatchProcessorPauser != null)
						BatchProcessorPauser = null;
				});
			}
		}
		#endregion
		#region CheckSavingToCaptureRatio

		private int DefaultSavingToCaptureRateCritical => _defaultSavingToCaptureRateCritical ?? (_defaultSavingToCaptureRateCritical = int.TryParse(ConfigurationManager.AppSettings["DefaultSavingToCaptureRateCritical"], out var i) ? i : 100).Value;
		private int? _defaultSavingToCaptureRateCritical;

		private int DefaultSavingToCaptureRateSlow => _defaultSavingToCaptureRateSlow ?? (_defaultSavingToCaptureRateSlow = int.TryParse(ConfigurationManager.AppSettings["DefaultSavingToCaptureRateSlow"], out var i) ? i : 20).Value;
		private int? _defaultSavingToCaptureRateSlow;

		private int DefaultSavingToCaptureRateDelayed => _defaultSavingToCaptureRateDelayed ?? (_defaultSavingToCaptureRateDelayed = int.TryParse(ConfigurationManager.AppSettings["DefaultSavingToCaptureRateDelayed"], out var i) ? i : 5).Value;
		private int? _defaultSavingToCaptureRateDelayed;

		private void CheckSavingToCaptureRatio()
		{
			// ReSharper disable once PossibleLossOfFraction
			decimal value = (TotalCapturesTakenCount - (TotalCapturesSavedCount + TotalCapturesFailedCount));
			int camNum = _dataService.Cameras.Count();

			if (value > DefaultSavingToCaptureRateCritical * camNum)
				SavingStatus = new SavingStatusInfo(SavingToCaptureRate.Critical, value);
			else if (value > DefaultSavingToCaptureRateSlow * camNum)
				SavingStatus = new SavingStatusInfo(SavingToCaptureRate.Slow, value);
			else if (value > DefaultSavingToCaptureRateDelayed * camNum)
				SavingStatus = new SavingStatusInfo(SavingToCaptureRate.Delayed, value);
			else
				SavingStatus = new SavingStatusInfo(SavingToCaptureRate.Normal, value);
		}
		#endregion

		private void CameraOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (propertyChangedEventArgs.PropertyName.Equals(nameof(IXCamera.IsLiveViewEnabled)))
			{
				CalculateIsLiveViewEnabled();
			}
			if (propertyChangedEventArgs.PropertyName.Equals(nameof(IXCamera.CanTakeBlackReference)))
			{
				CalculateIsAnyCameraCanTakeBlackReference();
			}
			if (propertyChangedEventArgs.PropertyName.Equals(nameof(IXCamera.IsLiveViewAvailable)))
			{
				CalculateIsLiveViewAvailable();
			}
		}

		private void InitTraceLog()
		{
			Directory.CreateDirectory(CaptureCoreSettings.ApplicationLogsFolder);

			_logFilePath = Path.Combine(CaptureCoreSettings.ApplicationLogsFolder, "brameRenLog.txt");

			TrimLog(_logFilePath);

			var versionInfo = AppVersionInfo.Instance;
			InitializeLogging(
				_logFilePath,
				versionInfo.AppName,
				$"{versionInfo.AppVersion} build {versionInfo.BuildNumber}, Image Core ver. 4 (release/CO/12.0.3), JR library ver. {PO4BandEnrty.GetLibraryVersion()}",
				Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
				_traceLevels.CurrentItem(),
				appendLog: true,
#if DEBUG
				isDebug: true
#else
					isDebug : false
#endif
			);
		}

		#endregion
		#region LogFilePath Property

		public string LogFilePath => _logFilePath;
		private string _logFilePath;

		#endregion

		#region CaptureCore Property

		public object CaptureCore
		{
			get { return _captureCore; }
			set
			{
				if (Equals(value, _captureCore))
					return;
				_captureCore = value as ICameraProvider;
				NotifyOfPropertyChange(() => CaptureCore);
			}
		}
		private ICameraProvider _captureCore;

		#endregion

		#region IsOpenCLEnabled Property

		public bool IsOpenCLEnabled
		{
			get { return _isOpenCLEnabled; }
			set
			{
				if (Equals(value, _isOpenCLEnabled))
					return;

				_isOpenCLEnabled = value;
				NotifyOfPropertyChange(() => IsOpenCLEnabled);	//update interface immediately

				ImageCoreProcessor.Factory.SetOpenCLEnable(value).ContinueWith(t =>
					{
						_isOpenCLEnabled = value && t.Result;
						RenderOptions.ProcessRenderMode = _isOpenCLEnabled ? RenderMode.Default : RenderMode.SoftwareOnly;

						NotifyOfPropertyChange(() => IsOpenCLEnabled);
					}, TaskScheduler.FromCurrentSynchronizationContext());
			}
		}
		private bool _isOpenCLEnabled;

		public bool IsOpenCLCalulating
		{
			get { return _isOpenClCalulating; }
			private set
			{
				if (value == _isOpenClCalulating)
					return;

				_isOpenClCalulating = value;
				NotifyOfPropertyChange(() => IsOpenCLCalulating);
			}
		}
		private bool _isOpenClCalulating;

		#endregion
		#region Cameras

		public IEnumerable<IXCamera> Cameras => _dataService.Cameras;

		#region OfflineCameras
		public BindableCollection<ICameraPropertyProvider> OfflineCameras
		{
			get { return _offlineCameras; }
			private set
			{
				if (Equals(value, _offlineCameras))
					return;
				_offlineCameras = value;

				NotifyOfPropertyChange("OfflineCameras");
			}
		}

		private BindableCollection<ICameraPropertyProvider> _offlineCameras;

		#endregion

		#endregion
		#region Recipes
		public BindingList<IProcessingRecipe> ProcessResipes
		{
			get { return _processResipes; }
			private set
			{
				if (Equals(value, _processResipes))
					return;
				_processResipes = value;

				NotifyOfPropertyChange(nameof(ProcessResipes));
			}
		}

		private BindingList<IProcessingRecipe> _processResipes;

		#endregion
		#region IsTimerRunning Property

		public bool IsTimerRunning
		{
			get { return AutoCaptureTimer != null; }
			set
			{
				if (value.Equals(IsTimerRunning))
					return;

				if (value)
					StartTimer();
				else
					EndTimer();

				NotifyOfPropertyChange(() => IsTimerRunning);
				NotifyOfPropertyChange(() => IsHardwareControlEnabled);
				NotifyOfPropertyChange(() => IsHardwarePowerControlEnabled);
			}
		}

		#endregion

		#region IHardwareController Hardware control settings
		#region IsHardwareControlEnabled
		private bool _isHardwareControlEnabled;
		public bool IsHardwareControlEnabled
		{
			get { return _isHardwareControlEnabled && !IsTimerRunning; }
			private set
			{
				if (value == _isHardwareControlEnabled)
					return;

				_isHardwareControlEnabled = value;
				NotifyOfPropertyChange(nameof(IsHardwareControlEnabled));
				NotifyOfPropertyChange(nameof(IsHardwarePowerControlEnabled));
				NotifyOfPropertyChange(nameof(UseHardwareControl));
			}
		}
		#endregion
		#region IsHardwarePowerControlEnabled
		private bool _isHardwarePowerControlEnabled;
		public bool IsHardwarePowerControlEnabled
		{
			get { return IsHardwareControlEnabled && _isHardwarePowerControlEnabled; }
			private set
			{
				if (value == _isHardwarePowerControlEnabled)
					return;
				_isHardwarePowerControlEnabled = value;
				NotifyOfPropertyChange(nameof(IsHardwarePowerControlEnabled));
			}
		}

		#endregion
		#region UseHardwareControl

		private bool _useControlHardware;

		public bool UseHardwareControl
		{
			get { return _useControlHardware && _isHardwareControlEnabled; }
			set
			{
				if (value == _useControlHardware)
					return;

				_useControlHardware = value;
				NotifyOfPropertyChange(nameof(UseHardwareControl));
			}
		}

		#endregion
		#region HardwareCaptureInterval

		private int _hardwareCaptureInterval;

		public int HardwareCaptureInterval
		{
			get { return _hardwareCaptureInterval; }
			set
			{
				if (value.Equals(_hardwareCaptureInterval))
					return;

				_hardwareCaptureInterval = value;
				NotifyOfPropertyChange(nameof(HardwareCaptureInterval));
			}
		}

		#endregion
		#region HardwareCaptureTimeout

		public int HardwareCaptureTimeout => _hardwareCaptureTimeout ?? (_hardwareCaptureTimeout = int.TryParse(ConfigurationManager.AppSettings["DefaultHardwareTriggerTimeout"], NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : 0).Value;
		private int? _hardwareCaptureTimeout;

		#endregion
		#region HardwareMepTimeout

		public int HardwareMepTimeout => _hardwareMepTimeout ?? (_hardwareMepTimeout = int.TryParse(ConfigurationManager.AppSettings["DefaultHardwareMepTimeout"], NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : 0).Value;
		private int? _hardwareMepTimeout;

		#endregion
		#region IsHardwareCameraPowerOn
		private bool _isHardwareCameraPowerOn;
		public bool IsHardwareCameraPowerOn
		{
			get { return _isHardwareCameraPowerOn; }
			set
			{
				if (!IsHardwarePowerControlEnabled || value == _isHardwareCameraPowerOn)
					return;
				var controller = Commutator.Instance.Controller;
				var ts = TaskScheduler.Current;
				if (value)
					controller.EnableCameraPower().ContinueWith(t =>
					{
						if (t.IsFaulted)
							Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR on checking of camera power line status. Message: {t.Exception?.InnerException?.Message}");
						(t.IsFaulted
							? Task.FromResult(false)
							: controller.CheckCameraPower()).ContinueWith(tt => {
								_isHardwareCameraPowerOn = tt.Result;
								NotifyOfPropertyChange(nameof(IsHardwareCameraPowerOn));
							}, ts);
					}).ConfigureAwait(false);
				else
					controller.DisableCameraPower().ContinueWith(t => {
						if (t.IsFaulted)
							Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR on checking of camera power line status. Message: {t.Exception?.InnerException?.Message}");
						(t.IsFaulted
							? Task.FromResult(false)
							: controller.CheckCameraPower()).ContinueWith(tt => {
								_isHardwareCameraPowerOn = tt.Result;
								NotifyOfPropertyChange(nameof(IsHardwareCameraPowerOn));
							}, ts);
					}).ConfigureAwait(false);				
			}
		}

		#endregion
		#region IsHardwareAccessoriesPowerOn
		private bool _isHardwareAccessoriesPowerOn;
		public bool IsHardwareAccessoriesPowerOn
		{
			get { return _isHardwareAccessoriesPowerOn; }
			set
			{
				if (!IsHardwarePowerControlEnabled || value == _isHardwareAccessoriesPowerOn)
					return;
				var controller = Commutator.Instance.Controller;
				var ts = TaskScheduler.Current;
				if (value)
					controller.EnableAccessoriesPower().ContinueWith(t => {
						if (t.IsFaulted)
							Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR on checking of accessory power line status. Message: {t.Exception?.InnerException?.Message}");
						(t.IsFaulted
							? Task.FromResult(false)
							: controller.CheckAccessoriesPower()).ContinueWith(tt => {
								_isHardwareAccessoriesPowerOn = tt.Result;
								NotifyOfPropertyChange(nameof(IsHardwareAccessoriesPowerOn));
							}, ts);
					}).ConfigureAwait(false);
				else
					controller.DisableAccessoriesPower().ContinueWith(t => {
						if (t.IsFaulted)
							Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR on checking of accessory power line status. Message: {t.Exception?.InnerException?.Message}");
						(t.IsFaulted
							? Task.FromResult(false)
							: controller.CheckAccessoriesPower()).ContinueWith(tt => {
								_isHardwareAccessoriesPowerOn = tt.Result;
								NotifyOfPropertyChange(nameof(IsHardwareAccessoriesPowerOn));
							}, ts);
					}).ConfigureAwait(false);
			}
		}

		#endregion
		#endregion
		#region FocusDistanceUnits Property

		private readonly CollectionPresenter<FocusDistanceUnits> _focusDistanceUnits;
		public ICollectionView FocusDistanceUnits => _focusDistanceUnits.PresentationView;

		#endregion

		#region TraceLevels Property


		public ICollectionView TraceLevels => _traceLevels.PresentationView;

		private readonly CollectionPresenter<TraceLevel> _traceLevels;

		#endregion

		#region TotalCapturesSavedCount Property

		public decimal TotalCapturesSavedCount
		{
			get { return _totalCapturesSavedCount; }
			private set
			{
				if (value == _totalCapturesSavedCount)
					return;
				_totalCapturesSavedCount = value;
				NotifyOfPropertyChange(nameof(TotalCapturesSavedCount));
			}
		}
		private decimal _totalCapturesSavedCount;

		#endregion
		#region TotalCapturesTakenCount Property

		public decimal TotalCapturesTakenCount
		{
			get { return _totalCapturesTakenCount; }
			private set
			{
				if (value == _totalCapturesTakenCount)
					return;
				_totalCapturesTakenCount = value;

				OnCaptureTakenChanged(_totalCapturesTakenCount, _dataService.Cameras);

				NotifyOfPropertyChange(nameof(TotalCapturesTakenCount));
			}
		}
		private decimal _totalCapturesTakenCount;

		#endregion
		#region TotalPendingImageCount Property

		public decimal TotalPendingImageCount
		{
			get { return _totalPendingImageCount; }
			private set
			{
				if (value.Equals(_totalPendingImageCount))
					return;
				_totalPendingImageCount = value;
				NotifyOfPropertyChange(nameof(TotalPendingImageCount));
			}
		}
		private decimal _totalPendingImageCount;
		#endregion
		#region TotalCapturesFailedCount Property

		public decimal TotalCapturesFailedCount
		{
			get { return _totalCapturesFailedCount; }
			private set
			{
				if (value == _totalCapturesFailedCount)
					return;
				_totalCapturesFailedCount = value;
				NotifyOfPropertyChange(nameof(TotalCapturesFailedCount));
			}
		}
		private decimal _totalCapturesFailedCount;

		#endregion
		#region IsLiveViewEnabled Property

		public bool IsLiveViewEnabled
		{
			get { return _isLiveViewEnabled; }
			private set
			{
				if (value.Equals(_isLiveViewEnabled))
					return;
				_isLiveViewEnabled = value;
				NotifyOfPropertyChange(nameof(IsLiveViewEnabled));
			}
		}
		private bool _isLiveViewEnabled;

		#endregion
		#region IsLiveViewAvailable Property

		public bool IsLiveViewAvailable
		{
			get { return _isLiveViewAvailable; }
			private set
			{
				if (value.Equals(_isLiveViewAvailable))
					return;
				_isLiveViewAvailable = value;
				NotifyOfPropertyChange(nameof(IsLiveViewAvailable));
			}
		}
		private bool _isLiveViewAvailable;

		#endregion
		#region BatchProcessorPauser Property

		private TaskCompletionSource<object> _batchProcessorPauser;
		private TaskCompletionSource<object> BatchProcessorPauser
		{
			get { return _batchProcessorPauser; }
			set
			{
				_batchProcessorPauser?.TrySetResult(null);
				_batchProcessorPauser = value;
			}
		}
		#endregion
		#region CameraCouplingService Property

		public ICameraCouplingService CameraCouplingService
		{
			get { return _cameraCouplingService; }
			set
			{
				if (Equals(value, _cameraCouplingService))
					return;
				_cameraCouplingService = value;

				NotifyOfPropertyChange("CameraCouplingService");
			}
		}

		private ICameraCouplingService _cameraCouplingService;

		#endregion

		#region CalculateIsLiveViewEnabled
		private void CalculateIsLiveViewEnabled()
		{
			IsLiveViewEnabled = Cameras.Where(cam => cam != null).Aggregate(false, (current, cam) => current || cam.IsLiveViewEnabled);
		}
		#endregion

		#region CalculateIsLiveViewAvailable
		private void CalculateIsLiveViewAvailable()
		{
			IsLiveViewAvailable = Cameras.Where(cam => cam != null).Aggregate(false, (current, cam) => current || cam.IsLiveViewAvailable);
		}
		#endregion

		#region CalculateIsAnyCameraCanTakeBlackReference
		private void CalculateIsAnyCameraCanTakeBlackReference()
		{
			IsAnyCameraCanTakeBlackReference = Cameras.Any(camera => camera != null && camera.CanTakeBlackReference);
		}
		#endregion
		private Task<bool> SetForceDarkHardwareValue(Boolean value, Action<CaptureTimerErrorEventArgs.Reason> errorNotification = null)
		{
			if (errorNotification == null)
				errorNotification = reason => NotifyOfCaptureTimerError(new CaptureTimerErrorEventArgs(reason));

			Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"Hardware trigger: set forced dark update line to {value}.");
			var controller = Commutator.Instance.Controller;
			var task = (value ? controller.EnableForcedBlackUpdate() : controller.DisableForcedBlackUpdate())
				.ContinueWith(t =>
			{
				if (t.IsFaulted)
				{
					Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR: failed to set forced dark update to {value} with error {t.Exception?.InnerException?.Message}");
					ForegroundActionBlock.InvokeAsync(() => errorNotification(CaptureTimerErrorEventArgs.Reason.HardwareError));
					return false;
				}
				if (!t.IsCanceled)
					Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"Hardware trigger: succeeded set forced dark update line to {value}.");
				return true;
			});
			task.ConfigureAwait(false);
			return task;
		}
		private Task TriggerHardwareCapture(TimeSpan timeout, Action<CaptureTimerErrorEventArgs.Reason> errorNotification = null)
		{
			// first we check system is ready
			if (errorNotification == null)
				errorNotification = reason => NotifyOfCaptureTimerError(new CaptureTimerErrorEventArgs(reason));
			var controller = Commutator.Instance.Controller;

			int timeoutValue = (int)(timeout + controller.MaxCommandExecutionTimeout()).TotalMilliseconds;

			var sysReady = 
				controller.CheckSystemReady(timeoutValue)
				.ContinueWith(t => {
					if (t.IsFaulted)
					{
						Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR on checking system ready line status. Message: {t.Exception?.InnerException?.Message}");
						return false;
					}
					else
						return t.Result;
				}).Result;

			if (!sysReady)
			{
				Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR: system not ready within hardware trigger timeout {timeoutValue} ms.");
				ForegroundActionBlock.InvokeAsync(() => errorNotification(CaptureTimerErrorEventArgs.Reason.HardwareSystemReadyTimeout));
				return Task.CompletedTask;
			}
			// read then the real exposure time for Black Shutter if exists
			var maxExposureTime = GetRealExposureTime();
			// trigger
			Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"Hardware trigger: triggering capture...");
			var taskTrigger = controller.TriggerCapture();
			taskTrigger.ConfigureAwait(false);
			var task = taskTrigger.ContinueWith(t =>
			{
				if (!t.IsFaulted)
					return;
				Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR on triggering capture. Message: {t.Exception?.InnerException?.Message}");
				ForegroundActionBlock.InvokeAsync(() => errorNotification(CaptureTimerErrorEventArgs.Reason.HardwareError));
			}).ContinueWith(t =>
			{
				if (taskTrigger.IsFaulted || taskTrigger.IsCanceled)
					return t;

				Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"Hardware trigger: triggering capture succeeded.");
				// Wait for MEP
				int meTime = (int)(1000 * maxExposureTime / 2 + 0.5);
				Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"Hardware trigger: waiting for MEP {meTime} ms.");

				return Task.Delay(meTime).ContinueWith(m =>
				{
					int mepTime = HardwareMepTimeout + (int)controller.MaxCommandExecutionTimeout().TotalMilliseconds;
					var resetResult = controller.CheckAndResetMepFlag(mepTime).ContinueWith(tt =>
					{
						if (tt.IsFaulted)
						{
							Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR on checking system ready line status. Message: {tt.Exception?.InnerException?.Message}");
							return false;
						}
						else
							return tt.Result;
					}).Result;
					if (!resetResult)
					{
						Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR no MEP within timeout {mepTime}  + {meTime} ms.");
						ForegroundActionBlock.InvokeAsync(() => errorNotification(CaptureTimerErrorEventArgs.Reason.HardwareMepTimeout));
					}
				});
			}).Unwrap();

			task.ConfigureAwait(false);
			return task;
		}

		private void CheckForLowPowerModeAndPerform(Action action, bool isTimerStart = false)
		{
			// if every camera is not available for LowPower mode, then perform action
			if (Cameras.All(camera => !camera.LowPowerMode.IsEnabled || 
				camera.LowPowerMode.IsEnabled && camera.LowPowerMode.CollectionView.CurrentItem.ToString().ToLower() == "disable"))
				action();
			else
			{
				Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"Hardware trigger: waking cameras...");
				Commutator.Instance.Controller.WakeCamera().ContinueWith(t =>
				{
					if (t.IsFaulted)
					{
						Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"ERROR on waking camera up. Message: {t.Exception?.InnerException?.Message}");
						ForegroundActionBlock.InvokeAsync(() =>
						{
							if (isTimerStart)
								IsTimerRunning = false;
							NotifyOfCaptureTimerError(new CaptureTimerErrorEventArgs(CaptureTimerErrorEventArgs.Reason.HardwareError));
						});
					}
					else
						Task.Delay(400).ContinueWith(_ => action()).ConfigureAwait(false);
				});
			}
		}
		private void StartTimer()
		{
			if (!UseHardwareControl)
				AutoCaptureTimer =
					_dataService.Cameras.Select(
						camera => CreateTimerForCamera(camera)).Cast<IComponent>().ToList();
			else
			{
				AutoCaptureTimer = new List<IComponent> { CreateHardwareTimer() };
			}
		}

		private Multimedia.Timer<LogoFX.Core.WeakReference<AppCore>> CreateHardwareTimer()
		{
			var timer = Timer.Create(LogoFX.Core.WeakReference<AppCore>.Create(this));
			timer.Mode = TimerMode.Periodic;
			timer.Period = HardwareCaptureInterval;
			PropertyChangedEventHandler onIntervalChanged = (o, eventArgs) =>
			{
				if (nameof(HardwareCaptureInterval) == eventArgs.PropertyName)
					StartTimer();
			};
			timer.Tick += (sender, args) =>
			{
				var core = sender.Context.Target;

				if (sender.IsRunning && core != null)
				{
					core.TriggerHardwareCapture(TimeSpan.FromMilliseconds(HardwareCaptureTimeout),
						reason =>
						{
							IsTimerRunning = false;
							NotifyOfCaptureTimerError(new CaptureTimerErrorEventArgs(reason));
						});
				}
			};
			timer.Stopped += (sender, args) =>
			{
				if (sender.Context.IsAlive)
					sender.Context.Target.PropertyChanged -= onIntervalChanged;
			};
			CheckForLowPowerModeAndPerform(delegate {
				Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"Hardware trigger: starting capture.");
				timer.Start();
				// first run
				TriggerHardwareCapture(TimeSpan.FromMilliseconds(HardwareCaptureTimeout), reason =>
				{
					IsTimerRunning = false;
					NotifyOfCaptureTimerError(new CaptureTimerErrorEventArgs(reason));
				});
			}, true);
			PropertyChanged += onIntervalChanged;
			return timer;
		}

		private Multimedia.Timer<LogoFX.Core.WeakReference<IXCamera>> CreateTimerForCamera(IXCamera camera)
		{
			var cameraSerial = camera.CameraSerial;
			var cameraName = camera.CameraName;
			var timer = Timer.Create(LogoFX.Core.WeakReference<IXCamera>.Create(camera));
			timer.Mode = TimerMode.Periodic;
			timer.Period = (int)camera.CaptureInterval.TotalMilliseconds;
			PropertyChangedEventHandler onIntervalChanged = (o, eventArgs) =>
			{
				if (nameof(IXCamera.CaptureInterval) == eventArgs.PropertyName)
					StartTimer();
			};
			// ReSharper disable once ImplicitlyCapturedClosure
			timer.Tick += (sender, args) =>
			{
				var c = sender.Context.Target;
				if (c == null || !c.ShutterRelease())
					ForegroundActionBlock.InvokeAsync(() =>
						{
							IsTimerRunning = false;
							NotifyOfCaptureTimerError(new CaptureTimerErrorEventArgs(cameraName, cameraSerial,
								CaptureTimerErrorEventArgs.Reason.Disconnected));
						}
					);
			};
			timer.Stopped += (sender, args) =>
			{
				if (sender.Context.IsAlive)
					sender.Context.Target.PropertyChanged -= onIntervalChanged;
			};
			timer.Start();

			// Initially capture first image.
			if (!camera.ShutterRelease())
			{
				IsTimerRunning = false;
				NotifyOfCaptureTimerError(new CaptureTimerErrorEventArgs(cameraName, cameraSerial,
					CaptureTimerErrorEventArgs.Reason.Disconnected));
			}

			camera.PropertyChanged += onIntervalChanged;
			return timer;
		}

		public void CaptureAllCamerasImages()
		{
			if (UseHardwareControl)
				CheckForLowPowerModeAndPerform(() => {
					TriggerHardwareCapture(TimeSpan.Zero);
				});
			else
				foreach (var camera in Cameras)
					camera.ShutterRelease();
		}		

		public bool IsAnyCameraCanTakeBlackReference
		{
			get { return _isAnyCameraCanTakeBlackReference; }
			private set
			{
				if (value == _isAnyCameraCanTakeBlackReference)
					return;

				_isAnyCameraCanTakeBlackReference = value;
				NotifyOfPropertyChange(nameof(IsAnyCameraCanTakeBlackReference));
			}
		}
		private bool _isAnyCameraCanTakeBlackReference;

		public void CaptureBlackReferenceAllCameras()
		{
			if (UseHardwareControl)
			{
				CheckForLowPowerModeAndPerform(() =>
				{
					SetForceDarkHardwareValue(true).ContinueWith(t =>
					{
						if (t.IsFaulted || !t.Result)
							return;
						var delay = (int)(1000 * GetRealExposureTime());
						// trigger it
						var task = TriggerHardwareCapture(TimeSpan.Zero);
						Task.WhenAll(task, Task.Delay(delay + 150)).ContinueWith(_ => SetForceDarkHardwareValue(false))
							.ConfigureAwait(false);
					});
				});
			}
			else
			{
				foreach (var camera in Cameras.Where(camera => camera.CanTakeBlackReference))
				{
					camera.TakeBlackReference();
				}
			}
			
		}

		private double GetRealExposureTime()
		{
			var maxValue = Cameras.Aggregate<IXCamera, double>(0, (d, cam) => Math.Max(d, cam.ShutterSpeed?.Current?.NativeValue?.GetValueFloat64() ?? 0));

			var tv = Apex.RealShutterSpeed(maxValue);

			Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"Real Tv value for {maxValue} is {tv}");

			return tv;
		}

		public void ToggleLiveView()
		{
			bool value = IsLiveViewEnabled;
			foreach (var camera in Cameras)
			{
				camera.SetLiveViewEnabled(!value);
			}

		}

		private void InitCaptureCore()
		{
			_captureCore = new CaptureCore();
			_captureCore.CameraAddedEventHandler += CaptureCoreOnCameraAddedEventHandler;
			_captureCore.CameraRemovedEventHandler += CaptureCoreOnCameraRemovedEventHandler;
			if (!_captureCore.Initialize())
				Application.Current.Shutdown();
		}

		#region Implementation of PrefsCore

		private class PrefsCamera : ProcessingRecipeProvider, ICameraPropertyProvider
		{
			public PrefsCamera (string serial)
			{
				CameraSerial = serial;
				CameraType = CameraType.SingleHead;

				Iso = new DummyCamPropertyEnumerable();
				Aperture = new DummyCamPropertyEnumerable();
				ShutterSpeed = new DummyCamPropertyEnumerable();
				ShutterMode = new DummyCamPropertyEnumerable();
				ExposureBias = new DummyCamPropertyEnumerable();
				BlackReferenceKind = new DummyCamPropertyEnumerable<DarkCalibrationKind>();
				BlackReferenceMode = new DummyCamPropertyEnumerable<DarkCalibrationMode>();
				ImageCompression = new DummyCamPropertyEnumerable();
				WhiteBalanceMode = new DummyCamPropertyEnumerable();
				FmcMode = new DummyCamPropertyEnumerable();
				GpsReceiver = new DummyCamPropertyEnumerable();
				GpsBaudRate = new DummyCamPropertyEnumerable();

				AutoExposureSettings = new DummyAutoExposureSettings();
				CameraOrientationMode = new DummyCamPropertyEnumerable();
				HdmiLayout = new DummyCamPropertyEnumerable();
				HdmiPreviewTime = new DummyCamPropertyEnumerable();
				HdmiPreviewOrientation = new DummyCamPropertyEnumerable();
				HdmiPreviewSize = new DummyCamPropertyEnumerable();
				CaptureSetupLocalStorage = new DummyCamPropertyEnumerable<StorageMode>();
				CaptureSetupHostStorage = new DummyCamPropertyEnumerable<StorageMode>();
				AntiFlickering = new DummyCamPropertyEnumerable();
				SerialDeviceType = new DummyCamPropertyEnumerable();
				SerialLinkMode = new DummyCamPropertyEnumerable();
				DjiPositioningMode = new DummyCamPropertyEnumerable();
				LowPowerMode = new DummyCamPropertyEnumerable();
				CapturePreviewSize = new DummyCamPropertyEnumerable();
			}

			#region Device Information
			public string CameraName
			{
				get
				{
					return !string.IsNullOrEmpty(_cameraName) ? _cameraName : CameraSerial;
				}
				set
				{
					if (_cameraName == value)
						return;

					_cameraName = value;
					OnPropertyChanged(nameof(CameraName));
				}
			}
			public string CameraSerial
			{
				get { return _cameraSerial; }
				private set
				{
					if (_cameraSerial == value)
						return;

					_cameraSerial = value;
					OnPropertyChanged(nameof(CameraSerial));
					OnPropertyChanged(nameof(CameraName));
				}
			}
			public string CameraTypeName
			{
				get { return _cameraTypeName; }
				private set
				{
					if (value == _cameraTypeName)
						return;

					_cameraTypeName = value;

					OnPropertyChanged(nameof(CameraTypeName));
				}
			}

			public Guid GroupId
			{
				get { return _groupId; }
				set
				{
					if (value == _groupId)
						return;
					_groupId = value;
					OnPropertyChanged(nameof(GroupId));
				}
			}

			public bool CanBeGrouped => false;

			public ModelId Model
			{
				get { return _model; }
				set
				{
					if (value == _model)
						return;

					_model = value;
					OnPropertyChanged(nameof(Model));
				}
			}

			public string Manufacturer { get; }
			public string ModelName { get; }
			public string Profile { get; }
			public string CameraFirmware { get; }

			public CameraType CameraType
			{
				get => _cameraType;
				set
				{
					if (value == _cameraType) return;
					_cameraType = value;
					OnPropertyChanged(nameof(CameraType));
				}
			}

			protected override CameraType GetProcessingCameraType() { return CameraType; }

			public ulong FreeDiskSpace
			{
				get { return _freeDiskSpace; }
				private set
				{
					if (value.Equals(_freeDiskSpace))
						return;
					_freeDiskSpace = value;
					OnPropertyChanged(nameof(FreeDiskSpace));
				}
			}
			#endregion
			#region Camera Settings
			public ICameraValuePropertyEnumerable Iso { get; }
			public ICameraValuePropertyEnumerable Aperture { get; }
			public ICameraValuePropertyEnumerable ShutterSpeed { get; }
			public ICameraValuePropertyEnumerable ShutterMode { get; }
			public ICameraEnumPropertyEnumerable<DarkCalibrationKind> BlackReferenceKind { get; }
			public ICameraEnumPropertyEnumerable<DarkCalibrationMode> BlackReferenceMode { get; }
			public ICameraValuePropertyEnumerable ImageCompression { get; }
			public ICameraValuePropertyEnumerable WhiteBalanceMode { get; }
			public ICameraValuePropertyEnumerable FmcMode { get; }
			public IBindingCameraProperty<double> FmcGroundSpeed { get { return null; } }
			public IBindingCameraProperty<double> FmcGsd { get { return null; } }
			public ICameraValuePropertyEnumerable GpsReceiver { get; }
			public ICameraValuePropertyEnumerable GpsBaudRate { get; }

			public IBindingCameraProperty<bool> GpsEnabled { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<uint> ImageTypicalSize { get { return null; } }
			#endregion

			#region Advanced Camera Settings
			public ICameraValuePropertyEnumerable ExposureBias { get; }
			public ICameraValuePropertyEnumerable CameraOrientationMode { get; }
			public ICameraValuePropertyEnumerable HdmiLayout { get; }
			public IBindingCameraProperty<bool> HdmiEnableLiveView { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<bool> HdmiEnableOverlay { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<uint> HdmiTransparency { get { return null; } }
			public ICameraValuePropertyEnumerable HdmiPreviewTime { get; }
			public ICameraValuePropertyEnumerable HdmiPreviewOrientation { get; }
			public ICameraValuePropertyEnumerable HdmiPreviewSize { get; }
			public ICameraEnumPropertyEnumerable<StorageMode> CaptureSetupLocalStorage { get; }
			public ICameraEnumPropertyEnumerable<StorageMode> CaptureSetupHostStorage { get; }
			public ICameraValuePropertyEnumerable AntiFlickering { get; }
			public ICameraValuePropertyEnumerable SerialDeviceType { get; }
			public ICameraValuePropertyEnumerable SerialLinkMode { get; }
			public ICameraValuePropertyEnumerable DjiPositioningMode { get; }
			public ICameraValuePropertyEnumerable LowPowerMode { get; }

			public IBindingCameraProperty<bool> RestoreWhiteBalance { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<bool> RestoreNetworkSetup { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<uint> CaptureCount { get { return null; } }
			#endregion

			#region Camera information
			public IBindingCameraProperty<string> LensSerial { get { return null; } }
			public IBindingCameraProperty<string> ShutterSerial { get { return null; } }
			public IBindingCameraProperty<string> LensFirmware { get { return null; } }
			public IBindingCameraProperty<string> LensProductionDate { get { return null; } }
			public IBindingCameraProperty<uint> ApertureCounter { get { return null; } }
			public IBindingCameraProperty<double> LensFocalLenght { get { return null; } }
			#endregion
			#region ICameraActions Members

			public ICameraAction RestoreSettingsToDefaults { get { return DummyCameraAction.Shared; } }
			public ICameraAction SaveSettingsToCard { get { return DummyCameraAction.Shared; } }
			public ICameraAction RestoreSettingsFromCard { get { return DummyCameraAction.Shared; } }
			public ICameraAction FormatCard { get { return DummyCameraAction.Shared; } }
			public ICameraAction NetRevertSettings { get { return DummyCameraAction.Shared; } }
			public ICameraAction NetApplySettingsNow { get { return DummyCameraAction.Shared; } }
			public ICameraAction NetApplySettingsOnRestart { get { return DummyCameraAction.Shared; } }
			public IBindingCameraProperty<bool> NetStaticSetup { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<string> NetIpAddress { get { return DummyBindingCamProperty<string>.Shared; } }
			public IBindingCameraProperty<string> NetAddressMask { get { return DummyBindingCamProperty<string>.Shared; } }
			public IBindingCameraProperty<string> NetGateway { get { return DummyBindingCamProperty<string>.Shared; } }
			public IBindingCameraProperty<bool> NetDhcpEnabled { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<string> NetDhcpAddress { get { return DummyBindingCamProperty<string>.Shared; } }
			public string NetSettingsStatus { get; }
			public IBindingCameraProperty<bool> NetBonjourStatus { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<bool> NetEnableBonjour { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<bool> NetEnableBonjourOnRestart { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<string> CameraMessage { get { return DummyBindingCamProperty<string>.Shared; } }
			public IBindingCameraProperty<bool> CameraMessageAcknowledge { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<bool> Enable10G { get { return DummyBindingCamProperty<bool>.Shared; } }
			#endregion

			public ICameraValuePropertyEnumerable CapturePreviewSize { get; }

			#region ILensBindingControl Members

			public IBindingCameraProperty<double> FocusDistance { get { return DummyBindingCamProperty<double>.Shared; } }
			public IBindingCameraProperty<double> FocusDriveDistanceTarget { get { return DummyBindingCamProperty<double>.Shared; } }
			public IBindingCameraProperty<uint> FocusDriveEncoderTarget { get { return DummyBindingCamProperty<uint>.Shared; } }
			public IBindingCameraProperty<uint> FocusEncoder { get { return DummyBindingCamProperty<uint>.Shared; } }
			public IBindingCameraProperty<bool> FocusPeaking { get { return DummyBindingCamProperty<bool>.Shared; } }
			public IBindingCameraProperty<uint> FocusPeakingThreshold { get { return DummyBindingCamProperty<uint>.Shared; } }
			#endregion

			public DateTime GetCameraTime()
			{
				return Utils.DateTimeExtensions.UnixEpoch;
			}
			public void SetCameraTime(DateTime time)
			{
				
			}

			public bool IsCameraTimeAvailable => false;

			public string LensName
			{
				get => _lensName;
				private set {
					if (value == _lensName)
						return;

					_lensName = value;
					OnPropertyChanged(nameof(LensName));
				}
			}
			public uint? ShutterExposuresCounter
			{
				get => _shutterExposuresCounter;
				private set
				{
					if (value == _shutterExposuresCounter)
						return;

					_shutterExposuresCounter = value;
					OnPropertyChanged(nameof(ShutterExposuresCounter));
				}
			}

			public bool ImageTransferInProgress
			{
				get { return _imageTransferInProgress; }
				private set
				{
					if (value.Equals(_imageTransferInProgress))
						return;
					_imageTransferInProgress = value;
					OnPropertyChanged(nameof(ImageTransferInProgress));
				}
			}

			public decimal PendingImageCount
			{
				get { return _pendingImageCount; }
				private set
				{
					if (value == _pendingImageCount)
						return;
					_pendingImageCount = value;
					OnPropertyChanged(nameof(PendingImageCount));
				}
			}
			public decimal TakenImageCount
			{
				get { return _takenImageCount; }
				private set
				{
					if (value == _takenImageCount)
						return;
					_takenImageCount = value;
					OnPropertyChanged(nameof(TakenImageCount));
				}
			}
			public decimal SavedImageCount
			{
				get { return _savedImageCount; }
				private set
				{
					if (value == _savedImageCount)
						return;
					_savedImageCount = value;
					OnPropertyChanged(nameof(SavedImageCount));
				}
			}
			public decimal FailedImageCount
			{
				get { return _failedImageCount; }
				private set
				{
					if (value == _failedImageCount)
						return;
					_failedImageCount = value;
					OnPropertyChanged(nameof(FailedImageCount));
				}
			}

			public string CaptureDirectory
			{
				get
				{
					return _captureDirectory;
				}
				set
				{
					if (value == _captureDirectory)
						return;
					_captureDirectory = value;
					OnPropertyChanged(nameof(CaptureDirectory));
				}
			}

			public string CaptureDirectorySlave
			{
				get
				{
					return _captureDirectorySlave;
				}
				set
				{
					if (value == _captureDirectorySlave)
						return;
					_captureDirectorySlave = value;
					OnPropertyChanged(nameof(CaptureDirectorySlave));
				}
			}
			public Func<ICaptureImageProperties, string> FilenamePrefix
			{
				get
				{
					return _filenamePrefix;
				}
				set
				{
					if (value == _filenamePrefix)
						return;
					_filenamePrefix = value;
					OnPropertyChanged(nameof(FilenamePrefix));
				}
			}

			public IProcessingRecipe ProcessingRecipe
			{
				get { return _processingRecipe; }
				set
				{
					if (Equals(value, _processingRecipe))
						return;
					_processingRecipe = value;
					OnPropertyChanged("ProcessingRecipe");
				}
			}
			public SavedImageData LastSavedImageData
			{
				get { return _lastSavedImageData; }
				private set
				{
					if (value.Equals(_lastSavedImageData))
						return;
					_lastSavedImageData = value;
					OnPropertyChanged(nameof(LastSavedImageData));
				}
			}

			public bool ShouldSwitchToLastCapture
			{
				get { return _shouldSwitchToLastCapture; }
				set
				{
					if (value.Equals(_shouldSwitchToLastCapture))
						return;
					_shouldSwitchToLastCapture = value;
					OnPropertyChanged(nameof(ShouldSwitchToLastCapture));
				}
			}
			public int PreferableIndex
			{
				get { return _referableIndex; }
				set
				{
					if (_referableIndex == value)
						return;
					_referableIndex = value;
					OnPropertyChanged(nameof(PreferableIndex));
				}
			}

			public bool IsOnline => false;

			public bool IsActive
			{
				get { return _isActive; }
				set
				{
					if (value.Equals(_isActive))
						return;
					_isActive = value;
					OnPropertyChanged(nameof(IsActive));
				}
			}

			public bool IsErrorLogEnabled { get; set; }

			public bool UseWeekSecGpsTimeFormat { get; set; }

			public TimeSpan MinCaptureInterval
			{
				get
				{
					return _minCaptureInterval;
				}
				private set
				{
					if (value.Equals(_minCaptureInterval))
						return;
					_minCaptureInterval = value;
					OnPropertyChanged(nameof(MinCaptureInterval));
				}
			}

			public TimeSpan CaptureInterval
			{
				get
				{
					return _captureInterval;
				}
				set
				{
					if (value.Equals(_captureInterval))
						return;
					_captureInterval = value;
					OnPropertyChanged(nameof(CaptureInterval));
				}
			}

			public IAutoExposureSettings AutoExposureSettings { get; }

			public IBindingCameraProperty<uint> LeafShutterMaintenanceWarning { get; private set; }
			public IBindingCameraProperty<uint> LeafShutterMaintenanceLimit { get; private set; }

			private brameRen.Common.Processing.CameraType _cameraType;
			private IProcessingRecipe _processingRecipe;
			private string _cameraName;
			private string _cameraSerial;
			private string _cameraTypeName;
			private Guid _groupId;
			private ModelId _model;
			private ulong _freeDiskSpace;
			private string _lensName;
			private uint? _shutterExposuresCounter;
			private bool _imageTransferInProgress;
			private decimal _savedImageCount;
			private string _captureDirectory;
			private string _captureDirectorySlave;
			private Func<ICaptureImageProperties, string> _filenamePrefix;
			private SavedImageData _lastSavedImageData;
			private bool _shouldSwitchToLastCapture;
			private bool _isActive;
			private TimeSpan _minCaptureInterval;
			private TimeSpan _captureInterval;
			private decimal _pendingImageCount;
			private decimal _takenImageCount;
			private decimal _failedImageCount;
			private int _referableIndex = -1;
		}
		#endregion

		#region Test Methods

		public async void TryToRestoreBatchQueue(Func<Task<bool>> shouldRestoreQueue)
		{
			var jsonSettings = new JsonSerializerSettings()
			{
				TypeNameHandling = TypeNameHandling.All,
				NullValueHandling = NullValueHandling.Ignore,
				MissingMemberHandling = MissingMemberHandling.Ignore
			};
			
			try
			{
				var queueDirectory = Path.GetDirectoryName(_batchRequestQueuePath);
				if (queueDirectory != null && !Directory.Exists(queueDirectory))
					Directory.CreateDirectory(queueDirectory);

				if (File.Exists(_batchRequestQueuePath))
				{
					var queue = JsonConvert.DeserializeObject<IEnumerable<BatchRequest>>(File.ReadAllText(_batchRequestQueuePath), jsonSettings);
					bool restore = queue.Any() && await shouldRestoreQueue();
					if (restore)
						BatchProcessor.Instance.EnqueueFromQueue(queue);
					else
						File.Delete(_batchRequestQueuePath);
				}
			}
			catch (Exception ex)
			{
				Log.LogException(TraceLevel.Exception, TraceTag.AsyncExport, ex, "Failed to restore Batch Processor queue!");
			}

			BatchProcessor.Instance.RequestQueue.CollectionChanged += ((sender, args) => {
				(sender as IBatchProcessorQueue<BatchRequest>)?.PerformAsync(items => {
					var json = JsonConvert.SerializeObject(items, jsonSettings);
					File.WriteAllText(_batchRequestQueuePath, json);

				});
			});
		}

		public void AddNewRecipe()
		{
			var newRecipe = new ProcessingRecipe();

			int n = 1;
			while (ProcessResipes.Any(r => r.Name == newRecipe.Name))
				newRecipe.Name = $"{ProcessingRecipe.DefaultRecipeName} {n++}";

			ProcessResipes.Add(newRecipe);
		}

		public Task RemoveRecipe(IProcessingRecipe p)
		{
			ProcessResipes.Remove(p);
			return Task.Factory.StartNew(() => AppPreferences.RemoveRecipePerfsForSerials(_screensAssembly, new[] { p.Id }));
		}

		public Task RemoveCameraPropertyProvider(ICameraPropertyProvider p)
		{
			OfflineCameras.Remove(p);
			return Task.Factory.StartNew(() => AppPreferences.RemoveCameraPerfsForSerials(_screensAssembly, new[] { p.CameraSerial }));
		}

		#endregion

		#region Methods

		#region HarwareTrigger private

		#region Private methods


		public event brameRen.Utils.GenericEvent<IAppCore, LeafShutterMaintenanceEventArgs>.Handler LeafShutterMaintenance;

		private void NotifyOfLeafShutterMaintenance(LeafShutterMaintenanceEventArgs args)
		{
			LeafShutterMaintenance?.Invoke(this, args);
		}

		private Task _connectionDone;
		private CancellationTokenSource _connectionDoneTokenSource;
		private IList<IXCamera> _resentCameras;
		private void OnCameraAdded(IXCamera camera)
		{	
			_connectionDoneTokenSource?.Cancel();
			if (_resentCameras == null)
				_resentCameras = new List<IXCamera>(6);
			_resentCameras.Add(camera);

			_connectionDoneTokenSource = new CancellationTokenSource();

			_connectionDone = Task.Delay(3000, _connectionDoneTokenSource.Token);

			_connectionDone.ContinueWith((t) =>
			{
				if (_resentCameras == null || t.IsCanceled)
					return;

				var warningData = new List<LeafShutterMaintenanceEventArgs.CameraData>(_resentCameras.Where(c =>
						c.LeafShutterMaintenanceWarning.IsAvailable &&
						c.LeafShutterMaintenanceLimit.IsAvailable &&
						c.ShutterExposuresCounter > c.LeafShutterMaintenanceWarning.Value &&
						c.ShutterExposuresCounter <= c.LeafShutterMaintenanceLimit.Value)
					.Select(c => new LeafShutterMaintenanceEventArgs.CameraData(
						c.CameraName,
						c.CameraSerial,
						(uint)c.ShutterExposuresCounter,
						(uint)c.LeafShutterMaintenanceLimit.Value)));
				if (warningData.Count > 0 && !t.IsCanceled)
					NotifyOfLeafShutterMaintenance(new LeafShutterMaintenanceEventArgs(warningData, LeafShutterMaintenanceEventArgs.EventType.Warning));
				
				// check the maintenance limits of the recently connected cameras
				OnCaptureTakenChanged(0, _resentCameras);

				ForegroundActionBlock.InvokeAsync(() => _resentCameras = null);
			});
		}

		#endregion
		#endregion

		#region PP on inner events

		/// <summary>
		/// Checks the leaf shutter maintenance limits of the specified cameras
		/// on every hundredth capture per camera.
		/// </summary>
		/// <param name="totalCapturesTaken">total captures taken</param>
		/// <param name="cams">list of cameras.</param>
		private void OnCaptureTakenChanged(decimal totalCapturesTaken, IEnumerable<IXCamera> cams)
		{
			if (totalCapturesTaken / cams.Count() % 100M != 0)
	            return;			

			Task.Factory.StartNew(() =>
			{
				var warningData = new List<LeafShutterMaintenanceEventArgs.CameraData>(cams.Where(c =>
						c.LeafShutterMaintenanceLimit.IsAvailable &&
						c.ShutterExposuresCounter > c.LeafShutterMaintenanceLimit.Value)
					.Select(c => new LeafShutterMaintenanceEventArgs.CameraData(
						c.CameraName,
						c.CameraSerial,
						(uint)c.ShutterExposuresCounter,
						(uint)c.LeafShutterMaintenanceLimit.Value)));
				if (warningData.Count > 0)
					NotifyOfLeafShutterMaintenance(new LeafShutterMaintenanceEventArgs(warningData, LeafShutterMaintenanceEventArgs.EventType.Limit));
			});
		}

		#endregion

		public event brameRen.Utils.GenericEvent<IAppCore, GenericErrorEventArgs>.Handler GenericError;

		private void NotifyOfGenericError(GenericErrorEventArgs args)
		{
			GenericError?.Invoke(this, args);
		}

		#endregion

		#region AppCore.Private.cs

		private static readonly List<ModelId> MultiHeadModels = new List<ModelId>
        {
            // No model id of 001 stands for a multi-head unit: its heads are told by their system serial.
        };

        internal static async Task InitializeAvailabilityAndStates(Commutator commutator, AppCore @this)
        {
            var controller = commutator.Controller;
            @this.IsHardwareControlEnabled = controller != null && await controller.HasHardware().ContinueWith(t =>
            {
                if (!t.IsFaulted)
                {
                    Log.LogLine(TraceLevel.Debug, TraceTag.Application,
                        $"H/W IO control is{(t.Result ? " " : " NOT")} available");

                    return t.Result;
                }

                Log.LogLine(TraceLevel.Debug, TraceTag.Application,
                    $"ERROR on checking of availability of H/W IO control. Message: {t.Exception?.InnerException?.Message}");

                return false;
            });
            @this.IsHardwarePowerControlEnabled = controller != null && await controller.HasPowerControlHardware().ContinueWith(t => {
	            if (!t.IsFaulted)
	            {
		            Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"H/W power control is {(t.Result ? "" : "NOT ")} available");
		            return t.Result;
	            }
	            Log.LogLine(TraceLevel.Debug, TraceTag.Application,
		            $"ERROR on checking of power control availability. Message: {t.Exception?.InnerException?.Message}");
	            return false;
            });
			@this.IsHardwareCameraPowerOn = controller != null && await controller.CheckCameraPower().ContinueWith(t =>
			{
				if (!t.IsFaulted)
				{
					Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"H/W camera power line status {(t.Result ? "ON" : "OFF ")}");
					return t.Result;
				}
				Log.LogLine(TraceLevel.Debug, TraceTag.Application,
					$"ERROR on checking of camera power line status. Message: {t.Exception?.InnerException?.Message}");
				return false;
			});
			@this.IsHardwareAccessoriesPowerOn = controller != null && await controller.CheckAccessoriesPower().ContinueWith(t =>
			{
				if (!t.IsFaulted)
				{
					Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"H/W accessory power line status {(t.Result ? "ON" : "OFF ")}");
					return t.Result;
				}
				Log.LogLine(TraceLevel.Debug, TraceTag.Application,
					$"ERROR on checking of accessory power line status. Message: {t.Exception?.InnerException?.Message}");
				return false;
			});
		}

		private Task InitIoControl()
        {
            Commutator.Initialize(this);

            Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"Hardware trigger: System Ready timeout {HardwareCaptureTimeout} ms");
            Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"Hardware trigger: MEP timeout {HardwareMepTimeout} ms");

            WeakEventHandler.PropertyChanged(
                Commutator.Instance,
                this,
                async (commutator, @this, args) =>
                {
                    if (args.PropertyName != nameof(Commutator.Controller)) return;
                    await InitializeAvailabilityAndStates(commutator, @this);
                });

            Log.LogLine(TraceLevel.Debug, TraceTag.Application, "Initializing H/W IO controls...");
            
            var initializationTask =
				InitializeAvailabilityAndStates(
                    Commutator.Instance, 
                    this).ContinueWith(t => Log.LogLine(TraceLevel.Debug, TraceTag.Application, $"H/W IO controls been initialized. Task status: {t.Status}"));

            initializationTask.ConfigureAwait(false);
            return initializationTask;
        }

        private static CameraType ModelIdToCameraType(Camera camera)
        {
	        return MultiHeadModels.Contains(camera.Model) || SerialNumberAnalyzer.IsMultiHead(camera.SystemSerial) ? CameraType.MultiHead : CameraType.SingleHead;
        }

        private void CaptureCoreOnCameraAddedEventHandler(ICommonCamera commonCamera)
        {
	        ForegroundActionBlock.InvokeAsync(async () =>
	        {
		        var camera = (Camera)commonCamera;
		        IXCamera iXCamera = camera;
		        if (ModelIdToCameraType(camera) == CameraType.MultiHead && !string.IsNullOrEmpty(camera.SystemSerial))
		        {
			        var pair = _cameraHeads.FirstOrDefault(h => h.Camera.SystemSerial == camera.SystemSerial);
			        var head = new WaitingHead(camera, StartWaitingForHeadPair(MessageForHeadTimeout(camera.SystemSerial, camera.UnitType)));
			        _cameraHeads.Add(head);
			        if (pair == null)
				        return;
			        pair.PairTimeoutAwaiter.Cancel();
			        head.PairTimeoutAwaiter.Cancel();

			        var multiCamera = new MultiHeadCamera(new List<Camera> { pair.Camera, head.Camera });
			        if (!await multiCamera.Initialize())
			        {
				        Log.LogLine(TraceLevel.Exception, TraceTag.Application, $"Multi-head camera initialization failed: {camera.CameraSerial}");
				        return;
			        }
			        iXCamera = multiCamera;
		        }
		        ((ProcessingRecipeProvider)iXCamera).Recipes = ProcessResipes;
		        _cameraPrefsCache.Add(iXCamera.CameraSerial, AppPreferences.SetPropertiesFromPrefes(_screensAssembly, iXCamera));
		        _dataService.AddCamera(iXCamera);

		        iXCamera.Events += OnCameraEvent;

		        OnCameraAdded(iXCamera);
	        });
        }

        private readonly List<WaitingHead> _cameraHeads = new List<WaitingHead>(6);
        private class WaitingHead
        {
	        public WaitingHead(Camera camera, CancellationTokenSource pairTimeoutAwaiter)
	        {
				Camera = camera;
				PairTimeoutAwaiter = pairTimeoutAwaiter;
	        }
	        public Camera Camera { get; }
	        public CancellationTokenSource PairTimeoutAwaiter { get; }
        }

        private CancellationTokenSource StartWaitingForHeadPair(string errorString)
        {
	        var cts = new CancellationTokenSource();
			
			Task.Delay(4000, cts.Token).ContinueWith(t =>
	        {
				if (cts.IsCancellationRequested)
					return;
				NotifyOfGenericError(new GenericErrorEventArgs("Multi Head Camera Error", errorString));
	        }, TaskContinuationOptions.OnlyOnRanToCompletion);
	        return cts;
        }

        private string MessageForHeadTimeout(string cameraSerial, Camera.MultiHeadUnitType unitType)
        {
	        return $"Multi-head camera S/N {cameraSerial} failed to connect. " +
				$"Check {(unitType == Camera.MultiHeadUnitType.Left ? "right" : "left") } unit.";
        }

        private void CaptureCoreOnCameraRemovedEventHandler(ICommonCamera commonCamera)
        {
            ForegroundActionBlock.InvokeAsync(() =>
            {
                var camera = (Camera) commonCamera;
                var headPairIdx = _cameraHeads.FindIndex((head) => head.Camera == camera);
                bool isMultiHead = headPairIdx != -1;
                if (isMultiHead)
                {
	                _cameraHeads[headPairIdx].PairTimeoutAwaiter.Cancel();
                    _cameraHeads.RemoveAt(headPairIdx);
                    var second = _cameraHeads.FindIndex(h => h.Camera.SystemSerial == camera.SystemSerial);
                    if (second != -1)
                    {
	                    var head = _cameraHeads[second];
	                    _cameraHeads.RemoveAt(second);
	                    var waitingHead = new WaitingHead(head.Camera, StartWaitingForHeadPair(MessageForHeadTimeout(head.Camera.SystemSerial, head.Camera.UnitType)));
	                    _cameraHeads.Add(waitingHead);
                    }
                }
                var camSerial = isMultiHead ? camera.SystemSerial : camera.CameraSerial;
                
                foreach (var cam in new List<IXCamera>(Cameras.Where(c => c.CameraSerial == camSerial)))
                {
                    // There can be only one pair of cameras with the same S/N
                    cam.Events -= OnCameraEvent;

                    _dataService.RemoveCamera(cam);

                    // Remove parameters from cache.
                    if (_cameraPrefsCache.TryGetValue(cam.CameraSerial, out var prefsBinding))
                        prefsBinding?.Dispose();
                    _cameraPrefsCache.Remove(cam.CameraSerial);
                    // If multi-head - dispose additional objects
                    if (isMultiHead)
                        ((IDisposable) cam).Dispose();
                }

                if (!_dataService.Cameras.Any())
                    BatchProcessorPauser = null;
            });
        }

		#endregion
	}
}
