/*
 * Holds the data describing one block behind the IACTBlock interface. The constructor fills in the
 * block's action, type, timing, instance, object and app identifiers and hardware flag. Input and
 * output signals start empty and are appended one at a time afterwards. Most properties can be
 * reassigned later.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.Tools.ACTInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class ACTBlock : IACTBlock
    {
        private UserAction _ua;
        private Guid _typeId;
        private double _cycleTime;
        private int _executionOrder;
        /// <summary>
        /// Both signal lists are created with the object, so AddInputSignals and AddOutputSignals
        /// work right after construction; nothing shown removes entries, so the lists only grow.
        /// </summary>
        private List<IACTSignal> _outputsignals = new List<IACTSignal>();
        private List<IACTSignal> _inputsignals = new List<IACTSignal>();
        private string _instanceName;
        private int _instanceNumber;
        private string _typeName;
        private Guid _objOid;
        private string _appId;
        private bool _isHwBlock;
        
        public ACTBlock(UserAction ua, Guid typeId, double cycleTime, int executionOrder, string instanceName, int instanceNumber, string typeName, Guid objOid,string appId,bool isHwBlock)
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
            get { return _ua; }
            set { _ua = value; }
        }

        public double CycleTime
        {
            get { return _cycleTime; }
            set { _cycleTime = value; }
        }

        public int ExecutionOrder
        {
            get { return _executionOrder; }
            set { _executionOrder = value; }
        }

        /// <summary>
        /// ToArray copies the list into a new array on each call, in insertion order; signals added
        /// later do not appear in an array already returned, and changing the array does not change
        /// the block.
        /// </summary>
        public IACTSignal[] GetInputSignals()
        {
            return _inputsignals.ToArray();
        }

        public IACTSignal[] GetOutPutSignals()
        {
            return _outputsignals.ToArray();
        }

        /// <summary>
        /// ID reads and writes the objOid constructor argument, not typeId, which TypeID exposes
        /// separately.
        /// </summary>
        public Guid ID
        {
            get { return _objOid; }
            set { _objOid = value; }
        }

        /// <summary>
        /// InstanceName has no setter, so it keeps the constructor value for the object's lifetime.
        /// </summary>
        public string InstanceName
        {
            get { return _instanceName; }
        }

        public int InstanceNumber
        {
            get { return _instanceNumber; }
            set { _instanceNumber = value; }
        }

        public bool IsHWModule
        {
            get { return _isHwBlock; }
            set { _isHwBlock = value; }
        }

        public Guid TypeID
        {
            get { return _typeId; }

            set { _typeId = value; }
        }

        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        /// <summary>
        /// There is no null or duplicate check here, so the same signal added twice appears twice
        /// in GetInputSignals; the parameter is the concrete ACTSignal even though the list holds
        /// IACTSignal.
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

        #endregion
    }
}
