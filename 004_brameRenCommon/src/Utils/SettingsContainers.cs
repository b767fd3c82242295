namespace brameRen.Common.Utils
{
    // The texts the two-key indexers of the settings containers read and write.
    public partial class CameraSettingsContainer
    {
        /// <summary>
        /// Kept as an inner dictionary of this container, so it is saved with it.
        /// </summary>
        protected PreferncesDictionary<string, string> PreferncesContainer => this[nameof(PreferncesContainer)];
    }

    public partial class SystemSettingsContainer
    {
        protected PreferncesDictionary<string, string> PreferncesContainer => this;
    }
}
