namespace brameRen.Client.Common.Interfaces
{
    /// <summary>
    /// A tab or item the user may remove.
    /// </summary>
    public interface IRemovable
    {
        bool IsRemovable { get; }
        bool CanBeRemoved { get; }
        /// <summary>
        /// True when the item was removed.
        /// </summary>
        bool Remove();
    }
}
