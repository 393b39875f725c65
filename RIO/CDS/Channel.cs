/*
 * Immutable description of one channel type. The constructor stores every value it is given, and
 * the IChannelType getters return those values unchanged. Nothing is validated or derived, apart
 * from IsForceable, which is always false.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public class Channel : IChannelType
    {
        private Guid _typeId;
        private string _name, _description;
        /// <summary>
        /// Reference back to the dispatcher that built this type; TypeData returns it.
        /// </summary>
        private IPCMCDSTypeData _disp;
        private int _hwChannelNr;
        private int _connectionType;
        private int _transformerType;
        private int _type;
        private int _dataType;
        private int _unitType;
        /// <summary>
        /// Kept by reference, so AllowedInputDataTypes hands out the very array the caller passed;
        /// changing its elements changes both.
        /// </summary>
        private int[] _allowedDataTypes;
        private Direction _dir;
        private string _internalTypeName;
        private bool _isNameEditable;

        /// <summary>
        /// The constructor always overwrites this default.
        /// </summary>
        private Quantity _quantity = Quantity.Unknown;

        /// <summary>
        /// Stores the arguments as given. Null strings, a null array or a null dispatcher are
        /// accepted and later returned as they are.
        /// </summary>
        public Channel(Guid typeId, string name, string description,
            IPCMCDSTypeData disp, int hwChannelNr, int connectionType, int transformerType, int type,
            int dataType, int unitType, int[] allowedDataTypes, Direction dir, Quantity quantity, 
            string internalTypeName, bool isNameEditable)
        {
            _typeId = typeId;
            _name = name;
            _description = description;
            _disp = disp;

            _hwChannelNr = hwChannelNr; // iEdOrder part
            _connectionType = connectionType;
            _transformerType = transformerType;
            _type = type;
            _dataType = dataType;
            _unitType = unitType;
            _allowedDataTypes = allowedDataTypes;
            _dir = dir;
            _quantity = quantity;
            _internalTypeName = internalTypeName;
            _isNameEditable = isNameEditable;
        }

        #region IChannelType Members
        public int ConnectionType
        {
            get
            {
                return _connectionType;
            }
        }

        public int HwChannelNr
        {
            get
            {
                return _hwChannelNr;
            }
        }

        public int TransformerType
        {
            get
            {
                return _transformerType;
            }
        }

        public int Type
        {
            get
            {
                return _type;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public IPCMCDSTypeData TypeData
        {
            get
            {
                return _disp;
            }
        }

        public Guid TypeObjectId
        {
            get
            {
                return _typeId;
            }
        }

        public bool IsForceable
        {
            get { return false; }
        }

        public int[] AllowedInputDataTypes
        {
            get { return _allowedDataTypes; }
        }

        public int DataType
        {
            get
            {
                return _dataType;
            }
        }

        public Direction Direction
        {
            get
            {
                return _dir;
            }
        }

        public Quantity Quantity
        {
            get
            {
                return _quantity;
            }
        }

        public string InternalTypeName
        {
            get
            {
                return _internalTypeName;
            }
        }

        public bool IsNameEditable
        {
            get { return _isNameEditable; }
        }
        #endregion

    }
}
