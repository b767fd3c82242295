/*
 * Groups the camera's settings, card and network commands, each exposed as an ICameraAction with
 * its own enabled state.
 */
namespace brameRen.Common.Capturing
{
    public interface ICameraActions
    {
        ICameraAction RestoreSettingsToDefaults { get; }
        ICameraAction SaveSettingsToCard { get; }
        ICameraAction RestoreSettingsFromCard { get; }
        ICameraAction FormatCard { get; }
        ICameraAction NetRevertSettings { get; }
        ICameraAction NetApplySettingsNow { get; }
        ICameraAction NetApplySettingsOnRestart { get; }
    }
}
