/*
 * Holds an IP address, subnet mask and gateway as strings, preset to fixed defaults by the
 * constructor; CompareTo only tests equality, reporting 0 for a match and -1 otherwise, never 1.
 */
using System;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Holds communication parameters.
    /// The class implements IComparale so that it is possible to compare two objects
    /// of this class.
    /// </summary>
    public class CommunicationParameters : IComparable
    {
        #region IComparable Members
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }

        public CommunicationParameters()
        {
            IPAddress = "192.168.2.10";
            SubnetMask = "255.255.255.0";
            Gateway = "192.168.2.1";
        }

        /// <summary>
        /// Returns 0 only when obj is a CommunicationParameters whose three strings all equal
        /// these, ignoring case; a null obj, another type or any mismatch gives -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            try
            {
                CommunicationParameters cp = obj as CommunicationParameters;

                if (cp != null &&
                    cp.IPAddress.Equals(IPAddress, StringComparison.InvariantCultureIgnoreCase) &&
                    cp.SubnetMask.Equals(SubnetMask, StringComparison.InvariantCultureIgnoreCase) &&
                    cp.Gateway.Equals(Gateway, StringComparison.InvariantCultureIgnoreCase))
                    return 0;
            }
            catch (Exception ex)
            {
                // A null property on obj throws in the test above; its message goes into a
                // PCMToolMessage and the result falls through to -1.
                PCMToolMessage pcmEx = new PCMToolMessage("CompareTo: " + ex.Message, Category.Exception);
            }
            return -1;
        }
        #endregion
    }


}
