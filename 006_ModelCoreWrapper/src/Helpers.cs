/// <summary>
/// Returns the high 32 bits XOR (the low 32 bits times 33), wrapping on overflow.
/// </summary>
internal class Helpers
{
    internal static int Convert64BitHashTo32Bit(long hash64bit)
    {
        return (int)(hash64bit >> 32) ^ (int)hash64bit * 33;
    }
}
