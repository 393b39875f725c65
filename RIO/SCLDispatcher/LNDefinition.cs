/*
 * Describes a logical node: description, instance number, owning logical device, prefix, type id
 * and access point are set in the constructor. Only the data sets come later: the constructor
 * leaves them null and Assign supplies them, since each DataSetDefinition needs this node as its
 * LN before the list can be complete.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    using System.Collections.Generic;

    class LNDefinition : DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition
    {
        private string _Description;
        private int _Instance;
        /// <summary>
        /// Holds the whole ILDeviceDefinition, whose Inst property gives the device's instance
        /// text.
        /// </summary>
        private DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILDeviceDefinition _LDInst;
        private string _Prefix;
        private string _TypeID;

        private List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.IDataSetDefinition> _DataSets;
        private DRAVEVIO.PCM.PCMInterfaces.Connectivity.IAccessPointDefinition _AccessPoint;

        public LNDefinition(string Description, int Instance, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILDeviceDefinition LDInst,
                string Prefix, string TypeID, DRAVEVIO.PCM.PCMInterfaces.Connectivity.IAccessPointDefinition AccessPoint)
        {
            _Description = Description;
            _Instance = Instance;
            _LDInst = LDInst;
            _Prefix = Prefix;
            _TypeID = TypeID;
            // Until Assign runs, DataSets returns null rather than an empty list, so readers must
            // check for null.
            _DataSets = null;
            _AccessPoint = AccessPoint;
        }

        /// <summary>
        /// Replaces the data-set list reference outright; calling it twice keeps only the second
        /// list.
        /// </summary>
        public void Assign(List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.IDataSetDefinition> DataSets)
        {
            _DataSets = DataSets;
        }

        #region ILNDefinition Members
        public List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.IDataSetDefinition> DataSets
        {
            get
            {
                return _DataSets;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
        }

        public int Instance
        {
            get
            {
                return _Instance;
            }
        }

        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILDeviceDefinition LDInst
        {
            get
            {
                return _LDInst;
            }
        }

        public string Prefix
        {
            get
            {
                return _Prefix;
            }
        }
        
        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.IAccessPointDefinition AccessPoint
        {
            get
            {
                return _AccessPoint;
            }
        }

        public string TypeID
        {
            get
            {
                return _TypeID;
            }

        }

        #endregion ILNDefinition Members
    }
}
