/*
 * Read-only record of a logical device: its access point, description, Inst, LN0Type and
 * logical-node list are fixed by the constructor, with no Assign. LNDefinition objects built with
 * this device as LDInst can still join it, because nodes added later to the same list show through
 * LogicalNodes.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    using System.Collections.Generic;

    class LDeviceDefinition : DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILDeviceDefinition
    {
        private DRAVEVIO.PCM.PCMInterfaces.Connectivity.IAccessPointDefinition _AccessPoint;
        private string _Description;
        private string _Inst;
        private string _LN0Type;
        /// <summary>
        /// Kept by reference as given; a null list is stored and returned unchanged.
        /// </summary>
        private List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition> _LogicalNodes;

        public LDeviceDefinition(DRAVEVIO.PCM.PCMInterfaces.Connectivity.IAccessPointDefinition AccessPoint, string Description, string Inst, string LN0Type, List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition> LogicalNodes)
        {
            _AccessPoint = AccessPoint;
            _Description = Description;
            _Inst = Inst;
            _LN0Type = LN0Type;
            _LogicalNodes = LogicalNodes;
        }

        #region ILDeviceDefinition Members

        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.IAccessPointDefinition AccessPoint
        {
            get
            {
                return _AccessPoint;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
        }

        public string Inst
        {
            get
            {
                return _Inst;
            }
        }

        public string LN0Type
        {
            get
            {
                return _LN0Type;
            }
        }

        public List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition> LogicalNodes
        {
            get
            {
                return _LogicalNodes;
            }
        }

        #endregion ILDeviceDefinition Members
    }
}
