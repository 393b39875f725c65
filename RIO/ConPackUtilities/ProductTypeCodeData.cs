/*
 * Plain data classes that hold a product type's configuration catalogue. ProductTypeCodeData ties
 * a product type string to its basic units, option code groups and, optionally, valid option sets.
 * BasicUnitData and OptionCode each carry descriptive strings and a list of Function entries, and
 * a Function may list LN type strings. ValidOptionSet names basic unit codes and option groups
 * that go together and builds its own OptionSetConfiguration, while ResourceData pairs a product
 * type with a Hashtable. No constructor or setter validates or copies anything: each stores the
 * given reference, so lists are shared with the caller and may be null.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Root object for one product type; every list is stored by reference, so later changes the
    /// caller makes to a passed list show through BasicUnits, OptionCodeGroups or ValidOptionSets.
    /// </summary>
    public class ProductTypeCodeData
    {
        #region Private fields
        private String _ProductType;
        private List<BasicUnitData> _BasicUnits;
        private List<OptionCodeGroup> _OptionCodeGroups;
        /// <summary>
        /// Stays null when the three-argument constructor is used, until the ValidOptionSets setter
        /// assigns a list.
        /// </summary>
        private List<ValidOptionSet> _ValidOptionSets;
        #endregion

        #region Constructors
        /// <summary>
        /// Compliant with ConPack UI and this constructor loads the data for ConPack UI without Valid Optionsets
        /// </summary>
        public ProductTypeCodeData(string t_productType, List<BasicUnitData> l_basicUnits, List<OptionCodeGroup> l_optionCodeGroups) 
        {
            this._ProductType = t_productType;
            this._BasicUnits = l_basicUnits;
            this._OptionCodeGroups = l_optionCodeGroups;
        }

        /// <summary>
        /// Compliant with ConPack UI and this constructor loads the data for ConPack UI with Valid Optionsets
        /// </summary>
        public ProductTypeCodeData(string t_productType, List<BasicUnitData> l_basicUnits, List<OptionCodeGroup> l_optionCodeGroups, List<ValidOptionSet> l_validOptionSets)
        {
            // Same assignments as the three-argument form plus the valid option sets; passing null
            // for l_validOptionSets gives the same state as that form.
            this._ProductType = t_productType;
            this._BasicUnits = l_basicUnits;
            this._OptionCodeGroups = l_optionCodeGroups;
            this._ValidOptionSets = l_validOptionSets;
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Setters in this class replace the stored value without any check, so null and empty
        /// strings are accepted.
        /// </summary>
        public String ProductType
        {
            get {
                return _ProductType;
            }
            set {
                _ProductType = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; adding or removing entries changes this object.
        /// </summary>
        public List<BasicUnitData> BasicUnits {
            get {
                return _BasicUnits;
            }
            set {
                _BasicUnits = value;
            }
        }

        public List<OptionCodeGroup> OptionCodeGroups {
            get {
                return _OptionCodeGroups;
            }
            set {
                _OptionCodeGroups = value;
            }
        }

        /// <summary>
        /// May be null when the object was built with the three-argument constructor.
        /// </summary>
        public List<ValidOptionSet> ValidOptionSets {
            get {
                return _ValidOptionSets;
            }
            set {
                _ValidOptionSets= value;
            }
        }
        #endregion

        #region Procedures
        
        #endregion

    }

    /// <summary>
    /// One basic unit of a product type: identifying strings plus the functions it provides, all
    /// taken from the constructor arguments without trimming or checks.
    /// </summary>
    public class BasicUnitData 
    {
        #region Private fields
        private String _BasicUnitCode;
        private String _Name;
        private String _Type;
        private String _FamilyId;
        private String _Code;
        private String _UnitSpec;
        private String _Revision;
        private List<Function> _Functions;
        #endregion

        #region Constructors
        /// <summary>
        /// All parameters but the last are strings, so swapping two of them, for example t_code and
        /// t_unitSpec, still compiles but stores the values in the wrong fields.
        /// </summary>
        public BasicUnitData(String t_basicUnit, String t_name, String t_type, String t_familyId, String t_code, String t_unitSpec, String t_revision, List<Function> l_functions) 
        {
            _BasicUnitCode = t_basicUnit;
            _Name = t_name;
            _Type = t_type;
            _FamilyId = t_familyId;
            _Code = t_code;
            _UnitSpec = t_unitSpec;
            _Revision = t_revision;
            _Functions = l_functions;
        }
        #endregion
        #region Accessors
        /// <summary>
        /// BasicUnitCode and Code are separate fields; nothing here links or compares them.
        /// </summary>
        public String BasicUnitCode {
            get {
                return _BasicUnitCode;
            }
            set {
                _BasicUnitCode = value;
            }
        }
        
        public String Name
        {
            get {
                return _Name;
            }
            set {
                _Name = value;
            }
        }
        public String Type
        {
            get {
                return _Type;
            }
            set {
                _Type = value;
            }
        }
        public String FamilyId {
            get {
                return _FamilyId;
            }
            set {
                _FamilyId = value;
            }
        }
        public String Code {
            get {
                return _Code;
            }
            set {
                _Code = value;
            }
        }
        public String UnitSpec {
            get {
                return _UnitSpec;
            }
            set {
                _UnitSpec = value;
            }
        }
        public String Revision {
            get {
                return _Revision;
            }
            set {
                _Revision = value;
            }
        }
        /// <summary>
        /// Stored by reference and may be null.
        /// </summary>
        public List<Function> Functions {
            get {
                return _Functions;
            }
            set {
                _Functions = value;
            }
        }

        #endregion

        #region Procedures
        
        #endregion
    }
        

    /// <summary>
    /// A permitted combination: basic unit codes held as plain strings rather than BasicUnitData
    /// objects, the option code groups that go with them, and the configuration describing the set.
    /// </summary>
    public class ValidOptionSet 
    {
        #region private variables
        private List<String> _BasicUnits;
        private List<OptionCodeGroup> _OptionCodeGroups;
        /// <summary>
        /// Built by the constructor; replaced only through the Configuration setter.
        /// </summary>
        private OptionSetConfiguration _Configuration;
        #endregion

        #region Constructor
        /// <summary>
        /// The five trailing strings are forwarded to OptionSetConfiguration in the same order,
        /// with an empty string as the layout file, so LayoutFile starts empty rather than null.
        /// </summary>
        public ValidOptionSet(List<String> l_BasicUnits, List<OptionCodeGroup> l_OptionCodeGroups, String t_ConfigurationName, String t_Version, String t_ConfigurationDescription, String t_ConfigurationFile, String t_ModulesFile) 
        {
            _BasicUnits = l_BasicUnits;
            _OptionCodeGroups = l_OptionCodeGroups;
            _Configuration = new OptionSetConfiguration(t_ConfigurationName, t_Version, t_ConfigurationDescription, t_ConfigurationFile, t_ModulesFile, "");
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Plain code strings; this class does not resolve them to BasicUnitData objects.
        /// </summary>
        public List<String> BasicUnits {
            get {
                return _BasicUnits;
            }
            set {
                _BasicUnits = value;
            }
        }
        public List<OptionCodeGroup> OptionCodeGroups {
            get {
                return _OptionCodeGroups;
            }
            set {
                _OptionCodeGroups = value;
            }
        }
        public OptionSetConfiguration Configuration {
            get {
                return _Configuration;
            }
            set {
                _Configuration = value;
            }
        }
        #endregion
        #region Procedures
        #endregion
    }

    /// <summary>
    /// Descriptive metadata and file names for one option set configuration; the file values are
    /// only strings and nothing here checks that the files exist.
    /// </summary>
    public class OptionSetConfiguration {
        #region Private variables
        private String _Name;
        private String _Version;
        private String _Description;
        private String _ConfigFile;
        private String _ModulesFile;
        private String _LayoutFile;
        #endregion
        #region Constructor
        /// <summary>
        /// Parameter order is name, version, description, config file, modules file, layout file;
        /// ValidOptionSet passes its arguments through in exactly this order.
        /// </summary>
        public OptionSetConfiguration(String t_Name, String t_Version, String t_Description, String t_ConfigFile, String t_ModulesFile, String t_LayoutFile ) {
            _Name = t_Name;
            _Version = t_Version;
            _Description = t_Description;
            _ConfigFile = t_ConfigFile;
            _ModulesFile = t_ModulesFile;
            _LayoutFile = t_LayoutFile;
        }
        #endregion
        #region Accessors
        public String Name {
            get {
                return _Name;
            }
            set {
                _Name = value;
            }
        }
        public String Version {
            get {
                return _Version;
            }
            set {
                _Version = value;
            }
        }
        public String Description {
            get {
                return _Description;
            }
            set {
                _Description = value;
            }
        }
        public String ConfigFile {
            get {
                return _ConfigFile;
            }
            set {
                _ConfigFile = value;
            }
        }
        public String ModulesFile {
            get {
                return _ModulesFile;
            }
            set {
                _ModulesFile = value;
            }
        }
        public String LayoutFile {
            get {
                return _LayoutFile;
            }
            set {
                _LayoutFile = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Groups option codes under one option code type string; the list is kept by reference and may
    /// be empty or null.
    /// </summary>
    public class OptionCodeGroup {
        #region Private fields
        private String _OptionCodeType;
        private List<OptionCode> _OptionCodes;
        #endregion

        #region Constructors
        public OptionCodeGroup(String t_OptionCodeType, List<OptionCode> l_OptionCodes)
        {
            _OptionCodeType = t_OptionCodeType;
            _OptionCodes = l_OptionCodes;
        }
        #endregion

        #region Accessors
        public String OptionCodeType {
            get {
                return _OptionCodeType;
            }
            set {
                _OptionCodeType = value;
            }
        }
        public List<OptionCode> OptionCodes {
            get {
                return _OptionCodes;
            }
            set {
                _OptionCodes = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// One selectable option, laid out like BasicUnitData but with OptionSpec in place of UnitSpec,
    /// an added Description, and no Type or Code.
    /// </summary>
    public class OptionCode {
        #region Private fields
        private String _OptionCodeName;
        private String _Name;
        private String _FamilyId;
        private String _OptionSpec;
        private String _Revision;
        private String _Description;
        private List<Function> _Functions;
        #endregion

        #region Constructors
        /// <summary>
        /// String arguments are positional, so callers must pass them as OptionCodeName, Name,
        /// FamilyId, OptionSpec, Revision, Description, followed by the function list.
        /// </summary>
        public OptionCode(String t_OptionCodeName, String t_Name, String t_FamilyId, String t_OptionSpec, 
            String t_Revision, String t_Description, List<Function> l_Functions)
        {
            _OptionCodeName = t_OptionCodeName;
            _Name = t_Name;
            _FamilyId = t_FamilyId;
            _OptionSpec = t_OptionSpec;
            _Revision = t_Revision;
            _Description = t_Description;
            _Functions = l_Functions;
        }
        #endregion

        #region Accessors
        public String OptionCodeName {
            get {
                return _OptionCodeName;
            }
            set {
                _OptionCodeName = value;
            }
        }
        public String Name {
            get {
                return _Name;
            }
            set {
                _Name = value;
            }
        }
        public String FamilyId {
            get {
                return _FamilyId;
            }
            set {
                _FamilyId = value;
            }
        }

        public String OptionSpec {
            get {
                return _OptionSpec;
            }
            set {
                _OptionSpec = value;
            }
        }
        public String Revision {
            get {
                return _Revision;
            }
            set {
                _Revision = value;
            }
        }
        public String Description {
            get {
                return _Description;
            }
            set {
                _Description = value;
            }
        }
        public List<Function> Functions {
            get {
                return _Functions;
            }
            set {
                _Functions = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// One function offered by a unit or option: an id, a description and an optional list of LN
    /// type strings.
    /// </summary>
    public class Function {
        #region Private fields
        private String _Id;
        private String _Description;
        private List<String> _LNTypes;
        #endregion

        #region Constructors
        /// <summary>
        /// Sets LNTypes to null explicitly, so readers of LNTypes must tell null (no list given)
        /// apart from an empty list.
        /// </summary>
        public Function(String t_Id, String t_Description) {
            this._Id = t_Id;
            this._Description = t_Description;
            this._LNTypes = null;
        }
        /// <summary>
        /// Keeps the passed list by reference; passing null gives the same state as the
        /// two-argument form.
        /// </summary>
        public Function(String t_Id, String t_Description, List<String> l_LNTypes) {
            this._Id = t_Id;
            this._Description = t_Description;
            this._LNTypes = l_LNTypes;
        }
        #endregion
        
        #region Accessors
        public String Id {
            get {
                return _Id;
            }
            set {
                _Id = value;
            }
        }
        public String Description {
            get {
                return _Description;
            }
            set {
                _Description = value;
            }
        }
        public List<String> LNTypes {
            get {
                return _LNTypes;
            }
            set {
                _LNTypes = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Pairs a product type with a non-generic Hashtable; keys and values are untyped objects, so
    /// readers must cast what they take out.
    /// </summary>
    public class ResourceData {
        #region Private fields
        private string _ProductType;
        private System.Collections.Hashtable _Resources;
        #endregion

        #region Constructors
        public ResourceData(string t_productType, System.Collections.Hashtable h_resources) {
            this._ProductType = t_productType;
            this._Resources = h_resources;
        }
        #endregion

        #region accessors
        public string ProductType {
            get {
                return _ProductType;
            }
            set {
                _ProductType = value;
            }
        }
        /// <summary>
        /// Returns the stored Hashtable itself; edits made through it change this object's
        /// contents.
        /// </summary>
        public System.Collections.Hashtable Resources {
            get {
                return _Resources;
            }
            set {
                _Resources = value;
            }
        }
        #endregion
    }
}
