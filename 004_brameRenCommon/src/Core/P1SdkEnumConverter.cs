/*
 * Holds a pair of conversions between T and the camera's int values, and uses plain casts for any
 * conversion not given.
 */
using System;

namespace brameRen.Common.Core
{
    public class P1SdkEnumConverter<T>
    {
        public static readonly P1SdkEnumConverter<T> Direct = new P1SdkEnumConverter<T>();

        public P1SdkEnumConverter(Func<T, int> toCamera = null, Func<int, T> fromCamera = null)
        {
            ToCamera = toCamera ?? (val => (int) (object) val);
            // Enum.ToObject throws unless T is an enum type.
            FromCamera = fromCamera ?? (val => (T) Enum.ToObject(typeof(T), val));
        }

        public Func<T, int> ToCamera { get; }

        public Func<int, T> FromCamera { get; }
    }
}
