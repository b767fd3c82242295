/*
 * Keeps three auto-exposure items (shutter, ISO, aperture) in an order that mirrors the camera's
 * AE-order property in both directions, and exposes an on/off switch backed by the camera's
 * exposure-program property. The constructor builds a lookup from concatenated item names to order
 * values, creates the items, takes the camera's current order, and then reads the current exposure
 * program. When the camera's order changes, the items are moved to match it. When the items list
 * is reordered, the matching order is written to the camera, and each direction detaches the
 * opposite handler while it writes. Dispose detaches the handlers and releases both camera
 * properties.
 */
namespace brameRen.Common.Capturing
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;
    using Common.Core;
    using Common.Utils;
    using GARTARO.C1.Framework;
    using global::P1.CaptureCore;
    using PropertyId = global::P1.CaptureCore.EnumIxdeVikCameraPropertyId;
    using PropertyEntry = System.Tuple<global::P1.CaptureCore.EnumIxdeVikCameraPropertyId, global::P1.CaptureCore.EnumIxdeVikCameraPropertyId, global::P1.CaptureCore.EnumCameraPropertyId, string>;

    internal class AutoExposureSettings : IAutoExposureSettings
    {
        #region Orders

        /// <summary>
        /// Each letter stands for ISO, Aperture or Shutter, in the priority order given by the
        /// member's comment; OrderToNamesOrderDictionary turns each value into a list of item
        /// names.
        /// </summary>
        private enum AeOrder : int
        {
            IAS = 0, // ISO > APERTURE > SHUTTER
            ISA = 1, // ISO > SHUTTER  > APERTURE
            AIS = 2, // APERTURE > ISO > SHUTTER 
            ASI = 3, // APERTURE > SHUTTER > ISO 
            SAI = 4, // SHUTTER > APERTURE > ISO
            SIA = 5, // SHUTTER > ISO > APERTURE
        }

        /// <summary>
        /// Filled in the constructor with one key per order: the three names concatenated in order,
        /// so AIS is keyed by "APERTUREISOSHUTTER". It turns the current Items order back into an
        /// AeOrder.
        /// </summary>
        private readonly Dictionary<string, AeOrder> _orderIdToEnum;

        /// <summary>
        /// Covers all six AeOrder values. For a value outside these six, the dictionary indexer in
        /// OnNativeAeOrderChanged throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<AeOrder, IEnumerable<string>> OrderToNamesOrderDictionary
            = new Dictionary<AeOrder, IEnumerable<string>>
            {
                { AeOrder.AIS, new List<string> { ApertureName, IsoName, ShutterSpeedName } },
                { AeOrder.ASI, new List<string> { ApertureName, ShutterSpeedName, IsoName } },
                { AeOrder.IAS, new List<string> { IsoName, ApertureName, ShutterSpeedName } },
                { AeOrder.ISA, new List<string> { IsoName, ShutterSpeedName, ApertureName } },
                { AeOrder.SIA, new List<string> { ShutterSpeedName, IsoName, ApertureName } },
                { AeOrder.SAI, new List<string> { ShutterSpeedName, ApertureName, IsoName } },
            };

        #endregion Orders   

        #region Items

        /// <summary>
        /// These strings are the item Name values and the keys of both dictionaries, so they also
        /// make up the order ids.
        /// </summary>
        public const string ShutterSpeedName = "SHUTTER";
        public const string IsoName = "ISO";
        public const string ApertureName = "APERTURE";

        /// <summary>
        /// Each tuple holds a minimum-limit id, a maximum-limit id, the value property id and a
        /// null string, all passed to AutoExposureProperty. Items are created in this dictionary's
        /// enumeration order, then rearranged by OnNativeAeOrderChanged.
        /// </summary>
        private static readonly Dictionary<string, PropertyEntry> NameToPropertyDictionary
            = new Dictionary<string, PropertyEntry>
            {
                { ApertureName, new PropertyEntry(PropertyId.IXB_HW_APERTURE_OPENING_MIN, PropertyId.IXB_HW_APERTURE_OPENING_MAX, EnumCameraPropertyId.Aperture, null) },
                { IsoName, new PropertyEntry(PropertyId.Exposure_ISO_Min, PropertyId.Exposure_ISO_Max, EnumCameraPropertyId.ISO, null) },
                { ShutterSpeedName, new PropertyEntry(PropertyId.Exposure_Shutter_Speed_Min, PropertyId.Exposure_Shutter_Speed_Max, EnumCameraPropertyId.Shutter, null) }
            };

        #endregion


        #region Exposure program

        /// <summary>
        /// Camera-side numbers for the exposure program, used only by the converter built in the
        /// constructor; ExposureProgram holds the values the rest of the class uses.
        /// </summary>
        private enum ExposureProgramIxu
        {
            Manual = 2,
            Auto = 6,
        }

        private enum ExposureProgram
        {
            Manual = 0,
            Auto = 4,
        }

        #endregion

        #region Members

        /// <summary>
        /// Held weakly, so IsEnabled checks IsAlive before reading Target.
        /// </summary>
        private readonly LogoFX.Core.WeakReference<ICameraPropertyProvider> _pubCamera;
        private bool _isActive;
        #endregion
        #region Properties

        /// <summary>
        /// Re-announced when the camera's GroupId changes (through the constructor's handler) and
        /// when the exposure-program property's IsEnabled changes.
        /// </summary>
        public bool IsEnabled => ExposureProgramProperty.IsEnabled && _pubCamera.IsAlive && _pubCamera.Target.GroupId == Guid.Empty;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (value.Equals(_isActive))
                    return;

                // The camera is written first. If MoveCurrentTo reports failure, _isActive keeps
                // its old value and no notification is raised.
                if (!ExposureProgramProperty.MoveCurrentTo(value ? ExposureProgram.Auto : ExposureProgram.Manual))
                    return;

                _isActive = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A Move on this list by a caller writes the matching AE order to the camera through
        /// ItemsOnCollectionChanged.
        /// </summary>
        public IObservableList<IAutoExposureProperty> Items { get; private set; }

        private CameraPropertyEnumerable<AeOrder> AeOrderProperty { get; set; }

        private CameraPropertyEnumerable<ExposureProgram> ExposureProgramProperty { get; set; }

        #endregion

        #region Public functions

        #region .CTOR/DTOR

        internal AutoExposureSettings(IXCameraPropertyProvider ixCamera, ICameraPropertyProvider pubCamera)
        {
            _pubCamera = LogoFX.Core.WeakReference<ICameraPropertyProvider>.Create(pubCamera);
            // The lambda receives the camera and this instance as f, rather than capturing this,
            // and reacts only to GroupId changes.
            WeakEventHandler.PropertyChanged(pubCamera, this, (camera, f, args) =>
            {
                if (args.PropertyName != nameof(camera.GroupId))
                    return;

                f.OnPropertyChanged(nameof(IsEnabled));
            });

            _orderIdToEnum = new Dictionary<string, AeOrder>(OrderToNamesOrderDictionary.Count);

            foreach (var pair in OrderToNamesOrderDictionary)
            {
                // GetOrderId joins the names with no separator; the six permutations give six
                // distinct keys.
                _orderIdToEnum[GetOrderId(pair.Value)] = pair.Key;
            }

            Items = new ObservableList<IAutoExposureProperty>(NameToPropertyDictionary.Select(pair => new AutoExposureProperty(ixCamera, pair.Value.Item1, pair.Value.Item2, pair.Value.Item3, pair.Value.Item4) { Name = pair.Key }));

            // Only the shutter item gets an AuxProperty, bound to the Exposure_Shutter_Speed
            // value. The pattern match skips this if that item is missing or of another type.
            if (Items.FirstOrDefault(p => p.Name == ShutterSpeedName) is AutoExposureProperty @shutter)
                @shutter.AuxProperty = new CameraValuePropertyEnumerable(EnumCameraPropertyId.Exposure_Shutter_Speed, ixCamera);

            // AeOrderProperty is still null at this point. The first moves happen inside
            // OnNativeAeOrderChanged, which detaches this handler while moving, so
            // ItemsOnCollectionChanged does not run before the property exists.
            Items.CollectionChanged += ItemsOnCollectionChanged;

            AeOrderProperty = new CameraPropertyEnumerable<AeOrder>(EnumCameraPropertyId.AE_Order, ixCamera);
            AeOrderProperty.CollectionView.CurrentChanged += OnNativeAeOrderChanged;
            // Called by hand once so that Items starts out in the camera's current order.
            OnNativeAeOrderChanged(AeOrderProperty.CollectionView, new EventArgs());

            // Maps in both directions: Manual 0 to 2 and Auto 4 to 6. An unexpected value is
            // logged and falls back to Manual, so a camera value of 3 reads as
            // ExposureProgram.Manual.
            var exposureProgramConverter = new P1SdkEnumConverter<ExposureProgram>((ixm) =>
                {
                    var result = ExposureProgramIxu.Manual;
                    switch (ixm)
                    {
                        case ExposureProgram.Manual: result = ExposureProgramIxu.Manual;
                            break;
                        case ExposureProgram.Auto: result = ExposureProgramIxu.Auto;
                            break;
                        default: Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.System,
                                $"Argument {nameof(ixm)} = {ixm}  is out of range!");
                            break;
                    }

                    return (int)result;
                },
                (ixu) =>
                {
                    const int ixuManual = (int)ExposureProgramIxu.Manual;
                    const int ixuAuto = (int)ExposureProgramIxu.Auto;

                    var result = ExposureProgram.Manual;
                    switch (ixu)
                    {
                        case ixuManual: result = ExposureProgram.Manual;
                            break;
                        case ixuAuto: result = ExposureProgram.Auto;
                            break;
                        default: Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.System,
                                $"Argument {nameof(ixu)} = {ixu}  is out of range!");
                            break;
                    }

                    return result;
                });
            // The converter is passed only when IsIxm is false; otherwise no converter is given.
            ExposureProgramProperty = new CameraPropertyEnumerable<ExposureProgram>(EnumCameraPropertyId.Exposure_Program, ixCamera, ixCamera.IsIxm ? null : exposureProgramConverter);
            ExposureProgramProperty.PropertyChanged += ExposureProgramPropertyOnPropertyChanged;
            ExposureProgramProperty.CollectionView.CurrentChanged += ExposureProgramOnCurrentChanged;

            // Called once so that IsActive starts from the camera's current program.
            ExposureProgramOnCurrentChanged(ExposureProgramProperty.CollectionView, new EventArgs());
        }

        /// <summary>
        /// A null Items marks the object as disposed, so a second call returns at once. The
        /// collection handler is detached before Clear, so clearing does not run
        /// ItemsOnCollectionChanged.
        /// </summary>
        public void Dispose()
        {
            if (Items == null)
                return;

            Items.CollectionChanged -= ItemsOnCollectionChanged;
            foreach (var item in Items)
            {
                item.Dispose();
            }

            Items.Clear();
            Items = null;

            AeOrderProperty.CollectionView.CurrentChanged -= OnNativeAeOrderChanged;
            AeOrderProperty.Dispose();
            AeOrderProperty = null;

            ExposureProgramProperty.CollectionView.CurrentChanged -= ExposureProgramOnCurrentChanged;
            ExposureProgramProperty.PropertyChanged -= ExposureProgramPropertyOnPropertyChanged;
            ExposureProgramProperty.Dispose();
            ExposureProgramProperty = null;
        }

        #endregion

        #endregion

        #region Private functions

        #region Event handlers

        private void ItemsOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // The id is recomputed from the current names on every change. If it matches none of
            // the six orders, for example after an item is removed, nothing is written. Moving ISO
            // to the front of [APERTURE, ISO, SHUTTER] gives "ISOAPERTURESHUTTER", which is IAS.
            var aeOrderId = GetOrderId(Items.Select(p => p.Name));
            if (!_orderIdToEnum.ContainsKey(aeOrderId))
                return;
            var order = _orderIdToEnum[aeOrderId];
            // OnNativeAeOrderChanged is detached while the camera is written, so the camera's
            // CurrentChanged does not re-sort Items during this write.
            AeOrderProperty.CollectionView.CurrentChanged -= OnNativeAeOrderChanged;
            AeOrderProperty.MoveCurrentTo(order);
            AeOrderProperty.CollectionView.CurrentChanged += OnNativeAeOrderChanged;
        }

        /// <summary>
        /// Does nothing while the AE-order property is disabled. Otherwise each named item is moved
        /// to positions 0, 1 and 2 in turn; for SIA that is Move(0, shutter), Move(1, ISO), Move(2,
        /// aperture).
        /// </summary>
        private void OnNativeAeOrderChanged(object sender, EventArgs eventArgs)
        {
            if (!AeOrderProperty.IsEnabled)
                return;
            var order = AeOrderProperty.Current;
            var ordered = OrderToNamesOrderDictionary[order];

            var index = 0;
            // Without this detach, each intermediate Move would fire ItemsOnCollectionChanged and
            // could write a partial order back to the camera.
            Items.CollectionChanged -= ItemsOnCollectionChanged;
            foreach (var item in ordered.Select(propName => Items.First(p => p.Name == propName)))
            {
                Items.Move(index++, item);
            }

            Items.CollectionChanged += ItemsOnCollectionChanged;
        }

        private static string GetOrderId(IEnumerable<string> order)
        {
            // Returns "" for an empty sequence, which matches no key in _orderIdToEnum.
            return order.Aggregate("", (s, item) => s + item);
        }

        private void ExposureProgramPropertyOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only the exposure-program property's IsEnabled is passed on, as a change of this
            // object's IsEnabled.
            if (propertyChangedEventArgs.PropertyName.Equals(nameof(ExposureProgramProperty.IsEnabled)))
            {
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        private void ExposureProgramOnCurrentChanged(object sender, EventArgs eventArgs)
        {
            // An unavailable exposure program counts as not active. The camera's state is mirrored
            // without writing it back.
            var isActive = ExposureProgramProperty.IsAvailable && ExposureProgramProperty.IsCurrentEquals(ExposureProgram.Auto);
            if (isActive == _isActive)
                return;

            _isActive = isActive;
            OnPropertyChanged(nameof(IsActive));
        }

        #endregion

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name, so the IsActive setter raises "IsActive".
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion

        #region Finalizer

        // ReSharper disable once UnusedMember.Local
        ~AutoExposureSettings()
        {
            // Managed members and their views are not touched from the finalizer thread; they are
            // released through Dispose.
        }

        #endregion
    }
}
