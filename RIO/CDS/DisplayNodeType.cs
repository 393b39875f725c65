/*
 * Describes an LHMI display node type and collects the function block types attached to it.
 * Identity, name, description, node type and editability are fixed at construction. Function block
 * types are appended afterwards through AddFunctionBlockTypes and read back through FunctionTypes
 * in insertion order.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System.Collections;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public class DisplayNodeType : IDisplayNodeType
    {
        #region Constructors
        public DisplayNodeType(IPCMCDSTypeData typeData,
            string typeObjectId,
            string name,
            string description,
            LHMINodeType nodeType,
            bool isINameEditable)
        {
            _typeData = typeData;
            // The id arrives as a string and is parsed here. A malformed value throws
            // FormatException and null throws ArgumentNullException, so construction fails.
            _typeObjectId = new Guid(typeObjectId);
            _name = name;
            _description = description;
            _nodeType = nodeType;
            _isINameEditable = isINameEditable;

        }
        #endregion
        #region memebers
        private string _name;
        private Guid _typeObjectId;
        private string _description;
        private IPCMCDSTypeData _typeData;

        private LHMINodeType _nodeType;

        private bool _isINameEditable;
        /// <summary>
        /// Untyped list that only AddFunctionBlockTypes fills, so every element is an
        /// IFunctionBlockType or null.
        /// </summary>
        private ArrayList _functionBlockTypes = new ArrayList();

        #endregion

        #region IDisplayNodeType Members

        public IFunctionBlockType[] FunctionTypes
        {
            // Copies the list into a new typed array on each read, so callers cannot alter the
            // list; duplicates and nulls added earlier are included.
            get { return (IFunctionBlockType[])_functionBlockTypes.ToArray(typeof(IFunctionBlockType)); }
        }

        public LHMINodeType Type
        {
            get { return _nodeType; }
        }

        public string Description
        {
            get { return _description; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Same value as Name; no separate internal name is stored.
        /// </summary>
        public string InternalTypeName
        {
            get { return _name; }
        }

        public IPCMCDSTypeData TypeData
        {
            get { return _typeData; }
        }

        public Guid TypeObjectId
        {
            get { return _typeObjectId; }
        }

        public bool IsNameEditable
        {
            get { return _isINameEditable; }
        }

        #endregion

        #region

        public void AddFunctionBlockTypes(IFunctionBlockType fbType)
        {
            _functionBlockTypes.Add(fbType);
        }

        #endregion InternalMethods
    }
}
