using System;
using System.ComponentModel;
using System.Threading.Tasks;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;
using P1.CaptureCore;

namespace brameRen.Common.Core
{
    /// <summary>Inert placeholder list of an offline camera: unavailable, empty, never on.</summary>
    internal class DummyCamPropertyEnumerable : ICameraValuePropertyEnumerable
    {
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

        public bool IsEnabled => false;
        public bool IsAvailable => false;
        public string StringFormat => null;
        public ICollectionView CollectionView => null;
        public bool IsOn => false;
        public SettingsValue Current => null;
        public MutableSettingsValue MutableCurrent => null;

        public ICollectionView ToCollectionView(TupleList<string, string> propertyToViewNameConvertor, Action<ICollectionView> onItemNotFound = null) => null;
        public SettingsValue FindValueInList(IValueRead ethalon) => null;
        public bool MoveCurrentTo(Func<SettingsValue, bool> predicate) => false;
        public void Dispose() { }
    }

    internal partial class DummyCamPropertyEnumerable<T>
    {
        public bool MoveCurrentTo(T val) => false;
        public bool IsCurrentEquals(T val) => false;
        public bool Contains(T val) => false;
    }

    /// <summary>Inert placeholder value of an offline camera.</summary>
    internal class DummyBindingCamProperty<T> : DummyCamPropertyEnumerable, IBindingCameraProperty<T>
    {
        public static readonly DummyBindingCamProperty<T> Shared = new DummyBindingCamProperty<T>();

        public T Value { get => default(T); set { } }
        public T MinValue => default(T);
        public T MaxValue => default(T);
        public bool HasRange => false;
        public SettingsValue RangeMin => null;
        public SettingsValue RangeMax => null;
    }

    internal class DummyCameraAction : ICameraAction
    {
        public static readonly DummyCameraAction Shared = new DummyCameraAction();

        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public bool IsEnabled => false;
        public Task<bool> Do() => Task.FromResult(false);
    }

    internal class DummyAutoExposureSettings : IAutoExposureSettings
    {
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public bool IsEnabled => false;
        public bool IsActive { get => false; set { } }
        public IObservableList<IAutoExposureProperty> Items { get; } = new ObservableList<IAutoExposureProperty>();
        public void Dispose() { }
    }
}
