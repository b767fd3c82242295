using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;
using ImgCore;
using P1.FourBand;

namespace brameRen.Common.Processing
{
    /// <summary>
    /// One raw capture to export through ImageCore: its source, destination and, once prepared, the
    /// engine image and settings.
    /// </summary>
    public class FileToProcess
    {
        public class Parameters
        {
            public string DestinationFileName { get; set; }
            public IC_FileType DestinationFileType { get; set; }
        }

        public string SourcePath { get; set; }
        public Parameters ProcessingParameters { get; set; } = new Parameters();
        public bool ShouldCorrectFalloff { get; set; } = true;
        /// <summary>
        /// Completed when this file's export has ended (whatever its outcome).
        /// </summary>
        public TaskCompletionSource<bool> ExportTaskCompletion { get; set; }
        public ICaptureImage Image { get; private set; }
        public IC_ProcessSettings ProcessSettings { get; private set; }
        public IC_FileDestination FileDestination { get; set; }
        public Action<double> ProgressAction { get; set; }

        /// <summary>
        /// Opens the source as a draft and takes its processing settings, with the common
        /// corrections applied, and the destination.
        /// </summary>
        public Task PrepareImageForFileProcessing() => Task.Run(() =>
        {
            var image = CaptureImage.CreateDraftFromFile(SourcePath, null) ?? throw new IOException($"{SourcePath} is not a raw capture the engine reads.");
            var settings = image.CopeImage.GetBitmapICProcessSettings(0);
            var xmp = new XmpHelper(ImgCoreDll.IC_GetXMPBlock(image.CopeImage.Handle.Handle));
            image.ApplyCommonProcessingSettings(ref settings, ShouldCorrectFalloff, xmp.HasMetricCalibrations);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ProcessingParameters.DestinationFileName)));
            ProcessSettings = settings;
            FileDestination = new IC_FileDestination { fileName = Utf8Marshaled_IC_MAX_PATH.Create(ProcessingParameters.DestinationFileName) };
            Image = image;
        });
    }

    /// <summary>
    /// A 4-band job's parameters with its input images, keyed "rgb", "nir", "left" and "right".
    /// </summary>
    public class JrJobParamsAdapter<T>
    {
        public JrJobParamsAdapter(T parameters, BatchProcessor.JrInputParams input)
        {
            Params = parameters;
            Input = input;
        }

        public T Params { get; }
        public BatchProcessor.JrInputParams Input { get; }
        public IDictionary<string, Task<ICameraImage>> Tasks { get; } = new Dictionary<string, Task<ICameraImage>>();
        public MultiHeadCalibration RelativeCalibration => Input.RelativeCalibration ?? new MultiHeadCalibration();
        public bool IgnoreFusionErrors => Input.IgnoreFusionErrors;
    }
}
