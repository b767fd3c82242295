using System;
using System.ComponentModel;
using System.Reflection;

namespace brameRen.Common.Utils
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            var type = value.GetType();
            // Returns null when no single member matches, such as combined flag values. Those fall
            // back to ToString("g"), which gives comma-separated names or the number.
            var name = Enum.GetName(type, value);
            if (name == null)
            {
                return value.ToString("g");
            }
            var field = type.GetField(name);
            if (field == null)
            {
                return name;
            }
            var attr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute))
                    as DescriptionAttribute;
            // Without a DescriptionAttribute, the plain member name is used.
            return attr == null ? name : attr.Description;
        }
    }
}
