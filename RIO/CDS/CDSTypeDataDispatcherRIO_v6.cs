/*
 * Extends the v3 dispatcher with the v6 type-data interface. Most v6 members build an empty list
 * or a new default object on each read, so every caller gets a distinct instance and changes to it
 * are not kept. The GOOSE receive property scans the inherited function block type table. It keeps
 * the blocks that have an internal signal with a GridVisibility of 8. It then maps each internal
 * signal of those blocks to the output signals whose names relate to it.
 */
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public class CDSTypeDataDispatcherRIO_v6 : CDSTypeDataDispatcher_v3, IPCMCDSTypeData_v6
    {
        #region IPCMCDSTypeData_v6

        /// <summary>
        /// Rebuilt from the inherited table on every read, so the result reflects the table's
        /// current content and each read costs a full scan.
        /// </summary>
        public Dictionary<IFunctionBlockType, Dictionary<ISignalType, List<ISignalType>>> GetGOOSEReceiveSignals
        {
            get
            {
                return GetGooseReceiveFunctions();
            }
        }

        /// <summary>
        /// A new empty list on each read; adding to it has no effect on later reads.
        /// </summary>
        public List<ILHMIWidgetGroupType> WidgetGroupTypes
        {
            get
            {
                return new List<ILHMIWidgetGroupType>();
            }
        }

        public List<ILHMIWidgetType> WidgetTypes
        {
            get
            {
                return new List<ILHMIWidgetType>();
            }
        }

        public List<ILHMIType> LHMITypes
        {
            get
            {
                return new List<ILHMIType>();
            }
        }

        /// <summary>
        /// Each read returns a new TypeEnum, not a shared instance.
        /// </summary>
        public ITypeEnumList WidgetTypeEnums
        {
            get
            {
                return new TypeEnum();
            }
        }

        public ITypeEnumList ChannelSymbolTypeEnums
        {
            get
            {
                return new TypeEnum();
            }
        }

        public ISLDType SLDType
        {
            get
            {
                return new SldType();
            }
        }

        #endregion IPCMCDSTypeData_v6

        #region GOOSERecieve
        /// <summary>
        /// Each kept block becomes its own dictionary key, with its signal relation map as the
        /// value. ToDictionary throws ArgumentException if the same block appears twice in the
        /// table.
        /// </summary>
        private Dictionary<IFunctionBlockType, Dictionary<ISignalType, List<ISignalType>>> GetGooseReceiveFunctions()
        {
            var functions = _functionBlockTypes.Values.Cast<IFunctionBlockType>().Where(
                fb => HasGooseSignal(fb.GetSignalTypeDescriptors(Direction.Internal))).ToDictionary(fb => fb, GetGooseReceiveSignalRelations);
            return functions;
        }

        /// <summary>
        /// True when at least one signal has GridVisibility 8, and false for an empty sequence.
        /// Every signal checked must be a Signal_v4, because the cast throws InvalidCastException
        /// otherwise.
        /// </summary>
        private static bool HasGooseSignal(IEnumerable<ISignalType> signalTypes)
        {
            return signalTypes.Any(signalType => ((Signal_v4)signalType).GridVisibility.Equals(8));
        }

        /// <summary>
        /// For every internal signal, selects the outputs named exactly OUT plus the outputs whose
        /// name occurs inside the internal signal's name. Both checks are ordinal and
        /// case-sensitive. Example: internal IN_TRIP with outputs OUT, TRIP and BLK maps to OUT and
        /// TRIP. An input with no match still gets an entry with an empty list.
        /// </summary>
        private static Dictionary<ISignalType, List<ISignalType>> GetGooseReceiveSignalRelations(
            IFunctionBlockType functionBlockType)
        {
            Dictionary<ISignalType, List<ISignalType>> signalRelations = new Dictionary<ISignalType, List<ISignalType>>();
            IEnumerable<ISignalType> functionSignalType = functionBlockType.GetSignalTypeDescriptors(Direction.Internal);
            foreach (ISignalType input in functionSignalType)
            {
                List<ISignalType> relativeOutputSignalTypes = functionBlockType.GetSignalTypeDescriptors(Direction.Output)
                    .Where(output => output.Name.Equals("OUT") ||
                                     input.Name.Contains(
                                         output.Name))
                    .ToList();

                // Add throws ArgumentException if two internal signals compare equal as keys.
                signalRelations.Add(input, relativeOutputSignalTypes);
            }
            return signalRelations;
        }
        #endregion GOOSERecieve
    }
}
