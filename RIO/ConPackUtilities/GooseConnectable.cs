/*
 * A named GOOSE entry of an IED, given as a connectable object, holding its name, owning IED,
 * dotted full name and a comment.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    internal class GooseConnectable : IConnectableObject
    {
        string _name;
        string _ied;
        string _completeName;
        string comment;
        /// <summary>
        /// Has no setter, so every instance reports IsGoose as true.
        /// </summary>
        bool isGoose = true;

        /// <summary>
        /// With this constructor, IED and CompleteName stay null until they are set.
        /// </summary>
        public GooseConnectable(string name)
        {
            _name = name;
        }

        public GooseConnectable(string name, string ied)
        {
            _name = name;
            _ied = ied;
            // E.g. ("GCB1", "IED1") gives "IED1.GCB1"; setting Name or IED later does not update
            // it.
            _completeName = ied + "." + name;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string IED
        {
            get { return _ied; }
            set { _ied = value; }
        }

        public string CompleteName
        {
            get { return _completeName; }
            set { _completeName = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        public bool IsGoose
        {
            get { return isGoose; }
        }

        #region IConnectableObject Members

        public void Connect(IConnectableObject obj)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Disconnect(IConnectableObject obj)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void DisconnectAll()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IConnectableObject[] GetSourceObjects()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IConnectableObject[] GetTargetObjects()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMLockType InstanceLock
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public bool IsConnected()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool IsConnectedTo(Guid objectId)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
