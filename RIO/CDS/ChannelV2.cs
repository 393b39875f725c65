using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    /// <summary>
    /// Adds support for easy GOOSE and IEC 61850 input types to a channel.
    /// </summary>
    public class ChannelV2 : Channel, IChannelType_v4
    {
        public ChannelV2(Guid typeId, string name, string description, IPCMCDSTypeData typeData, int hwChannelNr, int connectionType, int transformerType,
            int type, int dataType, int unitType, int[] allowedDataTypes, Direction direction, Quantity quantity, string internalTypeName, bool isNameEditable,
            bool supportsEasyGoose)
            : base(typeId, name, description, typeData, hwChannelNr, connectionType, transformerType, type, dataType, unitType, allowedDataTypes, direction, quantity, internalTypeName, isNameEditable)
        {
            IsChannelSupportEasyGOOSE = supportsEasyGoose;
        }
        #region IChannelType_v4 Members
        public bool IsChannelSupportEasyGOOSE { get; private set; }
        /// <summary>
        /// Internal quantity means a hardwired LD_0 input, which accepts only FB_Ref. Every other
        /// quantity accepts STRUCT.
        /// </summary>
        public IEC61850DataType[] Allowed61850InputDataTypes
        {
            // UDN66174, the only internal channel types which are not hardwired are LD_0 and Internal, and only LD_0 is relevant for IEC 61850. If Quantity is internal it's a hardwired LD_0 input and only accepts FB_Ref type
            get { return Quantity == Quantity.Internal ? new IEC61850DataType[] { IEC61850DataType.FB_Ref } : new IEC61850DataType[] { IEC61850DataType.STRUCT }; }
        }
		/// <summary>
		/// Always -1, which means no symbol is given.
		/// </summary>
		public int SymbolType
        {
            get { return -1; }
        }
        #endregion IChannelType_v4 Members
    }
}
