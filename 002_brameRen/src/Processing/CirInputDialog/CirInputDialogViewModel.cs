using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using brameRen.Common.Capturing;
using brameRen.Common.Processing;
using brameRen.Common.Utils;
using LogoFX.Client.Mvvm.Commanding;
using Entries = System.Collections.Generic.IList<System.Tuple<brameRen.Common.Utils.GpsImageId, System.Tuple<string, brameRen.Common.Utils.FileExtensions.MultiImageMetadata>>>;

namespace brameRen.Processing.CirInputDialog
{
    /// <summary>
    /// Picks an RGB (or multi-head RGB) folder and a NIR folder, pairs their captures by GPS id
    /// and queues each pair for CIR processing into the output folder.
    /// </summary>
    public class CirInputDialogViewModel : Screen
    {
        private string _rgbFolder, _nirFolder, _outputFolder;
        private bool _isMultiHead;
        private IList<Tuple<ICaptureImage, ICaptureImage>> _pairs = new List<Tuple<ICaptureImage, ICaptureImage>>();

        /// <summary>
        /// Opens the dialog in its own window.
        /// </summary>
        public static ICommand ShowCommand { get; } = new ActionCommand(() => new WindowManager().ShowWindowAsync(new CirInputDialogViewModel()));

        public CirInputDialogViewModel()
        {
            DisplayName = "CIR processing input";
            LoadCommand = new ActionCommand(async () => await LoadAsync());
            CancelLoadCommand = new ActionCommand(() => { RgbLoader.TokenSource?.Cancel(); NirLoader.TokenSource?.Cancel(); });
            QueueCommand = ActionCommand.When(() => Pairs.Count > 0 && !string.IsNullOrEmpty(OutputFolder)).Do(Queue)
                .RequeryOnPropertyChanged(this, () => Pairs).RequeryOnPropertyChanged(this, () => OutputFolder);
            CirModel.ResetFolderLoader(RgbLoader);
            CirModel.ResetFolderLoader(NirLoader);
        }

        public CirModel.CancellableCounterWithProgress<Entries, string> RgbLoader { get; private set; } = CirModel.CreateSingleHeadFolderLoader();
        public CirModel.CancellableCounterWithProgress<Entries, string> NirLoader { get; } = CirModel.CreateSingleHeadFolderLoader();

        public string RgbFolder { get => _rgbFolder; set => Set(ref _rgbFolder, value); }
        public string NirFolder { get => _nirFolder; set => Set(ref _nirFolder, value); }
        public string OutputFolder { get => _outputFolder; set => Set(ref _outputFolder, value); }

        /// <summary>
        /// The RGB folder holds the captures of both heads of a multi-head system.
        /// </summary>
        public bool IsMultiHead
        {
            get => _isMultiHead;
            set
            {
                if (!Set(ref _isMultiHead, value)) return;
                RgbLoader = value ? CirModel.CreateMultiHeadFolderLoader() : CirModel.CreateSingleHeadFolderLoader();
                CirModel.ResetFolderLoader(RgbLoader);
                NotifyOfPropertyChange(nameof(RgbLoader));
            }
        }

        /// <summary>
        /// (RGB, NIR) captures of one event.
        /// </summary>
        public IList<Tuple<ICaptureImage, ICaptureImage>> Pairs { get => _pairs; private set => Set(ref _pairs, value); }

        public ICommand LoadCommand { get; }
        public ICommand CancelLoadCommand { get; }
        public ICommand QueueCommand { get; }

        private async Task LoadAsync()
        {
            CirModel.ResetFolderLoader(RgbLoader);
            CirModel.ResetFolderLoader(NirLoader);
            Pairs = new List<Tuple<ICaptureImage, ICaptureImage>>();
            var rgbLoad = CirModel.StartLoadTaskFor<Entries>(RgbFolder, new List<Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>>(), RgbLoader);
            var nirLoad = CirModel.StartLoadTaskFor<Entries>(NirFolder, new List<Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>>(), NirLoader);
            if (rgbLoad == null || nirLoad == null) return;
            var rgb = await rgbLoad;
            var nir = await nirLoad;
            if (rgb == null || nir == null) return;
            var multiHead = IsMultiHead;
            Pairs = await Task.Run(() => CirModel.PairDataByKey(
                multiHead ? CirModel.FilePathsToMultiImages(rgb) : CirModel.FilePathsToImages(rgb),
                CirModel.FilePathsToImages(nir),
                new CirModel.KeyComparer<ICaptureImage>()).Where(p => p.Item1 != null && p.Item2 != null).ToList());
        }

        private void Queue()
        {
            var owner = new OwnerInfo { Name = $"CIR {Path.GetFileName(RgbFolder?.TrimEnd('\\', '/'))} {DateTime.Now:g}", Id = Guid.NewGuid().ToString() };
            BatchProcessor.Instance.EnqueueFromQueue(Pairs.Select(p => CirRequest(p.Item1, p.Item2, OutputFolder, owner)).ToList());
            TryCloseAsync();
        }

        private static BatchRequest CirRequest(ICaptureImage rgb, ICaptureImage nir, string output, OwnerInfo owner)
        {
            var name = Path.GetFileNameWithoutExtension(rgb.Path);
            var rgbSource = rgb is MultiHeadImage multiHead
                ? new BatchJobSourceFile { Path = rgb.Path, Type = BatchJobFileType.Source_MultiHead, LeftPath = multiHead.LeftImage?.Path, RightPath = multiHead.RightImage?.Path }
                : new BatchJobSourceFile { Path = rgb.Path, Type = BatchJobFileType.Source_Rgb };
            return new BatchRequest
            {
                ProcessingType = ProcessingType.Cir,
                Owner = owner,
                SourceFiles = { rgbSource, new BatchJobSourceFile { Path = nir.Path, Type = BatchJobFileType.Source_Nir } },
                Products = new[] { BatchJobFileType.Cir_Rgbi, BatchJobFileType.Cir_Irg, BatchJobFileType.Cir_Ndvi }
                    .Select(t => new BatchProcessor.BatchJobProduct { File = new BatchJobFile { Path = Path.Combine(output, $"{name}_{t.ToString().Substring(4).ToUpperInvariant()}.tif"), Type = t } }).ToList(),
                Cir = new BatchProcessor.CirParams { TempDirectory = output, Rgb = new DistortionFreeParams(), Nir = new DistortionFreeParams() }
            };
        }
    }
}
