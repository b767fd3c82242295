namespace brameRen.Utils
{
    /// <summary>
    /// Typed event delegate: the sender and the arguments keep their own types.
    /// </summary>
    public static class GenericEvent<TS, TA>
    {
        public delegate void Handler(TS sender, TA args);
    }
}
