/*
 * Holds the descriptive strings of one basic unit together with the list of Function entries
 * attached to it. The constructor stores every argument exactly as given, with no checks, so any
 * field can be null. The caller's Functions list is kept by reference rather than copied. Each
 * property reads or replaces its field directly.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class BasicUnitData
    {
        private string _BasicUnitCode;
        private string _Name;
        private string _Type;
        private string _FamilyId;
        private string _Code;
        private string _UnitSpec;
        private string _Revision;
        /// <summary>
        /// Holds the same List instance the constructor or setter received, so later changes the
        /// caller makes to that list show up here too.
        /// </summary>
        private List<Function> _Functions;

        public BasicUnitData(string t_basicUnit, string t_name, string t_type,
            string t_familyId, string t_code, string t_unitSpec, string t_revision,
            List<Function> l_functions)
        {
            _BasicUnitCode = t_basicUnit;
            _Name = t_name;
            _Type = t_type;
            _FamilyId = t_familyId;
            _Code = t_code;
            _UnitSpec = t_unitSpec;
            _Revision = t_revision;
            // No null check is made, so a unit built without functions gives null from Functions,
            // not an empty list.
            _Functions = l_functions;
        }

        #region Properties
        public string BasicUnitCode
        {
            set { _BasicUnitCode = value; }
            get { return _BasicUnitCode; }
        }

        public string Name
        {
            set { _Name = value; }
            get { return _Name; }
        }

        public string Type
        {
            set { _Type = value; }
            get { return _Type; }
        }

        public string FamilyId
        {
            set { _FamilyId = value; }
            get { return _FamilyId; }
        }

        public string Code
        {
            set { _Code = value; }
            get { return _Code; }
        }

        public string UnitSpec
        {
            set { _UnitSpec = value; }
            get { return _UnitSpec; }
        }

        public string Revision
        {
            set { _Revision = value; }
            get { return _Revision; }
        }

        /// <summary>
        /// The getter returns the stored list itself, so adding or removing through it changes this
        /// unit's contents for every holder of the reference.
        /// </summary>
        public List<Function> Functions
        {
            set { _Functions = value; }
            get { return _Functions; }
        }
        #endregion
    }
}
