/*
 * Read-only record of one FCDA entry: the DOName and DAName it points at, its FC, its Ix, and
 * back-references to the data set and logical node it belongs to, all fixed at construction.
 * Nothing here checks that DataSet and LNDefinition agree with each other or with the data set's
 * own LN.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    class FCDAEntryDefinition : DRAVEVIO.PCM.PCMInterfaces.Connectivity.IFCDAEntryDefinition
    {
        private string _DAName;
        private string _DOName;
        /// <summary>
        /// The entry points back at its data set while DataSetDefinition holds the entry list, so
        /// one side must be built first; sharing the list reference is what lets both point at each
        /// other.
        /// </summary>
        private DRAVEVIO.PCM.PCMInterfaces.Connectivity.IDataSetDefinition _DataSet;
        private string _FC;
        private int _Ix;
        private DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition _LNDefinition;

        /// <summary>
        /// Parameters run DAName before DOName, unlike the usual object-then-attribute reading, so
        /// positional callers must keep this order.
        /// </summary>
        public FCDAEntryDefinition(string DAName, string DOName, DRAVEVIO.PCM.PCMInterfaces.Connectivity.IDataSetDefinition DataSet, string FC, int Ix, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition LNDefinition)
        {
            _DAName = DAName;
            _DOName = DOName;
            _DataSet = DataSet;
            _FC = FC;
            _Ix = Ix;
            _LNDefinition = LNDefinition;
        }

        #region IFCDAEntryDefinition Members

        public string DAName
        {
            get
            {
                return _DAName;
            }
        }

        public string DOName
        {
            get
            {
                return _DOName;
            }
        }

        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.IDataSetDefinition DataSet
        {
            get
            {
                return _DataSet;
            }
        }

        public string FC
        {
            get
            {
                return _FC;
            }
        }

        public int Ix
        {
            get
            {
                return _Ix;
            }
        }

        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition LNDefinition
        {
            get
            {
                return _LNDefinition;
            }
        }

        #endregion IFCDAEntryDefinition Members
    }

}
