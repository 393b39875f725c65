/*
 * Holds in-memory descriptions of function blocks and their signals through the IACTBlock and
 * IACTSignal interfaces. An ACTBlock gets its settings in one constructor call. Its input and
 * output signal lists start empty and are filled afterwards through AddInputSignals and
 * AddOutputSignals. Each ACTSignal keeps a reference to its parent block, but adding a signal to a
 * block does not set that reference, so the caller links both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using System.Xml;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT
{
    /// <summary>
    /// A named, typed signal whose value is a single bool, which stays false unless given by the
    /// five-argument constructor or the SignalValue setter.
    /// </summary>
    public class ACTSignal : IACTSignal
    {
        private string _signalName;
        private IACTBlock _fnBlock;
        private System.Guid _signalTypeID;
        private int _lineID;
        private bool _signalValue;

        public ACTSignal(string signalName, IACTBlock fnBlock, System.Guid signalTypeID, int lineID)
        {
            this._signalName = signalName;
            this._fnBlock = fnBlock;
            this._signalTypeID = signalTypeID;
            this._lineID = lineID;
        }

        /// <summary>
        /// Stores value as the signal's starting boolean.
        /// </summary>
        public ACTSignal(string signalName, IACTBlock fnBlock, System.Guid signalTypeID, int lineID, bool value)
        {
            this._signalName = signalName;
            this._fnBlock = fnBlock;
            this._signalTypeID = signalTypeID;
            this._signalValue = value;
        }


        #region IACTSignal Members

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


        public DRAVEVIO.PCM.Tools.ACTInterfaces.IACTBlock ParentBlock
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
        /// Exposed as ValueType for the interface but stored as a bool. Reading boxes it. Writing
        /// unboxes with a cast, so assigning any other boxed type, such as an int 1, throws
        /// InvalidCastException, and assigning null throws NullReferenceException.
        /// </summary>
        public ValueType SignalValue
        {
            get
            {
                return _signalValue;
            }
            set
            {
                _signalValue = (bool)value;
            }
        }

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

        #endregion
    }

    /// <summary>
    /// A function block that carries scheduling data (cycle time, execution order), identity data
    /// and its own ordered input and output signal lists.
    /// </summary>
    public class ACTBlock : IACTBlock
    {
        UserAction _ua;
        System.Guid _typeId;
        double _cycleTime;
        int _executionOrder;
        string _instanceName;
        int _instanceNumber;
        string _typeName;
        /// <summary>
        /// Returned through ID; kept apart from _typeId, which is returned through TypeID.
        /// </summary>
        System.Guid _objOid;
        /// <summary>
        /// Filled only by AddOutputSignals, in call order; duplicates and nulls are not rejected.
        /// </summary>
        List<IACTSignal> _outputsignals = new List<IACTSignal>();
        List<IACTSignal> _inputsignals = new List<IACTSignal>();
        string _appId;
        bool _isHwBlock;

        public ACTBlock(UserAction ua, System.Guid typeId, double cycleTime, int executionOrder, string instanceName, int instanceNumber, string typeName, System.Guid objOid, string appId, bool isHwBlock)
        {
            this._ua = ua;
            this._typeId = typeId;
            this._cycleTime = cycleTime;
            this._executionOrder = executionOrder;
            this._instanceName = instanceName;
            this._instanceNumber = instanceNumber;
            this._typeName = typeName;
            this._objOid = objOid;
            this._appId = appId;
            this._isHwBlock = isHwBlock;
        }





        #region IACTBlock Members


        public DRAVEVIO.PCM.Tools.ACTInterfaces.UserAction Action
        {
            get
            {
                return _ua;
            }
            set
            {
                _ua = value;
            }
        }
        public double CycleTime
        {
            get
            {
                return _cycleTime;
            }
            set
            {
                _cycleTime = value;
            }
        }
        public int ExecutionOrder
        {
            get
            {
                return _executionOrder;
            }
            set
            {
                _executionOrder = value;
            }
        }
        /// <summary>
        /// Returns a new array copied from the list, so callers can change the array without
        /// affecting the block, while the signal objects themselves are shared.
        /// </summary>
        public DRAVEVIO.PCM.Tools.ACTInterfaces.IACTSignal[] GetInputSignals()
        {
            return _inputsignals.ToArray();
        }

        public DRAVEVIO.PCM.Tools.ACTInterfaces.IACTSignal[] GetOutPutSignals()
        {
            return _outputsignals.ToArray();
        }



        public System.Guid ID
        {
            get
            {
                return _objOid;
            }
            set
            {
                _objOid = value;
            }
        }

        /// <summary>
        /// Has no setter, so the instance name can only be given through the constructor.
        /// </summary>
        public string InstanceName { get { return _instanceName; } }

        public int InstanceNumber
        {
            get
            {
                return _instanceNumber;
            }
            set
            {
                _instanceNumber = value;
            }
        }
        public bool IsHWModule
        {
            get
            {
                return _isHwBlock;
            }
            set
            {
                _isHwBlock = value;
            }
        }
        public System.Guid TypeID
        {
            get { return _typeId; }
            set { _typeId = value; }

        }
        public string TypeName
        {
            get
            {
                return _typeName;
            }
            set
            {
                _typeName = value;
            }
        }


        #endregion


        /// <summary>
        /// Takes only the concrete ACTSignal type, although the lists and getters use the interface
        /// type; the signal's ParentBlock is left as it is.
        /// </summary>
        public void AddInputSignals(ACTSignal signal)
        {
            _inputsignals.Add(signal);
        }

        public void AddOutputSignals(ACTSignal signal)
        {
            _outputsignals.Add(signal);
        }

        #region IACTBlock Members

        /// <summary>
        /// Implements another IACTBlock member, kept in its own region apart from the others.
        /// </summary>
        public string AppId
        {
            get
            {
                return _appId;
            }
            set
            {
                _appId = value;
            }
        }

        #endregion
    }

}
