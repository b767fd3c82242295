namespace brameRen.Properties {
    using System;
    
    
    internal sealed partial class Settings {
        protected override void OnSettingsLoaded(object sender, global::System.Configuration.SettingsLoadedEventArgs e) {
            try {
                base.OnSettingsLoaded(sender, e);
                if (ShouldUpgrade)
                {
                    this.Upgrade();
                }
            }
            catch (System.Exception ex)
            {
                GARTARO.C1.Framework.Log.LogException(GARTARO.C1.Framework.Log.TraceLevel.Error, GARTARO.C1.Framework.Log.TraceTag.None, ex, "Failed to upgrade application settings from older version. Default settings will be used.");
            }
            finally
            {
                ShouldUpgrade = false;
                var assembly = global::System.Reflection.Assembly.GetEntryAssembly();
                ApplicationVersion = assembly.GetName().Version.ToString();
            }
        }
    }
}
