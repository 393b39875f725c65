/*
 * Splits a dot-separated IEC 61850 reference into logical device, logical node, data object and
 * data attribute names. The first part always becomes LDName, and how the remaining parts are
 * shared out depends on how many parts there are.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    public class SCLDefinition
    {
        public SCLDefinition(string iec61850Name)
        {
            string[] keySplitted = iec61850Name.Split(new Char[] {'.'});
            LDName = keySplitted[0];
            // "LD.LN.DO.DA" maps one part to each property. For "LD.LN.DO.A.B" DAName becomes
            // "A.B". For six or more parts, as in "LD.LN.DO.S.A.B", DOName becomes "DO.S" and
            // DAName becomes "A.B". With fewer than four parts the later properties stay null.
            switch (keySplitted.Length)
            {
                case 2:
                    {
                        LNName = keySplitted[1];
                        break;
                    }
                case 3:
                    {
                        LNName = keySplitted[1];
                        DOName = keySplitted[2];
                        break;
                    }
                case 4:
                    {
                        LNName = keySplitted[1];
                        DOName = keySplitted[2];
                        DAName = keySplitted[3];
                        break;
                    }
                case 5:
                    {
                        LNName = keySplitted[1];
                        DOName = keySplitted[2];
                        DAName = keySplitted[3] + "." + keySplitted[4];
                        break;
                    }
                // Input with no dot also lands here, and then reading keySplitted[1] throws
                // IndexOutOfRangeException.
                default:
                    {
                        LNName = keySplitted[1];
                        DOName = keySplitted[2] + "." + keySplitted[3];
                        DAName = keySplitted[4];
                        for (int index = 5; index < keySplitted.Length; index++)
                        {
                            DAName = DAName + "." + keySplitted[index];
                        }
                        break;
                    }
            }
        }

        // LDName can be something like CBS1/CSSC1 or CBS1CSWI1
        public string LDName { get; private set; }
        // LNName is like GGIO1 or CSWI1
        public string LNName { get; private set; }
        // DOName is like SPSxx or Pos
        public string DOName { get; private set; }
        // DAName is like stVal
        public string DAName { get; private set; }

    }
}
