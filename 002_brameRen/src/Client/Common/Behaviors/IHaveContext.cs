namespace brameRen.Client.Common.Behaviors
{
    /// <summary>
    /// A view model told when the context it works in changes.
    /// </summary>
    public interface IHaveContext
    {
        void ContextChanged(object context);
    }
}
