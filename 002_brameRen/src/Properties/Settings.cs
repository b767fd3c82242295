/*
 * Typed per-user application settings backed by the .NET settings provider: each property reads or
 * writes the base indexer under its own name and casts the stored object to the declared type.
 * Defaults come from the DefaultSettingValue attributes, and user-scoped values are persisted per
 * user when Save is called, which ApplicationSettingsService does. The partial OnSettingsLoaded in
 * Settings.Designer.cs uses ShouldUpgrade to pull values forward from an older version once, then
 * clears it and records ApplicationVersion.
 */
namespace brameRen.Properties {
    using System.Configuration;
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized returns a synchronized wrapper around the single instance; every caller of
        /// Default shares it, so a change made through any caller is seen by all others.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// A user with no saved value gets the object read from the childless element in the
        /// attribute.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<CameraSettingsContainer />")]
        public global::brameRen.Common.Utils.CameraSettingsContainer Cameras {
            get {
                // The string key must match the property name, since the provider looks the value
                // up by it; renaming one without the other breaks the lookup.
                return ((global::brameRen.Common.Utils.CameraSettingsContainer)(this["Cameras"]));
            }
            set {
                this["Cameras"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<RecipeSettingsContainer />")]
        public global::brameRen.Common.Utils.RecipeSettingsContainer Recipes {
            get {
                return ((global::brameRen.Common.Utils.RecipeSettingsContainer)(this["Recipes"]));
            }
            set {
                this["Recipes"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<SystemSettingsContainer />")]
        public global::brameRen.Common.Utils.SystemSettingsContainer System {
            // ApplicationSettingsService.ResetHwAcceleration writes into this container by string
            // key, so the System object read here carries that flag.
            get {
                return ((global::brameRen.Common.Utils.SystemSettingsContainer)(this["System"]));
            }
            set {
                this["System"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ApplicationVersion {
            // Empty by default; OnSettingsLoaded overwrites it with the entry assembly's version
            // each time settings load.
            get {
                return ((string)(this["ApplicationVersion"]));
            }
            set {
                this["ApplicationVersion"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Maximized")]
        public global::System.Windows.WindowState MainWindowState {
            // Stored as text and converted back, so a user without a saved value reads
            // WindowState.Maximized.
            get {
                return ((global::System.Windows.WindowState)(this["MainWindowState"]));
            }
            set {
                this["MainWindowState"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0,0,0")]
        public global::System.Windows.Rect MainWindowBounds {
            // The default 0,0,0,0 parses to a Rect at the origin with zero width and height.
            get {
                return ((global::System.Windows.Rect)(this["MainWindowBounds"]));
            }
            set {
                this["MainWindowBounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MainWindowPlacement {
            get {
                return ((string)(this["MainWindowPlacement"]));
            }
            set {
                this["MainWindowPlacement"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowSettingsWarning {
            get {
                return ((bool)(this["ShowSettingsWarning"]));
            }
            set {
                this["ShowSettingsWarning"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShouldUpgrade {
            // True by default, so the first load of a fresh user config runs Upgrade;
            // OnSettingsLoaded then sets it to false in its finally block, even when Upgrade
            // throws.
            get {
                return ((bool)(this["ShouldUpgrade"]));
            }
            set {
                this["ShouldUpgrade"] = value;
            }
        }
    }
}
