using System;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// This class implements the TIGER specific <see cref="IChannelType" />
    /// </summary>
    public class Channel : IChannelType
    {
        /// <summary>
        /// Every field is set once in the constructor and has only a getter, so a channel never
        /// changes after it is built.
        /// </summary>
        private Guid _typeId;
        private string _name;
        private string _description;
        private IPCMCDSTypeData _disp;
        private int _hwChannelNr;
        /// <summary>
        /// Per the property comment, 0 means current and 1 means voltage; the value is not checked
        /// here.
        /// </summary>
        private int _connectionType;
        /// <summary>
        /// Per the property comment, 1 means secondary and 2 means primary; no other value is
        /// rejected.
        /// </summary>
        private int _transformerType;
        private int _type;
        private int _dataType;
        private int _unitType;
        /// <summary>
        /// The array is stored as given and returned as the same reference, so changes made by the
        /// caller or by any reader show through this channel.
        /// </summary>
        private int[] _allowedDataTypes;
        private Direction _dir;
        /// <summary>
        /// This default is overwritten by the constructor, which always assigns the quantity
        /// argument.
        /// </summary>
        private Quantity _quantity = Quantity.None;
        private string _internalTypeName;
        private bool _isNameEditable;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="typeId">The channel type identification.</param>
        /// <param name="name">The channels name.</param>
        /// <param name="description">The channel description.</param>
        /// <param name="disp">The TypeData for the type that shall create an instance.</param>
        /// <param name="hwChannelNr">The hw channel number.</param>
        /// <param name="connectionType">Voltage or current connection type.</param>
        /// <param name="transformerType">Secondary or primary</param>
        /// <param name="type">Type of the component.</param>
        /// <param name="dataType">The data type for the output data.</param>
        /// <param name="unitType">The unit type for the output data.</param>
        /// <param name="allowedDataTypes">Contains list of all allowed data types.</param>
        /// <param name="dir">Direction information.</param>
        /// <param name="quantity">Quantity type information.</param>
        /// <param name="internalTypeName">The internal type name.</param>
        /// <param name="isNameEditable">Whether the name can be modified.</param>
        public Channel(Guid typeId, string name, string description, IPCMCDSTypeData disp, int hwChannelNr, int connectionType, int transformerType, int type, int dataType, int unitType, int[] allowedDataTypes, 
            Direction dir, Quantity quantity, string internalTypeName, bool isNameEditable)
        {
            // The arguments are stored unchecked, so null names, descriptions, type data or
            // allowed types pass straight through to the getters.
            _typeId = typeId;
            _name = name;
            _description = description;
            _disp = disp;
            _hwChannelNr = hwChannelNr;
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

        #region IChannelType

        ///<summary>
        /// Connection type used to say if connection should be voltage or current.
        ///0: Current, 1: Voltage 
        ///</summary>
        public int ConnectionType
        {
            get { return _connectionType; }
        }

        /// <summary>
        /// HW chanel nr used to identify signal from hw for this IO.
        /// </summary>         
        public int HwChannelNr
        {
            // This number is what ties the channel to the signal coming from the hardware, so it
            // must stay in step with the device's numbering.
            get { return _hwChannelNr; }
        }

        ///<summary>
        /// Transformer type used to identify if it is a secondary or primary transformation input.
        /// 1: Secondary, 2: Primary 
        ///</summary>
        public int TransformerType
        {
            get { return _transformerType; }
        }

        /// <summary>
        /// Specifies type id of the component within Managed Object
        /// </summary> 
        public int Type
        {
            get { return _type; }
        }
        /// <summary>
        /// Description of this channel.
        /// </summary>
        public string Description
        {
            get { return _description; }
        }
        /// <summary>
        /// Returns the name of this channel.
        /// </summary> 
        public string Name
        {
            get { return _name; }
        }
        /// <summary>
        /// A reference back to the TypeData implementing the IPCMCDSTypeData.
        /// </summary> 
        public IPCMCDSTypeData TypeData
        {
            get { return _disp; }
        }

        /// <summary>
        /// Returns the object id of this channel type.
        /// </summary> 
        public Guid TypeObjectId
        {
            get { return _typeId; }
        }

        /// <summary>
        /// Returns true for component types that can by forced by the user.
        /// </summary> 
        public bool IsForceable
        {
            // This is fixed for every channel of this class, so no channel can ever be forced by
            // the user, whatever the constructor was given.
            get { return false; }
        }

        /// <summary>
        /// Returns a list over allowed DataTypes this channel can contain.
        /// </summary> 
        public Int32[] AllowedInputDataTypes
        {
            // The same array given to the constructor comes back here, not a copy, so callers
            // should not change it.
            get { return _allowedDataTypes; }
        }

        /// <summary>
        /// Returns the data type for this channel.
        /// </summary>
        public int DataType
        {
            // The data type is not checked against the allowed data types, so it can hold a value
            // missing from that list.
            get { return _dataType; }
        }

        /// <summary>
        /// Gets the direction information for this channel.
        /// </summary>
        public Direction Direction
        {
            get { return _dir; }
        }

        /// <summary>
        /// Gets the quantity information for this channel.
        /// </summary>
        public Quantity Quantity
        {
            get { return _quantity; }
        }

        /// <summary>
        /// Gets the internal type name for this channel.
        /// </summary>
        public string InternalTypeName
        {
            get { return _internalTypeName; }
        }

        /// <summary>
        /// Gets the bool indicates whether type name can be modified or not.
        /// </summary>
        public bool IsNameEditable
        {
            get { return _isNameEditable; }
        }  
        #endregion
    }
}
