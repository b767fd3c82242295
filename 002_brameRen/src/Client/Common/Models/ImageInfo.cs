using brameRen.Common.Capturing;

namespace brameRen.Client.Common.Models
{
    /// <summary>
    /// What the image details panel shows of a captured image.
    /// </summary>
    public interface IImageInfo
    {
        string Filename { get; }
        string Path { get; }
        double Width { get; }
        double Height { get; }
        ICaptureImageProperties Properties { get; }
    }

    public class ImageInfo : IImageInfo
    {
        public ImageInfo(ICaptureImage image)
        {
            Filename = image?.Filename;
            Path = image?.Path;
            Width = image?.Dimensions.Width ?? 0;
            Height = image?.Dimensions.Height ?? 0;
            Properties = image?.CaptureImageProperties;
        }

        public string Filename { get; }
        public string Path { get; }
        public double Width { get; }
        public double Height { get; }
        public ICaptureImageProperties Properties { get; }
    }
}
