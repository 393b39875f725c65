/*
 * Constant strings that name signal data types, plus a separator string.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public class SignalTypes
    {
        public const string BOOL = "BOOLEAN";
        public const string INT32 = "INT32";
        public const string STRING = "VisString255";
        public const string ENUM = "Enum";
        public const string INT32U = "INT32U";
        public const string INT8 = "INT8";
        public const string FLOAT32 = "FLOAT32";
        public const string Dbpos = "Dbpos";
        public const string UnKnown = "Unknown";
        /// <summary>
        /// Constants are copied into calling assemblies when those are built, so callers elsewhere
        /// keep the old values until they are rebuilt.
        /// </summary>
        public const string SignalTypeSeparator = "-";
    }
}
