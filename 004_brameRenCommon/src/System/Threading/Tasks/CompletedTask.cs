namespace System.Threading.Tasks
{
    /// <summary>
    /// A finished task to return where nothing has to be awaited.
    /// </summary>
    public static class CompletedTask
    {
        public static Task Default => Task.CompletedTask;
    }
}
