/*
 * Holds option values for the IPCMEVTGUISettings interface. The two nullable flags and the cyclic
 * reading interval are plain read/write fields with no validation, and they stay null or at the
 * type's default until a caller assigns them. The audit-log permission is fixed.
 */
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.Tools.EVTCapabilityInterface;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability
{
    internal class EVTSettings : IPCMEVTGUISettings
    {
        private CyclicEventReadingInterval _cyclicEventReadingInterval;
        private bool? _enableCancelButton;
        private bool? _enableDeleteAllBeforeLastRead;

        public EVTSettings()
        {
        }

        public bool? EnableCancelButton
        {
            get { return _enableCancelButton; }
            set { _enableCancelButton = value; }
        }

        public bool? EnableDeleteAllBeforeLastRead
        {
            get { return _enableDeleteAllBeforeLastRead; }
            set { _enableDeleteAllBeforeLastRead = value; }
        }

        public CyclicEventReadingInterval SetCyclicEventReadingInterval
        {
            get { return _cyclicEventReadingInterval; }
            set { _cyclicEventReadingInterval = value; }
        }


        /// <summary>
        /// Indicates whether the logged in user is allowed to view audit log events retrieved from IED or not.
        /// </summary>
        public bool? IsUserIsAllowedToViewAuditLogEvents
        {
            // No field or setter backs this value, so it reports true for every user and cannot be
            // changed.
            get { return true; }
        }


    }
}
