/*
 * A ValidOptionSet pairs a list of basic-unit strings and a list of option code groups with an
 * OptionSetConfiguration. The constructor builds that configuration itself from five of its string
 * arguments, always passing empty strings for LayoutFile and AdditionalSldFile. Those two values
 * can only change later through Configuration's setters or by replacing Configuration.
 * OptionSetConfiguration holds only strings, including Version, which is not a System.Version.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class ValidOptionSet
    {
        /// <summary>
        /// Holds plain strings rather than BasicUnitData objects, so any matching against
        /// ProductTypeCodeData.BasicUnits must be done by the caller.
        /// </summary>
        private List<string> _BasicUnits;
        private List<OptionCodeGroup> _OptionCodeGroups;
        private OptionSetConfiguration _Configuration;

        public ValidOptionSet(List<string> l_BasicUnits, List<OptionCodeGroup> l_OptionCodeGroups,
            string t_ConfigurationName, string t_Version, string t_ConfigurationDescription,
            string t_ConfigurationFile, string t_ModulesFile)
        {
            _BasicUnits = l_BasicUnits;
            _OptionCodeGroups = l_OptionCodeGroups;
            // The last two arguments are empty strings, not null, so a freshly built set always
            // reports "" for LayoutFile and AdditionalSldFile.
            _Configuration = new OptionSetConfiguration(t_ConfigurationName, t_Version, t_ConfigurationDescription,
                t_ConfigurationFile, t_ModulesFile, "", "");
        }

        #region Properties
        public List<string> BasicUnits
        {
            set { _BasicUnits = value; }
            get { return _BasicUnits; }
        }

        public List<OptionCodeGroup> OptionCodeGroups
        {
            set { _OptionCodeGroups = value; }
            get { return _OptionCodeGroups; }
        }

        /// <summary>
        /// Replacing the configuration discards the one the constructor built, including any values
        /// set on it through this property.
        /// </summary>
        public OptionSetConfiguration Configuration
        {
            set { _Configuration = value; }
            get { return _Configuration; }
        }
        #endregion
    }

    public partial class OptionSetConfiguration
    {
        private string _Name;
        private string _Version;
        private string _Description;
        private string _ConfigFile;
        private string _ModulesFile;
        private string _LayoutFile;
        private string _AdditionalSldFile;

        /// <summary>
        /// All seven values are stored as passed; no argument is checked for null or emptiness.
        /// </summary>
        public OptionSetConfiguration(string t_Name, string t_Version, string t_Description,
            string t_ConfigFile, string t_ModulesFile, string t_LayoutFile, string t_AdditionalSldFile)
        {
            _Name = t_Name;
            // Kept as a string, so no parsing or format check happens here.
            _Version = t_Version;
            _Description = t_Description;
            _ConfigFile = t_ConfigFile;
            _ModulesFile = t_ModulesFile;
            _LayoutFile = t_LayoutFile;
            _AdditionalSldFile = t_AdditionalSldFile;
        }

        #region Properties
        public string Name
        {
            set { _Name = value; }
            get { return _Name; }
        }

        public string Version
        {
            set { _Version = value; }
            get { return _Version; }
        }

        public string Description
        {
            set { _Description = value; }
            get { return _Description; }
        }

        public string ConfigFile
        {
            set { _ConfigFile = value; }
            get { return _ConfigFile; }
        }

        public string ModulesFile
        {
            set { _ModulesFile = value; }
            get { return _ModulesFile; }
        }

        /// <summary>
        /// Empty when the object comes from the ValidOptionSet constructor, until a caller sets it.
        /// </summary>
        public string LayoutFile
        {
            set { _LayoutFile = value; }
            get { return _LayoutFile; }
        }

        /// <summary>
        /// Like LayoutFile, starts as an empty string when built by ValidOptionSet.
        /// </summary>
        public string AdditionalSldFile
        {
            set { _AdditionalSldFile = value; }
            get { return _AdditionalSldFile; }
        }
        #endregion
    }
}
