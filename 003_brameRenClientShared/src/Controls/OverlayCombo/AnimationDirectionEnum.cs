namespace brameRen.Client.Shared.Controls.OverlayCombo
{
    /// <summary>
    /// Which way the drop-down list of <see cref="OverlayComboBox"/> opens.
    /// </summary>
    public enum AnimationDirectionEnum
    {
        UpDown,
        Up,
        Down
    }
}
