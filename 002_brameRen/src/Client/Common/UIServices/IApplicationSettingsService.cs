namespace brameRen.Client.Common.UIServices
{
    /// <summary>
    /// The user settings file: corrupt-file check, save, and turning hardware acceleration off.
    /// </summary>
    public interface IApplicationSettingsService
    {
        bool VerifyPreferencesOrReset();
        void Save();
        void ResetHwAcceleration();
    }
}
