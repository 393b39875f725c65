/*
 * Groups a list of OptionCode objects under one type string; both values are stored as passed,
 * null included.
 */
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class OptionCodeGroup
    {
        private string _OptionCodeType;
        /// <summary>
        /// The list instance comes from the caller and is not copied.
        /// </summary>
        private List<OptionCode> _OptionCodes;

        public OptionCodeGroup(string t_OptionCodeType,
            List<OptionCode> l_OptionCodes)
        {
            _OptionCodeType = t_OptionCodeType;
            _OptionCodes = l_OptionCodes;
        }

        #region Properties
        public string OptionCodeType
        {
            set { _OptionCodeType = value; }
            get { return _OptionCodeType; }
        }

        public List<OptionCode> OptionCodes
        {
            set { _OptionCodes = value; }
            get { return _OptionCodes; }
        }
        #endregion
    }
}
