/*
 * Three class attributes that each fetch a settings container from a static property, named by a
 * type and a property name. The getter runs in the attribute constructor, so it runs whenever
 * reflection creates the attribute. Any failure is logged and replaced by a freshly built default
 * container. The three attributes differ only in the container type they produce.
 */
using System;
using brameRen.Common.Utils;
using GARTARO.C1.Framework;

namespace brameRen.Common.Preferences
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RecipeContainerAttribute : Attribute
    {
        public RecipeContainerAttribute(Type containerType, string property)
        {
            try
            {
                // BuildStaticGet returns a getter delegate that is invoked at once. Errors from
                // building the delegate and from calling it both land in the catch.
                Container = ReflectionHelpers.BuildStaticGet<RecipeSettingsContainer>(containerType, property)();
            }
            catch (Exception e)
            {
                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Undefined, e, "Failed to restore recipe setting from application preferences. Load default.");
                // A container built with no arguments is not assigned to any static property.
                Container = new RecipeSettingsContainer();
            }
        }

        public RecipeSettingsContainer Container { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CamerasContainerAttribute : Attribute
    {
        public CamerasContainerAttribute(Type containerType, string property)
        {
            try
            {
                Container = ReflectionHelpers.BuildStaticGet<CameraSettingsContainer>(containerType, property)();
            }
            catch (Exception e)
            {
                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Undefined, e, "Failed to restore camera setting from application preferences. Load default.");
                Container = new CameraSettingsContainer();
            }
        }

        public CameraSettingsContainer Container { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SystemContainerAttribute : Attribute
    {
        public SystemContainerAttribute(Type containerType, string property)
        {
            try
            {
                Container = ReflectionHelpers.BuildStaticGet<SystemSettingsContainer>(containerType, property)();
            }
            catch (Exception e)
            {
                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.Undefined, e, "Failed to restore system setting from application preferences. Load default.");
                Container = new SystemSettingsContainer();
            }
        }

        public SystemSettingsContainer Container { get; private set; }
    }
}
