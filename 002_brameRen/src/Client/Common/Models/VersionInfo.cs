using brameRen.Common.Helpers;

namespace brameRen.Client.Common.Models
{
    /// <summary>
    /// The application's name, version and copyright as the about page shows them.
    /// </summary>
    public class VersionInfo
    {
        public VersionInfo(IAppInfo info)
        {
            AppName = info?.AppName;
            AppVersion = info?.AppVersion;
            BuildNumber = info?.BuildNumber;
            CommitId = info?.CommitId;
            Copyright = info?.Copyright;
        }

        public string AppName { get; }
        public string AppVersion { get; }
        public string BuildNumber { get; }
        public string CommitId { get; }
        public string Copyright { get; }
    }
}
