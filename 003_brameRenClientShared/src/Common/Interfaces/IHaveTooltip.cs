namespace brameRen.Client.Common.Interfaces
{
    /// <summary>
    /// A view model that supplies a tooltip and how long it is shown (milliseconds).
    /// </summary>
    public interface IHaveTooltip
    {
        object ToolTip { get; }

        int ToolTipDuration { get; }
    }
}
