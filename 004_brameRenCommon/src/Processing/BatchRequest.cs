using System.Collections.Generic;
using System.ComponentModel;
using P1.FourBand;

namespace brameRen.Common.Processing
{
    /// <summary>
    /// One queued piece of work, kept in RequestQueue.txt (Newtonsoft.Json) until it succeeds: its
    /// sources, the products wanted (with their paths) and the parameters of its kind.
    /// An export writes the path of its Export product (TIFF by a .tif/.tiff extension, else JPEG).
    /// </summary>
    public class BatchRequest
    {
        public ProcessingType ProcessingType { get; set; }
        public List<BatchJobSourceFile> SourceFiles { get; set; } = new List<BatchJobSourceFile>();
        public List<BatchProcessor.BatchJobProduct> Products { get; set; } = new List<BatchProcessor.BatchJobProduct>();
        public OwnerInfo Owner { get; set; } = new OwnerInfo();
        public bool ShouldCorrectFalloff { get; set; } = true;
        public BatchProcessor.JrInputParams JrInput { get; set; }
        public BatchProcessor.CirParams Cir { get; set; }
        public DistortionFreeParams DistortionFree { get; set; }
    }

    public class OwnerInfo : IOwnerInfo
    {
        /// <summary>
        /// Owner of the processor's own sub-jobs (raw exports feeding 4-band jobs).
        /// </summary>
        public static readonly OwnerInfo Internal = new OwnerInfo { Name = "Internal", Id = "internal" };

        public string Name { get; set; }
        public string Id { get; set; }
        public BatchJobStatus Status { get; set; }
    }

    public class DistortionFreeParams
    {
        public string DestFilename { get; set; }
    }

    /// <summary>
    /// A camera's Australis calibration: focal length and principal point in mm, pixel size in µm.
    /// </summary>
    public class CirCalibrationParams
    {
        public double FocalLength { get; set; }
        public double PixelSize { get; set; }
        public double Xp { get; set; }
        public double Yp { get; set; }
        public double K1 { get; set; }
        public double K2 { get; set; }
        public double K3 { get; set; }
        public double P1 { get; set; }
        public double P2 { get; set; }
        public double B1 { get; set; }
        public double B2 { get; set; }

        public AustralisCalibration ForJr() => new AustralisCalibration
        {
            focal_length = FocalLength, pixel_size = PixelSize, xp = Xp, yp = Yp, k1 = K1, k2 = K2, k3 = K3, p1 = P1, p2 = P2, b1 = B1, b2 = B2
        };
    }

    /// <summary>
    /// Angles in degrees of the right head relative to the left one.
    /// </summary>
    public class MultiHeadCalibration
    {
        public double Omega { get; set; }
        public double Phi { get; set; }

        public PO4BT_RelativeCalibration ForJr() => new PO4BT_RelativeCalibration { omega = Omega, phi = Phi };
    }

    public class BatchJobProgressInfo : IBatchJobProgressInfo
    {
        private double _totalPercentage, _phasePercentage;
        private string _phaseTitle;

        public event PropertyChangedEventHandler PropertyChanged;

        public double TotalPercentage { get => _totalPercentage; set { _totalPercentage = value; OnPropertyChanged(nameof(TotalPercentage)); } }
        public double PhasePercentage { get => _phasePercentage; set { _phasePercentage = value; OnPropertyChanged(nameof(PhasePercentage)); } }
        public string PhaseTitle { get => _phaseTitle; set { _phaseTitle = value; OnPropertyChanged(nameof(PhaseTitle)); } }

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Maps the 4-band library's per-call percentages into a job's total: the current phase is a
    /// share of the current span, which a SubProgerssor narrows to one phase of its parent.
    /// </summary>
    internal class Progressor
    {
        private readonly System.Func<bool> _isCancelling;
        private bool _canceled;
        internal double Start, Span = 1, PhaseStart, PhaseSpan;

        public Progressor(BatchJobProgressInfo info, System.Func<bool> isCancelling)
        {
            _isCancelling = isCancelling;
            ProgressCallback = percent =>
            {
                info.PhasePercentage = percent;
                info.TotalPercentage = 100 * (PhaseStart + PhaseSpan * percent / 100);
                return !(_canceled |= _isCancelling());
            };
        }

        /// <summary>
        /// Returns false (stop) once the job is cancelling.
        /// </summary>
        public PO4BT_ProgressCallback ProgressCallback { get; }

        public void Reset()
        {
            PhaseStart = Start;
            PhaseSpan = 0;
            _canceled = false;
        }

        public bool IsCanceled() => _canceled;
    }

    internal sealed class SubProgerssor : System.IDisposable
    {
        private readonly Progressor _progressor;
        private readonly double _start, _span, _phaseStart, _phaseSpan;

        public SubProgerssor(Progressor progressor)
        {
            _progressor = progressor;
            _start = progressor.Start;
            _span = progressor.Span;
            _phaseStart = progressor.PhaseStart;
            _phaseSpan = progressor.PhaseSpan;
            // The parent's current phase (or, with none, the rest of its span) becomes this span.
            progressor.Start = progressor.PhaseStart;
            progressor.Span = _phaseSpan > 0 ? _phaseSpan : _start + _span - progressor.PhaseStart;
            progressor.PhaseSpan = 0;
        }

        /// <summary>
        /// Ends the current phase and starts the next, ratio of this span long.
        /// </summary>
        public void SetupPhase(double ratio)
        {
            _progressor.PhaseStart += _progressor.PhaseSpan;
            _progressor.PhaseSpan = ratio * _progressor.Span;
        }

        public void Dispose()
        {
            _progressor.Start = _start;
            _progressor.Span = _span;
            _progressor.PhaseStart = _phaseStart;
            _progressor.PhaseSpan = _phaseSpan;
        }
    }
}
