/*
 * Keeps one set of application details as a mutable in-memory record behind
 * IApplicationInformation. The constructor takes all twelve values by position and copies each
 * into its own private field. After that, every property getter returns its field unchanged and
 * every setter overwrites it, with no validation, parsing or change notification. A value read
 * back is exactly the last one stored, including null or empty strings.
 */
using System;

using DRAVEVIO.PCM.Tools.LCT;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LCT
{
    internal class ApplicationInformation : IApplicationInformation
    {
        #region local variables
        private string _applicationName;
        private string _builder;
        private string _configToolName;
        private string _configToolVersion;
        private DateTime _configToolVersionDate;
        private DateTime _buildDate;
        private string _languageStringType1;
        private string _languageStringType2;
        private DateTime _loadData;
        private string _locationIed;
        private string _locationHW;
        private string _version;
        #endregion

        /// <summary>
        /// Arguments bind by position only, and many neighbours share a type. For example,
        /// configToolVersionDate and buildDate are the fifth and sixth arguments and both DateTime,
        /// so swapping them still compiles and stores each date under the other property.
        /// </summary>
        public ApplicationInformation( string applicationName, string builder, string configToolName, 
            string configToolVersion, DateTime configToolVersionDate, DateTime buildDate , 
            string languageStringType1 , string languageStringType2  ,
            DateTime loadData, string locationIed, string locationHW, string Version )
        {
            // Each line writes a distinct field, so the order here need not follow the parameter
            // list. A new field must be added both here and as a parameter, or it stays null, or
            // DateTime.MinValue for a date.
            this._applicationName = applicationName;
            this._builder = builder;
            this._buildDate = buildDate;
            this._languageStringType1 = languageStringType1;
            this._languageStringType2 = languageStringType2;
            // The loadData argument lands in _loadData, which the LoadDate property exposes, so a
            // search for the property name will not find this field or parameter.
            this._loadData = loadData;
            this._locationIed = locationIed;
            this._locationHW = locationHW;
            // Inside the constructor the simple name Version binds to the parameter, not to the
            // Version property, so this line stores the passed argument.
            this._version = Version;
            this._configToolName = configToolName;
            this._configToolVersion = configToolVersion;
            this._configToolVersionDate = configToolVersionDate;
        }

        #region IApplicationInformation Members


        public string ApplicationName
        {
            get
            {
                return _applicationName;
            }
            set
            {
                _applicationName = value;
            }
        }

        public string Builder
        {
            get
            {
                return _builder;
            }
            set
            {
                _builder = value;
            }
        }


        public string ConfigToolName
        {
            get
            {
                return _configToolName;
            }
            set
            {
                _configToolName = value;
            }
        }

        public string ConfigToolVersion
        {
            get
            {
                return _configToolVersion;
            }
            set
            {
                _configToolVersion = value;
            }
        }


        public DateTime ConfigToolVersionDate
        {
            get
            {
                return _configToolVersionDate;
            }
            set
            {
                _configToolVersionDate = value;
            }
        }


        public DateTime BuildDate
        {
            get
            {
                return _buildDate;
            }
            set
            {
                _buildDate = value;
            }
        }

        public string LanguageStringType1
        {
            get
            {
                return _languageStringType1;
            }
            set
            {
                _languageStringType1 = value;
            }

        }

        public string LanguageStringType2
        {
            get
            {
                return _languageStringType2;
            }
            set
            {
                _languageStringType2 = value;
            }
        }

        /// <summary>
        /// Reads and writes _loadData; apart from the constructor, this pair is the only code here
        /// that touches that field.
        /// </summary>
        public DateTime LoadDate
        {
            get
            {
                return _loadData;
            }
            set
            {
                _loadData = value;
            }
        }

        public string LocationIed
        {
            get
            {
                return _locationIed;
            }
            set
            {
                _locationIed = value;
            }
        }

        public string LocationHW
        {
            get
            {
                return _locationHW;
            }
            set
            {
                _locationHW = value;
            }
        }

        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }
        #endregion
    }
}
