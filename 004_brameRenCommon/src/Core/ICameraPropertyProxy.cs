/*
 * Declares the wrapper hierarchy for camera properties. ICameraProperty carries the enabled and
 * available flags and a display format, and ICameraValueProperty adds the current SettingsValue.
 * ICameraValuePropertyWithRange adds optional bounds, and IBindingCameraProperty<TValue> adds a
 * typed value with typed limits. The enumerable branch adds a collection view of allowed values,
 * read either as SettingsValue or as TEnum, and every level is IDisposable.
 */
using GARTARO.C1.Common;
using P1.CaptureCore;
using brameRen.Common.Utils;
using System;
using System.ComponentModel;

namespace brameRen.Common.Core
{
    public interface ICameraProperty : INotifyPropertyChanged, IDisposable
    {
        bool IsEnabled { get; }
        bool IsAvailable { get; }
        string StringFormat { get; }
    }

    public interface ICameraValueProperty : ICameraProperty, INotifyPropertyChanged, IDisposable
    {
        SettingsValue Current { get; }
        MutableSettingsValue MutableCurrent { get; }
    }

    public interface ICameraValuePropertyWithRange : ICameraValueProperty, INotifyPropertyChanged, IDisposable
    {
        bool HasRange { get; }
        SettingsValue RangeMin { get;  }
        SettingsValue RangeMax { get; }
    }

    public interface ICameraPropertyEnumerable : ICameraProperty, INotifyPropertyChanged, IDisposable
    {
        ICollectionView CollectionView { get; }
        bool IsOn { get; }
        /// <summary>
        /// onItemNotFound is optional and defaults to null.
        /// </summary>
        ICollectionView ToCollectionView(TupleList<string, string> propertyToViewNameConvertor, Action<ICollectionView> onItemNotFound = null);
    }

    public interface ICameraValuePropertyEnumerable : ICameraPropertyEnumerable, ICameraProperty, INotifyPropertyChanged, IDisposable, ICameraValueProperty
    {
        SettingsValue FindValueInList(IValueRead ethalon);
        bool MoveCurrentTo(Func<SettingsValue, bool> predicate);
    }

    /// <summary>
    /// TEnum has no constraint, so any type argument compiles, not only enums.
    /// </summary>
    public interface ICameraEnumPropertyEnumerable<TEnum> : ICameraPropertyEnumerable, ICameraProperty, INotifyPropertyChanged, IDisposable
    {
        TEnum Current { get; }
        bool MoveCurrentTo(TEnum val);
        bool IsCurrentEquals(TEnum val);
        bool Contains(TEnum val);
    }

    /// <summary>
    /// Value, MinValue and MaxValue sit alongside the inherited SettingsValue members Current,
    /// RangeMin and RangeMax.
    /// </summary>
    public interface IBindingCameraProperty<TValue> : ICameraValuePropertyWithRange, ICameraValueProperty, ICameraProperty, INotifyPropertyChanged, IDisposable
    {
        TValue Value { get; set; }
        TValue MinValue { get; }
        TValue MaxValue { get; }
    }
}
