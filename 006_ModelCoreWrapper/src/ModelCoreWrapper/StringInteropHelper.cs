namespace ModelCoreWrapper
{
    /// <summary>
    /// Has no members, so nothing here takes part in string interop.
    /// </summary>
    internal class StringInteropHelper
    {
    }
}
