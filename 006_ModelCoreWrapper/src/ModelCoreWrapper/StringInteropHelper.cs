namespace ModelCoreWrapper
{
    /// <summary>
    /// Reads native strings into managed ones; the members are in StringInteropHelper.2.cs.
    /// </summary>
    internal partial class StringInteropHelper
    {
    }
}
