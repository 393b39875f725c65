/*
 * Holds the data for one block: type id and name, cycle time, execution order, instance name and
 * number, object id, app id, a hardware flag and a user action. The constructor sets every scalar
 * field. Input and output signals are not passed in; they are appended afterwards through
 * AddInputSignals and AddOutputSignals and read back as arrays through the IACTBlock getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.Tools.ACTInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public class ACTBlock : IACTBlock
    {
        UserAction _ua;
        Guid _typeId;
        double _cycleTime;
        int _executionOrder;
        string _instanceName;
        int _instanceNumber;
        string _typeName;

        /// <summary>
        /// Starts empty, so GetOutPutSignals returns an empty array rather than null until a signal
        /// is added; the input list below behaves the same way.
        /// </summary>
        List<IACTSignal> _outputsignals = new List<IACTSignal>();
        List<IACTSignal> _inputsignals = new List<IACTSignal>();

        /// <summary>
        /// Backs the ID property, so ID returns the object id passed to the constructor, not
        /// _typeId.
        /// </summary>
        Guid _objOid;
        string _appId;

        bool _isHwBlock;

        /// <summary>
        /// Only scalar data is passed here; signal lists must be filled with the Add methods after
        /// construction.
        /// </summary>
        public ACTBlock(UserAction ua, Guid typeId, double cycleTime, int executionOrder,
            string instanceName, int instanceNumber, string typeName, Guid objOid, string appId, bool isHwBlock)
        {
            _ua = ua;
            _typeId = typeId;
            _cycleTime = cycleTime;
            _executionOrder = executionOrder;
            _instanceName = instanceName;
            _instanceNumber = instanceNumber;
            _typeName = typeName;
            _objOid = objOid;
            _appId = appId;
            _isHwBlock = isHwBlock;
        }

        #region IACTBlock Members

        public UserAction Action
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
        /// ToArray builds a new array on each call, so callers get a snapshot: signals added later
        /// don't appear in an array already returned, and editing that array doesn't change the
        /// block.
        /// </summary>
        public IACTSignal[] GetInputSignals()
        {
            return _inputsignals.ToArray();
        }

        public IACTSignal[] GetOutPutSignals()
        {
            return _outputsignals.ToArray();
        }

        public Guid ID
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
        /// Has no setter, so the instance name stays as given to the constructor, while
        /// InstanceNumber can still be changed later.
        /// </summary>
        public string InstanceName
        {
            get { return _instanceName; }
        }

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

        public Guid TypeID
        {
            get 
            { 
                return _typeId; 
            }
            set
            {
                _typeId = value;
            }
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
        /// Takes the concrete ACTSignal although the lists and getters use IACTSignal; duplicates
        /// are not checked, so adding the same signal twice lists it twice.
        /// </summary>
        public void AddInputSignals(ACTSignal signal)
        {
            _inputsignals.Add(signal);
        }

        public void AddOutputSignals(ACTSignal signal)
        {
            _outputsignals.Add(signal);
        }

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
    }
}
