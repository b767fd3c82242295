/*
 * Converts camera property values between CaptureCore's typed read/write interfaces and plain
 * boxed .NET values. The typed GetValue or SetValue overload is chosen from the property's
 * reported EnumValueType. On read, CaptureCore colour structs become the C1 colour structs, and
 * CcColorFromC1Color maps them back. A static table also holds display names for enum-valued
 * properties. Callers register a uint-to-name table per enum type, either directly or through a
 * property id, and GetNameForEnum looks names up in it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GARTARO.C1.Framework;
using P1.CaptureCore;

namespace brameRen.Common.Core
{
    public static class PropertyHelperFunctions
    {
        /// <summary>
        /// Maps property ids to the enum type whose names they use. Both listed ids map to
        /// EnumFmcMode, and the Lazy builds the table on first access.
        /// </summary>
        static readonly Lazy<Dictionary<uint, Type>> propertyToEnum = new Lazy<Dictionary<uint, Type>>(() =>
        {
            return new Dictionary<uint, Type>()
            {
                { 85393663u, typeof(EnumFmcMode) },
                { 85328078u, typeof(EnumFmcMode) },
            };
        });

        static Dictionary<uint, Type> PropertyToEnum
        {
            get
            {
                return propertyToEnum.Value;
            }
        }

        /// <summary>
        /// Name tables keyed by enum type, filled only by the two Register methods; the capacity of
        /// 2 is just the initial size.
        /// </summary>
        static readonly Dictionary<Type, Dictionary<uint, string>> CachedEnumToDictionary = new Dictionary<Type, Dictionary<uint, string>>(2);

        /// <summary>
        /// A property id not found in PropertyToEnum is ignored without error. Both mapped ids
        /// share EnumFmcMode, so registering through either one replaces the table used by both.
        /// </summary>
        public static void RegisterNamesForProperty(uint property, Dictionary<uint, string> names)
        {
            if (PropertyToEnum.ContainsKey(property))
            {
                RegisterNamesForEnum(PropertyToEnum[property], names);
            }
        }

        public static void RegisterNamesForEnum(Type enumType, Dictionary<uint, string> names)
        {
            // Replaces any earlier table for the type and stores the caller's dictionary object
            // itself. Later changes the caller makes to that dictionary are therefore seen by
            // lookups.
            CachedEnumToDictionary[enumType] = names;
        }

        /// <summary>
        /// Returns string.Empty when no table is registered for the type. When a table exists but
        /// lacks p, it returns null, because TryGetValue sets ret to default on a miss.
        /// </summary>
        public static string GetNameForEnum(uint p, Type enumType)
        {
            string ret;

            if (CachedEnumToDictionary.TryGetValue(enumType, out Dictionary<uint, string> names))
            {
                names.TryGetValue(p, out ret);
            }
            else
            {
                ret = string.Empty;
            }

            return ret;
        }

        /// <summary>
        /// Widens each numeric value type to double. MilliDegreesCelsius is returned as the raw int
        /// without scaling, so 21500 comes back as 21500.0. Long and ULong values above 2^53 can
        /// lose precision in the conversion. Bool, String, geometry and colour types throw.
        /// </summary>
        public static double GetValue(IValueRead p)
        {
            switch (p.ValueType)
            {
                case EnumValueType.Double:
                    p.GetValue(out double vald);
                    return vald;

                case EnumValueType.Int:
                    p.GetValue(out int vali);
                    return vali;

                case EnumValueType.Long:
                    p.GetValue(out long vall);
                    return vall;

                case EnumValueType.UInt:
                    p.GetValue(out uint valui);
                    return valui;

                case EnumValueType.ULong:
                    p.GetValue(out ulong valul);
                    return valul;

                case EnumValueType.MilliDegreesCelsius:
                    p.GetValue(out int valmc);
                    return valmc;

                default:
                    throw new Exception("Property value type" + p.ValueType + " is not numeric!");
            }
        }

        /// <summary>
        /// Boxes the value as the .NET type that matches ValueType. It returns null for any value
        /// type not listed, and also after logging a CaptureCoreException. Other exceptions reach
        /// the caller, and a null result alone does not show which of the two cases occurred.
        /// </summary>
        public static object CreateObjectOfType(IValueRead p)
        {
            try
            {
                switch (p.ValueType)
                {
                    case EnumValueType.Bool:
                        p.GetValue(out bool val);
                        return val;

                    case EnumValueType.Double:
                        p.GetValue(out double vald);
                        return vald;

                    case EnumValueType.Int:
                        p.GetValue(out int vali);
                        return vali;

                    case EnumValueType.Long:
                        p.GetValue(out long vall);
                        return vall;

                    case EnumValueType.String:
                        p.GetValue(out string vals);
                        return vals;

                    case EnumValueType.UInt:
                        p.GetValue(out uint valui);
                        return valui;

                    case EnumValueType.ULong:
                        p.GetValue(out ulong valul);
                        return valul;

                    case EnumValueType.MilliDegreesCelsius:
                        p.GetValue(out int valmc);
                        return valmc;

                    case EnumValueType.SizeF:
                        p.GetValue(out SizeF valsf);
                        return valsf;

                    case EnumValueType.Size:
                        p.GetValue(out Size valsz);
                        return valsz;

                    case EnumValueType.Point:
                        p.GetValue(out Point valpt);
                        return valpt;

                    case EnumValueType.PointF:
                        p.GetValue(out PointF valptf);
                        return valptf;

                    case EnumValueType.Rectangle:
                        p.GetValue(out Rectangle valrec);
                        return valrec;

                    // RectangleF is read into a RectangleF, so fractional coordinates are kept.
                    case EnumValueType.RectangleF:
                        p.GetValue(out RectangleF valrecf);
                        return valrecf;

                    // ARGB, like the other three colour kinds, is returned as the application's
                    // C1 struct.
                    case EnumValueType.ColorARGB:
                        // Channels are copied one by one; CcColorFromC1Color performs the reverse
                        // copy for all four colour kinds.
                        p.GetValue(out ColorARGB colARGB);
                        return new C1ColorARGB
                        {
                            A = colARGB.A,
                            R = colARGB.R,
                            G = colARGB.G,
                            B = colARGB.B,
                        };

                    case EnumValueType.ColorARGBFloat:
                        p.GetValue(out ColorARGBFloat colARGBF);
                        return new C1ColorARGBFloat
                        {
                            A = colARGBF.A,
                            R = colARGBF.R,
                            G = colARGBF.G,
                            B = colARGBF.B,
                        };

                    case EnumValueType.ColorRGB:
                        p.GetValue(out ColorRGB colRGB);
                        return new C1ColorRGB
                        {
                            R = colRGB.R,
                            G = colRGB.G,
                            B = colRGB.B,
                        };

                    case EnumValueType.ColorRGBFloat:
                        p.GetValue(out ColorRGBFloat colRGBF);
                        return new C1ColorRGBFloat
                        {
                            R = colRGBF.R,
                            G = colRGBF.G,
                            B = colRGBF.B,
                        };

                    default:
                        return null;
                }
            }
            catch (CaptureCoreException e)
            {
                // After logging, control leaves the catch and reaches the final return null.
                Log.LogLine(Log.TraceLevel.Error, Log.defaultTag, "PropertyHelperFunctions failed to get property value. Native object been disposed?");
                Log.LogException(Log.TraceLevel.Error, Log.defaultTag, e, "Exception: ");
            }

            return null;

        }

        /// <summary>
        /// Writes value through the overload that matches ValueType and returns true once the write
        /// succeeds. The casts are unboxing casts, so value must be boxed as exactly that type. A
        /// boxed int for a Double property throws InvalidCastException, and null throws
        /// NullReferenceException; neither is caught. Returns false for all other value types,
        /// including the colour and geometry kinds that CreateObjectOfType can read.
        /// </summary>
        public static bool SetValueOfType(IValueWrite p, object value)
        {
            try
            {
                switch (p.ValueType)
                {
                    case EnumValueType.Bool:
                        p.SetValue((bool)value);
                        break;

                    case EnumValueType.Double:
                        p.SetValue((double)value);
                        break;

                    case EnumValueType.Int:
                        p.SetValue((int)value);
                        break;

                    case EnumValueType.Long:
                        p.SetValue((long)value);
                        break;

                    case EnumValueType.String:
                        p.SetValue((string)value);
                        break;

                    case EnumValueType.UInt:
                        p.SetValue((uint)value);
                        break;

                    case EnumValueType.ULong:
                        p.SetValue((ulong)value);
                        break;

                    // Written as the raw int, in the same unit that GetValue and
                    // CreateObjectOfType return.
                    case EnumValueType.MilliDegreesCelsius:
                        p.SetValue((int)value);
                        break;

                    default:
                        return false;
                }
            }
            catch (CaptureCoreException)
            {
                // Only CaptureCoreException is turned into false; the message builds its text from
                // value through string concatenation.
                Log.LogLine(Log.TraceLevel.Error, Log.defaultTag, "ERROR: Failed to set property value to " + value);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns a boxed C1 colour struct back into the CaptureCore struct of the same kind. Any
        /// other object gives null, and so does a null argument, since null matches none of the
        /// type patterns.
        /// </summary>
        public static object CcColorFromC1Color(object obj)
        {
            switch (obj)
            {
                case C1ColorARGB argb:
                    return new ColorARGB
                    {
                        A = argb.A,
                        R = argb.R,
                        G = argb.G,
                        B = argb.B
                    };

                case C1ColorARGBFloat argbf:
                    return new ColorARGBFloat
                    {
                        A = argbf.A,
                        R = argbf.R,
                        G = argbf.G,
                        B = argbf.B
                    };

                case C1ColorRGB rgb:
                    return new ColorRGB
                    {
                        R = rgb.R,
                        G = rgb.G,
                        B = rgb.B
                    };

                case C1ColorRGBFloat rgbf:
                    return new ColorRGBFloat
                    {
                        R = rgbf.R,
                        G = rgbf.G,
                        B = rgbf.B
                    };

                default:
                    return null;
            }
        }
    }
}
