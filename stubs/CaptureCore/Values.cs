// Stand-in for the camera SDK P1.CaptureCore (device SDK, can't be had): value types, colours,
// readable/writable values and the SDK exception.
using System;
using System.Drawing;
using System.Globalization;

namespace P1.CaptureCore
{
    public enum EnumValueType
    {
        UNKNOWN, Bool, Double, Int, Long, String, UInt, ULong, MilliDegreesCelsius, SizeF, Size, Point, PointF,
        Rectangle, RectangleF, ColorARGB, ColorARGBFloat, ColorRGB, ColorRGBFloat, Enum
    }

    public struct ColorRGB { public uint R, G, B; }
    public struct ColorARGB { public uint A, R, G, B; }
    public struct ColorRGBFloat { public double R, G, B; }
    public struct ColorARGBFloat { public double A, R, G, B; }

    public class CaptureCoreException : Exception
    {
        public CaptureCoreException(string message) : base(message) { }
    }

    public interface IValueRead : IDisposable
    {
        EnumValueType ValueType { get; }
        void GetValue(out bool value);
        void GetValue(out double value);
        void GetValue(out int value);
        void GetValue(out long value);
        /// <summary>Any value reads as text; an Enum value reads as its label.</summary>
        void GetValue(out string value);
        void GetValue(out uint value);
        void GetValue(out ulong value);
        void GetValue(out SizeF value);
        void GetValue(out Size value);
        void GetValue(out Point value);
        void GetValue(out PointF value);
        void GetValue(out Rectangle value);
        void GetValue(out RectangleF value);
        void GetValue(out ColorARGB value);
        void GetValue(out ColorARGBFloat value);
        void GetValue(out ColorRGB value);
        void GetValue(out ColorRGBFloat value);
        uint GetValueUInt32();
        int GetValueEnum();
        double GetValueFloat64();
        Size GetValueArea();
        Rectangle GetValueRect();
    }

    public interface IValueWrite : IValueRead
    {
        void SetValue(bool value);
        void SetValue(double value);
        void SetValue(int value);
        void SetValue(long value);
        void SetValue(string value);
        void SetValue(uint value);
        void SetValue(ulong value);
    }

    /// <summary>
    /// A value as the device holds it: bool, double, int (also Enum and MilliDegreesCelsius), long,
    /// string, uint, ulong, a System.Drawing size/point/rectangle or a colour struct. Numbers convert
    /// between kinds where the value fits; other reads throw CaptureCoreException, as does any read
    /// after Dispose. ToString gives the display text (the label of an Enum value).
    /// </summary>
    public abstract class ValueBase : IValueRead
    {
        bool _disposed;
        protected abstract object RawValue { get; }
        public abstract EnumValueType ValueType { get; }
        protected abstract string Label { get; }

        internal object Raw => _disposed ? throw new CaptureCoreException("The native object has been disposed.") : RawValue;

        public virtual void Dispose() => _disposed = true;

        internal T Get<T>()
        {
            var raw = Raw;
            if (raw is T t)
                return t;
            if (typeof(T) == typeof(string))
                return (T)(object)ToString();
            if (raw is RectangleF rf && typeof(T) == typeof(Rectangle))
                return (T)(object)Rectangle.Round(rf);
            if (raw is IConvertible && !(raw is string) && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                try { return (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture); }
                catch (OverflowException) { }
            }
            throw new CaptureCoreException($"A {ValueType} value can't be read as {typeof(T).Name}.");
        }

        public void GetValue(out bool value) => value = Get<bool>();
        public void GetValue(out double value) => value = Get<double>();
        public void GetValue(out int value) => value = Get<int>();
        public void GetValue(out long value) => value = Get<long>();
        public void GetValue(out string value) => value = Get<string>();
        public void GetValue(out uint value) => value = Get<uint>();
        public void GetValue(out ulong value) => value = Get<ulong>();
        public void GetValue(out SizeF value) => value = Get<SizeF>();
        public void GetValue(out Size value) => value = Get<Size>();
        public void GetValue(out Point value) => value = Get<Point>();
        public void GetValue(out PointF value) => value = Get<PointF>();
        public void GetValue(out Rectangle value) => value = Get<Rectangle>();
        public void GetValue(out RectangleF value) => value = Get<RectangleF>();
        public void GetValue(out ColorARGB value) => value = Get<ColorARGB>();
        public void GetValue(out ColorARGBFloat value) => value = Get<ColorARGBFloat>();
        public void GetValue(out ColorRGB value) => value = Get<ColorRGB>();
        public void GetValue(out ColorRGBFloat value) => value = Get<ColorRGBFloat>();
        public uint GetValueUInt32() => Get<uint>();
        public int GetValueEnum() => Get<int>();
        public double GetValueFloat64() => Get<double>();
        public Size GetValueArea() => Get<Size>();
        public Rectangle GetValueRect() => Get<Rectangle>();

        public override string ToString() => Label ?? Convert.ToString(Raw, CultureInfo.InvariantCulture);
    }

    /// <summary>A value copied out of the device (value-list entries, range bounds); label names an Enum value.</summary>
    public sealed class Value : ValueBase
    {
        readonly object _raw;
        readonly string _label;

        public Value(EnumValueType type, object raw, string label = null)
        {
            ValueType = type;
            _raw = raw;
            _label = label;
        }

        protected override object RawValue => _raw;
        public override EnumValueType ValueType { get; }
        protected override string Label => _label;
    }
}
