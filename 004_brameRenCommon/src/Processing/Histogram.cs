/*
 * Builds four-channel histograms (red, green, blue and luma), either from a native
 * image-processing library or by counting packed 8-bit pixels. BuildFromFile asks a histogram
 * processor for a preview histogram and copies its four native arrays into managed int arrays.
 * BuildFromPixels counts 256 bins per channel and computes luma with fixed-point weights. It then
 * hands the counts to Finalize, which runs RemoveHoles, FindEndPoints and two passes of
 * RemoveSpikes on each channel, in that order. Finalize then builds the output arrays against one
 * maximum shared by all channels. Both paths store the channels in the result at the Channels enum
 * values.
 */
using ImgCore;
using brameRen.Common.ImageCore;
using System;
using System.Runtime.InteropServices;
using GARTARO.C1.Framework;
using System.Windows.Media;
using System.Threading.Tasks;
using GARTARO.C1.Common.ImageCore;
using System.Drawing;

namespace brameRen.Common.Processing
{
	internal partial class Histogram
	{
        /// <summary>
        /// Both dimensions are passed as the requested preview size in BuildFromFile; the pixel
        /// path uses its own fixed 256 bins.
        /// </summary>
        public static int HistogramWidth { get { return 256; } }
        public static int HistogramHeight { get { return 256; } }

        /// <summary>
        /// Values are the indexes into the returned int[][] arrays; First and Last alias Red and
        /// Luma to bound a loop over all four.
        /// </summary>
        public enum Channels
		{
			Red   = 0,
			Green = 1,
			Blue  = 2,
			Luma  = 3,
			First = Red,
			Last  = Luma
		}

        /// <summary>
        /// Logs and returns null when ici is null, when the processor reports failure, or when it
        /// returns a histogram of zero width.
        /// </summary>
        public static int[][] BuildFromFile(ImageCoreImage ici, string proxyPath, IC_ProcessSettings settings)
        {
            if (ici != null)
            {
                return ImageCoreProcessor.Factory.DispatchSync(ImageCoreProcessor.Factory.ProcessorType.Histogram, histogramProcessor =>
                {
                    histogramProcessor.SetSource(new ImageCoreProcessor.SourceSettings(ici, proxyPath));

                    IC_HistogramInfo histogram = new IC_HistogramInfo();
                    Size histogramSize = new System.Drawing.Size(Histogram.HistogramWidth, Histogram.HistogramHeight);

                    if (histogramProcessor.GetPreviewHistogram(ref settings, histogramSize, out histogram, IC_HistogramType.IC_HIST_ALL))
                    {
                        if (histogram.width > 0)
                        {
                            // Slots follow the Channels enum, so the blue pair goes to index 2
                            // even though it is filled before green.
                            var histogramValues = new int[4][];
                            var rawValues = new Tuple<IntPtr, int[]>[4];

                            //R
                            histogramValues[0] = new int[histogram.width];
                            rawValues[0] = new Tuple<IntPtr, int[]>(histogram.histogramR, histogramValues[0]);
                            //B
                            histogramValues[2] = new int[histogram.width];
                            rawValues[2] = new Tuple<IntPtr, int[]>(histogram.histogramB, histogramValues[2]);
                            //G
                            histogramValues[1] = new int[histogram.width];
                            rawValues[1] = new Tuple<IntPtr, int[]>(histogram.histogramG, histogramValues[1]);
                            //L
                            histogramValues[3] = new int[histogram.width];
                            rawValues[3] = new Tuple<IntPtr, int[]>(histogram.histogramL, histogramValues[3]);

                            // Each iteration copies histogram.width ints from one native buffer
                            // into its own managed array, so the four copies touch separate memory
                            // and can run in parallel. The counts are returned as they come,
                            // without the Finalize smoothing that BuildFromPixels applies.
                            Parallel.For(0, 4, chanelIdx =>
                            {
                                Marshal.Copy(rawValues[chanelIdx].Item1, rawValues[chanelIdx].Item2, 0, histogram.width);
                            });

                            return histogramValues;
                        }
                        else
                        {
                            Log.LogLine(Log.Levels.Error, Log.Tags.View, "Histogram.BuildFromFile() failed to calculate ImageCore histogram.");
                        }
                    }
                    else
                    {
                        Log.LogLine(Log.Levels.Error, Log.Tags.View, "Histogram.BuildFromFile() failed to calculate ImageCore histogram.");
                    }

                    return null;
                });
            }

            Log.LogLine(Log.Levels.Error, Log.Tags.View, "Histogram.BuildFromFile() bad ImageCore file handle.");
            return null;
		}

		/// <remarks>Calls BuildFromPixels(PixelFormat)</remarks>
		public static unsafe int[][] BuildFromPixels(byte[] pixelByteArray, PixelFormat format)
		{
			// Pinning keeps the array from moving while the pointer overload reads it.
			fixed (byte* addr = pixelByteArray)
			{
				return BuildFromPixels(addr, pixelByteArray.Length, format);
			}
		}

		public static unsafe int[][] BuildFromPixels(byte* pixelByteArray, int pixelByteArrayLength, PixelFormat format)
		{
            int[][] output;

            int Channels;
			int SrcOffsetRed;
			int SrcOffsetGreen;
			int SrcOffsetBlue;

            // Only Rgb24, Bgr24 and Bgra32 are accepted. Bgr24 and Bgra32 store blue first, and the
            // alpha byte of Bgra32 is skipped by the stride of 4.
            if (PixelFormats.Rgb24.Equals(format))
			{
				Channels = 3;
				SrcOffsetRed = 0;
				SrcOffsetGreen = 1;
				SrcOffsetBlue = 2;
			}
			else if (PixelFormats.Bgr24.Equals(format))
			{
				Channels = 3;
				SrcOffsetRed = 2;
				SrcOffsetGreen = 1;
				SrcOffsetBlue = 0;
			}
			else if (PixelFormats.Bgra32.Equals(format))
			{
				Channels = 4;
				SrcOffsetRed = 2;
				SrcOffsetGreen = 1;
				SrcOffsetBlue = 0;
			}
			else
			{
				throw new BadImageFormatException();
			}

			int[] inputRed = new int[256];
			int[] inputGreen = new int[256];
			int[] inputBlue = new int[256];
			int[] inputLuma = new int[256];

			// width is the pixel count; trailing bytes that don't fill a whole pixel are ignored,
			// e.g. 10 bytes of Rgb24 give 3 pixels.
			int width = pixelByteArrayLength / Channels;
			for (int x = 0; x < width; x++)
			{
				byte r = pixelByteArray[Channels * x + SrcOffsetRed];
				byte g = pixelByteArray[Channels * x + SrcOffsetGreen];
				byte b = pixelByteArray[Channels * x + SrcOffsetBlue];
				byte y = RGB2Y_FP(r, g, b);
				// Each byte value is its own bin, so all 256 bins can be hit and no bounds check
				// is needed.
				inputBlue[b]++;
				inputGreen[g]++;
				inputRed[r]++;
				inputLuma[y]++;
			}
			Finalize(inputRed, inputGreen, inputBlue, inputLuma, out output);

            return output;
		}

        private static unsafe void Finalize(int[] inputR, int[] inputG, int[] inputB, int[] inputL, out int[][] output)
        {
            if (inputL.Length != inputG.Length || inputL.Length != inputG.Length || inputL.Length != inputB.Length)
            {
                throw new ArgumentException("input(length)");
            }

            int size = inputL.Length;

            fixed (int* ptr = inputL)
            {
                RemoveHoles(ptr, size);
            }

            fixed (int* ptr = inputR)
            {
                RemoveHoles(ptr, size);
            }

            fixed (int* ptr = inputG)
            {
                RemoveHoles(ptr, size);
            }

            fixed (int* ptr = inputB)
            {
                RemoveHoles(ptr, size);
            }

            int startIndexL;
            int endIndexL;

            // End points are taken after RemoveHoles, so they reflect the filled and compressed
            // counts, not the raw ones.
            fixed (int* ptr = inputL)
            {
                FindEndPoints(ptr, size, out startIndexL, out endIndexL);
            }

            int startIndexR;
            int endIndexR;

            fixed (int* ptr = inputR)
            {
                FindEndPoints(ptr, size, out startIndexR, out endIndexR);
            }

            int startIndexG;
            int endIndexG;

            fixed (int* ptr = inputG)
            {
                FindEndPoints(ptr, size, out startIndexG, out endIndexG);
            }

            int startIndexB;
            int endIndexB;

            fixed (int* ptr = inputB)
            {
                FindEndPoints(ptr, size, out startIndexB, out endIndexB);
            }

            // Two passes; each RemoveSpikes pass also reads values already moved earlier in the
            // same pass, so the second pass smooths further.
            for (int i = 0; i < 2; i++)
            {
                fixed (int* ptr = inputL)
                {
                    RemoveSpikes(ptr, startIndexL, endIndexL);
                }

                fixed (int* ptr = inputR)
                {
                    RemoveSpikes(ptr, startIndexR, endIndexR);
                }

                fixed (int* ptr = inputG)
                {
                    RemoveSpikes(ptr, startIndexG, endIndexG);
                }

                fixed (int* ptr = inputB)
                {
                    RemoveSpikes(ptr, startIndexB, endIndexB);
                }
            }

            //Resolve largest value.
            int valueMax = 0;

            // One maximum across all four channels, found after smoothing, is handed to every
            // BuildFinalizedArray call, so the channels share a reference value.
            for (int i = 0; i < size; i++)
            {
                if (inputL[i] > valueMax)
                {
                    valueMax = inputL[i];
                }

                if (inputR[i] > valueMax)
                {
                    valueMax = inputR[i];
                }

                if (inputG[i] > valueMax)
                {
                    valueMax = inputG[i];
                }

                if (inputB[i] > valueMax)
                {
                    valueMax = inputB[i];
                }
            }

            output = new int[4][];

            //DO L CHANEL!!!!
            output[((int)Histogram.Channels.Luma)] = new int[size];
            fixed (int* ptr = inputL)
            {
                fixed (int* ptr2 = output[((int)Histogram.Channels.Luma)])
                {
                    BuildFinalizedArray(ptr, ptr2, size, valueMax);
                }
            }

            //DO R CHANEL!!!!
            output[((int)Histogram.Channels.Red)] = new int[size];
            fixed (int* ptr = inputR)
            {
                fixed (int* ptr2 = output[((int)Histogram.Channels.Red)])
                {
                    BuildFinalizedArray(ptr, ptr2, size, valueMax);
                }
            }

            //DO G CHANEL!!!!
            output[((int)Histogram.Channels.Green)] = new int[size];
            fixed (int* ptr = inputG)
            {
                fixed (int* ptr2 = output[((int)Histogram.Channels.Green)])
                {
                    BuildFinalizedArray(ptr, ptr2, size, valueMax);
                }
            }

            //DO B CHANEL!!!!
            output[((int)Histogram.Channels.Blue)] = new int[size];
            fixed (int* ptr = inputB)
            {
                fixed (int* ptr2 = output[((int)Histogram.Channels.Blue)])
                {
                    BuildFinalizedArray(ptr, ptr2, size, valueMax);
                }
            }
        }

        /// <summary>
        /// Smooths one channel in place: zeroes weak bins, fills the gaps from neighbours, ramps a
        /// falling leading edge, compresses large counts, then widens peaks with a three-bin
        /// maximum.
        /// </summary>
        private static unsafe void RemoveHoles(int* src, int size)
        {
            // Start and end begin at size and 1, so an all-zero channel leaves both loops below
            // with an empty range and skips the leading ramp.
            int startIndex = size;
            int endIndex = 1;

            // The raw first and last bins are kept to bound the final end-point values.
            int prev = *src;
            int end = src[size - 1];

            for (int i = 0; i < size; i++)
            {
                if (src[i] != 0)
                {
                    startIndex = Math.Min(startIndex, i);
                    endIndex = Math.Max(endIndex, i);
                }
            }

            // Bin 0 is never treated as a hole, since the filling step reads src[i - 1].
            startIndex = Math.Max(startIndex, 1);
            bool bChanged;
            int c = 0;

            //delete holes
            do
            {
                bChanged = false;

                for (int i = startIndex + 1; i < endIndex - 1 - 2; i++)
                {
                    int max = 0;

                    for (int j = Math.Max(i - 15, 1); j < Math.Min(i + 15, size - 1); j++)
                    {
                        max = Math.Max(max, src[j]);
                    }

                    // The threshold is 5 plus a tenth of the local maximum over about 30 bins;
                    // with a window peak of 300, a bin below 35 is zeroed. Because the threshold
                    // is at least 5, any zero bin in range also sets bChanged, so passes repeat up
                    // to the cap of 32 while zeros remain there.
                    if (src[i] < (5 + (max / 10)))
                    {
                        bChanged = true;
                        src[i] = 0;
                    }
                }

                c++;
            }
            while (bChanged && c < 32);

            c = 0;

            do
            {
                bChanged = false;

                for (int i = startIndex; i < endIndex - 1; i++)
                {
                    if (src[i] == 0)
                    {
                        bChanged = true;

                        // A gap is filled from the right at 80%, or else from the left at 90%. In
                        // the left case, the bin just before the next nonzero value is also set to
                        // 90% of that value, e.g. 100, 0, 0, 50 becomes 100, 90, 45, 50. A fill
                        // that rounds to 0 leaves the bin a hole.
                        if (src[i + 1] != 0)
                        {
                            src[i] = (src[i + 1] * 8) / 10;
                        }
                        else if (src[i - 1] != 0)
                        {
                            src[i] = (src[i - 1] * 90) / 100;

                            int j;

                            for (j = i + 1; j < size - 2 && src[j] == 0; j++) ;

                            if (src[j] != 0)
                            {
                                src[j - 1] = (src[j] * 90) / 100;
                            }
                        }
                    }
                }

                c++;
            }
            while (bChanged && c < 32);

            if (endIndex > 1)
            {
                // c is the first bin that isn't higher than the next one. The falling run before
                // it is replaced with a straight ramp from twice src[c] down toward src[c]; e.g. c
                // = 4 and src[4] = 10 give 20, 17, 15, 12.
                for (c = 0; src[c] > src[c + 1]; c++) ;

                for (int i = 0; i < c; i++)
                {
                    src[i] = src[c] + ((src[c] * (c - i)) / c);
                }
            }

            for (int i = 0; i < size; i++)
            {
                // Large counts are compressed piecewise, with slope 1/3 above 200 and 1/50 above
                // 2500, so 800 becomes 400 and 5000 becomes 1017. At 2500 the middle branch gives
                // 966, which meets the top branch's 967 at 2501.
                if (src[i] > 2500)
                {
                    src[i] = 967 + ((src[i] - 2500) / 50);
                }
                else if (src[i] > 200)
                {
                    src[i] = 200 + ((src[i] - 200) / 3);
                }
            }

            int prev0 = *src;
            int max0 = 0;

            // Three-bin maximum filter. curr keeps the unfiltered value, so the next bin compares
            // against raw neighbours rather than already widened ones. max0 tracks the largest
            // filtered interior value.
            for (int i = 1; i < size - 1; i++)
            {
                int curr = src[i];
                src[i] = Math.Max(Math.Max(prev0, curr), src[i + 1]);

                prev0 = curr;
                max0 = Math.Max(max0, src[i]);
            }

            // The end bins get at least their raw counts but never exceed the interior maximum.
            src[size - 1] = Math.Min(Math.Max(src[size - 1], end), max0);
            *src = Math.Min(Math.Max(*src, prev), max0);
        }

        /// <summary>
        /// idxStart is the first nonzero bin, or size if there is none; idxEnd is the last nonzero
        /// bin, or 0 if there is none.
        /// </summary>
        private static unsafe void FindEndPoints(int* src, int size, out int idxStart, out int idxEnd)
        {
            for (idxStart = 0; idxStart < size && src[idxStart] == 0; idxStart++) ;
            for (idxEnd = size - 1; src[idxEnd] == 0 && idxEnd > 0; idxEnd--) ;
        }

        /// <summary>
        /// Walks pairs of adjacent bins from start + 1. Where the later bin exceeds 2 and differs
        /// from the earlier one by more than 1/32 of it, half the difference moves between them and
        /// their sum is kept. E.g. 100 and 200 differ by 100, which is more than 3, so both become
        /// 150; the updated right bin is then compared with the next one.
        /// </summary>
        private static unsafe void RemoveSpikes(int* src, int start, int end)
        {
            for (int i = start + 1; i < end - 1 - 1; i++)
            {
                int prev_value = src[i];
                int this_value = src[i + 1];

                int delta = this_value - prev_value;

                if (this_value > 2 && Math.Abs(delta) > (prev_value >> 5))
                {
                    src[i] += (delta >> 1);
                    src[i + 1] -= (delta >> 1);
                }
            }
        }

        //determinize the brightness / intensity of a pixel.  r/g/b are all [0..255]
        private static byte RGB2Y_FP(byte r, byte g, byte b)
        {
            // The weights sum to 1024, so shifting by 10 keeps the result within 0..255; pure red
            // 255 gives 78030 >> 10 = 76.
            return (byte)(((r * 306 + g * 601 + b * 117) >> 10));      // this fixed point math is equilvalent to ITU floating point op:  y = 0.299R + 0.587G + 0.114B
        }
    }
}
