// Stand-in for the vendor 4-band ("JR") library's entry point, library manager, enums and
// calibration types (a native vendor library that can't be had here).
using System;

[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]

namespace P1.FourBand
{
    public enum PO4BT_ImageType { PO4BT_ImageType_RGB, PO4BT_ImageType_NIR, PO4BT_ImageType_Synthetic, PO4BT_ImageType_IRG, PO4BT_ImageType_NDVI }

    public enum PO4BT_ImageOrientation { PO4BT_ImageOrientation_Portrait, PO4BT_ImageOrientation_Landscape, PO4BT_ImageOrientation_ReversePortrait, PO4BT_ImageOrientation_ReverseLandscape }

    public enum PO4BT_ResamplingMethod { PO4BT_ResamplingMethod_NearestNeighbour, PO4BT_ResamplingMethod_Bilinear }

    public enum PO4BT_ProcessorReturn : short
    {
        PO4BT_ProcessorReturn_Canceled = -2,
        PO4BT_ProcessorReturn_InvalidArgument = -1,
        PO4BT_ProcessorReturn_Success = 0,
        PO4BT_ProcessorReturn_AffineTransformationWarning,
        PO4BT_ProcessorReturn_AffineTransformationError,
        PO4BT_ProcessorReturn_TiePointsWarning,
        PO4BT_ProcessorReturn_FineRegistrationWarning
    }

    /// <summary>Progress in percent; return false to stop the running call (it then returns _Canceled).</summary>
    public delegate bool PO4BT_ProgressCallback(double percent);

    /// <summary>Australis camera model: focal length and principal point in mm, pixel size in µm, then the distortion terms.</summary>
    public struct AustralisCalibration
    {
        public double focal_length, pixel_size, xp, yp, k1, k2, k3, p1, p2, b1, b2;

        public override string ToString() => $"f={focal_length} mm, pixel={pixel_size} um, xp={xp}, yp={yp}, K1={k1}, K2={k2}, K3={k3}, P1={p1}, P2={p2}, B1={b1}, B2={b2}";
    }

    /// <summary>Angles in degrees of the right camera head relative to the left one (omega across track, phi along the row).</summary>
    public struct PO4BT_RelativeCalibration
    {
        public double omega, phi;

        public override string ToString() => $"omega={omega} deg, phi={phi} deg";
    }

    public static class PO4BandEnrty
    {
        public static PO4BandLibraryManager GetLibraryManager() => new PO4BandLibraryManager();

        public static string GetLibraryVersion() => typeof(PO4BandEnrty).Assembly.GetName().Version + " (stand-in)";
    }

    public sealed class PO4BandLibraryManager : IDisposable
    {
        internal static string LastCallStatus = "none";

        public PO4BandProcessor CreateProcessor() => new PO4BandProcessor();

        public IImage CreateImage(PO4BT_ImageType type, int rows, int columns, int bytesPerPixel, PO4BT_ImageOrientation orientation) =>
            new PO4BandImage(type, rows, columns, bytesPerPixel, orientation, default(AustralisCalibration), true);

        public ICameraImage CreateCameraImage(PO4BT_ImageType type, int rows, int columns, int bytesPerPixel, PO4BT_ImageOrientation orientation,
            AustralisCalibration calibration, bool distortionFree) =>
            new PO4BandImage(type, rows, columns, bytesPerPixel, orientation, calibration, distortionFree);

        /// <summary>Reads a camera image (as taken, not distortion-free) from a stand-in raw file (16 bit) or a TIFF/JPEG file (8 bit).</summary>
        public ICameraImage ReadCameraImage(string path, PO4BT_ImageType type, PO4BT_ImageOrientation orientation, AustralisCalibration calibration) =>
            PO4BandImage.Read(path, type, orientation, calibration);

        public string GetLastCallStatus() => LastCallStatus;

        public void Dispose() { }
    }
}
