/*
 * Keeps a snapshot of an IED's identification, revision and date values as a mutable record behind
 * IIEDInformation. The constructor copies twelve values into private fields, and each property
 * then returns or replaces one field with no validation. Revision and counter values, including
 * CompositionsCounter, are plain strings. Anything that compares or increments them numerically
 * has to parse them first.
 */
using System;



using DRAVEVIO.PCM.Tools.LCT;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LCT
{
    internal class IEDInformation : IIEDInformation
    {
        #region local variables
        private string _compositionsCounter;
        private string _connPackRevision;
        private string _hwRevision;
        private string _iedType;
        private string _orderingNumber;
        private DateTime _productionDate;
        private string _serialNumber;
        /// <summary>
        /// The three DateTime fields, _productionDate, _swDate and _testDate, are value types and
        /// can never be null; each keeps whatever date the constructor or a setter last wrote.
        /// </summary>
        private DateTime _swDate;
        private string _swRevision;
        private DateTime _testDate;
        private string _swVersion;
        private string _bayName;
        #endregion


        /// <summary>
        /// bayName comes first in the parameter list although its field is assigned last. Arguments
        /// bind only by position, and nine of the twelve are strings. Swapping swRevision and
        /// swVersion, the tenth and eleventh arguments, therefore compiles but stores each under
        /// the other property.
        /// </summary>
        public IEDInformation(
             string bayName,
        string compositionsCounter,
        string connPackRevision,
        string hwRevision,
        string iedType,
        string orderingNumber,
        DateTime productionDate,
        string serialNumber,
        DateTime swDate,
        string swRevision,
        string swVersion,
        DateTime testDate
            )
        {
            // The assignment order does not match the parameter order, but each line writes a
            // separate field, so reordering these lines changes nothing. A field omitted here
            // would stay null, or DateTime.MinValue for a date.
            this._compositionsCounter = compositionsCounter;
            this._connPackRevision = connPackRevision;
            this._hwRevision = hwRevision;
            this._iedType = iedType;
            this._orderingNumber = orderingNumber;
            this._productionDate = productionDate;
            this._serialNumber = serialNumber;
            this._swDate = swDate;
            this._swRevision = swRevision;
            this._testDate = testDate;
            this._swVersion = swVersion;
            this._bayName = bayName;
        }

        #region IIEDInformation Members


        public string BayName
        {
            get
            {
                return _bayName;
            }
            set
            {
                _bayName = value;
            }
        }

        /// <summary>
        /// The setter accepts any string, so a counter value can be replaced with text that is not
        /// a number.
        /// </summary>
        public string CompositionsCounter
        {
            get
            {
                return _compositionsCounter;
            }
            set
            {
                _compositionsCounter = value;
            }
        }
        public string ConnPackRevision
        {
            get
            {
                return _connPackRevision;
            }
            set
            {
                _connPackRevision = value;
            }
        }
        public string HwRevision
        {
            get
            {
                return _hwRevision;
            }
            set
            {
                _hwRevision = value;
            }
        }
        public string IedType
        {
            get
            {
                return _iedType;
            }
            set
            {
                _iedType = value;
            }
        }

        public string OrderingNumber
        {
            get
            {
                return _orderingNumber;
            }
            set
            {
                _orderingNumber = value;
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
        public DateTime SwDate
        {
            get
            {
                return _swDate;
            }
            set
            {
                _swDate = value;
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

        public string SwVersion
        {
            get
            {
                return _swVersion;
            }
            set
            {
                _swVersion = value;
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


        #endregion
    }
}
