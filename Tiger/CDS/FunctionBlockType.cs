/*
 * Holds the type descriptions used for function blocks and their fonts. DisplayFontType is a fixed
 * record of one font. FunctionBlockType gathers a block's identity, category, limits and flags,
 * with creation rules and signals added after construction. FunctionBlockType_v2 adds ANSI and IEC
 * names. The signal queries filter the one signal list by direction, and only Name,
 * IsSystemFunction, StructurePath and Visibility can change after construction.
 */
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
  #region DisplayFontType

  public class DisplayFontType : IDisplayFontType
  {
    private string _fileName;
    private int _fontID;
    private int _fontType;
    private string _desc;
    private string _name;
    private IPCMCDSTypeData _disp;
    private Guid _oId;
    /// <summary>
    /// The interface's Type returns this enum value, while the public Type returns the integer font
    /// type. Which one a caller gets depends on whether it holds the class or an IDisplayFontType
    /// reference.
    /// </summary>
    private LHMIFontType _lhmiFontType;
    private string _internalTypeName;
    private bool _isNameEditable;

    public DisplayFontType(string fileName, int fontId, int fontType, string desc, string name, IPCMCDSTypeData disp, Guid oId, LHMIFontType lhmiFontType, string internalTypeName, bool isNameEditable)
    {
      _fileName = fileName;
      _fontID = fontId;
      _fontType = fontType;
      _desc = desc;
      _name = name;
      _disp = disp;
      _oId = oId;
      _lhmiFontType = lhmiFontType;
      _internalTypeName = internalTypeName;
      _isNameEditable = isNameEditable;
    }
    public string FileName {
      get { return _fileName; }
    }

    public int FontID {
      get { return _fontID; }
    }

    public int Type {
      get { return _fontType; }
    }
    public string Description {
      get { return _desc; }
    }

    public string Name {
      get { return _name; }
    }

    public IPCMCDSTypeData TypeData {
      get { return _disp; }
    }

    public Guid TypeObjectId {
      get { return _oId; }
    }
    /// <summary>
    /// Explicit implementation, reached only through an IDisplayFontType reference.
    /// </summary>
    LHMIFontType IDisplayFontType.Type {
      get { return _lhmiFontType; }
    }
    public string InternalTypeName {
      get { return _internalTypeName; }
    }

    public bool IsNameEditable {
      get { return _isNameEditable; }
    }
  }

  #endregion


  #region FunctionBlockType

  public class FunctionBlockType : IFunctionBlockType
  {

    protected string _fnBlockCategory;
    /// <summary>
    /// No setter exists, so blocks built with a parameterless constructor keep this marker.
    /// </summary>
    protected LogicType _logicType = (LogicType)(-1);/* invalid value*/
    protected string _fnBlockName;
    protected string _fnBlockDescription;
    protected IPCMCDSTypeData _disp;
    protected int _fnBlockMaxNoOfInstances;
    protected int _fnBlockType;
    protected string _fbVersion;
    protected Guid _funcOID;
    protected bool _isSystemFunc;
    protected string _structurePath = "";
    /// <summary>
    /// Initial visibility for blocks built without arguments; the full constructors replace it.
    /// </summary>
    protected PCMDataVisibility _visibility = (PCMDataVisibility)(0x7FF);
    protected string _internalTypeName;
    protected bool _isNameEditable;


    /// <summary>
    /// Filled through AddCreationRule and AddSignal, or by subclasses since the lists are
    /// protected; the getters hand out array copies.
    /// </summary>
    protected List<IFBCreationRule> _creationRules = new List<IFBCreationRule>();
    protected List<ISignalType> _signals = new List<ISignalType>();

    /// <summary>
    /// Leaves every field at its initializer: null strings, zero counts, an empty structure path
    /// and the invalid logic type.
    /// </summary>
    public FunctionBlockType()
    {
    }

    public FunctionBlockType(Guid funcOID, string fnBlockName, string fnBlockDescription,
      IPCMCDSTypeData disp, string fnBlockCategory,
      int fnBlockMaxNoOfInstances, int fnBlockType, string fbVersion, bool isSystemFunc,
      LogicType logicType, string structurePath, PCMDataVisibility vis, string internalTypeName,bool isNameEditable)
    {
      this._fnBlockName = fnBlockName;
      this._fnBlockDescription = fnBlockDescription;
      this._disp = disp;
      this._fnBlockMaxNoOfInstances = fnBlockMaxNoOfInstances;
      this._fnBlockType = fnBlockType;
      this._fbVersion = fbVersion;
      this._funcOID = funcOID;
      this._fnBlockCategory = fnBlockCategory;
      this._isSystemFunc = isSystemFunc;
      this._logicType = logicType;
      _structurePath = structurePath;
      _visibility = vis;
      _internalTypeName = internalTypeName;
      _isNameEditable = isNameEditable;
    }

    public string CategoryName
    {
      get { return _fnBlockCategory; }
    }

    /// <summary>
    /// The execution times are constants, the same for every block type and independent of the
    /// constructor arguments.
    /// </summary>
    public double ExecTimeAvgMs
    {
      get { return 1000; }
    }

    public double ExecTimeMaxMs
    {
      get { return 1000; }
    }

    public double ExecTimeMinMs
    {
      get { return 1000; }
    }

    public IFBCreationRule[] GetCreationRules()
    {
      return _creationRules.ToArray();
    }

    public ISignalType[] GetInputSignalTypeDescriptors()
    {
      List<ISignalType> signalList = new List<ISignalType>();
      foreach (ISignalType signal in _signals)
      {
        // Keeps only signals marked exactly as input, so bidirectional signals are left out here,
        // unlike GetSignalTypeDescriptors(DIR_INPUT).
        if ( signal.Direction == Direction.DIR_INPUT)
        {
          signalList.Add(signal);
        }
      }
      return signalList.ToArray();
    }

    public ISignalType[] GetOutputSignalTypeDescriptors()
    {
      List<ISignalType> signalList = new List<ISignalType>();
      foreach (ISignalType signal in _signals)
      {
        if ( signal.Direction == Direction.DIR_OUTPUT)
        {
          signalList.Add(signal);
        }
      }
      return signalList.ToArray();
    }

    public int MaxNumberOfInstances
    {
      get { return this._fnBlockMaxNoOfInstances; }
    }

    public ISignalType[] SignalTypeDescriptors
    {
      get { return _signals.ToArray(); }
    }

    public int Type
    {
      get { return this._fnBlockType; }
    }

    public string Version
    {
      get { return this._fbVersion; }
    }
    public string Description
    {
      get { return this._fnBlockDescription; }
    }

    public string Name
    {
      get { return this._fnBlockName; }
      set { this._fnBlockName = value; }
    }

    public IPCMCDSTypeData TypeData
    {
      get { return this._disp; }
    }

    public Guid TypeObjectId
    {
      get { return this._funcOID; }
    }

    public void AddCreationRule(CreationRule rule)
    {
      // Accepts only the concrete CreationRule and stores it under its interface.
      _creationRules.Add((IFBCreationRule)rule);
    }
    public void AddSignal(ISignalType sig)
    {
      _signals.Add(sig);
    }

    public bool HasParameters
    {
      get { return false; }
    }

    public ISignalType[] GetSignalTypeDescriptors(Direction direction)
    {
      List<ISignalType> signalList = new List<ISignalType>();
      if (direction == Direction.DIR_INPUT_AND_OUTPUT)
      {
        // DIR_INPUT_AND_OUTPUT returns a copy of every signal.
        return _signals.ToArray();
      }
      else
      {
        foreach (ISignalType signal in _signals)
        {
          // Bidirectional signals always pass this first test. So DIR_OUTPUT gives output plus
          // bidirectional signals, DIR_INPUT gives input plus bidirectional signals, and any other
          // direction value gives only the bidirectional ones. Example: signals in, out and in-out
          // asked for with DIR_INPUT give in and in-out.
          if ((direction == Direction.DIR_OUTPUT && signal.Direction == Direction.DIR_OUTPUT) ||
            (signal.Direction == Direction.DIR_INPUT_AND_OUTPUT))
          {
            signalList.Add(signal);
          }
          else if ((direction == Direction.DIR_INPUT && signal.Direction == Direction.DIR_INPUT) ||
            (signal.Direction == Direction.DIR_INPUT_AND_OUTPUT))
          {
            signalList.Add(signal);
          }
        }
      return signalList.ToArray();
      }
    }

    public bool IsSystemFunction
    {
      get { return this._isSystemFunc; }
      set { this._isSystemFunc = value; }
    }

    public LogicType LogicType
    {
      get { return _logicType; }
    }

    public string StructurePath
    {
        get { return this._structurePath; }
        set { this._structurePath = value; }
    }

    public PCMDataVisibility Visibility
    {
      get { return _visibility; }
      set { _visibility = value; }
    }
    public string InternalTypeName
    {
      get { return _internalTypeName; }
    }

    public bool IsNameEditable
    {
      get { return _isNameEditable; }
    }

  }

  #endregion

  #region FunctionBlockType_v2

  public class FunctionBlockType_v2 : FunctionBlockType, IFunctionBlockType_v2
  {
    private string _ansiName;
    private string _iecName;

    public FunctionBlockType_v2()
    {
    }

    /// <summary>
    /// This constructor does not chain to the full base constructor. It runs the parameterless one
    /// and then sets the protected fields itself, so a field added to the base constructor must be
    /// set here too.
    /// </summary>
    public FunctionBlockType_v2(Guid funcOID, string fnBlockName, string fnBlockDescription,
      IPCMCDSTypeData disp, string fnBlockCategory,
      int fnBlockMaxNoOfInstances, int fnBlockType, string fbVersion, bool isSystemFunc,
      LogicType logicType, string structurePath, PCMDataVisibility vis, string internalTypeName, 
      bool isNameEditable, string ansiName, string iecName)
    {
      this._fnBlockName = fnBlockName;
      this._fnBlockDescription = fnBlockDescription;
      this._disp = disp;
      this._fnBlockMaxNoOfInstances = fnBlockMaxNoOfInstances;
      this._fnBlockType = fnBlockType;
      this._fbVersion = fbVersion;
      this._funcOID = funcOID;
      this._fnBlockCategory = fnBlockCategory;
      this._isSystemFunc = isSystemFunc;
      this._logicType = logicType;
      _structurePath = structurePath;
      _visibility = vis;
      _internalTypeName = internalTypeName;
      _isNameEditable = isNameEditable;
      // Stored as given; the parameterless constructor leaves both names null.
      _ansiName = ansiName;
      _iecName = iecName;
    }

    public string ANSIName
    {
      get { return _ansiName; }
    }

    public string IECName
    {
      get { return _iecName; }
    }
  }

  #endregion
}
