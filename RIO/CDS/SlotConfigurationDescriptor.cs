/*
 * Records one slot rule for a housing: whether the slot has a fixed position, which module group
 * and type numbers it takes, whether it is optional, and its position, along with identity fields.
 * All values are fixed by the constructor and exposed read-only.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public class SlotConfigurationDescriptor :
            ISlotConfigurationDescriptor
    {
        private bool _hasFixedPosition;

        private int _hwModuleGroup;

        private int _hwModuleType;

        private bool _isOptional;

        private int _position;

        private IPCMCDSTypeData _disp;

        private Guid _typeId;

        private string _name;

        private string _internalTypeName;

        /// <summary>
        /// Arguments are stored as given, with no range check on position and no null check on
        /// disp, name or internalTypeName.
        /// </summary>
        public SlotConfigurationDescriptor(bool hasFixedPosition,
                                           int hwModuleGroup,
                                           int hwModuleType,
                                           bool isOptional,
                                           int position,
                                           IPCMCDSTypeData disp,
                                           Guid TypeId,
                                           string name,
                                           string internalTypeName)
        {
            _hasFixedPosition = hasFixedPosition;
            _hwModuleGroup = hwModuleGroup;
            _hwModuleType = hwModuleType;
            _isOptional = isOptional;
            _position = position;
            _disp = disp;
            _typeId = TypeId;
            _name = name;
            _internalTypeName = internalTypeName;
        }

        #region ISlotConfigurationDescriptor Members

        public bool HasFixedPosition
        {
            get
            {
                return _hasFixedPosition;
            }
        }

        /// <summary>
        /// The group is a plain int here, whereas HardwareModule exposes its group through
        /// IHardwareModuleType as an HWModuleGroup.
        /// </summary>
        public int HwModuleGroup
        {
            get
            {
                return _hwModuleGroup;
            }
        }

        public int HwModuleType
        {
            get
            {
                return _hwModuleType;
            }
        }

        public bool IsOptional
        {
            get
            {
                return _isOptional;
            }
        }

        public int Position
        {
            get
            {
                return _position;
            }
        }

        #endregion

        #region ICDSTypeDescriptor Members

        /// <summary>
        /// Description is always the empty string and IsNameEditable always false; neither comes
        /// from the constructor.
        /// </summary>
        public string Description
        {
            get
            {
                return "";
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
                return false;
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
    }
}
