/*
 * Describes a signal type as a set of values fixed at construction. It derives its allowed IEC
 * 61850 data types by looking up each allowed data type number in TypeData's enum list and
 * matching the returned text against a fixed set of names. Signal_v3 adds a user-defined name
 * reference and a grid visibility, and Signal_v4 adds an EasyGOOSE support flag. Each derived
 * constructor passes the remaining arguments unchanged to its base, so the Signal constructor runs
 * first and fills every shared field. No value can change after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public class Signal :
            ISignalType
    {
        private Guid _typeId;

        private string _name;

        private string _description;

        private int _dataType;

        private int _displayOrder;

        private string _formatCaption;

        private int _type;

        private int _unitType;

        private IPCMCDSTypeData _disp;

        private string _defaultValue;

        private bool _isConnectionMandatory;

        private int[] _allowedDataTypes;

        private Direction _dir;

        private Quantity _quantity = Quantity.Sampled;

        private PCMDataVisibility _pcmDataVisibility = PCMDataVisibility.ShowAll;

        private string _internalTypeName;

        private bool _isNameEditable;

        public Signal(Guid typeId,
                      string name,
                      string description,
                      int dataType,
                      int displayOrder,
                      string formatCaption,
                      int type,
                      int unitType,
                      int visibility,
                      IPCMCDSTypeData disp,
                      string defaultValue,
                      bool isConnectionMandatory,
                      int[] allowedDataTypes,
                      Direction dir,
                      Quantity quantity,
                      PCMDataVisibility pcmDataVisibility,
                      string internalTypeName,
                      bool isNameEditable)
        {
            _typeId = typeId;
            _name = name;
            _description = description;
            _dataType = dataType;
            _displayOrder = displayOrder;
            _formatCaption = formatCaption;
            _type = type;
            _unitType = unitType;
            _disp = disp;
            _defaultValue = defaultValue;
            _isConnectionMandatory = isConnectionMandatory;
            // The array is stored as given, not copied. AllowedInputDataTypes returns that same
            // array, so changes made by the caller or a reader show through everywhere.
            _allowedDataTypes = allowedDataTypes;
            _dir = dir;
            _pcmDataVisibility = pcmDataVisibility;
            _quantity = quantity;
            _internalTypeName = internalTypeName;
            _isNameEditable = isNameEditable;
        }

        #region ISignalType Members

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

        public string DefaultValue
        {
            get
            {
                return _defaultValue;
            }
        }

        public int DisplayOrder
        {
            get
            {
                return _displayOrder;
            }
        }

        public string FormatCaption
        {
            get
            {
                return _formatCaption;
            }
        }

        public bool IsConnectionMandatory
        {
            get
            {
                return _isConnectionMandatory;
            }
        }

        public int Type
        {
            get
            {
                return _type;
            }
        }

        public int UnitType
        {
            get
            {
                return _unitType;
            }
        }

        public bool IsForceable
        {
            get
            {
                // Fixed at false for every Signal, regardless of constructor arguments.
                return false;
            }
        }

        public IEC61850DataType[] Allowed61850InputDataTypes
        {
            get
            {
                // A set, so several allowed numbers whose texts map to the same IEC 61850 type
                // contribute it only once.
                HashSet<IEC61850DataType> signalTypes = new HashSet<IEC61850DataType>();
                // With no type system or no enum list, the result is an empty array instead of an
                // exception.
                if (TypeData == null || TypeData.DataTypeEnums == null)
                {
                    return new List<IEC61850DataType>(signalTypes).ToArray();
                }
                else
                {
                    // On this branch _allowedDataTypes must be non-null for the loop to run; an
                    // empty array yields an empty result. Exceptions from GetTextValue, or a null
                    // text, are not caught here.
                    foreach (int dataTypeValue in _allowedDataTypes)
                    {
                        string desc = TypeData.DataTypeEnums.GetTextValue(dataTypeValue);
                        // Each test takes the exact name, or the name followed by a hyphen and any
                        // suffix, and is case-sensitive. Texts matching no branch are dropped.
                        // Example: texts "BOOLEAN", "BOOLEAN-A" and "INT32U" yield Boolean once
                        // and INT32U. "INT32U" misses the INT32 branch because it neither equals
                        // "INT32" nor starts with "INT32-".
                        if (desc.Equals("BOOLEAN") || desc.StartsWith("BOOLEAN-"))
                            signalTypes.Add(IEC61850DataType.Boolean);
                        else if (desc.Equals("INT32") || desc.StartsWith("INT32-"))
                            signalTypes.Add(IEC61850DataType.Int32);
                        else if (desc.Equals("FLOAT32") || desc.StartsWith("FLOAT32-"))
                            signalTypes.Add(IEC61850DataType.Float);
                        else if (desc.Equals("VisString255") || desc.StartsWith("VisString255-"))
                            signalTypes.Add(IEC61850DataType.VISSTRING255);
                        else if (desc.Equals("Enum") || desc.StartsWith("Enum-"))
                            signalTypes.Add(IEC61850DataType.Enum);
                        else if (desc.Equals("INT32U") || desc.StartsWith("INT32U-"))
                            signalTypes.Add(IEC61850DataType.INT32U);
                        else if (desc.Equals("INT8") || desc.StartsWith("INT8-"))
                            signalTypes.Add(IEC61850DataType.INT8);
                        else if (desc.Equals("Dbpos") || desc.StartsWith("Dbpos-"))
                            signalTypes.Add(IEC61850DataType.Dbpos);
                        else if (desc.Equals("Unknown") || desc.StartsWith("Unknown-"))
                            signalTypes.Add(IEC61850DataType.Unknown);
                        
                    }
                    // The order of the returned array follows the set's enumeration, not the order
                    // of _allowedDataTypes.
                    return new List<IEC61850DataType>(signalTypes).ToArray();
                }

            }
        }
        #endregion

        #region ICDSTypeDescriptor Members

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

        #endregion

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

        public PCMDataVisibility Visibility
        {
            get
            {
                return _pcmDataVisibility;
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
            get
            {
                return _isNameEditable;
            }
        }
    }

    /// <summary>
    /// Extends Signal with two values set once in the constructor. Both new parameters are
    /// optional, so a Signal argument list works unchanged, and gridVisibility defaults to 1.
    /// </summary>
    public class Signal_v3 : Signal, ISignalType_v3
    {
        private Guid _userDefinedNameRef;
        private int _gridVisibility;

        public Signal_v3(Guid typeId,
                      string name,
                      string description,
                      int dataType,
                      int displayOrder,
                      string formatCaption,
                      int type,
                      int unitType,
                      int visibility,
                      IPCMCDSTypeData disp,
                      string defaultValue,
                      bool isConnectionMandatory,
                      int[] allowedDataTypes,
                      Direction dir,
                      Quantity quantity,
                      PCMDataVisibility pcmDataVisibility,
                      string internalTypeName,
                      bool isNameEditable,
                      Guid userDefinedNameRef = new Guid(),
                      int gridVisibility = 1):
            base(typeId, name, description, dataType, displayOrder, formatCaption, type, unitType, visibility, disp, defaultValue, 
                 isConnectionMandatory, allowedDataTypes, dir, quantity, pcmDataVisibility, internalTypeName, isNameEditable) {

                // Neither value is validated; both are returned exactly as passed.
                _userDefinedNameRef = userDefinedNameRef;
                _gridVisibility = gridVisibility;
        }

        public Guid UserDefinedNameRef { get { return _userDefinedNameRef; } }

        public int GridVisibility { get { return _gridVisibility; } }
    }

    /// <summary>
    /// Adds IsSignalSupportEasyGOOSE, which is true unless the caller passes false. The
    /// cdsTypeSystem argument is what Signal stores and returns as TypeData.
    /// </summary>
    public class Signal_v4 : Signal_v3, ISignalType_v4
    {
        public Signal_v4(Guid typeId,
                     string name,
                     string description,
                     int dataType,
                     int displayOrder,
                     string formatCaption,
                     int type,
                     int unitType,
                     int visibility,
                     IPCMCDSTypeData cdsTypeSystem,
                     string defaultValue,
                     bool isConnectionMandatory,
                     int[] allowedDataTypes,
                     Direction dir,
                     Quantity quantity,
                     PCMDataVisibility pcmDataVisibility,
                     string internalTypeName,
                     bool isNameEditable,
                     Guid userDefinedNameRef = new Guid(),
                     int gridVisibility = 1,
                     bool supportsEasyGOOSE = true
                     )
            : base(typeId, name, description, dataType, displayOrder, formatCaption, type, unitType,
                        visibility, cdsTypeSystem, defaultValue,
                        isConnectionMandatory, allowedDataTypes, dir, quantity, pcmDataVisibility, internalTypeName, isNameEditable,
                        userDefinedNameRef, gridVisibility)
        {

            IsSignalSupportEasyGOOSE = supportsEasyGOOSE;
        }

        /// <summary>
        /// The private setter is used only by the constructor, so the flag cannot change after
        /// construction.
        /// </summary>
        public Boolean IsSignalSupportEasyGOOSE { get; private set; }

    }

}
