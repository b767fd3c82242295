// The tests reach the image and batch internals (ImageCoreProcessor, ImageInfo, Histogram).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("brameRen.Tests")]
