using brameRen.Common.Utils;
using System.ComponentModel;

namespace brameRen.Client.Common.Models
{
    /// <summary>
    /// One camera's data as the screens show it.
    /// </summary>
    public interface ICameraData : IWeakReferenceModel<brameRen.Common.Capturing.ICameraData>, INotifyPropertyChanged
    {
        /// <summary>
        /// The camera's hash code, so a selected camera finds its data.
        /// </summary>
        int Id { get; }

        bool IsFreeDiskSpaceLow { get; }
    }

    /// <summary>
    /// Watches the camera's free disk space: low is room for fewer than LowDiskImageCount typical
    /// images (or under MinimalFreeSpace when the camera gives no typical size).
    /// </summary>
    public class CameraData : WeakReferenceModel<brameRen.Common.Capturing.ICameraData>, ICameraData
    {
        public const ulong LowDiskImageCount = 100;
        public const ulong MinimalFreeSpace = 1UL << 30;

        public CameraData(brameRen.Common.Capturing.ICameraData camera) : base(camera)
        {
            Id = camera?.GetHashCode() ?? 0;
            if (camera == null) return;
            IsFreeDiskSpaceLow = IsLow(camera);
            WeakEventHandler.PropertyChanged(camera, this, (c, @this, e) =>
            {
                if (e.PropertyName != nameof(c.FreeDiskSpace) && !string.IsNullOrEmpty(e.PropertyName)) return;
                var low = IsLow(c);
                if (low == @this.IsFreeDiskSpaceLow) return;
                @this.IsFreeDiskSpaceLow = low;
                @this.NotifyOfPropertyChange(nameof(IsFreeDiskSpaceLow));
            });
        }

        public int Id { get; }

        public bool IsFreeDiskSpaceLow { get; private set; }

        private static bool IsLow(brameRen.Common.Capturing.ICameraData camera)
        {
            ulong typical = camera.ImageTypicalSize?.Value ?? 0;
            return camera.FreeDiskSpace < (typical > 0 ? typical * LowDiskImageCount : MinimalFreeSpace);
        }
    }
}
