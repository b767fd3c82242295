// The camera classes are internal; the tests reach them directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("brameRen.Tests")]
