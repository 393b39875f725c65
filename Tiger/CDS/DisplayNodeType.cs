using TypeData = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System;
using System.ComponentModel;
using System.Collections;

using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces;

#pragma warning disable 0170

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
  #region =>Node and FBType for Display
  /// <summary>
  /// Display Node TYPE objects encapsulate information about a Display Node in the engineering tool.
  /// It is a structured, named object type regardless of where in the project it is placed.
  /// </summary>
  public class DisplayNodeType : TypeData.IDisplayNodeType
  {
    /// <summary>
    /// Denotes the name of CDS Object Type.
    /// </summary>
    private string _name;

    /// <summary>
    /// Denotes the object Type id
    /// </summary>
    private Guid _typeObjectId;

    /// <summary>
    /// Denotes the description of CDS Object Type.
    /// </summary>
    private string _description;

    /// <summary>
    /// Object that have information about CDS Object Type
    /// </summary>
    private IPCMCDSTypeData _typeData;

    /// <summary>
    /// Refers to the Node type of the Display Node Type.
    /// </summary>
    private TypeData.LHMINodeType _nodeType;

    /// <summary>
    /// Represent the name is editable
    /// </summary>
    private bool _isINameEditable;

    /// <summary>
    /// Refers to the FB list of the Display Node Type.
    /// </summary>
    private ArrayList _functionBlockTypes = new ArrayList();

    /// <summary>
    /// This constructor creates a DisplayNodeType instance for a supplied typeObjectId,name,description.
    /// </summary>
    /// <param name="typeObjectId">Object Id corresponding to the Display Node Type</param>
    /// <param name="name">Name of the Display Node Type</param>
    /// <param name="description">Description of the Display Node Type</param>
    public DisplayNodeType(IPCMCDSTypeData typeData, string typeObjectId, string name, string description, TypeData.LHMINodeType nodeType, bool isINameEditable)
    {
      // The type data is stored as given and handed out unchanged by the TypeData property.
      _typeData = typeData;
      // new Guid(string) throws on a null or badly formatted id, so a bad typeObjectId fails
      // construction here rather than on later lookups.
      _typeObjectId = new Guid(typeObjectId);
      _name = name;
      _description = description;
      _nodeType = nodeType;
      _isINameEditable = isINameEditable;
    }


    /// <summary>
    /// This method return an Array of FunctionBlockTypes.
    /// </summary>
    public TypeData.IFunctionBlockType[] FunctionTypes
    {
      get
      {
        // ToArray(Type) copies into a new typed array on every call, so callers cannot change the
        // list through it; an element that is not an IFunctionBlockType makes this throw an
        // InvalidCastException.
        return (TypeData.IFunctionBlockType[])_functionBlockTypes.ToArray(typeof(TypeData.IFunctionBlockType));
      }
    }


    /// <summary>
    /// This property returns the Node type of the Display Node Type.
    /// </summary>
    public TypeData.LHMINodeType Type
    {
      get
      {
        // The node kind is fixed at construction and never changes for this instance.
        return _nodeType;
      }
    }


    /// <summary>
    /// This property provides description of CDS Object Type.
    /// </summary>
    public string Description
    {
      get
      {
        return _description;
      }
    }

    /// <summary>
    /// This property provides name of CDS Object Type.
    /// </summary>
    public string Name
    {
      get
      {
        return _name;
      }
    }

    /// <summary>
    /// Denotes the name of the type of the CDS Object.
    /// </summary>
    public string InternalTypeName
    {
      get
      {
        // Returns the same value as Name, so both properties always agree for this type.
        return _name;
      }
    }

    /// <summary>
    /// This property provides type data of the CDS Object Type.
    /// </summary>
    public IPCMCDSTypeData TypeData
    {
      get
      {
        return _typeData;
      }
    }

    /// <summary>
    /// This Method is used to Get the Guid of this Display Node Type object
    /// </summary>
    public Guid TypeObjectId
    {
      get
      {
        return _typeObjectId;
      }
    }

    /// <summary>
    /// This method is used to Get the boolean value of this Display Node Type object
    /// </summary>
    public bool IsNameEditable
    {
      get
      {
        // The value is fixed at construction; nothing in this class changes it afterwards.
        return _isINameEditable;
      }
    }
    /// <summary>
    /// This method is used to Add FunctionBlockTypes for the Display Node Type
    /// </summary>
    /// <param name="fbType">FunctionTypes of Display Node Type</param>
    public void AddFunctionBlockTypes(TypeData.IFunctionBlockType fbType)
    {
      // Duplicates and null are not rejected; the same type added twice appears twice in
      // FunctionTypes, in the order of adding.
      _functionBlockTypes.Add(fbType);
    }
  }

  #endregion
}
