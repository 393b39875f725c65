/*
 * Extends the base Channel type with one extra fact, whether the channel supports EasyGOOSE, and
 * adds the members required by IChannelType_v4. Every other constructor argument is passed
 * unchanged to the Channel constructor. TigerCDSChannelUtility creates this type only when its v4
 * flag is true; otherwise it builds a plain Channel. The flag is set once during construction.
 * Code outside the class can only read it.
 */
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeData
{
    // Tiger CDS channel type for Tiger Common.
    public class ChannelV2 : Channel, IChannelType_v4
    {
        #region private members

        /// <summary>
        /// Backing field for IsChannelSupportEasyGOOSE; it stays false until the constructor
        /// assigns it.
        /// </summary>
        private bool m_IsChannelSupportEasyGOOSE;

        #endregion

        #region constructor

        public ChannelV2(Guid typeObjectId,
                         string name,
                         string description,
                         string internalTypeName,
                         bool isNameEditable,
                         IPCMCDSTypeData typeData,
                         int hwChannelNr,
                         Direction direction,
                         int transformerType,
                         Quantity quantity,
                         int dataType,
                         int[] allowedDataTypes,
                         bool isforceable,
                         bool supportsEasyGoose) : base(typeObjectId, name, description, internalTypeName, isNameEditable,
                         typeData, hwChannelNr, direction, transformerType, quantity, dataType, allowedDataTypes,
                         isforceable)
        {
            // Runs after the base constructor has finished, because C# executes the base
            // initializer before the constructor body.
            IsChannelSupportEasyGOOSE = supportsEasyGoose;
        }

        #endregion

        #region public properties

        public bool IsChannelSupportEasyGOOSE
        {
            get
            {
                return m_IsChannelSupportEasyGOOSE;
            }
            private set
            {
                m_IsChannelSupportEasyGOOSE = value;
            }
        }

        // This is used only to support ICD import functionality and not applicable for Tiger family.
        public IEC61850DataType[] Allowed61850InputDataTypes
        {  
            get
            {
                // Returns null, not an empty array, so any code that enumerates this property must
                // handle null.
                return null;
            }
        }

        /// <summary>
        /// If Symbol type is required for a custom channel then override and return required SymbolType 
        /// </summary>
        public Int32 SymbolType
        {
            get
            {
                // The value is fixed at -1 for every instance and does not depend on any channel
                // data.
                return -1;
            }
        }

        #endregion

    }
}
