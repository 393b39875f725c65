/*
 * Describes one option code: its name, family id, spec, revision and description strings, plus the
 * Function entries it carries. The constructor stores all seven arguments as given, without
 * validation or copying. OptionCodeGroup collects these objects under a type string, and both
 * ProductTypeCodeData and ValidOptionSet hold such groups.
 */
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class OptionCode
    {
        private string _OptionCodeName;
        private string _Name;
        private string _FamilyId;
        private string _OptionSpec;
        private string _Revision;
        private string _Description;
        /// <summary>
        /// Shares the caller's list reference, so two OptionCode objects built from one list see
        /// each other's changes.
        /// </summary>
        private List<Function> _Functions;

        public OptionCode(string t_OptionCodeName, string t_Name, string t_FamilyId,
            string t_OptionSpec, string t_Revision, string t_Description,
            List<Function> l_Functions)
        {
            _OptionCodeName = t_OptionCodeName;
            _Name = t_Name;
            _FamilyId = t_FamilyId;
            _OptionSpec = t_OptionSpec;
            _Revision = t_Revision;
            _Description = t_Description;
            // Null is accepted here, so Functions can return null.
            _Functions = l_Functions;
        }

        #region Properties
        public string OptionCodeName
        {
            set { _OptionCodeName = value; }
            get { return _OptionCodeName; }
        }

        public string Name
        {
            set { _Name = value; }
            get { return _Name; }
        }

        public string FamilyId
        {
            set { _FamilyId = value; }
            get { return _FamilyId; }
        }

        public string OptionSpec
        {
            set { _OptionSpec = value; }
            get { return _OptionSpec; }
        }

        public string Revision
        {
            set { _Revision = value; }
            get { return _Revision; }
        }

        public string Description
        {
            set { _Description = value; }
            get { return _Description; }
        }

        /// <summary>
        /// The setter swaps the whole list reference, and the getter returns the live list, not a
        /// snapshot.
        /// </summary>
        public List<Function> Functions
        {
            set { _Functions = value; }
            get { return _Functions; }
        }
        #endregion
    }
}
