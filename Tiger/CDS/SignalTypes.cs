/*
 * Names the textual type identifiers used for signal data types as string constants, so their
 * exact spelling and letter case are the values consumers get.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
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
    }
}
