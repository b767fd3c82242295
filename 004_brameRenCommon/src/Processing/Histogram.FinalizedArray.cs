namespace brameRen.Common.Processing
{
    internal partial class Histogram
    {
        /// <summary>
        /// Scales src to 0..HistogramHeight against the peak shared by all channels.
        /// </summary>
        private static unsafe void BuildFinalizedArray(int* src, int* dst, int size, int valueMax)
        {
            for (int i = 0; i < size; i++)
            {
                dst[i] = valueMax > 0 ? (int)((long)src[i] * HistogramHeight / valueMax) : 0;
            }
        }
    }
}
