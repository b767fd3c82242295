/*
 * Plain mutable holder for four numeric fields describing a taken image, each zero until set.
 */
using System;

namespace brameRen.Common.Capturing
{
    public class TakenImageData
    {
        public UInt32 LineNumber = 0;
        public UInt32 NumberInLine = 0;
        public UInt64 GpsEventId = 0;
        public Int64 UtcMicroSeconds = 0;
    }
}
