#region Imports
using System;

using DRAVEVIO.PCM.Tools.ACTInterfaces;

#endregion

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Implementation of the ACT signal interface
    /// </summary>
    public class ACTSignal : IACTSignal
    {
        #region Attributes
        private string    _signalName     = null;
        private IACTBlock _fnBlock        = null;
        private Guid      _signalTypeID   = Guid.Empty;
        private int _lineID = -1;
        /// <summary>
        /// Boxed value of the signal. It stays null until it is set, because the constructor does
        /// not assign it.
        /// </summary>
        private ValueType _signalValue = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor. Creates an instance of the signal class.
        /// </summary>
        /// <param name="signalName">Name of the signal.</param>
        /// <param name="fnBlock">Function Block to which the Signal is member.</param>
        /// <param name="signalTypeID">ID of the signal type.</param>
        /// <param name="lineID">ID of the line.</param>
        public ACTSignal(string signalName, ACTBlock fnBlock, Guid signalTypeID, int lineID)
        {
            _signalName = signalName;
            _fnBlock = fnBlock;
            _signalTypeID = signalTypeID;
            _lineID = lineID;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Function block to which the Signal is element-of. [Read/Write]
        /// </summary>
        public IACTBlock ParentBlock
        {
            get
            {
                return _fnBlock;
            }
            set
            {
                _fnBlock = value;
            }
        }

        /// <summary>
        /// Name of the Signal. (such as "Limit 1", "Y", "Avm2" etc.). [Read/Write]
        /// </summary>
        public string Name
        {
            get
            {
                return _signalName;
            }
            set
            {
                _signalName = value;
            }
        }

        /// <summary>
        /// ID of the signal type. [Read/Write]
        /// </summary>
        public Guid TypeID
        {
            get
            {
                return _signalTypeID;
            }
            set
            {
                _signalTypeID = value;
            }
        }

        /// <summary>
        /// ValueType of the signal [Read/Write]
        /// </summary>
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
        #endregion

    }
}
