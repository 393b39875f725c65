/*
 * Holds one signal's name, parent block, type id and an optional value behind IACTSignal. The
 * constructor requires a concrete ACTBlock, but ParentBlock can later be set to any IACTBlock.
 */
using System;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class ACTSignal : IACTSignal
    {
        private string _signalName;
        private IACTBlock _fnBlock;
        private Guid _signalTypeID;
        private int _lineID;
        /// <summary>
        /// Declared as ValueType, so it holds boxed numbers, bools, structs and the like; it stays
        /// null until SignalValue is assigned.
        /// </summary>
        private ValueType _signalValue;

        /// <summary>
        /// Passing fnBlock does not register the signal with that block; the caller still has to
        /// call AddInputSignals or AddOutputSignals on it.
        /// </summary>
        public ACTSignal(string signalName, ACTBlock fnBlock, Guid signalTypeID, int lineID)
        {
            _signalName = signalName;
            _fnBlock = fnBlock;
            _signalTypeID = signalTypeID;
            _lineID = lineID;
        }

        #region IACTSignal Members

        public string Name
        {
            get { return _signalName; }
            set { _signalName = value; }
        }

        public IACTBlock ParentBlock
        {
            get { return _fnBlock; }
            set { _fnBlock = value; }
        }

        public ValueType SignalValue
        {
            get
            {
                return _signalValue;
            }
            set
            {
                _signalValue = value;
            }
        }

        public Guid TypeID
        {
            get { return _signalTypeID; }
            set { _signalTypeID = value; }
        }

        #endregion
    }
}
