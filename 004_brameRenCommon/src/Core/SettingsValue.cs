using System;
using System.Globalization;
using P1.CaptureCore;

namespace brameRen.Common.Core
{
    /// <summary>
    /// One camera setting value as the application shows it. Wraps the SDK value; ToString gives
    /// the display text, formatted with StringFormat when one is set.
    /// </summary>
    public class SettingsValue : IDisposable
    {
        private readonly bool _disposeNative;

        public SettingsValue(IValueRead native, bool disposeNative)
        {
            NativeValue = native;
            _disposeNative = disposeNative;
        }

        public IValueRead NativeValue { get; private set; }

        public string StringFormat { get; set; }

        /// <summary>
        /// 0 when both hold the same value; a missing value on either side never compares equal.
        /// </summary>
        public int CompareTo(IValueRead other)
        {
            var mine = NativeValue;
            if (mine == null || other == null) return 1;
            if (mine.ValueType != other.ValueType) return mine.ValueType.CompareTo(other.ValueType);
            switch (mine.ValueType)
            {
                case EnumValueType.Enum:
                    return mine.GetValueEnum().CompareTo(other.GetValueEnum());
                case EnumValueType.Bool:
                    mine.GetValue(out bool b1); other.GetValue(out bool b2);
                    return b1.CompareTo(b2);
                case EnumValueType.Double:
                case EnumValueType.Int:
                case EnumValueType.Long:
                case EnumValueType.UInt:
                case EnumValueType.ULong:
                case EnumValueType.MilliDegreesCelsius:
                    return mine.GetValueFloat64().CompareTo(other.GetValueFloat64());
                default:
                    mine.GetValue(out string s1); other.GetValue(out string s2);
                    return string.CompareOrdinal(s1, s2);
            }
        }

        public int CompareTo(SettingsValue other) => CompareTo(other?.NativeValue);

        public override string ToString()
        {
            var native = NativeValue;
            if (native == null) return string.Empty;
            native.GetValue(out string text);
            if (string.IsNullOrEmpty(StringFormat)) return text;
            switch (native.ValueType)
            {
                case EnumValueType.Double:
                case EnumValueType.Int:
                case EnumValueType.Long:
                case EnumValueType.UInt:
                case EnumValueType.ULong:
                    return string.Format(CultureInfo.InvariantCulture, StringFormat, native.GetValueFloat64());
                default:
                    return string.Format(CultureInfo.InvariantCulture, StringFormat, text);
            }
        }

        public void Dispose()
        {
            if (_disposeNative) (NativeValue as IDisposable)?.Dispose();
            NativeValue = null;
        }
    }
}
