/*
 * Adds an EasyGOOSE support flag to the base Signal type and implements ISignalType_v4. All other
 * constructor arguments are passed to the Signal constructor in the same order. The flag is stored
 * only after the base has been built. The private setter means only this class can change the
 * flag, and in this class only the constructor sets it.
 */
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeData
{
    /// <summary>
    /// This class represents interface signals in TigerCDS plug-in
    /// </summary>
    public class Signal_v2 : Signal, ISignalType_v4
    {
        #region private members

        /// <summary>
        /// Backing field for IsSignalSupportEasyGOOSE; it defaults to false before the constructor
        /// runs.
        /// </summary>
        private bool m_IsSignalSupportEasyGOOSE;

        #endregion
        // Examples of interface signals are ObjectCtlVal and ObjectStVal
        // constructor
        public Signal_v2(Guid typeId, string name, string description, string internalTypeName, bool isNameEditable,
                         IPCMCDSTypeData cdsTypeSystem,
                         int dataType, int displayOrder, string formatCaption, int unitType,
                         string defaultValue, bool isConnectionMandatory, int[] allowedDataTypes, Direction dir, Quantity quantity,
                         PCMDataVisibility pcmDataVisibility, Guid userDefinedNameRef, int gridVisibility, bool isForceable, bool supportsEasyGOOSE)
            : base(typeId, name, description, internalTypeName, isNameEditable, cdsTypeSystem, dataType, displayOrder, formatCaption, unitType, defaultValue,
            isConnectionMandatory, allowedDataTypes, dir, quantity, pcmDataVisibility, userDefinedNameRef, gridVisibility, isForceable)
        {
            // Stores the last constructor argument; the base Signal never receives it.
            IsSignalSupportEasyGOOSE = supportsEasyGOOSE;
        }
        /// <summary>
        /// returns IECGoose True if the signal is attached with GOOSE Logic
        /// </summary>
        public bool IsSignalSupportEasyGOOSE
        {
            get
            {
                return m_IsSignalSupportEasyGOOSE;
            }
            private set
            {
                m_IsSignalSupportEasyGOOSE = value;
            }
        }
    }
}
