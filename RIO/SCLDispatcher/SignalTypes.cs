/*
 * Canonical data type names written into the type field of RIO internal addresses, plus the
 * separator that marks suffixed variants in enum text matched by FetchSignalDataType.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    class SignalTypes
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

        public const string SignalTypeSeparator = "-";
    }
}
