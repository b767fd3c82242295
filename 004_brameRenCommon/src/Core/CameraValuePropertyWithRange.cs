using System;
using System.Linq;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;
using LogoFX.Core;
using P1.CaptureCore;
using GARTARO.C1.Framework;

namespace brameRen.Common.Core
{
    /// <summary>
    /// Camera property which has value and range
    /// </summary>
    internal class CameraValuePropertyWithRange : CameraProperty, ICameraValuePropertyWithRange
    {
        #region Member variables

        // current value and write value - value that user wants to set, could be marked with * in Canon
        // Use to cache property value
        // Use to show currently changed value in UI and to store it into session/profile
        private SettingsValue _current;
        private MutableSettingsValue _mutableCurrent;

        // does property have a range (if it has range of min and max)
        private bool _hasRange;
        // min range viable for this property
        private SettingsValue _rangeMin;
        // max range viable for this property
        private SettingsValue _rangeMax;

        #endregion // Member variables
        
        #region Constructor

        /// <summary>
        /// Constructor for creation of camera property with range
        /// </summary>
        /// <param name="property">Camera property (enum value)</param>
        /// <param name="camera">Camera</param>
        public CameraValuePropertyWithRange(EnumIxdeVikCameraPropertyId property, IXCameraPropertyProvider camera)
            : base((uint)property, camera, null, Enum.GetName(typeof(EnumIxdeVikCameraPropertyId), property))
        {}

        /// <summary>
        /// Constructor for creation of camera property with range
        /// </summary>
        /// <param name="property">Camera property (enum value)</param>
        /// <param name="camera">Camera</param>
        public CameraValuePropertyWithRange(EnumCameraPropertyId property, IXCameraPropertyProvider camera)
            : base((uint)property, camera, null, Enum.GetName(typeof(EnumCameraPropertyId), property))
        {}

        /// <summary>
        /// Constructor for creation of camera property with range
        /// </summary>
        /// <param name="property">Camera property (enum value)</param>
        /// <param name="camera">Camera</param>
        /// <param name="valueStringFormat">An optional value to be used when converting the property value to string</param>
        public CameraValuePropertyWithRange(EnumCameraPropertyId property, IXCameraPropertyProvider camera, string valueStringFormat)
            : base((uint)property, camera, valueStringFormat, Enum.GetName(typeof(EnumCameraPropertyId), property)) 
        {}


        /// <summary>
        /// Constructor for creation of camera property with range
        /// </summary>
        /// <param name="property">Camera property (enum value)</param>
        /// <param name="camera">Camera</param>
        public CameraValuePropertyWithRange(HackedCaptureCoreProperties.IHackedCaptureCoreProperty property, IXCameraPropertyProvider camera)
            : base(property.Id, camera, null, property.Descriptor.Names.FirstOrDefault())
        {}

        #endregion // Constructor

        #region Event observers

        /// <summary>
        /// Setting descriptor changed
        /// </summary>
        protected override PropertyObserver.CameraDataChanged OnPropertyDescriptorChanged
        {
            get
            {
                // The observer captures only a weak reference, so a registered callback never
                // keeps this property alive after its owner lets it go.
                var weakThis = LogoFX.Core.WeakReference<CameraValuePropertyWithRange>.Create(this);
                var propertyId = PropertyId;
                var debugPropertyName = DebugPropertyName;
                return
                    iCamera =>
                        OnCPropertyDescriptorChangedImpl(iCamera, propertyId, weakThis,
                            debugPropertyName);
            }
            
        }

        /// <summary>
        /// Setting descriptor changed
        /// </summary>
        private static void OnCPropertyDescriptorChangedImpl(ICamera iCamera, uint property, LogoFX.Core.WeakReference<CameraValuePropertyWithRange> weakCameraProperty, string debugPropertyName)
        {
            try
            {
                Log.LogLine(Log.TraceLevel.Info, LogComponent.Camera, "Property descriptor changed. ID - " + debugPropertyName);

                var cameraProperty = weakCameraProperty.Target;
                // The property has already been collected, so there is nothing to update.
                if (cameraProperty == null) return;

                // The native property is disposed at the end of this block; only values copied out
                // of it may outlive it.
                using (var newProperty = iCamera.GetProperty(property))
                {
                    // NB: Property can end up NULL (or disabled) if function is called from class destructor or some
                    // other function might dispose property before observer is called. Simply set IsAvailable flag to false
                    // and return
                    if (newProperty == null || newProperty.IsDisabled())
                    {
                        Log.LogLine(Log.TraceLevel.Error, LogComponent.Camera, "Property descriptor observer: Property is disabled or NULL. ID - " + debugPropertyName);
                        cameraProperty.IsAvailable = false;
                        return;
                    }

                    // Availability is restored here because an earlier notification may have
                    // cleared it.
                    cameraProperty.IsAvailable = true;
                    cameraProperty.IsEnabled = !newProperty.IsReadOnly();

                    using (var des = newProperty.GetSettingDescriptor())
                    {
                        if (des != null)
                        {
                            var hasRange = des.HasRange();
                            // Range bounds are read on the calling thread while the descriptor is
                            // still alive, then handed to the UI thread as finished objects.
                            var min = new SettingsValue(des.RangeMinimum(), true);
                            var max = new SettingsValue(des.RangeMaximum(), true);

                            // Bound properties raise change notifications, so they are assigned on
                            // the foreground thread that the UI binds on.
                            ForegroundActionBlock.Invoke(() =>
                            {
                                cameraProperty.HasRange = hasRange;
                                cameraProperty.RangeMin = min;
                                cameraProperty.RangeMax = max;
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so a failing notification cannot break the
                // camera observer that invoked it.
                Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, ex,
                    "Property descriptor observer (id - " + debugPropertyName + ")  failed because of exception: ");
            }
        }

        /// <summary>
        /// Property value changed
        /// </summary>
        protected override SettingsValue CurrentImpl
        {
            get { return _current; }

            set
            {
                // No equality check is made, so every assignment raises a notification, even when
                // the value is unchanged.
                _current = value;
                OnPropertyChanged("CurrentImpl");
            }
        }

        /// <summary>
        /// Current value
        /// </summary>
        public SettingsValue Current { get { return CurrentImpl; } }

        /// <summary>
        /// Property write value changed
        /// </summary>
        protected override MutableSettingsValue MutableCurrentImpl
        {
            get { return _mutableCurrent; }

            set 
            {
                _mutableCurrent = value;
                OnPropertyChanged("MutableCurrentImpl");
            }
        }

        /// <summary>
        /// Mutable current values that could be used for write operations
        /// Further on this mutable value is used to set property in synch thread
        /// </summary>
        public MutableSettingsValue MutableCurrent { get { return MutableCurrentImpl; } }
                
        #endregion // Event observers

        #region Public property accessors

        /// <summary>
        /// Does property have min and max values
        /// </summary>
        public bool HasRange
        {
            get { return _hasRange; }
            private set
            {
                // Unchanged values return early so that derived MinValue and MaxValue
                // notifications are not raised for nothing.
                if (value == _hasRange)
                    return;

                _hasRange = value;
                OnPropertyChanged("HasRange");
            }
        }

        /// <summary>
        /// Property min value
        /// </summary>
        public SettingsValue RangeMin
        {
            get { return _rangeMin; }
            private set
            {
                // Unlike HasRange, the bounds notify on every assignment, because each descriptor
                // change creates new SettingsValue instances.
                _rangeMin = value;
                OnPropertyChanged("RangeMin");
            }
        }

        /// <summary>
        /// Property max value
        /// </summary>
        public SettingsValue RangeMax
        {
            get { return _rangeMax; }
            private set
            {
                _rangeMax = value;
                OnPropertyChanged("RangeMax");
            }
        }
        #endregion // Public property accessors
    }

    /// <summary>
    /// <see cref="IBindingCameraProperty{TValue}"/>
    /// </summary>
    internal class BindingCameraProperty<TValue> : CameraValuePropertyWithRange, IBindingCameraProperty<TValue>
    {
        #region Constructor

        /// <summary>
        /// Constructor for creation of camera property with range
        /// </summary>
        /// <param name="property">Camera property (enum value)</param>
        /// <param name="camera">Camera</param>
        public BindingCameraProperty(EnumIxdeVikCameraPropertyId property, IXCameraPropertyProvider camera)
            : base(property, camera)
        { }
        /// <summary>
        /// Constructor for creation of camera property with range
        /// </summary>
        /// <param name="property">Camera property (enum value)</param>
        /// <param name="camera">Camera</param>
        public BindingCameraProperty(EnumCameraPropertyId property, IXCameraPropertyProvider camera)
            : base(property, camera)
        { }
        protected BindingCameraProperty(EnumCameraPropertyId property, IXCameraPropertyProvider camera, string valueStringFormat)
            : base(property, camera, valueStringFormat)
        { }




        public BindingCameraProperty(HackedCaptureCoreProperties.IHackedCaptureCoreProperty property, IXCameraPropertyProvider camera)
            : base(property, camera) { }
        #endregion // Constructor

        #region Overrides

        /// <summary>
        /// Maps changes of the untyped base properties onto the typed properties that the UI binds
        /// to.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                // Value reads CurrentImpl, so a change there must also be reported as a Value
                // change.
                case "CurrentImpl":
                    OnPropertyChanged("Value");
                    Log.LogLine(Log.TraceLevel.Info, LogComponent.Camera, "Value changed (ID - " + DebugPropertyName + "): " + Value);
                    break;
                // MinValue and MaxValue both depend on HasRange, so toggling it refreshes both.
                case "HasRange":
                    OnPropertyChanged("MinValue");
                    OnPropertyChanged("MaxValue");
                    break;
                case "RangeMin":
                    OnPropertyChanged("MinValue");
                    Log.LogLine(Log.TraceLevel.Info, LogComponent.Camera, "Min value changed (ID - " + DebugPropertyName + "): " + MinValue);
                    break;
                case "RangeMax":
                    OnPropertyChanged("MaxValue");
                    Log.LogLine(Log.TraceLevel.Info, LogComponent.Camera, "Max value changed (ID - " + DebugPropertyName + "): " + MaxValue);
                    break;
            }

        }
        #endregion // Overrides

        #region Properties

        #region Public properties

        /// <summary>
        /// Property value
        /// Out of type TValue
        /// May return default(TValue) if there is no property value
        /// </summary>
        public TValue Value
        {
            get
            {
                // A null current value yields default(TValue), for example 0 for an int property.
                return CurrentImpl != null ? (TValue)PropertyHelperFunctions.CreateObjectOfType(CurrentImpl.NativeValue) : default(TValue);
            }

            set
            {
                // Writes go to the mutable value rather than the cached current one; Current only
                // changes once the camera reports the new value.
                PropertyHelperFunctions.SetValueOfType(MutableCurrentImpl.MutableNativeValue, value);
            }
        }

        /// <summary>
        /// Min value:
        /// Out of type TValue
        /// May return default(TValue) if there is no min value
        /// </summary>
        public TValue MinValue
        {
            get
            {
                // When HasRange is false the bound is hidden and default(TValue) is returned, even
                // if RangeMin holds a value.
                return (RangeMin != null && HasRange) ? (TValue)PropertyHelperFunctions.CreateObjectOfType(RangeMin.NativeValue) : default(TValue);
            }
        }

        /// <summary>
        /// Max value:
        /// Out of type TValue
        /// May return default(TValue) if there is no max value
        /// </summary>
        public TValue MaxValue
        {
            get
            {
                return (RangeMax != null && HasRange) ? (TValue)PropertyHelperFunctions.CreateObjectOfType(RangeMax.NativeValue) : default(TValue);
            }
        }
        #endregion // Public properties

        #endregion // Properties
    }
}
