/*
 * Scans a folder's top level for files matching two wildcard patterns on a background task. Each
 * path is fed through a counter-with-progress loader, whose callback parses either a GPS image id
 * (single-head) or multi-head metadata from the path and appends a tuple to a list. The final
 * progress label is then set on the caller's synchronization context. The resulting lists become
 * sorted sets of capture images keyed by GPS id, where ids that are near each other compare equal,
 * so they collapse to one entry. Multi-head entries are first paired into two-file images. A
 * loader should be reset through ResetFolderLoader before a new scan, which cancels any scan still
 * running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;
using brameRen.CommonContent.ViewModels;
using LogoFX.Client.Core;
using GARTARO.C1.Core;
using GARTARO.C1.Framework;

namespace brameRen.Processing.CirInputDialog
{
    // Loads Gps id and multi-head image parameters from files within the specified folder.
    public static class CirModel
    {
        /// <summary>
        /// StartLoadTaskFor splits this on the comma and trims each piece, so each becomes a
        /// separate Directory.GetFiles pattern; adding a type means appending another
        /// comma-separated pattern.
        /// </summary>
        public const string FileFilterForOpenDialog = "*.IIQ, *.TIF";

        /// <summary>
        /// Returns null rather than a task when the folder is empty or absent, so callers must
        /// check for it. The continuation is scheduled with FromCurrentSynchronizationContext,
        /// which throws when the calling thread has no synchronization context, so call this from
        /// the UI thread.
        /// </summary>
        public static Task<TCollection> StartLoadTaskFor<TCollection>(
            string folder, TCollection collection,
            CancellableCounterWithProgress<TCollection, string> loader) where TCollection: IEnumerable
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;

            // The token is captured once; ResetFolderLoader cancels this source, so a running scan
            // stops at its next file.
            var token = loader.TokenSource.Token;
            var task = Task<TCollection>.Factory.StartNew(
                () =>
                {
                    try
                    {
                        // Collects the matches of every pattern into one list: all IIQ files
                        // first, then all TIF files, each group in GetFiles order.
                        var filteredPaths = FileFilterForOpenDialog.Split(',').
                            Select(f => Directory.GetFiles(folder, f.Trim(), SearchOption.TopDirectoryOnly)).
                            Aggregate(new List<string>(), (list, strings) =>
                            {
                                list.AddRange(strings);
                                return list;
                            });

                        // Posted to the foreground without waiting, so the scan carries on while
                        // the UI is updated.
                        ForegroundActionBlock.InvokeAsync(() =>
                        {
                            loader.ProgressLabel = "Gathering GPS info...";
                            loader.MaxCount = filteredPaths.Count;
                            loader.IsProgressing = true;
                        });

                        // The same collection is threaded through every step; each loader callback
                        // appends to it and returns it. Checking the token before each file means
                        // cancellation takes effect between files.
                        return filteredPaths.Aggregate(collection, (c, p) =>
                        {
                            token.ThrowIfCancellationRequested();
                            return loader.IncrementCounter(c, p);
                        });
                    }
                    catch (Exception ex) when (ex is OperationCanceledException || ex is ObjectDisposedException && token.IsCancellationRequested)
                    {
                        // ObjectDisposedException counts as cancellation only if the captured
                        // token was already cancelled, which is what happens when Reset cancels
                        // and then disposes the source during a scan.
                        Log.LogLine(Log.TraceLevel.Notice, Log.TraceTag.GENERAL,
                            "CIR processing:"+"Gathering of GPS information from files operation has canceled.");
                    }
                    catch (Exception ex)
                    {
                        Log.LogException(Log.TraceLevel.Error, Log.TraceTag.GENERAL, ex, 
                            "Exception thrown during CIR processing: Gathering of GPS information from files.");
                    }

                    // Reached only after a caught exception, so a null result for a reference-type
                    // collection tells the continuation that the scan was cancelled or failed.
                    return default(TCollection);
                }, token);

            return
                task.ContinueWith(
                    t =>
                    {
                        // The task body catches its own exceptions, so the result is normally
                        // either the collection or default.
                        var result = t.Result;
                        loader.IsProgressing = false;
                        // Counts entries added, not files scanned. For example, a folder of 10
                        // files of which 7 parse gives "7 files loaded.". A null result is
                        // reported as "Cancelled." when the token was cancelled, otherwise as
                        // "Failed!".
                        loader.ProgressLabel = result != null
                            ? string.Format("{0} files loaded.", result.OfType<object>().Count())
                            : (token.IsCancellationRequested ? "Cancelled." : "Failed!");
                        return result;
                    }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Single-head callback. Paths that yield a GpsImageId are appended with Unknown metadata;
        /// other paths are skipped but are still counted by the loader. It returns the same list so
        /// Aggregate can continue with it.
        /// </summary>
        public static IList<Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>> AddGpsIdFromPath(IList<Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>> collection,
            string filepath)
        {
            if (filepath.GetGpsImageId(out var id))
                collection.Add(new Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>(id, new Tuple<string, FileExtensions.MultiImageMetadata>(filepath, FileExtensions.MultiImageMetadata.Unknown)));

            return collection;
        }

        /// <summary>
        /// Multi-head callback. The id parsed from the metadata becomes the key, and the metadata
        /// is kept because FilePathsToMultiImages needs its unit number for pairing.
        /// </summary>
        public static IList<Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>> AddMultiHeadMetadataFromPath(IList<Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>> collection,
            string filepath)
        {
            if (filepath.GetMultiHeadMetadata(out var md))
                collection.Add(new Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>(md.Id, new Tuple<string, FileExtensions.MultiImageMetadata>(filepath, md)));

            return collection;
        }

        /// <summary>
        /// Binds a loader to AddGpsIdFromPath, for use with StartLoadTaskFor on a list.
        /// </summary>
        public static CancellableCounterWithProgress<IList<Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>>, string> CreateSingleHeadFolderLoader()
        {
            return CancellableCounterWithProgress.Create<IList<Tuple<GpsImageId,Tuple<string, FileExtensions.MultiImageMetadata>>>, string>(AddGpsIdFromPath);
        }

        public static CancellableCounterWithProgress<IList<Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>>, string> CreateMultiHeadFolderLoader()
        {
            return CancellableCounterWithProgress.Create<IList<Tuple<GpsImageId,Tuple<string, FileExtensions.MultiImageMetadata>>>, string>(AddMultiHeadMetadataFromPath);
        }

        /// <summary>
        /// Accepts null. Reset cancels and replaces the token source, so any earlier
        /// StartLoadTaskFor run stops; then the loader is shown as idle with no folder.
        /// </summary>
        public static void ResetFolderLoader<TCollection>(CancellableCounterWithProgress<TCollection, string> loader)
        {
            if (loader == null)
                return;

            loader.Reset();
            loader.IsProgressing = false;
            loader.ProgressLabel = @"No folder selected";
        }

        // Organizes GPS Id and metadata from paths into image source collection.
        public static IList<Tuple<TD1, TD2>> PairDataByKey<TKey, TD1, TD2>(
            SortedSet<Tuple<TKey, TD1>> set1, SortedSet<Tuple<TKey, TD2>> set2,
            IComparer<TKey> comp = null)
        {
            // Performs a merge join. Both sets must be ordered consistently with comp, because
            // each step advances whichever side holds the smaller key. Each key match pairs one
            // element from each set, and unmatched elements are dropped. For example, keys {1,3,5}
            // and {3,4,5} give pairs for 3 and 5.
            if (comp == null)
                comp = Comparer<TKey>.Default;

            var result = new List<Tuple<TD1, TD2>>(Math.Min(set1.Count, set2.Count));

            using (var e1 = set1.GetEnumerator())
            using (var e2 = set2.GetEnumerator())
            {
                // The MoveNext results are ignored. For an empty set, Current stays null, so the
                // loop never runs and the result is empty.
                e1.MoveNext();
                e2.MoveNext();

                var v1 = e1.Current;
                var v2 = e2.Current;

                // Null marks an exhausted side, so the loop ends as soon as either set runs out.
                while (v1 != null && v2 != null)
                {
                    var res = comp.Compare(v1.Item1, v2.Item1);
                    if (res == 0) // A match, there can be only one
                    {
                        result.Add(new Tuple<TD1, TD2>(v1.Item2, v2.Item2));
                        v1 = e1.MoveNext() ? e1.Current : null;
                        v2 = e2.MoveNext() ? e2.Current : null;
                    }
                    else if (res > 0) // The smaller value in set2
                        v2 = e2.MoveNext() ? e2.Current : null;
                    else // The smaller value in set1
                        v1 = e1.MoveNext() ? e1.Current : null;
                }
            }

            return result;
        }

        // Converts to an image set.
        public static SortedSet<Tuple<GpsImageId, ICaptureImage>> FilePathsToImages(IList<Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>> paths)
        {
            // Each path becomes a draft image. ToSortedSet then keeps one image per group of near
            // ids, and the first one added wins.
            return ToSortedSet(paths.Select(t =>
            {
                var (id, (p, _)) = t;
                return new Tuple<GpsImageId, ICaptureImage>(id, CaptureImage.CreateDraftFromFile(p, null));
            }));
        }

        #region Multiheads

        // Converts to an image set.
        public static SortedSet<Tuple<GpsImageId, ICaptureImage>> FilePathsToMultiImages(IList<Tuple<GpsImageId, Tuple<string, FileExtensions.MultiImageMetadata>>> paths)
        {
            // push first taken multihead images to the beginning of the selection
            var sortedCollection = paths.OrderBy(t => t.Item1, new KeyComparer<Tuple<string,FileExtensions.MultiImageMetadata>>()).ToList();

            // Zips each entry with its successor, so A,B,C gives (A,B) and (B,C). A pair whose
            // first element is not unit 1 is swapped. Example: A (unit 1, frame f), B (unit 2,
            // frame f), C (unit 1, frame g). The pair (A,B) is kept because its ids are near. The
            // pair (B,C) becomes (C,B), which is dropped because its ids are not near.
            return ToSortedSet(sortedCollection.Zip(sortedCollection.Skip(1), (t1, t2) =>
                    {
                        var (id, (_, cmd)) = t1;
                        var (_, (_, nmd)) = t2;
                        if (cmd.UnitNumber != 1)
                            return (t2, t1);
                        else
                            return (t1, t2);
                    }).
                    Where(t =>
                    {
                        // same frame switch
                        var (t1, t2) = t;
                        var (id1, (_, cmd)) = t1;
                        var (id2, (_, nmd)) = t2;
                        return id1.IsNearTo(id2);
                    }).
                    Select(t =>
                    {
                        var (t1, t2) = t;
                        var (id, (p1, _)) = t1;
                        var (_, (p2, _)) = t2;
                        // The key is the id of the first element after the swap, and the first
                        // path becomes the first head of the multi-head image.
                        return new Tuple<GpsImageId, ICaptureImage>(id, MultiHeadImage.CreateMultiHeadImage(p1, (IStyle)null, p2, (IStyle)null));
                    }));
        } 

        #endregion

        // Ensures elements uniqueness by using key comparer
        private static SortedSet<Tuple<GpsImageId, ICaptureImage>> ToSortedSet(IEnumerable<Tuple<GpsImageId, ICaptureImage>> collection)
        {
            // Because the comparer treats near ids as equal, adding an image whose id is near one
            // already present leaves the existing element in place.
            var res = new SortedSet<Tuple<GpsImageId, ICaptureImage>>(new KeyComparer<ICaptureImage>());
            res.UnionWith(collection);
            return res;
        }

        // Used both in collection's sorting and filtering to return distinct by GPS near value
        private static int CompareGpsImageId(GpsImageId a, GpsImageId b)
        {
            // Near ids return 0 before any ordering is checked; otherwise GpsImageId's own
            // CompareTo decides.
            return a.IsNearTo(b)
                ? 0 : a.CompareTo(b);
        }

        // Key comparer: GPS id is a key, T is a reference data, not the key for this comparer
        public class KeyComparer<T> : IComparer<GpsImageId>, IComparer<Tuple<GpsImageId, T>>
        {
            /// <summary>
            /// Only Item1 is compared, so tuples with equal or near ids count as equal whatever
            /// their data.
            /// </summary>
            public int Compare(Tuple<GpsImageId, T> x, Tuple<GpsImageId, T> y)
            {
                return CompareGpsImageId(x.Item1, y.Item1);
            }

            public int Compare(GpsImageId x, GpsImageId y)
            {
                return CompareGpsImageId(x, y);
            }
        }

        public static class CancellableCounter
        {
            /// <summary>
            /// The type arguments are inferred from the callback's signature.
            /// </summary>
            public static CancellableCounter<TCollection, TElement> Create<TCollection, TElement>(Func<TCollection, TElement, TCollection> onIncrement)
            {
                return new CancellableCounter<TCollection, TElement>(onIncrement);
            }
        }

        // Counter with cancellation
        public class CancellableCounter<TCollection, TElement> : NotifyPropertyChangedBase<CancellableCounter<TCollection, TElement>>, IDisposable
        {
            /// <summary>
            /// Appends one element to the collection and returns the collection.
            /// </summary>
            private readonly Func<TCollection, TElement, TCollection> _onIncrement;

            public CancellableCounter(Func<TCollection, TElement, TCollection> onIncrement)
            {
                // Reset creates the token source and sets Counter to zero. Since _counter is
                // already zero, the setter returns early, and no virtual OnCounterChanged call
                // reaches a derived class during construction.
                Reset();
                _onIncrement = onIncrement;
            }

            private int _counter;

            public int Counter
            {
                get => _counter;
                private set
                {
                    // Equal values skip both the hook and the notification.
                    if (value == _counter)
                        return;

                    _counter = value;
                    // The hook runs first, so a derived class updates ProgressValue before the
                    // Counter notification is raised.
                    OnCounterChanged();
                    NotifyOfPropertyChange(); // uses caller name
                }
            }

            public CancellationTokenSource TokenSource { get; private set; }

            /// <summary>
            /// Called whenever Counter or MaxCount changes.
            /// </summary>
            protected virtual void OnCounterChanged()
            {
            }

            /// <summary>
            /// Cancels the old source before disposing it, so work holding its token sees
            /// cancellation rather than only disposal.
            /// </summary>
            public void Reset()
            {
                if (TokenSource != null)
                {
                    TokenSource.Cancel();
                    TokenSource.Dispose();
                }

                TokenSource = new CancellationTokenSource();
                Counter = 0;
            }

            private void IncCnt()
            {
                // The increment is posted to the foreground, so Counter can lag behind the number
                // of items already processed.
                ForegroundActionBlock.InvokeAsync(() => Counter += 1);
            }

            public TCollection IncrementCounter(TCollection collection, TElement item)
            {
                // Checks the loader's current token, which after a Reset is a fresh source rather
                // than the one StartLoadTaskFor captured.
                TokenSource.Token.ThrowIfCancellationRequested();
                IncCnt();

                // The item is counted before the callback runs, so items the callback skips are
                // counted too.
                return _onIncrement.Invoke(collection, item);
            }

            public void Dispose()
            {
                // After this, TokenSource is null until Reset creates a new one.
                TokenSource?.Dispose();
                TokenSource = null;
            }
        }

        public static class CancellableCounterWithProgress
        {
            public static CancellableCounterWithProgress<TCollection, TElement> Create<TCollection, TElement>(Func<TCollection, TElement, TCollection> onIncrement)
            {
                return new CancellableCounterWithProgress<TCollection, TElement>(onIncrement);
            }
        }

        // Counter with cancellation and progress reporting
        public class CancellableCounterWithProgress<TCollection, TElement> : CancellableCounter<TCollection, TElement>, ICancellableProgressModel
        {
            public CancellableCounterWithProgress(Func<TCollection, TElement, TCollection> onIncrement) : base(onIncrement)
            {       
            }

            private int _maxCount;

            public int MaxCount
            {
                get => _maxCount;
                set
                {
                    if (value == _maxCount)
                        return;

                    _maxCount = value;
                    // Changing the maximum also recomputes ProgressValue through the hook.
                    OnCounterChanged();
                    NotifyOfPropertyChange(); // uses caller name
                }
            }

            private bool _isProgressing;

            public bool IsProgressing
            {
                get => _isProgressing;
                set
                {
                    if (value == _isProgressing)
                        return;

                    _isProgressing = value;
                    NotifyOfPropertyChange(); // uses caller name
                }
            }

            private string _progressLabel;

            public string ProgressLabel
            {
                get => _progressLabel;
                set
                {
                    if (value == _progressLabel)
                        return;

                    _progressLabel = value;
                    NotifyOfPropertyChange(); // uses caller name
                }
            }

            private double _progressValue;

            public double ProgressValue
            {
                get => _progressValue;
                private set
                {
                    // Comparing against double.Epsilon amounts to an exact-equality check.
                    if (Math.Abs(value - _progressValue) < double.Epsilon)
                        return;

                    _progressValue = value;
                    NotifyOfPropertyChange(); // uses caller name
                }
            }

            protected override void OnCounterChanged()
            {
                // Example: Counter 3 with MaxCount 12 gives 0.25; the value stays within 0 to 1
                // while the counter does not exceed the maximum.
                ProgressValue = (double)Counter / (double)MaxCount;
            }
        }
    }
}
