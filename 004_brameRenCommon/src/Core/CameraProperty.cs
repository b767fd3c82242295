/*
 * Tracks one camera property, identified by a numeric id, and keeps a cached copy of its value. It
 * turns that value into availability and enabled flags and into read-only or editable settings
 * wrappers, and raises PropertyChanged when the flags change. The constructor registers a
 * PropertyObserver with the provider. A matching change notification reaches the static
 * OnCameraPropertyChangedImpl through a weak reference. That method either fetches the value into
 * CachedValue or reruns Update through ForegroundActionBlock. Dispose unregisters the observer and
 * releases the cached value.
 */
using brameRen.Common.Capturing;
using brameRen.Common.Utils;
using GARTARO.C1.Framework;
using P1.CaptureCore;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace brameRen.Common.Core
{
	internal abstract class CameraProperty: ICameraProperty
    {
        #region Native types

        /// <summary>
        /// Drops callbacks for any other property id and forwards matching ones to the handlers
        /// given at construction. Either handler may be null, and then that kind of change is
        /// ignored.
        /// </summary>
        protected class PropertyObserver : IXCameraPropertyObserver
        {
            public void OnCameraPropertyChanged(ICamera camObject, uint pId)
            {
                if (this._pId != pId)
                {
                    return;
                }

                this._propertyChangedHandler?.Invoke(camObject);
            }

            public void OnPropertyDescriptorChange(ICamera camObject, uint pId)
            {
                if (this._pId != pId)
                {
                    return;
                }

                this._descriptorChangedHandler?.Invoke(camObject);
            }


            private readonly CameraDataChanged _propertyChangedHandler;


            private readonly CameraDataChanged _descriptorChangedHandler;


            private readonly uint _pId;


            public PropertyObserver(uint pId, CameraDataChanged propertyChangedHandler, CameraDataChanged descriptorChangedHandler)
            {
                this._pId = pId;
                this._propertyChangedHandler = propertyChangedHandler;
                this._descriptorChangedHandler = descriptorChangedHandler;
            }


            public delegate void CameraDataChanged(ICamera iCamera);
        }

        #endregion

        /// <summary>
        /// Reset to default by Dispose, so a null provider also marks the instance as already
        /// disposed.
        /// </summary>
        private IXCameraPropertyProvider _propertyProvider;

        protected PropertyObserver _propertyObserver;

        private IProperty _cachedValue;

        private bool _cachedIsEnabled;

        private bool _cachedIsAvailable;

        protected readonly string DebugPropertyName;


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each read builds a new delegate. It captures only locals and calls a static method, so
        /// the delegate itself holds no strong reference to this instance.
        /// </summary>
        protected virtual PropertyObserver.CameraDataChanged OnCameraPropertyChanged
        {
            get
            {
                var propertyId = PropertyId;
                var weakSelf = LogoFX.Core.WeakReference<CameraProperty>.Create(this);
                var debugPropertyName = DebugPropertyName;
                return (camObject) => OnCameraPropertyChangedImpl(camObject, propertyId, weakSelf, debugPropertyName);
            }
        }

        /// <summary>
        /// Null unless a derived class overrides it, so descriptor changes are ignored by default.
        /// </summary>
        protected virtual PropertyObserver.CameraDataChanged OnPropertyDescriptorChanged { get; } = null;

        /// <summary>
        /// This reads virtual members and is called from the base constructor, so overrides run
        /// before the derived constructor body.
        /// </summary>
        private PropertyObserver CreatePropertyObserver()
        {
            return new PropertyObserver(
                PropertyId,
                OnCameraPropertyChanged,
                OnPropertyDescriptorChanged);
        }

        protected CameraProperty(uint property, IXCameraPropertyProvider propertyProvider, string valueStringFormat, string propertyName)
        {
            this.DebugPropertyName = propertyName;
            this.PropertyId = property;
            this.StringFormat = valueStringFormat;
            this._propertyProvider = propertyProvider;
            // The observer must exist before registration because the provider receives this exact
            // instance, and Dispose later unregisters that same instance.
            this._propertyObserver = this.CreatePropertyObserver();
            propertyProvider.RegisterObserver(property, this._propertyObserver);

        }

        /// <summary>
        /// With a null cache, both flags become false and both wrappers become null. Otherwise the
        /// property is available and is enabled only when it is not read-only. An editable value
        /// puts one MutableSettingsValue into both wrapper slots. A read-only value gets a plain
        /// SettingsValue and leaves the mutable slot null.
        /// </summary>
        private void Update()
        {
            if (CachedValue == default)
            {
                Log.LogLine(
                    Log.TraceLevel.INFO,
                    Log.TraceTag.WARRIOR,
                    "PropertyObserver: Property is NULL. ID - " + DebugPropertyName);
                
                IsEnabled = false;
                IsAvailable = false;
                CurrentImpl = null;
                MutableCurrentImpl = null;

                return;
            }

            IsAvailable = true;
            IsEnabled = !CachedValue.IsReadOnly();

            if (IsEnabled)
            {
                CurrentImpl = MutableCurrentImpl = new MutableSettingsValue(CachedValue, false);
            }
            else
            {
                MutableCurrentImpl = null;
                CurrentImpl = new SettingsValue(CachedValue, false);
            }
        }

        /// <summary>
        /// The first notification after the cache is null fetches the value from the camera. Later
        /// notifications do not call GetProperty again; they rebuild the wrappers from the object
        /// already cached. Exceptions are logged and not rethrown.
        /// </summary>
        private static void OnCameraPropertyChangedImpl(ICamera iCamera, uint property,
            LogoFX.Core.WeakReference<CameraProperty> weakCameraProperty, string debugPropertyName)
        {
            try
            {
                CameraProperty me = weakCameraProperty.Target;
                // Once the owner has been collected, notifications are silently ignored.
                if (me == null)
                {
                    return;
                }

                if (me.CachedValue == default(IProperty))
                {
                    me.CachedValue = iCamera.GetProperty(property);
                }
                else
                {
                    ForegroundActionBlock.Invoke(me.Update);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(Log.TraceLevel.ERROR, Log.TraceTag.WARRIOR, ex, "Property observer (id - " + debugPropertyName + ")  failed because of exception: ");
            }
        }

        /// <summary>
        /// The finalizer runs the same cleanup as an explicit Dispose.
        /// </summary>
        ~CameraProperty()
        {
            Dispose();
        }

        public virtual void Dispose()
        {
            // Makes repeated Dispose calls, including the finalizer after an explicit dispose,
            // return without doing anything.
            if (this._propertyProvider == default(IXCameraPropertyProvider))
            {
                return;
            }

            try
            {
                this._propertyProvider.UnregisterObserver(this.PropertyId, this._propertyObserver);
                this._propertyProvider = default(IXCameraPropertyProvider);
                this.CachedValue?.Dispose();
                this.CachedValue = null;
                // Setting the event to null drops all subscribers, so no more change notifications
                // reach them.
                this.PropertyChanged = null;
                this._propertyObserver = default(PropertyObserver);
            }
            catch (Exception ex)
            {
                Log.LogException(Log.TraceLevel.ERROR, Log.TraceTag.WARRIOR,
                    ex, "Exception occured on camera property dispose: ");
            }
        }

        public string StringFormat { get; }

        public virtual bool IsEnabled
        {
            get => this._cachedIsEnabled;

            protected set
            {
                _cachedIsEnabled = value;
                this.OnPropertyChanged();
            }
        }

        public virtual bool IsAvailable
        {
            get => this._cachedIsAvailable;

            protected set
            {
                this._cachedIsAvailable = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// A disabled property is stored as null. If the result is the same reference as the
        /// current cache, nothing happens. Otherwise the old value is disposed, the new one is
        /// stored, and Update runs. For example, assigning a disabled property while the cache is
        /// already null is a no-op.
        /// </summary>
        protected IProperty CachedValue
        {
            get => this._cachedValue;
            set {
                var newProperty = value != default(IProperty) && value.IsDisabled() ? null : value;
                // This comparison reads the field when the setter is called, before the queued
                // action has replaced it.
                if (this._cachedValue == newProperty)
                {
                    return;
                }

                ForegroundActionBlock.Invoke(() =>
                {
                    this._cachedValue?.Dispose();
                    this._cachedValue = newProperty;
                    this.Update();
                });
            }
        }

        protected uint PropertyId { get; }

        /// <summary>
        /// Derived classes supply the storage; Update keeps it in step with the cached value.
        /// </summary>
        protected abstract SettingsValue CurrentImpl { get; set; }

        protected abstract MutableSettingsValue MutableCurrentImpl { get; set; }

        public override string ToString()
        {
            // Prefixes the debug name to the default type-based text, which helps in log output.
            return this.DebugPropertyName + "(" + base.ToString() + ")";
        }
    }
}
