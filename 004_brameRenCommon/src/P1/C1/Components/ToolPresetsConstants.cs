/*
 * Holds fixed descriptions of tool preset folders and adjustable settings for where styles are
 * loaded from, with no logic beyond construction.
 */
namespace brameRen.Common.P1.C1.Components
{
    public class ToolPresetInfo
    {
        public string FolderNameOnDisk { get; private set; }

        public string LocalizedName { get; private set; }

        public string FolderNameOnDiskInCO5 { get; private set; }

        public ToolPresetInfo(string folderNameOnDisk, string localizedName, string folderNameOnDiskInCO5)
        {
            this.FolderNameOnDiskInCO5 = folderNameOnDiskInCO5;
            this.FolderNameOnDisk = folderNameOnDisk;
            this.LocalizedName = localizedName;
        }

        /// <summary>
        /// The CO5 folder name defaults to the same folder name used on disk.
        /// </summary>
        public ToolPresetInfo(string folderNameOnDisk, string localizedName)
        {
            this.FolderNameOnDisk = folderNameOnDisk;
            this.LocalizedName = localizedName;
            this.FolderNameOnDiskInCO5 = folderNameOnDisk;
        }
    }

    public class StyleLoadPathConfiguration
    {
        public string Path { get; set; }

        public System.Collections.Generic.List<string> FileNameFilter { get; set; }

        /// <summary>
        /// FileNameFilter stays null when no list is given; this constructor adds no default
        /// filter.
        /// </summary>
        public StyleLoadPathConfiguration(string path, System.Collections.Generic.List<string> fileNameFilter = null)
        {
            Path = path;
            FileNameFilter = fileNameFilter;
        }
    }
}
