/*
 * Four serializable colour structs, with and without alpha, holding whole-number (uint) or
 * floating-point (double) channels. They do no checks and set no range, so any channel value is
 * accepted. PropertyHelperFunctions copies the CaptureCore colour types into them and back. Each
 * ToString lists the channels as "name = value" pairs.
 */
namespace brameRen.Common.Core
{
    [System.Serializable]
    public struct C1ColorRGB
    {
        public uint R;
        public uint G;
        public uint B;

        public override string ToString()
        {
            return " R = " + R + " G = " + G + " B = " + B;
        }
    }

    [System.Serializable]
    public struct C1ColorRGBFloat
    {
        public double R;
        public double G;
        public double B;
        public override string ToString()
        {
            return "R = " + R + " G = " + G + " B = " + B;
        }
    }

    [System.Serializable]
    public struct C1ColorARGB
    {
        public uint A;
        public uint R;
        public uint G;
        public uint B;

        public override string ToString()
        {
            return "A = " + A + " R = " + R + " G = " + G + " B = " + B;
        }
    }

    [System.Serializable]
    public struct C1ColorARGBFloat
    {
        public double A;
        public double R;
        public double G;
        public double B;

        public override string ToString()
        {
            return "A = " + A + " R = " + R + " G = " + G + " B = " + B;
        }
    }
}
