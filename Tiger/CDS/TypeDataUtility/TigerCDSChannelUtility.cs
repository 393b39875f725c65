using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System;
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeDataUtility
{

    /// <summary>
    /// TigerCDSChannelUtility class handles channel details. 
    /// </summary>
    internal class TigerCDSChannelUtility
    {

        /// <summary>
        /// This method will initialize channel data type and common to all functions 
        /// </summary>
        /// <param name="name">Signal name</param>
        /// <param name="description">signal description</param>
        /// <param name="internalTypeName">Internal type name</param>
        /// <param name="isNameEditable">Is signal name editable?</param>
        /// <param name="hwChannelNbr">Hardware channel number</param>
        /// <param name="direction">Direction of signal<see cref="Direction"/></param>
        /// <param name="transformerType">tranformer type</param>
        /// <param name="quantity">Signal quantity <see cref="Quantity"/></param>
        /// <param name="dataType">data type<see cref="DataType"/></param>
        /// <param name="allowedInputDataTypes">Alloed input data types<see cref="DataType"/></param>
        /// <param name="isForceable">Is the signal forceable?</param>
        /// <param name="typeData">Type data</param>
        public static IChannelType CreateChannelType(
            bool isISignalTypeV4, Guid typeObjectId,
            string name,
            string description,
            string internalTypeName,
            bool isNameEditable,
            IPCMCDSTypeData typeData,
            int hwChannelNbr,
            Direction direction,
            int transformerType,
            Quantity quantity,
            int dataType,
            int[] allowedInputDataTypes,
            bool isForceable,
            bool isChannelSupportEasyGOOSE)
        {
            // Callers whose host does not take the v4 interfaces get a plain Channel and the
            // EasyGOOSE flag is dropped; otherwise a ChannelV2 carrying the flag is built.
            if (!isISignalTypeV4)
            {
                return new Channel(typeObjectId, name, description, internalTypeName, isNameEditable,
                    typeData, hwChannelNbr, direction, transformerType, quantity, dataType, allowedInputDataTypes, isForceable);
            }
            else
                return GetEasyGooseChannelType(typeObjectId, name, description, internalTypeName, isNameEditable,
                    typeData, hwChannelNbr, direction, transformerType, quantity, dataType, allowedInputDataTypes, isForceable, isChannelSupportEasyGOOSE);
        }

        /// <summary>
        /// Builds the ChannelV2 variant, which is the only path that keeps
        /// isChannelSupportEasyGOOSE.
        /// </summary>
        private static IChannelType GetEasyGooseChannelType(
            Guid typeObjectId,
            string name,
            string description,
            string internalTypeName,
            bool isNameEditable,
            IPCMCDSTypeData typeData,
            int hwChannelNbr,
            Direction direction,
            int transformerType,
            Quantity quantity,
            int dataType,
            int[] allowedInputDataTypes,
            bool isForceable,
            bool isChannelSupportEasyGOOSE)
        {
            return new ChannelV2(typeObjectId, name, description, internalTypeName, isNameEditable,
                    typeData, hwChannelNbr, direction, transformerType, quantity, dataType, allowedInputDataTypes, isForceable, isChannelSupportEasyGOOSE);
        }
    }
}
