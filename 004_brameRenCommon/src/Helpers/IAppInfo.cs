namespace brameRen.Common.Helpers
{
    /// <summary>
    /// Read-only strings that identify the app and its build.
    /// </summary>
    public interface IAppInfo
    {
        string AppName { get; }
        string AppVersion { get; }
        string BuildNumber { get; }
        string CommitId { get; }
        string Copyright { get; }
    }
}
