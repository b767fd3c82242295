/*
 * Declares processing settings and their parameter holders. IProcessingSettings chooses a
 * ProcessingType and an output directory, and holds TIFF and JPEG parameters three times: once for
 * general output and once each for the NIR and RGB sides. The NIR and RGB sides also have
 * calibration parameters and styles. The Cir flags select which CIR products to create, and the
 * multi-head fields hold a calibration path with an override switch.
 */
using System;
using System.ComponentModel;
using brameRen.Common.Capturing;
using LogoFX.Client.Mvvm.Model.Contracts;

namespace brameRen.Common.Processing
{
    public interface ICirCalibrationParamsHolder
    {
        string CameraSerial { get; set; }
        double FocalLength { get; set; }
        double PixelSize { get; set; }
        double Xp { get; set; }
        double Yp { get; set; }
        double K1 { get; set; }
        double K2 { get; set; }
        double K3 { get; set; }
        double P1 { get; set; }
        double P2 { get; set; }
        double B1 { get; set; }
        double B2 { get; set; }

        string SerializeToEngineFormat();
        /// <summary>
        /// The error text comes back through ref, so the caller must pass an initialised string
        /// variable. The bool result reports success.
        /// </summary>
        bool LoadFromFile(string path, ref string error);
    }

    public interface ITiffParamsHolder : ICommonParamsHolder
    {
        ICollectionView CompressionTypes { get; }
        ICollectionView TileSizes { get; }
        ICollectionView Bits { get; }
    }

    public interface IJpegParamsHolder : ICommonParamsHolder
    {
        bool Use2KCodec { get; set; }
        ICollectionView Bits { get; }
    }

    /// <summary>
    /// Both format holders share output color profiles and the falloff and haze flags through this
    /// interface, and each declares its own Bits view.
    /// </summary>
    public interface ICommonParamsHolder
    {
        ICollectionView OutputColorProfiles { get; }
        bool ShouldCorrectFalloff { get; set; }
        bool ShouldCorrectHaze { get; set; }
    }

    /// <summary>
    /// Cloning through ICloneable&lt;IProcessingSettings&gt; returns the interface type, so no cast
    /// is needed.
    /// </summary>
    public interface IProcessingSettings : INotifyPropertyChanged, ICloneable<IProcessingSettings>
    {
        string ProcessingDirectory { get; set; }
        string GetFullProcessingDirectory();
        ICollectionView OutputFileTypes { get; }
        ProcessingType ProcessingType { get; set; }
        ITiffParamsHolder TiffParams { get; }
        IJpegParamsHolder JpegParams { get; }

        // Styles
        ICollectionView Styles { get; }
        bool UseStyleForPreview { get; set; }

        //Files for processing
        Func<ICaptureImageProperties, string> ProcessingFilenamePrefix { get; set; }
        string LastRawImagesFolder { get; set; }


        // CIR-related
        ICirCalibrationParamsHolder NirCalibrationParams { get; }
        ITiffParamsHolder NirTiffParams { get; }
        IJpegParamsHolder NirJpegParams { get; }
        ICollectionView NirStyles { get; }
        ICirCalibrationParamsHolder RgbCalibrationParams { get; }
        ITiffParamsHolder RgbTiffParams { get; }
        IJpegParamsHolder RgbJpegParams { get; }
        ICollectionView RgbStyles { get; }

        /// <summary>
        /// This flag has no setter, unlike the Cir flags around it.
        /// </summary>
        bool CleanupCirCalibrationParams { get; }
        bool CirCreateNonCalibratedRgb { get; set; }
        bool CirCreateNonCalibratedNir { get; set; }
        bool CirCreateCalibratedRgb { get; set; }
        bool CirCreateCalibratedNir { get; set; }
        bool CirCreate3Band { get; set; }
        bool CirCreate4Band { get; set; }
        bool CirCreateNdvi { get; set; }
        string NirCirImagesFolder { get; set; }
        string RgbCirImagesFolder { get; set; }

        string OwnerId { get; }
        string OwnerName { get; }

        string MultiHeadCalibrationPath { get; set; }
        bool OverrideMultiHeadCalibration { get; set; }
        bool IgnoreFusionErrors { get; set; }
    }

    public enum ProcessingType
    {
        ExportFromRaw,
        CorrectDistortion,
        Cir
    }

    /// <summary>
    /// Values start at 1, so default(OutputFileType), which is 0, names no member. Code that reads
    /// an unset field must allow for that.
    /// </summary>
    public enum OutputFileType
    {
        Jpeg = 1,
        Tiff = 2
    }

    public enum ProcessingInputType
    {
        SingleFile,
        FilePair
    }

    public enum SystemType
    {
        Rgb,
        Cir
    }

    public enum CameraType
    {
        SingleHead,
        MultiHead
    }
}
