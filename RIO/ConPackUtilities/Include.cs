using System.IO.Compression;

//PCM00 Relative Paths

//PCM00 Instance Data

//PCM00 Utility
using PCMInterfaces = DRAVEVIO.PCM.PCMInterfaces;

