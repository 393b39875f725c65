// The host program stand-in and the tests reach the package's internal entry points.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PCMHost")]
[assembly: InternalsVisibleTo("Tiger.Tests")]
