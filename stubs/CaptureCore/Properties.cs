// Stand-in for the camera SDK P1.CaptureCore (device SDK, can't be had): property handles, setting
// descriptors, value lists and the property list of a simulated camera or capture object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace P1.CaptureCore
{
    public interface IProperty : IValueWrite, IDisposable
    {
        uint Id { get; }
        string Name { get; }
        string Group { get; }
        bool IsDisabled();
        bool IsReadOnly();
        ISettingDescriptor GetSettingDescriptor();
        void SetValue(IValueRead value);
    }

    public interface IPropertyList : IDisposable
    {
        IProperty First();
        /// <summary>Null after the last one.</summary>
        IProperty Next(IProperty current);
    }

    public interface ISettingDescriptor : IDisposable
    {
        EnumValueType ValueType { get; }
        bool HasValueList();
        IValueList GetValueList();
        bool HasRange();
        /// <summary>Null when the setting has no range.</summary>
        IValueRead RangeMinimum();
        IValueRead RangeMaximum();
    }

    public interface IValueList : IDisposable
    {
        uint Size();
        IValueRead First();
        IValueRead Next(IValueRead current);
    }

    /// <summary>One setting as the device keeps it; every handle on it reads it live.</summary>
    internal sealed class PropertyState
    {
        public uint Id;
        public string Group, Name;
        public EnumValueType Type;
        public object Value, Default;
        public object[] List;
        public Dictionary<int, string> Labels;
        public object Min, Max;
        public bool ReadOnly, Disabled;
        public Func<bool> ReadOnlyWhen;
        public Func<object> Live;
        public uint[] Dependents = new uint[0];
        public SimulatedCamera Owner;

        public object Current => Live != null ? Live() : Value;
        public bool IsReadOnly => ReadOnly || Owner == null || (ReadOnlyWhen?.Invoke() ?? false);
        public string LabelOf(object v) => Labels != null && v is int i && Labels.TryGetValue(i, out var l) ? l : null;
        public Value Copy(object v) => new Value(Type, v, LabelOf(v));
        public PropertyState Values(params object[] list) { List = list; return this; }
        public PropertyState Range(object min, object max) { (Min, Max) = (min, max); return this; }
        public PropertyState ReadOnlyIf(Func<bool> when) { ReadOnlyWhen = when; return this; }
        /// <summary>Ids whose descriptor and value are announced again after a write to this one.</summary>
        public PropertyState Affects(params object[] ids) { Dependents = ids.Select(Convert.ToUInt32).ToArray(); return this; }
    }

    /// <summary>A handle on a PropertyState: disposable on its own, always showing the current value.</summary>
    internal sealed class Property : ValueBase, IProperty
    {
        readonly PropertyState _s;

        public Property(PropertyState s) => _s = s;

        protected override object RawValue => _s.Current;
        public override EnumValueType ValueType => _s.Type;
        protected override string Label => _s.LabelOf(_s.Current);
        public uint Id => _s.Id;
        public string Name => _s.Name;
        public string Group => _s.Group;
        public bool IsDisabled() => _s.Disabled;
        public bool IsReadOnly() => _s.IsReadOnly;
        public ISettingDescriptor GetSettingDescriptor() => new Descriptor(_s);

        public void SetValue(IValueRead value) =>
            Write(value is ValueBase v ? v.Raw : throw new CaptureCoreException("Unknown value object."));
        public void SetValue(bool value) => Write(value);
        public void SetValue(double value) => Write(value);
        public void SetValue(int value) => Write(value);
        public void SetValue(long value) => Write(value);
        public void SetValue(string value) => Write(value);
        public void SetValue(uint value) => Write(value);
        public void SetValue(ulong value) => Write(value);

        void Write(object value)
        {
            var _ = Raw;
            if (_s.Owner == null)
                throw new CaptureCoreException($"{_s.Name} is read-only.");
            _s.Owner.Write(_s, value);
        }
    }

    internal sealed class Descriptor : ISettingDescriptor
    {
        readonly PropertyState _s;

        public Descriptor(PropertyState s) => _s = s;

        public EnumValueType ValueType => _s.Type;
        public bool HasValueList() => _s.List != null;
        public IValueList GetValueList() => _s.List == null ? null : new ValueList(_s.List.Select(_s.Copy).ToList());
        public bool HasRange() => _s.Min != null;
        public IValueRead RangeMinimum() => _s.Min == null ? null : _s.Copy(_s.Min);
        public IValueRead RangeMaximum() => _s.Max == null ? null : _s.Copy(_s.Max);
        public void Dispose() { }
    }

    internal sealed class ValueList : IValueList
    {
        readonly List<Value> _items;

        public ValueList(List<Value> items) => _items = items;

        public uint Size() => (uint)_items.Count;
        public IValueRead First() => _items.FirstOrDefault();
        public IValueRead Next(IValueRead current) => _items.SkipWhile(v => v != current).Skip(1).FirstOrDefault();
        public void Dispose() { }
    }

    internal sealed class PropertyList : IPropertyList
    {
        readonly List<IProperty> _items;

        public PropertyList(IEnumerable<PropertyState> states) => _items = states.Select(s => (IProperty)new Property(s)).ToList();

        public IProperty First() => _items.FirstOrDefault();
        public IProperty Next(IProperty current) => _items.SkipWhile(p => p != current).Skip(1).FirstOrDefault();
        public void Dispose() { }
    }
}
