namespace brameRen.Common.Processing
{
    /// <summary>
    /// A file a batch job reads or writes, and what it is.
    /// </summary>
    public class BatchJobFile
    {
        public string Path { get; set; }
        public BatchJobFileType Type { get; set; }
    }

    /// <summary>
    /// A source of a batch job; a multi-head source also names its left and right captures.
    /// </summary>
    public class BatchJobSourceFile : BatchJobFile
    {
        public string LeftPath { get; set; }
        public string RightPath { get; set; }
        /// <summary>
        /// Rotation of the capture in degrees, taken from its draft.
        /// </summary>
        public float Rotation { get; set; }
    }
}
