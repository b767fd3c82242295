// Stand-in for the vendor 4-band library's processor: NIR-to-RGB calibration (shift found by
// correlation), stacking into RGBI / IRG / NDVI, two-head fusion with fine registration, and
// distortion removal with the Australis camera model.
using System;
using System.IO;
using static P1.FourBand.PO4BT_ProcessorReturn;

namespace P1.FourBand
{
    public sealed class PO4BandProcessor : IDisposable
    {
        const string CalibrationMagic = "SI4B-CAL1", FineRegistrationMagic = "SI4B-FREG1";
        const double MinCorrelation = 0.5;
        byte[] calibrationData = new byte[0], fineRegistrationData = new byte[0];

        public byte[] GetCalibrationData() => calibrationData;
        public void SetCalibrationData(byte[] data) => calibrationData = data ?? new byte[0];
        public byte[] GetFineRegistrationData() => fineRegistrationData;
        public void SetFineRegistrationData(byte[] data) => fineRegistrationData = data ?? new byte[0];
        public void Dispose() { }

        /// <summary>Finds the shift of the NIR image against the RGB one (sizes scaled to each other); GetCalibrationData then holds it.</summary>
        public short Calibrate(ICameraImage rgb, ICameraImage nir, PO4BT_ProgressCallback progress)
        {
            if (!(rgb is PO4BandImage a) || !(nir is PO4BandImage b) || a.Data == null || b.Data == null) return Status(PO4BT_ProcessorReturn_InvalidArgument, "Calibrate");
            if (!Report(progress, 0)) return Status(PO4BT_ProcessorReturn_Canceled, "Calibrate");
            double sx = (double)b.Cols / a.Cols, sy = (double)b.Rows / a.Rows;
            var score = Register(a, b, sx, sy, 0, 0, Math.Max(2, Math.Min(32, Math.Min(b.Cols, b.Rows) / 16)), 4096, out var dx, out var dy);
            calibrationData = Pack(CalibrationMagic, a.Cols, a.Rows, b.Cols, b.Rows, dx, dy, score);
            return Status(Report(progress, 100) ? PO4BT_ProcessorReturn_Success : PO4BT_ProcessorReturn_Canceled, "Calibrate");
        }

        /// <summary>Writes R, G, B, NIR into rgbi, NIR, R, G into irg and (NIR - R) / (NIR + R) mapped from -1..1 to 0..max into ndvi
        /// (each may be null; all of the RGB image's size). NIR is taken through the calibration set or computed before.</summary>
        public short Stacking(ICameraImage rgb, ICameraImage nir, PO4BT_ResamplingMethod method, bool isBackgroundWhite,
            IImage rgbi, IImage irg, IImage ndvi, PO4BT_ProgressCallback progress)
        {
            if (!(rgb is PO4BandImage a) || !(nir is PO4BandImage b) || a.Data == null || b.Data == null || !Fits(rgbi, a) || !Fits(irg, a) || !Fits(ndvi, a))
                return Status(PO4BT_ProcessorReturn_InvalidArgument, "Stacking");
            var cal = Unpack(calibrationData, CalibrationMagic, 7);
            var ret = cal == null ? PO4BT_ProcessorReturn_AffineTransformationError
                : cal[0] != a.Cols || cal[1] != a.Rows || cal[2] != b.Cols || cal[3] != b.Rows ? PO4BT_ProcessorReturn_AffineTransformationWarning
                : cal[6] < MinCorrelation ? PO4BT_ProcessorReturn_TiePointsWarning : PO4BT_ProcessorReturn_Success;
            double sx = (double)b.Cols / a.Cols, sy = (double)b.Rows / a.Rows, dx = cal?[4] ?? 0, dy = cal?[5] ?? 0, background = isBackgroundWhite ? 1 : 0;
            PO4BandImage outRgbi = (PO4BandImage)rgbi, outIrg = (PO4BandImage)irg, outNdvi = (PO4BandImage)ndvi;
            for (int y = 0; y < a.Rows; y++)
            {
                if (y % 64 == 0 && !Report(progress, 100.0 * y / a.Rows)) return Status(PO4BT_ProcessorReturn_Canceled, "Stacking");
                for (int x = 0; x < a.Cols; x++)
                {
                    double n = b.Sample(Map(x, sx, dx), Map(y, sy, dy), 0, method), r = a[x, y, 0] / a.Max, g = a[x, y, 1] / a.Max, bl = a[x, y, 2] / a.Max;
                    bool none = double.IsNaN(n); // no NIR here: background
                    if (none) r = g = bl = n = background;
                    outRgbi?.Set(x, y, 0, r); outRgbi?.Set(x, y, 1, g); outRgbi?.Set(x, y, 2, bl); outRgbi?.Set(x, y, 3, n);
                    outIrg?.Set(x, y, 0, n); outIrg?.Set(x, y, 1, r); outIrg?.Set(x, y, 2, g);
                    outNdvi?.Set(x, y, 0, none ? background : n + r > 0 ? ((n - r) / (n + r) + 1) / 2 : 0.5);
                }
            }
            return Status(ret, "Stacking");
        }

        /// <summary>Places the right head's image beside the left one (coarse position from the inter-head angles, refined by a
        /// tie-point search, else the fine registration set before) and resamples the mosaic into fusedImage.</summary>
        public short Fusion(ICameraImage left, ICameraImage right, PO4BT_RelativeCalibration relativeCalibration, double focalLength,
            int numberOfTiePoints, int tieSearchWindowSize, PO4BT_ResamplingMethod method, bool isBackgroundWhite, ICameraImage fusedImage, PO4BT_ProgressCallback progress)
        {
            if (!(left is PO4BandImage l) || !(right is PO4BandImage r) || !(fusedImage is PO4BandImage f) || l.Data == null || r.Data == null)
                return Status(PO4BT_ProcessorReturn_InvalidArgument, "Fusion");
            double px = l.Calibration.pixel_size > 0 ? focalLength * 1000 / l.Calibration.pixel_size : 0; // focal length in pixels
            double ox = px * Math.Tan(relativeCalibration.phi * Math.PI / 180), oy = px * Math.Tan(relativeCalibration.omega * Math.PI / 180);
            var score = Register(l, r, 1, 1, -ox, -oy, Math.Max(1, tieSearchWindowSize / 2), Math.Max(16, numberOfTiePoints), out var dx, out var dy);
            var previous = Unpack(fineRegistrationData, FineRegistrationMagic, 2);
            var ret = PO4BT_ProcessorReturn_Success;
            if (score > -1)
            {
                ox -= dx; oy -= dy;
                fineRegistrationData = Pack(FineRegistrationMagic, ox, oy);
                if (score < MinCorrelation) ret = PO4BT_ProcessorReturn_TiePointsWarning;
            }
            else if (previous != null) { ox = previous[0]; oy = previous[1]; ret = PO4BT_ProcessorReturn_FineRegistrationWarning; }
            else ret = PO4BT_ProcessorReturn_AffineTransformationWarning;

            // mosaic in the left image's pixels, fitted (centred) into the fused image
            double x0 = Math.Min(0, ox) - 0.5, y0 = Math.Min(0, oy) - 0.5, w = Math.Max(l.Cols, ox + r.Cols) - 0.5 - x0, h = Math.Max(l.Rows, oy + r.Rows) - 0.5 - y0;
            double scale = Math.Max(w / f.Cols, h / f.Rows), cx = x0 + (w - f.Cols * scale) / 2, cy = y0 + (h - f.Rows * scale) / 2;
            double lcx = (l.Cols - 1) / 2.0, lcy = (l.Rows - 1) / 2.0, rcx = ox + (r.Cols - 1) / 2.0, rcy = oy + (r.Rows - 1) / 2.0, background = isBackgroundWhite ? 1 : 0;
            for (int y = 0; y < f.Rows; y++)
            {
                if (y % 64 == 0 && !Report(progress, 100.0 * y / f.Rows)) return Status(PO4BT_ProcessorReturn_Canceled, "Fusion");
                for (int x = 0; x < f.Cols; x++)
                {
                    double mx = cx + (x + 0.5) * scale, my = cy + (y + 0.5) * scale;
                    bool inLeft = l.Contains(mx, my), inRight = r.Contains(mx - ox, my - oy);
                    // where both heads see the point, the one whose centre is nearer gives it
                    bool useLeft = inLeft && (!inRight || Sq(mx - lcx) + Sq(my - lcy) <= Sq(mx - rcx) + Sq(my - rcy));
                    for (int c = 0; c < f.Channels; c++)
                    {
                        var v = useLeft ? l.Sample(mx, my, Math.Min(c, l.Channels - 1), method) : r.Sample(mx - ox, my - oy, Math.Min(c, r.Channels - 1), method);
                        f.Set(x, y, c, double.IsNaN(v) ? background : v);
                    }
                }
            }
            return Status(ret, "Fusion");
        }

        /// <summary>Resamples the distorted image into distortionFreeImage through the Australis model of its calibration
        /// (principal point moved to the image centre); an image without pixel size, or already distortion-free, is resampled only.</summary>
        public short RemoveDistortion(ICameraImage distortedImage, bool isBackgroundWhite, ICameraImage distortionFreeImage, PO4BT_ProgressCallback progress)
        {
            if (!(distortedImage is PO4BandImage s) || !(distortionFreeImage is PO4BandImage d) || s.Data == null)
                return Status(PO4BT_ProcessorReturn_InvalidArgument, "RemoveDistortion");
            var k = s.Calibration;
            double mm = k.pixel_size > 0 && !s.DistortionFree ? k.pixel_size / 1000 : 0, sx = (double)s.Cols / d.Cols, sy = (double)s.Rows / d.Rows;
            double ccx = (s.Cols - 1) / 2.0, ccy = (s.Rows - 1) / 2.0;
            for (int y = 0; y < d.Rows; y++)
            {
                if (y % 64 == 0 && !Report(progress, 100.0 * y / d.Rows)) return Status(PO4BT_ProcessorReturn_Canceled, "RemoveDistortion");
                for (int x = 0; x < d.Cols; x++)
                {
                    double u = Map(x, sx, 0), v = Map(y, sy, 0);
                    if (mm > 0)
                    {
                        // undistorted point in mm from the principal point; solve for the measured point that corrects to it
                        double xc = (u - ccx) * mm, yc = (ccy - v) * mm, xd = xc, yd = yc;
                        for (int i = 0; i < 6; i++)
                        {
                            Correction(k, xd, yd, out var cx, out var cy);
                            xd = xc - cx; yd = yc - cy;
                        }
                        u = (xd + k.xp) / mm + ccx; v = ccy - (yd + k.yp) / mm;
                    }
                    for (int c = 0; c < d.Channels; c++)
                    {
                        var value = s.Sample(u, v, Math.Min(c, s.Channels - 1), PO4BT_ResamplingMethod.PO4BT_ResamplingMethod_Bilinear);
                        d.Set(x, y, c, double.IsNaN(value) ? (isBackgroundWhite ? 1 : 0) : value);
                    }
                }
            }
            return Status(PO4BT_ProcessorReturn_Success, "RemoveDistortion");
        }

        /// <summary>Australis correction of a measured point (mm, from the principal point): radial K1-K3, decentring P1-P2, affinity B1-B2.</summary>
        static void Correction(AustralisCalibration k, double x, double y, out double dx, out double dy)
        {
            double r2 = x * x + y * y, radial = k.k1 * r2 + k.k2 * r2 * r2 + k.k3 * r2 * r2 * r2;
            dx = x * radial + k.p1 * (r2 + 2 * x * x) + 2 * k.p2 * x * y + k.b1 * x + k.b2 * y;
            dy = y * radial + k.p2 * (r2 + 2 * y * y) + 2 * k.p1 * x * y;
        }

        /// <summary>The whole-pixel shift within ±radius that best correlates a's brightness on a grid of about `points` points
        /// with b's at (Map(x, sx, ox + dx), Map(y, sy, oy + dy)); returns that correlation, or -1 when too few points overlap.</summary>
        static double Register(PO4BandImage a, PO4BandImage b, double sx, double sy, double ox, double oy, int radius, int points, out int bestDx, out int bestDy)
        {
            int n = Math.Max(4, (int)Math.Sqrt(points));
            var grid = new (int x, int y, double v)[n * n];
            for (int i = 0; i < grid.Length; i++)
            {
                int x = (int)((i % n + 0.5) * a.Cols / n), y = (int)((i / n + 0.5) * a.Rows / n);
                grid[i] = (x, y, a.Lum(x, y));
            }
            double best = -1;
            bestDx = bestDy = 0;
            for (int dy = -radius; dy <= radius; dy++)
                for (int dx = -radius; dx <= radius; dx++)
                {
                    double sa = 0, sb = 0, saa = 0, sbb = 0, sab = 0;
                    int count = 0;
                    foreach (var p in grid)
                    {
                        int bx = (int)Math.Round(Map(p.x, sx, ox + dx)), by = (int)Math.Round(Map(p.y, sy, oy + dy));
                        if (!b.Contains(bx, by)) continue;
                        double v = b.Lum(bx, by);
                        count++; sa += p.v; sb += v; saa += p.v * p.v; sbb += v * v; sab += p.v * v;
                    }
                    if (count < Math.Max(8, grid.Length / 8)) continue;
                    double va = saa - sa * sa / count, vb = sbb - sb * sb / count;
                    double corr = va > 1e-12 && vb > 1e-12 ? (sab - sa * sb / count) / Math.Sqrt(va * vb) : 0;
                    if (corr > best + 1e-9 || corr > best - 1e-9 && Math.Abs(dx) + Math.Abs(dy) < Math.Abs(bestDx) + Math.Abs(bestDy))
                    {
                        best = corr; bestDx = dx; bestDy = dy;
                    }
                }
            return best;
        }

        static double Map(double x, double scale, double offset) => (x + 0.5) * scale - 0.5 + offset;
        static double Sq(double v) => v * v;
        static bool Fits(IImage image, PO4BandImage to) => image == null || image is PO4BandImage p && p.Data != null && p.Rows == to.Rows && p.Cols == to.Cols;
        static bool Report(PO4BT_ProgressCallback progress, double percent) => progress == null || progress(percent);

        static short Status(PO4BT_ProcessorReturn ret, string call)
        {
            PO4BandLibraryManager.LastCallStatus = $"{call}: {ret}";
            return (short)ret;
        }

        static byte[] Pack(string magic, params double[] values)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(magic);
                foreach (var v in values) writer.Write(v);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>The values packed under magic, or null when data isn't such a block.</summary>
        static double[] Unpack(byte[] data, string magic, int count)
        {
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(data)))
                {
                    if (reader.ReadString() != magic) return null;
                    var values = new double[count];
                    for (int i = 0; i < count; i++) values[i] = reader.ReadDouble();
                    return values;
                }
            }
            catch (Exception e) when (e is EndOfStreamException || e is IOException) { return null; }
        }
    }
}
