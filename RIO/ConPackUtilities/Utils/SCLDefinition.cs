using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils
{
    /// <summary>
    /// Provides some macros needed for SCL
    /// </summary>
    /// <remarks>
    /// Operations:
    /// * breaks IEC61850-Name (e.g. LD_1.XCBR1.EEHealth.stVal) in its parts: LD_1, XCBR1, EEHealth and stVal.
    ///</remarks>
    public class SCLDefinition
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>
        /// This operation breaks IEC61850-Name (e.g. LD_1.XCBR1.EEHealth.stVal) in its parts: LD_1, XCBR1, EEHealth and stVal.
        /// </remarks>
        /// <param name="iec61850Name">IEC61850-Name (e.g. LD_1.XCBR1.EEHealth.stVal) of the parameter</param>
        public SCLDefinition(string iec61850Name)
        {
            // this breaks 'LD_1.XCBR1.EEHealth.stVal' in 'LD_1', 'XCBR1', 'EEHealth' and 'stVal'
            string[] temp = iec61850Name.Split('.');
            // Split on '.' always gives at least one part, so LDName is always set; the other
            // parts stay null when absent.
            LDName = temp[0];

            switch (temp.Length)
            {
                // Two parts give only LD and LN; DOName and DAName stay null.
                case 2:
                    {
                        // Must not occur, error;
                        // Is needed anyway. See HQP 14637:Re-Export: Second export with CT time filter does not contain signals.
                        LNName = temp[1];
                    }
                    break;

                case 3:
                    {
                        LNName = temp[1];
                        DOName = temp[2];
                    }
                    break;
                case 4:
                    {
                        LNName = temp[1];
                        DOName = temp[2];
                        DAName = temp[3];
                    }
                    break;
                // Five parts keep the last two as one attribute: "LD.LN.DO.a.b" gives DAName
                // "a.b".
                case 5:
                    {
                        LNName = temp[1];
                        DOName = temp[2];
                        DAName = temp[3] + "." + temp[4];
                    }
                    break;
                // One part also lands here and throws IndexOutOfRangeException on temp[1]; six or
                // more give a two-part DO name, e.g. "LD.LN.D.S.a.b" gives DOName "D.S" and DAName
                // "a.b".
                default:
                    {
                        LNName = temp[1];
                        DOName = temp[2] + "." + temp[3];
                        DAName = temp[4];
                        for (int i = 5; i < temp.Length; i++)
                        {
                            DAName += "." + temp[i];
                        }

                    }
                    break;
            }
        }

        /// <summary>
        /// IEC61850-LDname (e.g. LD_1) of the function parameter (DA)
        /// </summary>
        public string LDName { get; private set; }

        /// <summary>
        /// IEC61850-LNname (e.g. XCBR1) of the function parameter (DA)
        /// </summary>
        public string LNName { get; private set; }

        /// <summary>
        /// IEC61850-DOname (e.g. Pos) of the function parameter (DA)
        /// </summary>
        public string DOName { get; private set; }

        /// <summary>
        /// IEC61850-DAname (e.g. stVal) of the function parameter (DA)
        /// </summary>
        public string DAName { get; private set; }        
    }

   
}
