using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using brameRen.Common.Utils;
using ImgCore;
using Newtonsoft.Json;
using P1.FourBand;
using IImage = P1.FourBand.IImage;

namespace brameRen.Common.Processing
{
    /// <summary>
    /// PerformAsync runs its action on a snapshot of the items, one action at a time.
    /// </summary>
    public interface IBatchProcessorQueue<T> : ISyncAccess<IEnumerable<T>>, IEnumerable<T>, INotifyCollectionChanged
    {
    }

    public partial class BatchProcessor
    {
        /// <summary>
        /// A product a job is to write: its file, and how writing it went.
        /// </summary>
        public class BatchJobProduct : IBatchJobProductInternal
        {
            private BatchJobResult _status;
            private string _reason;

            public event PropertyChangedEventHandler PropertyChanged;

            public BatchJobFile File { get; set; }
            public BatchJobResult Status { get => _status; set { _status = value; OnPropertyChanged(nameof(Status)); } }
            public string Reason { get => _reason; set { _reason = value; OnPropertyChanged(nameof(Reason)); } }

            [JsonIgnore]
            public Func<IC_FileDestination> FileDestinationCreator { get; set; }
            [JsonIgnore]
            public PO4BT_ImageType? ForcedJrImageType { get; set; }

            public PO4BT_ImageType JrImageTypeForImage(IImage productImage) => productImage.GetType();

            private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private static class BatchJob
        {
            public static BatchJob<T> Create<T>(Func<T> createParams, PipelineTypes type, IEnumerable<BatchJobSourceFile> sources, IOwnerInfo owner, List<BatchJobProduct> products = null) =>
                new BatchJob<T>(createParams, type, sources, owner, products ?? new List<BatchJobProduct>());
        }

        /// <summary>
        /// A job of the pipeline; its parameters are made when first read. Entering Succeeded or
        /// Failed counts the job, unless it is one of the processor's own sub-jobs; a job with a
        /// warning is counted as a warning only, not also as done.
        /// </summary>
        private sealed class BatchJob<T> : IHavePipelineType, IHoldBatchProducts
        {
            private readonly Lazy<T> _params;
            private readonly List<BatchJobProduct> _products;
            private readonly List<Task> _productTasks = new List<Task>();
            private readonly TaskCompletionSource<object> _completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            private BatchJobStatus _status;

            public BatchJob(Func<T> createParams, PipelineTypes type, IEnumerable<BatchJobSourceFile> sources, IOwnerInfo owner, List<BatchJobProduct> products)
            {
                _params = new Lazy<T>(createParams);
                _products = products;
                PipelineType = type;
                Sources = sources;
                OwnerInfo = owner;
                Progressor = new Progressor(ProgressInfo, () => Status == BatchJobStatus.Cancelling || Instance._stopper.IsCancellationRequested);
                SubProgressor = new SubProgerssor(Progressor);
                if (type == PipelineTypes.BadRequest)
                    ProcessingFailed("The request could not be queued.");
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public T Params => _params.Value;
            public PipelineTypes PipelineType { get; }
            public IEnumerable<BatchJobSourceFile> Sources { get; }
            public IEnumerable<IBatchJobProduct> Products => _products;
            public IOwnerInfo OwnerInfo { get; }
            public BatchJobProgressInfo ProgressInfo { get; } = new BatchJobProgressInfo();
            IBatchJobProgressInfo IBatchJob.ProgressInfo => ProgressInfo;
            public Progressor Progressor { get; }
            public SubProgerssor SubProgressor { get; }
            public bool HasWarning { get; set; }

            public BatchJobStatus Status
            {
                get => _status;
                private set
                {
                    if (_status == value) return;
                    _status = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
                    if (OwnerInfo == Processing.OwnerInfo.Internal) return;
                    if (value == BatchJobStatus.Succeeded && !HasWarning) ForegroundActionBlock.SharedBlock.Post(() => Instance.DoneCount++);
                    if (value == BatchJobStatus.Failed) ForegroundActionBlock.SharedBlock.Post(() => Instance.FailedCount++);
                }
            }

            public void StartProcessing() => Status = BatchJobStatus.InProgress;

            public void Pause(bool newState)
            {
                if (Status == (newState ? BatchJobStatus.Waiting : BatchJobStatus.Paused))
                    Status = newState ? BatchJobStatus.Paused : BatchJobStatus.Waiting;
            }

            public void Cancel()
            {
                if (Status == BatchJobStatus.Waiting || Status == BatchJobStatus.Paused || Status == BatchJobStatus.InProgress)
                    Status = BatchJobStatus.Cancelling;
            }

            public void ProcessingSucceeded() => Status = BatchJobStatus.Succeeded;

            /// <summary>
            /// Every product not yet written fails with the reason.
            /// </summary>
            public void ProcessingFailed(string reason)
            {
                foreach (var product in _products.Where(p => p.Status != BatchJobResult.Done))
                {
                    product.Status = BatchJobResult.Falied;
                    product.Reason = reason;
                }
                Status = BatchJobStatus.Failed;
            }

            public void Canceled() => Status = BatchJobStatus.Cancelled;
            public void Completed() => _completion.TrySetResult(null);
            public Task WaitForCompletion() => _completion.Task;

            public Task WaitForAsyncTasks()
            {
                lock (_productTasks)
                    return Task.WhenAll(_productTasks.ToArray());
            }

            /// <summary>
            /// Products start unknown; IRG is written from the bands of whatever image it is given.
            /// </summary>
            public void SetupProducts()
            {
                foreach (var product in _products)
                {
                    product.Status = BatchJobResult.Unknown;
                    product.Reason = null;
                    product.ForcedJrImageType = product.File.Type == BatchJobFileType.Cir_Irg ? PO4BT_ImageType.PO4BT_ImageType_IRG : (PO4BT_ImageType?)null;
                }
            }

            public bool IsProductValid(BatchJobFileType type) =>
                _products.Any(p => p.File.Type == type && !string.IsNullOrEmpty(p.File.Path) && p.Status != BatchJobResult.Falied);

            public void ProductStarted(BatchJobFileType type) => SetProductStatus(type, BatchJobResult.Unknown, null);

            /// <summary>
            /// Writes the image as the product of that type, if the job has one; a failed write
            /// fails the product and the job.
            /// </summary>
            public Task SaveProductAsync(IImage productImage, BatchJobFileType type)
            {
                var product = _products.FirstOrDefault(p => p.File.Type == type);
                if (productImage == null || product == null || !IsProductValid(type))
                    return Task.CompletedTask;
                ProductStarted(type);
                var task = Task.Run(() =>
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(product.File.Path)));
                    productImage.Save(product.File.Path, product.ForcedJrImageType ?? product.JrImageTypeForImage(productImage));
                }).ContinueWith(t =>
                {
                    if (t.IsFaulted) SetProductFailed(type, t.Exception.InnerException?.Message);
                    else SetProductStatus(type, BatchJobResult.Done, null);
                });
                lock (_productTasks)
                    _productTasks.Add(task);
                return task;
            }

            public Task SaveProductAsync(ImageCoreBitmapHandle bitmap, BatchJobFileType type) =>
                Task.FromException(new NotSupportedException("Products are written from 4-band images only."));

            public void SetProductFailed(BatchJobFileType type, string reason)
            {
                SetProductStatus(type, BatchJobResult.Falied, reason);
                if (Status != BatchJobStatus.Cancelling) Status = BatchJobStatus.Failed;
            }

            public void SetProductStatus(BatchJobFileType type, BatchJobResult result, string reason)
            {
                foreach (var product in _products.Where(p => p.File.Type == type))
                {
                    product.Status = result;
                    product.Reason = reason;
                }
            }

            public void UpdateProductPath(BatchJobFileType type, string path)
            {
                var product = _products.FirstOrDefault(p => p.File.Type == type);
                if (product == null)
                    _products.Add(new BatchJobProduct { File = new BatchJobFile { Path = path, Type = type } });
                else
                    product.File.Path = path;
            }
        }

        private sealed class BatchProcessorQueue<T> : IBatchProcessorQueue<T>
        {
            private readonly List<T> _items = new List<T>();
            private readonly SyncAccess<IEnumerable<T>> _access;

            public BatchProcessorQueue()
            {
                _access = new SyncAccess<IEnumerable<T>>(_items);
            }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public void Enqueue(T item)
            {
                lock (_items)
                    _items.Add(item);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            }

            public void Dequeue(T item)
            {
                bool removed;
                lock (_items)
                    removed = _items.Remove(item);
                if (removed)
                    CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
            }

            private List<T> Snapshot()
            {
                lock (_items)
                    return _items.ToList();
            }

            public void PerformAsync(Action<IEnumerable<T>> action) => _access.PerformAsync(_ => action(Snapshot()));

            public TResult Invoke<TResult>(Func<IEnumerable<T>, TResult> function) => _access.Invoke(_ => function(Snapshot()));

            public IEnumerator<T> GetEnumerator() => Snapshot().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
