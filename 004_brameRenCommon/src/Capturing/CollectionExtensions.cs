/*
 * Groups capture file names into joined two-head images. A single lazy pass walks the names in
 * order, reading each file's multi-head metadata once and caching it by name. A name is paired
 * with another whose event id is near its own, looked for first among cached entries, then by
 * swapping the L/R letter before the extension, and last by scanning the names not yet visited.
 * Matched names leave both the cache and the pending list so a partner is not paired twice. Only
 * groups holding a unit 1 and a unit 2 file become images, one per joined path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using brameRen.Common.Capturing;
using brameRen.Common.Utils;
using GARTARO.C1.Utils;

namespace brameRen.Common.Capturing
{
    public static class CollectionExtensions
    {
        private const bool passthroughTiffs = false;

        /// <summary>
        /// Takes a list of file names and pairs up the left and right iiq files that are part of a multi-head capture.
        /// </summary>
        public static IEnumerable<ICaptureImage> ToMultiImages(this IEnumerable<string> fileNames, Func<int, bool> progress = null)
        {
            // Null and empty input still report progress once, with index 0, before returning an
            // empty sequence.
            if (fileNames == null)
            {
                progress?.Invoke(0);
                return Enumerable.Empty<ICaptureImage>();
            }

            var allFileNames = fileNames.ToList();
            if (allFileNames.Count == 0)
            {
                progress?.Invoke(0);
                return Enumerable.Empty<ICaptureImage>();
            }

            // allImages is a second copy that shrinks as names are paired or scanned, while
            // allFileNames stays whole and drives the iteration, so every name is visited even
            // after it was consumed.
            var allImages = fileNames.ToList();
            var dataCache = new Dictionary<string, FileExtensions.MultiImageMetadata>(allImages.Count);
            // The projection runs only when the caller enumerates the result; progress receives
            // each name's index, and a false return maps that name to null so the Where below
            // drops it.
            return allFileNames.Select((s, cnt) =>
                                       {
                                           if (progress != null && !progress(cnt))
                                               return null;

                                           // A name is still worth handling if it is pending, or
                                           // if an earlier scan cached its metadata after taking
                                           // it off the pending list; otherwise it was already
                                           // paired.
                                           var foundImage = allImages.Contains(s);
                                           if (!foundImage && !dataCache.ContainsKey(s))
                                               return null;

                                           if (foundImage)
                                               allImages.Remove(s);

                                           if (!dataCache.TryGetValue(s, out var data))
                                           {
                                               if (!s.GetMultiHeadMetadata(out data))
                                                   return null;

                                               dataCache.Add(s, data);
                                           }

                                           // Files whose metadata comes back Unknown are removed
                                           // from the cache so no later name can pair with them.
                                           if (data.Equals(FileExtensions.MultiImageMetadata.Unknown))
                                           {
                                               dataCache.Remove(s);
                                               return null;
                                           }

                                           // The cache already holds s itself, so a count below 2
                                           // means no partner has been seen yet.
                                           var sameEventImages = dataCache.Where(pair => pair.Value.Id.IsNearTo(data.Id)).ToList();
                                           if (sameEventImages.Count < 2)
                                           {
                                               // The letter before a four-character extension marks
                                               // the head: "A001L.IIQ" has 'L' at Length - 5, and
                                               // its counterpart is "A001R.IIQ".
                                               var isLeft = s[s.Length - 5] == 'L';

                                               var counterpartBuilder = new StringBuilder(s);
                                               counterpartBuilder[s.Length - 5] = isLeft ? 'R' : 'L';
                                               var counterpart = counterpartBuilder.ToString();

                                               // A counterpart read from disk here is cached and
                                               // taken off the pending list; its id must still be
                                               // near the current one to join the group.
                                               if (!dataCache.TryGetValue(counterpart, out var counterpartData) &&
                                                   counterpart.GetMultiHeadMetadata(out counterpartData))
                                               {
                                                   dataCache.Add(counterpart, counterpartData);
                                                   allImages.Remove(counterpart);
                                               }

                                               if (counterpartData.Id.IsNearTo(data.Id))
                                                   sameEventImages.Add(new KeyValuePair<string, FileExtensions.MultiImageMetadata>(counterpart, counterpartData));
                                           }

                                           if (sameEventImages.Count < 2)
                                           {
                                               var found = false;

                                               // Scans pending names in order, caching each one's
                                               // metadata; SkipWhile drops every scanned name up to
                                               // and including the match, and the flag keeps
                                               // everything after it. If nothing matches, the whole
                                               // list is consumed and this name yields null.
                                               allImages = allImages.SkipWhile(s1 =>
                                                                               {
                                                                                   if (found)
                                                                                       return false;

                                                                                   if (s1.GetMultiHeadMetadata(out FileExtensions.MultiImageMetadata otherData))
                                                                                   {
                                                                                       dataCache.Add(s1, otherData);
                                                                                   }

                                                                                   found = otherData.Id.IsNearTo(data.Id);
                                                                                   if (found)
                                                                                       sameEventImages.Add(new KeyValuePair<string, FileExtensions.MultiImageMetadata>(s1, otherData));

                                                                                   return true;
                                                                               })
                                                                    .ToList();

                                               if (!found)
                                                   return null;
                                           }

                                           // Removing the pair from both collections makes the
                                           // partner's own visit fail the check above, so each
                                           // pair is emitted once.
                                           sameEventImages.ForEach(
                                               s1 =>
                                               {
                                                   dataCache.Remove(s1.Key);
                                                   allImages.Remove(s1.Key);
                                               });

                                           // Item1 is the unit 1 file and Item2 the unit 2 file; a
                                           // group lacking either is filtered out, and DistinctBy
                                           // keeps one image per joined path.
                                           return new Tuple<string, string>(sameEventImages.FirstOrDefault(s1 => s1.Value.UnitNumber == 1).Key,
                                                                            sameEventImages.FirstOrDefault(s1 => s1.Value.UnitNumber == 2).Key);
                                       })
                         .Where(t => t?.Item1 != null && t.Item2 != null)
                         .Select(t => MultiHeadImage.CreateMultiHeadImage(t.Item1, null, t.Item2, null))
                         .DistinctBy(mhi => mhi.Path);
        }

    }
}
