/*
 * Owns a pointer to a 72-byte native color correction record and frees it on Dispose or
 * finalization. Equality and hashing of that record go through Module1 helpers. Static helpers
 * prepare correction parameters: NormalizeValues clamps RGB to 0..255 and pushes the saturation
 * and hue bounds at least MINIMUM_HUE_DIST_FROM_CENTER away from zero. It then uses
 * ConstrainValueSum to cap the hue span at 359.
 */
using System;
using System.Globalization;
using NativeCore = GARTARO.ModelCore;

namespace ModelCoreWrapper
{
    public partial class ColorCorrection : IDisposable
    {
        public static float MINIMUM_HUE_DIST_FROM_CENTER = 2f;
        public static char COLOR_CORRECTION_LIST_SEPARATOR = ';';

        internal unsafe NativeCore.ColorCorrection* m_colorCorrection;

        /// <summary>
        /// Returns argB adjusted so that argA + argB fits the range: with 200, 250 and 0..359 the
        /// sum 450 is 91 too high, so 159 is returned. Below the lower bound, argB is shifted so
        /// that the sum becomes 0.
        /// </summary>
        private static int ConstrainValueSum(int argA, int argB, int argLower, int argUpper)
        {
            int sum = argA + argB;
            if (sum > argUpper)
            {
                argB += argUpper - sum;
            }
            if (sum < argLower)
            {
                argB -= sum;
            }
            int constrained = argA + argB;
            DebugEx.Assert(constrained >= argLower);
            DebugEx.Assert(constrained <= argUpper);
            return argB;
        }

        private static string StrBool(bool argVal)
        {
            return argVal ? "1" : "0";
        }

        private static string StrDouble6(double argVal)
        {
            // Width 0 adds no padding, and the invariant culture keeps '.' as the separator, so
            // 1.5 becomes "1.500000".
            return string.Format(CultureInfo.InvariantCulture, "{0, 0:f6}", argVal);
        }

        public unsafe bool IsLocal
        {
            get
            {
                // Reads the record's first four bytes as an int; a positive value means local.
                return *(int*)m_colorCorrection > 0;
            }
        }

        public static float Clamp(float v, float min, float max)
        {
            // Max runs before Min, so if min exceeds max the result is max.
            v = Math.Max(v, min);
            v = Math.Min(v, max);
            return v;
        }

        public static void NormalizeValues(CorrectionType argType, ref float argHighSaturation, ref float argLowSaturation,
                                           ref float argHighHue, ref float argLowHue, ref float r, ref float g, ref float b)
        {
            r = Clamp(r, 0f, 255f);
            g = Clamp(g, 0f, 255f);
            b = Clamp(b, 0f, 255f);

            if (argType == CorrectionType.Basic)
            {
                // Basic corrections get saturation bounds of ±1e7, which in effect means no limit.
                argLowSaturation = -1e+07f;
                argHighSaturation = 1e+07f;
            }

            // Each low bound becomes at most -MINIMUM_HUE_DIST_FROM_CENTER and each high bound at
            // least that value; with the default 2, a low of -0.5 becomes -2.
            float saturationDist = MINIMUM_HUE_DIST_FROM_CENTER;
            if (argLowSaturation > -saturationDist)
            {
                argLowSaturation = -saturationDist;
            }
            if (argHighSaturation < saturationDist)
            {
                argHighSaturation = saturationDist;
            }

            float hueDist = MINIMUM_HUE_DIST_FROM_CENTER;
            if (argLowHue > -hueDist)
            {
                argLowHue = -hueDist;
            }
            if (argHighHue < hueDist)
            {
                argHighHue = hueDist;
            }

            float highHue = argHighHue;
            float lowHue = argLowHue;
            // If the hue span exceeds 359, the larger side is cut after truncation to int: high
            // 300 and low -100 give ConstrainValueSum(100, 300, 0, 359) = 259, a span of 359.
            if ((double)highHue - lowHue > 359.0)
            {
                float negLowHue = -lowHue;
                if (highHue > negLowHue)
                {
                    argHighHue = ConstrainValueSum((int)negLowHue, (int)highHue, 0, 359);
                }
                else
                {
                    argLowHue = -(float)ConstrainValueSum((int)highHue, (int)negLowHue, 0, 359);
                }
            }
        }

        public override unsafe bool Equals(object o)
        {
            if (o == null)
            {
                return false;
            }
            if (object.ReferenceEquals(o, this))
            {
                return true;
            }
            ColorCorrection other = o as ColorCorrection;
            if (other == null)
            {
                return false;
            }
            // The native comparison decides equality, so two wrappers holding distinct pointers
            // can still be equal.
            return Module1.AreColorCorrectionsEqual(other.m_colorCorrection, m_colorCorrection);
        }

        public override unsafe int GetHashCode()
        {
            // Hashes the record's 72 bytes with seed 0 and folds the result to 32 bits.
            return Helpers.Convert64BitHashTo32Bit((long)Module1.ComputeHashRange((void*)m_colorCorrection, 72ul, 0ul));
        }

        private unsafe void ReleaseNative()
        {
            NativeCore.ColorCorrection* native = m_colorCorrection;
            if (native != null)
            {
                Module1.delete((void*)native, 72ul);
                // Nulling the pointer makes a repeated Dispose, or the finalizer after Dispose,
                // free nothing a second time.
                m_colorCorrection = null;
            }
        }

        protected virtual void Dispose(bool argDisposing)
        {
            // argDisposing is ignored, so Dispose and the finalizer both free the native record.
            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ColorCorrection()
        {
            Dispose(false);
        }
    }
}
