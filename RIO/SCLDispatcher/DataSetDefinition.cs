/*
 * Read-only record of a data set: its name, description, FCDA entries and owning logical node are
 * all set in the constructor, and there is no Assign. Because the entry list is kept by reference,
 * entries created afterwards with this set as their DataSet can still be added to the same list.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    using System.Collections.Generic;

    class DataSetDefinition : DRAVEVIO.PCM.PCMInterfaces.Connectivity.IDataSetDefinition
    {
        private string _Description;
        private List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.IFCDAEntryDefinition> _FCDAEntries;
        private DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition _LN;
        private string _Name;

        /// <summary>
        /// Parameter order differs from the field order: Name comes first and LN last, so
        /// positional calls must follow this signature.
        /// </summary>
        public DataSetDefinition(string Name, string Description, List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.IFCDAEntryDefinition> FCDAEntries, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition LN)
        {
            _Description = Description;
            _FCDAEntries = FCDAEntries;
            _LN = LN;
            _Name = Name;
        }

        #region IDataSetDefinition Members


        public string Description
        {
            get
            {
                return _Description;
            }
        }

        public List<DRAVEVIO.PCM.PCMInterfaces.Connectivity.IFCDAEntryDefinition> FCDAEntries
        {
            get
            {
                return _FCDAEntries;
            }
        }

        
        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.ILNDefinition LN
        {
            get
            {
                return _LN;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
        }

        #endregion IDataSetDefinition Members
    }
}
