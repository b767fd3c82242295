namespace brameRen.Client.Shared.Controls.Zoomer
{
    public delegate void UpdatePlayModeVisibilityEventHandler(object sender, UpdatePlayModeVisibilityEventArgs e);

    public delegate void ResetZoomedImageEventHandler(object sender, ResetZoomedImageEventArgs e);

    public delegate void RequestWhiteBalanceEventHandler(object sender, RequestWhiteBalanceEventArgs e);
}
