using System;

namespace brameRen.Client.Common.Models
{
    /// <summary>
    /// Marks the page a main screen opens on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupScreenAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a page listed in its screen's menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MenuItemAttribute : Attribute
    {
    }

    /// <summary>
    /// The title a page is listed under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NameAttribute : Attribute
    {
        public NameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class StartupPageTitle
    {
        public const string Processing = "Processing";
    }
}
