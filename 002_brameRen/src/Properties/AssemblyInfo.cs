using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("brameRen.Tests")]
