// Stand-in for the native exposure meter (ExposureEvaluation): the exposure level, in stops from
// middle grey, of 8-bit pixels, measured the way the image SDK stand-in meters a rendered image.
using System;

namespace ExposureEvaluation
{
    public static class ExposureMeter
    {
        /// <summary>Tightly packed 3-byte BGR pixels; writes the level (float) to result.</summary>
        public static unsafe void CalculateExposureLevel(IntPtr pixels, IntPtr result, int width, int height)
        {
            byte* p = (byte*)pixels;
            CalculateExposureLevel((IntPtr)(p + 2), (IntPtr)(p + 1), (IntPtr)p, 3, (uint)width, (uint)height, result);
        }

        /// <summary>Channel pointers into interleaved pixels of bytesPerPixel bytes, rows without padding; writes the level (float) to result.</summary>
        public static unsafe void CalculateExposureLevel(IntPtr red, IntPtr green, IntPtr blue, uint bytesPerPixel, uint width, uint height, IntPtr result)
        {
            byte* r = (byte*)red, g = (byte*)green, b = (byte*)blue;
            long sum = 0, count = (long)width * height;
            for (long i = 0; i < count * bytesPerPixel; i += bytesPerPixel)
                sum += (r[i] * 306 + g[i] * 601 + b[i] * 117) >> 10;
            double mean = count == 0 ? 0 : sum / (255.0 * count);
            *(float*)result = (float)Math.Log(Math.Max(mean, 1e-4) / 0.18, 2);
        }
    }
}
