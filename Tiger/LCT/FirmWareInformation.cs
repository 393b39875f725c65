/*
 * Stores the details of one firmware item as a mutable record behind IFirmWareInformation. The
 * constructor copies six values into private fields, and each property then returns or replaces
 * its field as is, with no checks, so null strings pass through unchanged.
 */
using System;

using DRAVEVIO.PCM.Tools.LCT;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LCT
{
    internal class FirmWareInformation : IFirmWareInformation
    {
        private string _builder;
        private string _locationHW;
        private string _partName;
        private string _version;
        /// <summary>
        /// DateTime is a value type, so this field is never null; if a caller passes
        /// default(DateTime), BuildDate reports DateTime.MinValue.
        /// </summary>
        private DateTime _buildDate;
        private string _locationIed;
        /// <summary>
        /// The first four arguments are all strings bound by position, so swapping builder,
        /// locationHW, partName or version compiles without complaint and stores each value under
        /// the wrong property.
        /// </summary>
        public FirmWareInformation( string builder, string locationHW, string partName, string version, DateTime buildDate , string slotDescription   )
        {
            this._builder = builder;
            this._locationHW = locationHW;
            this._partName = partName;
            this._version = version;
            this._buildDate = buildDate;
            this._locationIed = slotDescription;
        }

        #region IFirmWareInformation Members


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

        public string PartName
        {
            get
            {
                return _partName;
            }
            set
            {
                _partName = value;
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

        /// <summary>
        /// This value is given by the constructor's slotDescription argument or through the setter after construction.
        /// </summary>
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
        #endregion
    }
}
