/*
 * Declares the batch processing job contract. A job has source files, products, owner and progress
 * info and a status, and is controlled by StartProcessing, Pause and Cancel. Each product reports
 * a file, a result and a reason.
 */
using System.Collections.Generic;
using System.ComponentModel;
using brameRen.Common.Capturing;

namespace brameRen.Common.Processing
{
    public interface IBatchJob : INotifyPropertyChanged
    {
        IEnumerable<BatchJobSourceFile> Sources { get; }
        BatchJobStatus Status { get; }
        IEnumerable<IBatchJobProduct> Products { get; }
        IOwnerInfo OwnerInfo { get; }
        IBatchJobProgressInfo ProgressInfo { get; }
        void StartProcessing();
        /// <summary>
        /// Pause takes the desired state as a bool, so this one method serves both to pause and to
        /// resume.
        /// </summary>
        void Pause(bool newState);
        void Cancel();
    }
    public interface IBatchJobProduct : INotifyPropertyChanged
    {
        BatchJobFile File { get; }
        BatchJobResult Status { get; }
        string Reason { get; }
    }
    public interface IOwnerInfo
    {
        string Name { get; }
        string Id { get; }
        BatchJobStatus Status { get; }
    }
    public interface IBatchJobProgressInfo : INotifyPropertyChanged
    {
        double TotalPercentage { get; }
        double PhasePercentage { get; }
        string PhaseTitle { get; }
    }

    /// <summary>
    /// Waiting is 0 and the default status.
    /// </summary>
    public enum BatchJobStatus
    {
        Waiting,
        Paused,
        InProgress,
        Cancelling,
        Cancelled,
        Succeeded,
        Failed
    }
    /// <summary>
    /// Unknown is 0 and the default.
    /// </summary>
    public enum BatchJobResult
    {
        Unknown,
        Done,
        Falied,
        Warning
    }
    /// <summary>
    /// The three Source members and Export have no Description attribute, so a lookup of that
    /// attribute finds nothing for them. The remaining members carry display text.
    /// </summary>
    public enum BatchJobFileType
    {
        Source_Rgb,
        Source_MultiHead,
        Source_Nir,
        Export,
        [Description("Distorted RGB")]
        Cir_Rgb,
        [Description("Distorted NIR")]
        Cir_Nir,
        [Description("Distortion Free RGB")]
        Cir_RgbDistotionFree,
        [Description("Distortion Free NIR")]
        Cir_NirDistortionFree,
        [Description("4-Band")]
        Cir_Rgbi,
        [Description("3-band")]
        Cir_Irg,
        [Description("NDVI")]
        Cir_Ndvi,
        [Description("Distortion Free")]
        Distortion_Free
    }
}
