namespace ModelCoreWrapper
{
    /// <summary>
    /// Reads native strings into managed ones; the members are in StringInteropHelper.NativeStrings.cs.
    /// </summary>
    internal partial class StringInteropHelper
    {
    }
}
