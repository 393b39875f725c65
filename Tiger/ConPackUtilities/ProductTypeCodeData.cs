/*
 * Bundles everything listed for one product type: its basic units, its option code groups and,
 * optionally, its valid option sets. The three-argument constructor leaves ValidOptionSets null,
 * so readers must check it before iterating. All lists are stored by reference as supplied, and
 * the properties expose them for direct reading or replacement.
 */
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class ProductTypeCodeData
    {
        private string _ProductType;
        private List<BasicUnitData> _BasicUnits;
        private List<OptionCodeGroup> _OptionCodeGroups;
        /// <summary>
        /// Remains null unless the four-argument constructor or the setter supplies a list.
        /// </summary>
        private List<ValidOptionSet> _ValidOptionSets;

        /// <summary>
        /// Use this form when no valid option sets are known; ValidOptionSets then returns null,
        /// not an empty list.
        /// </summary>
        public ProductTypeCodeData(string t_productType,
            List<BasicUnitData> l_basicUnits,
            List<OptionCodeGroup> l_optionCodeGroups)
        {
            _ProductType = t_productType;
            _BasicUnits = l_basicUnits;
            _OptionCodeGroups = l_optionCodeGroups;
        }

        public ProductTypeCodeData(string t_productType,
            List<BasicUnitData> l_basicUnits,
            List<OptionCodeGroup> l_optionCodeGroups,
            List<ValidOptionSet> l_validOptionSets)
        {
            _ProductType = t_productType;
            _BasicUnits = l_basicUnits;
            _OptionCodeGroups = l_optionCodeGroups;
            // Stores the caller's list unchanged; a null argument here has the same effect as the
            // shorter constructor.
            _ValidOptionSets = l_validOptionSets;
        }

        #region Properties
        public string ProductType
        {
            set { _ProductType = value; }
            get { return _ProductType; }
        }

        public List<BasicUnitData> BasicUnits
        {
            set { _BasicUnits = value; }
            get { return _BasicUnits; }
        }

        public List<OptionCodeGroup> OptionCodeGroups
        {
            set { _OptionCodeGroups = value; }
            get { return _OptionCodeGroups; }
        }

        public List<ValidOptionSet> ValidOptionSets
        {
            set { _ValidOptionSets = value; }
            get { return _ValidOptionSets; }
        }
        #endregion
    }
}
