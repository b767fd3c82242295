/*
 * Fail and both Asserts have empty bodies, so every call to them does nothing.
 */
namespace ModelCoreWrapper
{
    internal class DebugEx
    {
        public static void Fail(string s)
        {
        }

        public static void Assert(bool condition)
        {
        }

        public static void Assert(bool condition, string message)
        {
        }
    }
}
