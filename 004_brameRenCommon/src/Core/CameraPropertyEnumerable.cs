/*
 * Keeps a camera property that can only take values from a fixed list, and exposes that list as a
 * WPF collection view whose current item is the selected value. The descriptor observer reads the
 * camera's value list on the calling thread and swaps it into ValueList inside a foreground
 * action. The value observer makes the item that matches CachedValue current. When the current
 * item changes, OnCurrentChanged writes that value back to the camera through CachedValue. Dispose
 * clears and disposes the list, then detaches the view on the foreground.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;
using LogoFX.Core;
using P1.CaptureCore;
using GARTARO.C1.Framework;

namespace brameRen.Common.Core
{
    /// <summary>
    /// Camera proeprty (has a limited number of values)
    /// </summary>
    internal abstract class CameraPropertyEnumerable : CameraProperty,ICameraPropertyEnumerable
    {
        #region ValueList

        /// <summary>
        /// Observable collection used to hold the settings value list and intended
        /// to be to used to generate a collection view.
        /// </summary>
        protected class SettingsValueList : MTObservableCollection<SettingsValue>
        {
            /// <summary>
            /// Copies the items before the base clear so they can be disposed after they have left
            /// the collection. Any SettingsValue added to ValueList is therefore owned by it and is
            /// disposed on Clear.
            /// </summary>
            protected override void ClearItems()
            {
                var items = new SettingsValue[Count];
                CopyTo(items, 0);
                base.ClearItems();
                foreach (var item in items)
                    item.Dispose();
            }
        }

        /// <summary>
        /// The list is created on first use, whichever comes first: the constructor's foreground
        /// action, an observer or Dispose.
        /// </summary>
        private readonly Lazy<SettingsValueList> _valueList =
            new Lazy<SettingsValueList>(() => new SettingsValueList());

        protected SettingsValueList ValueList
        {
            get
            {
                return _valueList.Value;
            }
        }         
                      
        #endregion // ValueList

        /// <summary>
        /// offValue is the enum value that IsOn treats as off.
        /// </summary>
        protected CameraPropertyEnumerable(uint property, IXCameraPropertyProvider camera, string valueStringFormat, string propertyName, int offValue) 
            : base(property, camera, valueStringFormat, propertyName)
        {
            _offValue = offValue;

            // The view is created in a foreground action. Until that action runs, CollectionView
            // is null, so every reader checks it for null.
            ForegroundActionBlock.Invoke(() =>
            {
                CollectionView = CollectionViewSource.GetDefaultView(ValueList);
                CollectionView.CurrentChanged += OnCurrentChanged;

                // Makes the item equal to CachedValue current if the list already holds one.
                // Otherwise the view's position is left alone.
                var cachedDefaultView = ValueList.FirstOrDefault(sv => sv.CompareTo(CachedValue) == 0);
                if (cachedDefaultView != null)
                    CollectionView?.MoveCurrentTo(cachedDefaultView);
            });
        }

        #region CurrentImpl

        /// <summary>
        /// Never returns null. When there is no view or no current item, it returns an empty
        /// SettingsValue(null, false).
        /// </summary>
        protected override SettingsValue CurrentImpl
        {
            get { return CollectionView?.CurrentItem as SettingsValue ?? new SettingsValue(null, false); }
            set
            {
                // Selects the first view item that compares equal to value. If there is none, the
                // selection does not change.
                MoveCurrentTo(sv => sv.CompareTo(value) == 0);
            }
        }

        protected override MutableSettingsValue MutableCurrentImpl
        {
            // Reading always throws. Setting works like the CurrentImpl setter and only moves the
            // view's current item.
            get { throw new NotSupportedException("CameraPropertyEnumerable does not support modification through MutableCurrent property. Use CollectionView instead."); }

            set
            {
                MoveCurrentTo(sv => sv.CompareTo(value) == 0);
            }
        }

        #endregion // CurrentImpl

        #region Observers

        /// <summary>
        /// Collection view over the setting value list
        /// </summary>
        public ICollectionView CollectionView { get; private set; }
        /// <summary>
        /// Value list changed
        /// </summary>
        protected override PropertyObserver.CameraDataChanged OnPropertyDescriptorChanged
        {
            // Each read builds a new delegate that holds only a weak reference, the id and the
            // debug name. A registered observer therefore does not keep this property alive, and
            // the static handler returns early once the target is collected.
            get
            {
                var weakThis = LogoFX.Core.WeakReference<CameraPropertyEnumerable>.Create(this);
                var propertyId = PropertyId;
                var debugPropertyName = DebugPropertyName;
                return
                    iCamera =>
                        OnCPropertyDescriptorChangedImpl(iCamera, propertyId, weakThis,
                            debugPropertyName);
            }
        }

        /// <summary>
        /// Value list changed
        /// </summary>
        private static void OnCPropertyDescriptorChangedImpl(ICamera iCamera, uint property, LogoFX.Core.WeakReference<CameraPropertyEnumerable> weakCameraProperty, string debugPropertyName)
        {
            // Rebuilds the value list from the camera's setting descriptor. The native property
            // and descriptor are disposed by the using blocks before the foreground action can
            // run.
            try
            {
                Log.LogLine(Log.TraceLevel.Info, LogComponent.Camera, "Value list changed. ID - " + debugPropertyName);

                var cameraProperty = weakCameraProperty.Target;
                if (cameraProperty == null) return;

                using (var newProperty = iCamera.GetProperty(property))
                {
                    // NB: Property can end up NULL (or disabled) if function is called from class destructor or some
                    // other function might dispose property before observer is called. Simply set IsAvailable flag to false
                    // and return
                    if (newProperty == null || newProperty.IsDisabled())
                    {
                        Log.LogLine(Log.TraceLevel.Error, LogComponent.Camera, "ValueListObserver: Property is NULL. ID - " + debugPropertyName);
                        cameraProperty.IsAvailable = false;
                        return;
                    }

                    cameraProperty.IsAvailable = true;
                    cameraProperty.IsEnabled = !newProperty.IsReadOnly();

                    using (var des = newProperty.GetSettingDescriptor())
                    {
                        // With no value list in the descriptor, the existing ValueList and its
                        // selection stay as they are.
                        if (!des.HasValueList()) return;

                        SettingsValue currentSettingsValue = null;
                        Dictionary<uint, string> namingDictionary = null;
                        var newValues = new List<SettingsValue>(cameraProperty.ValueList.Count);

                        using (var list = des.GetValueList())
                        {
                            // For enum-typed values, a map from each uint value to its display
                            // string is built and registered for this property id. A repeated
                            // value makes Dictionary.Add throw, which the outer catch logs, and
                            // the rebuild stops.
                            if (des.ValueType == EnumValueType.Enum)
                            {
                                namingDictionary = new Dictionary<uint, string>((int) list.Size());
                            }

                            // Walks the native list with First/Next until null. If several entries
                            // match CachedValue, the last one becomes the selection to restore.
                            var val = list.First();
                            while (val != null)
                            {
                                SettingsValue sv = new SettingsValue(val, true) { StringFormat = cameraProperty.StringFormat };

                                newValues.Add(sv);
                                namingDictionary?.Add(val.GetValueUInt32(), sv.ToString());

                                val = list.Next(val);

                                // Search the cached value and move the pointer to it
                                if (sv.CompareTo(cameraProperty.CachedValue) == 0)
                                    currentSettingsValue = sv;
                            }
                        }

                        if (namingDictionary != null)
                        {
                            PropertyHelperFunctions.RegisterNamesForProperty(property, namingDictionary);
                        }

                        // Clearing disposes the old SettingsValue objects before the new ones are
                        // added. The selection is restored only when a match was found.
                        ForegroundActionBlock.Invoke(() =>
                        {
                            cameraProperty.ValueList.Clear();
                            cameraProperty.ValueList.AddRange(newValues);

                            if (currentSettingsValue != null)
                                cameraProperty.CollectionView?.MoveCurrentTo(currentSettingsValue);
                        });

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the observer never throws back to its
                // caller.
                Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, ex,
                    "Value list observer (id - " + debugPropertyName + ")  failed because of exception: ");
            }
        }

        /// <summary>
        /// Property changed
        /// </summary>
        protected override PropertyObserver.CameraDataChanged OnCameraPropertyChanged
        {
            get
            {
                var weakThis = LogoFX.Core.WeakReference<CameraPropertyEnumerable>.Create(this);
                var propertyId = PropertyId;
                var debugPropertyName = DebugPropertyName;
                return iCamera => OnCameraPropertyChangedImpl(iCamera, propertyId, weakThis, debugPropertyName);
            }
        }

        /// <summary>
        /// Property changed
        /// </summary>
        private static void OnCameraPropertyChangedImpl(ICamera iCamera, uint property, LogoFX.Core.WeakReference<CameraPropertyEnumerable> weakCameraProperty, string debugPropertyName)
        {
            try
            {
                Log.LogLine(Log.TraceLevel.Info, LogComponent.Camera, "Property changed. ID - " + debugPropertyName);

                var cameraProperty = weakCameraProperty.Target;
                if (cameraProperty == null) return;

                // Caches the camera property only when nothing is cached yet. It is not wrapped in
                // using because it is kept as CachedValue. A successful fetch does not set
                // IsAvailable back to true.
                if (cameraProperty.CachedValue == null)
                {
                    var newProperty = iCamera.GetProperty(property);
                    if (newProperty == null || newProperty.IsDisabled())
                    {
                        Log.LogLine(Log.TraceLevel.Error, LogComponent.Camera, "PropertyObserver: Property is NULL. ID - " + debugPropertyName);
                        cameraProperty.IsAvailable = false;
                    }
                    else
                    {
                        cameraProperty.CachedValue = newProperty;
                    }
                }

                // Dont do anything else if property not available for some reason
                if (!cameraProperty.IsAvailable)
                    return;

                // Without a cached value the property counts as not enabled.
                cameraProperty.IsEnabled = (cameraProperty.CachedValue != null) && !cameraProperty.CachedValue.IsReadOnly();

                ForegroundActionBlock.Invoke(() =>
                {
                    // Runs on the foreground because it reads ValueList and moves the view. If no
                    // item matches, the current item is left unchanged.
                    var currentSettingsValue = cameraProperty.ValueList.FirstOrDefault(
                            sv => sv.CompareTo(cameraProperty.CachedValue) == 0);

                    if (currentSettingsValue != null)
                    {
                        cameraProperty.CollectionView?.MoveCurrentTo(currentSettingsValue);
                    }
                });
            }
            catch (Exception ex)
            {
                // Logged and swallowed, as in the descriptor observer.
                Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, ex,
                    "Property observer (id - " + debugPropertyName + ")  failed because of exception: ");
            }
        }
        #endregion // Observers

        protected SettingsValue FindValueInList(IValueRead ethalon)
        {
            // Returns null when no item compares equal to ethalon.
            return ValueList.FirstOrDefault(sv => sv.CompareTo(ethalon) == 0);
        }

        protected bool MoveCurrentTo(Func<SettingsValue, bool> predicate)
        {
            // Returns false when the view does not exist yet or has been detached.
            if (CollectionView == null) return false;

            // Searches the view rather than ValueList, so it only finds items the view currently
            // exposes.
            var item = CollectionView.Cast<SettingsValue>().FirstOrDefault(predicate);

            // False also when no item matches or when the view refuses the move.
            return item != null && CollectionView.MoveCurrentTo(item);
        }

        #region Dispose

        public override void Dispose()
        {
            try
            {
                // Clearing disposes every held SettingsValue, as ClearItems shows.
                ValueList.Clear();

                // Avoid contention on UI thread in destructor so use
                // a dispatched call to deal with UI elements (CollectionView)
                if (CollectionView != null)
                {
                    // The CollectionView captured in the lambda is read when the action runs, not
                    // when it is queued.
                    ForegroundActionBlock.Invoke(() =>
                    {
                        CollectionView.CurrentChanged -= OnCurrentChanged;
                        CollectionView = null;
                    });
                }
            }
            catch (Exception ex)
            {
                // Errors are logged so that base.Dispose below still runs.
                Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, ex, "Exception occured camera property dispose: ");
            }

            base.Dispose();
        }

        #endregion // Dispose

        /// <summary>
        /// On camera settings changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCurrentChanged(object sender, EventArgs e)
        {
            // Raised when the view's current item changes, whether the user selects it or an
            // observer moves it.
            Log.LogLine(Log.TraceLevel.Info, LogComponent.Camera, "Current changed (ID - " + DebugPropertyName + "): " + CurrentImpl);

            var changedValue = CurrentImpl;
            // A write happens only when the new item differs from CachedValue. When an observer
            // moves the view to the item that matches CachedValue, the comparison is 0 and nothing
            // is written back. The write is also skipped if either value is missing.
            if (changedValue != null && changedValue.NativeValue != null && CachedValue != null && changedValue.CompareTo(CachedValue) != 0)
            {
                try
                {
                    // Failures to set the camera value are logged. The view keeps the new item
                    // even though the camera did not accept it.
                    CachedValue.SetValue(changedValue.NativeValue);
                }
                catch (Exception ex)
                {
                    Log.LogException(Log.TraceLevel.Error, LogComponent.Camera, ex,
                        "Failed to change property value (" + DebugPropertyName + ").Exception : ");
                }
            }

            // IsOn depends on the current item, so it is raised on every change, including the
            // ones that skip the write.
            OnPropertyChanged("IsOn");
        }

        /// <summary>
        /// Converts the CameraPropertyEnumerable object list to a collection view
        /// and attempts to map each item to another collection view item using the supplied predicate function.
        /// If item not found it throws exception containing the item
        /// </summary>
        /// <param name="propertyToViewNameConvertor">A function that given the property string returns corresponding CameraPropertyEnumerable object that is displayed in UI.</param>
        /// <param name="onItemNotFound">Called when the item was not found for whatever reason.</param>
        /// <returns>The collection view</returns>
        public ICollectionView ToCollectionView(TupleList<string, string> propertyToViewNameConvertor, Action<ICollectionView> onItemNotFound = null)
        {
            // Returns null when the view has not been created yet or has been detached by Dispose.
            var collectionView = CollectionView;

            if (collectionView == null)
                return null;

            // Items are matched by their ToString text against the supplied string pairs.
            return collectionView.ToCollectionView<SettingsValue>(s => s.ToString(), propertyToViewNameConvertor, onItemNotFound);
        }

        public bool IsOn
        {
            get
            {
                // False when the property is unavailable or has no native value. Non-enum values
                // count as on whenever available. For enums, if _offValue is 0, a current enum
                // value of 0 gives false and 2 gives true.
                if (CurrentImpl?.NativeValue == null || !IsAvailable)
                    return false;

                if (CurrentImpl.NativeValue.ValueType != EnumValueType.Enum)
                    return true;
                else
                    return CurrentImpl.NativeValue.GetValueEnum() != _offValue;
            }
        }

        /// <summary>
        /// Set once in the constructor and compared only against enum-typed current values.
        /// </summary>
        private readonly int _offValue;
    }
}
