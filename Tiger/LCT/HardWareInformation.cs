/*
 * Holds the hardware identity and network settings of one device as a mutable record behind
 * IHardWareInformation. The constructor copies fifteen values into matching private fields, and
 * each property afterwards returns or overwrites exactly one field. Network settings such as IP,
 * Mac, Gateway and SubnetMask are kept as raw strings. Nothing here checks their format or whether
 * the address fits the mask, so later readers get back whatever text the caller supplied.
 */
using System;



using DRAVEVIO.PCM.Tools.LCT;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LCT
{
    internal class HardWareInformation : IHardWareInformation
    {
        #region local variables
        private string _articleNumber;
        private string _swRevision;
        private string _gateway;
        /// <summary>
        /// The address text is stored unparsed, so IP returns an empty string, a malformed address
        /// or one with surrounding spaces exactly as given.
        /// </summary>
        private string _ip;
        private string _mac;
        private string _manufacturerId;
        private string _partName;
        private DateTime _productionDate;
        private string _revision;
        private string _serialNumber;
        private string _locationIed;
        private string _subnetMask;
        /// <summary>
        /// Together with _productionDate, this is one of only two value-typed fields. It can never
        /// be null and holds DateTime.MinValue when a caller passes default(DateTime).
        /// </summary>
        private DateTime _testDate;
        private string _testerID;
        private string _type;
        #endregion

        /// <summary>
        /// The parameter list holds thirteen strings and two DateTime values, with productionDate
        /// eighth and testDate thirteenth, all bound by position. Neighbours like serialNumber and
        /// locationIed share the string type, so a misordered call still compiles and files values
        /// under the wrong properties; callers must follow this exact order.
        /// </summary>
        public HardWareInformation(
            string articleNumber,
        string swRevision,
        string gateway,
        string ip,
        string mac,
        string manufacturerId,
        string partName,
        DateTime productionDate,
        string revision,
        string serialNumber,
        string locationIed,
        string subnetMask,
        DateTime testDate,
        string testerID,
        string type )
        {
            // Each parameter is written to the field of the same name. A field left out here would
            // stay null, or DateTime.MinValue for a date.
            this._articleNumber = articleNumber;
            this._swRevision = swRevision;
            this._gateway = gateway;
            this._ip = ip;
            this._mac = mac;
            this._manufacturerId = manufacturerId;
            this._partName = partName;
            this._productionDate = productionDate;
            this._revision = revision;
            this._serialNumber = serialNumber;
            this._locationIed = locationIed;
            this._subnetMask = subnetMask;
            this._testDate = testDate;
            this._testerID = testerID;
            this._type = type;

        }
        #region IHardWareInformation Members


        public string ArticleNumber
        {
            get
            {
                return _articleNumber;
            }
            set
            {
                _articleNumber = value;
            }
        }

        public string SwRevision
        {
            get
            {
                return _swRevision;
            }
            set
            {
                _swRevision = value;
            }
        }

        public string Gateway
        {
            get
            {
                return _gateway;
            }
            set
            {
                _gateway = value;
            }
        }

        public string IP
        {
            get
            {
                return _ip;
            }
            set
            {
                _ip = value;
            }
        }

        public string Mac
        {
            get
            {
                return _mac;
            }
            set
            {
                _mac = value;
            }
        }

        public string ManufacturerId
        {
            get
            {
                return _manufacturerId;
            }
            set
            {
                _manufacturerId = value;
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

        public DateTime ProductionDate
        {
            get
            {
                return _productionDate;
            }
            set
            {
                _productionDate = value;
            }

        }

        public string Revision
        {
            get
            {
                return _revision;
            }
            set
            {
                _revision = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value;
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

        public string SubnetMask
        {
            get
            {
                return _subnetMask;
            }
            set
            {
                _subnetMask = value;
            }
        }

        public DateTime TestDate
        {
            get
            {
                return _testDate;
            }
            set
            {
                _testDate = value;
            }
        }

        /// <summary>
        /// The property is spelled TesterId while its field and constructor parameter use testerID;
        /// both names refer to the same stored string.
        /// </summary>
        public string TesterId
        {
            get
            {
                return _testerID;
            }
            set
            {
                _testerID = value;
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        #endregion
    }
}
