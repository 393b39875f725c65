/*
 * Defines plain data types used when configuring devices: a display font descriptor, function
 * block type descriptors (with a v2 variant adding two extra names), a creation rule type whose
 * members raise a localized exception, and a pair of classes for reading and writing XML ExtRef
 * elements. ExtRefObject builds its source ExtRefSignal from the element's attributes and its
 * target ExtRefSignal by parsing the intAddr attribute, taking the IED name from an ancestor
 * element. WriteExtrefNode turns such a pair back into an ExtRef element. FunctionBlockType
 * gathers signals and creation rules through its Add methods after construction and filters the
 * signals by direction on request.
 */
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
  
  #region DisplayFontType

  /// <summary>
  /// Every value is fixed in the constructor and exposed only through getters, so an instance never
  /// changes after creation.
  /// </summary>
  public class DisplayFontType : IDisplayFontType
  {
    private string _fileName;
    private int _fontID;
    private int _fontType;
    private string _desc;
    private string _name;
    private IPCMCDSTypeData _disp;
    private Guid _oId;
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

    /// <summary>
    /// The class exposes two properties named Type: this public one returns the integer font type,
    /// while callers going through IDisplayFontType get the LHMIFontType value instead.
    /// </summary>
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
    /// Explicit interface implementation; it is reached only through an IDisplayFontType reference.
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

  /// <summary>
  /// Pairs a source signal with a target signal; CompareExtrefs and WriteExtrefNode both read
  /// through these two fields, so neither may be null when they are called.
  /// </summary>
  public class ExtRefObject
  {
    private ExtRefSignal _sourceSignal = null;
    private ExtRefSignal _targetSignal = null;

    /// <summary>
    /// Every listed attribute must be present, because indexing a missing attribute returns null
    /// and reading its Value throws; lnInst must also convert to an integer.
    /// </summary>
    public ExtRefObject (XmlNode extRefNode)
    {
      _sourceSignal = new ExtRefSignal(extRefNode.Attributes["iedName"].Value,
        extRefNode.Attributes["ldInst"].Value,
        extRefNode.Attributes["prefix"].Value,
        extRefNode.Attributes["lnClass"].Value,
        extRefNode.Attributes["lnInst"].Value,
        extRefNode.Attributes["doName"].Value,
        extRefNode.Attributes["daName"].Value);

      // The target is built from the intAddr text, and its IED name comes from the name attribute
      // of the element six parents up, so the ExtRef must sit at least six levels deep under an
      // element that carries a name.
      _targetSignal = new ExtRefSignal(extRefNode.Attributes["intAddr"].Value,
        extRefNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode.Attributes["name"].Value);
    }

    /// <summary>
    /// Stores the given signal references as they are, so later changes to those objects show
    /// through this pair.
    /// </summary>
    public ExtRefObject(ExtRefSignal sourceSignal, ExtRefSignal targetSignal)
    {
      _sourceSignal = sourceSignal;
      _targetSignal = targetSignal;
    }

    public ExtRefSignal SourceSignal
    {
      get { return _sourceSignal; }
      set { _sourceSignal = value; }
    }

    public ExtRefSignal TargetSignal
    {
      get { return _targetSignal; }
      set { _targetSignal = value; }
    }

    /// <summary>
    /// Compares both signals field by field and returns false at the first mismatch; strings are
    /// compared case-insensitively under the invariant culture, so "PTOC" and "ptoc" match, while
    /// LNInst and IsDynamic must be exactly equal. IED names count only when compareIEDName is
    /// true. IntAddr and FBName are never compared.
    /// </summary>
    public bool CompareExtrefs(ExtRefObject compareObject, bool compareIEDName)
    {
      if (string.Compare(_sourceSignal.DAName, compareObject.SourceSignal.DAName, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (string.Compare(_sourceSignal.DOName, compareObject.SourceSignal.DOName, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (_sourceSignal.IsDynamic != compareObject.SourceSignal.IsDynamic)
        return false;
      if (string.Compare(_sourceSignal.LDInst, compareObject.SourceSignal.LDInst, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (string.Compare(_sourceSignal.LNClass, compareObject.SourceSignal.LNClass, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (_sourceSignal.LNInst != compareObject.SourceSignal.LNInst)
        return false;
      if (string.Compare(_sourceSignal.LNType, compareObject.SourceSignal.LNType, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (string.Compare(_sourceSignal.LogicalCondition, compareObject.SourceSignal.LogicalCondition, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (string.Compare(_sourceSignal.Prefix, compareObject.SourceSignal.Prefix, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (compareIEDName)
      {
        if (string.Compare(_sourceSignal.IEDName, compareObject.SourceSignal.IEDName, StringComparison.InvariantCultureIgnoreCase) != 0)
          return false;
      }
      // Same checks as above, applied to the target signals.
      if (string.Compare(_targetSignal.DAName, compareObject.TargetSignal.DAName, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (string.Compare(_targetSignal.DOName, compareObject.TargetSignal.DOName, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (_targetSignal.IsDynamic != compareObject.TargetSignal.IsDynamic)
        return false;
      if (string.Compare(_targetSignal.LDInst, compareObject.TargetSignal.LDInst, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (string.Compare(_targetSignal.LNClass, compareObject.TargetSignal.LNClass, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (_targetSignal.LNInst != compareObject.TargetSignal.LNInst)
        return false;
      if (string.Compare(_targetSignal.LNType, compareObject.TargetSignal.LNType, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (string.Compare(_targetSignal.LogicalCondition, compareObject.TargetSignal.LogicalCondition, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (string.Compare(_targetSignal.Prefix, compareObject.TargetSignal.Prefix, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      if (compareIEDName)
      {
        if (string.Compare(_targetSignal.IEDName, compareObject.TargetSignal.IEDName, StringComparison.InvariantCultureIgnoreCase) != 0)
          return false;
      }
      return true;
    }


    /// <summary>
    /// Builds a new ExtRef element in the parent's namespace but does not attach it; the caller
    /// must append the returned element. Source attributes come from the source signal and only
    /// intAddr comes from the target. Any exception, such as a null signal, makes the method return
    /// null.
    /// </summary>
    public XmlElement WriteExtrefNode (XmlNode parentNode, XmlDocument xDoc)
    {
      XmlElement extRefNode;
      try
      {
        extRefNode = xDoc.CreateElement("ExtRef", parentNode.NamespaceURI);
        XmlAttribute iedName = xDoc.CreateAttribute("iedName");
        iedName.Value =_sourceSignal.IEDName;
        extRefNode.Attributes.Append(iedName);

        XmlAttribute ldInst = xDoc.CreateAttribute("ldInst");
        ldInst.Value = _sourceSignal.LDInst;
        extRefNode.Attributes.Append(ldInst);

        XmlAttribute prefix = xDoc.CreateAttribute("prefix");
        prefix.Value =_sourceSignal.Prefix;
        extRefNode.Attributes.Append(prefix);

        XmlAttribute lnClass = xDoc.CreateAttribute("lnClass");
        lnClass.Value = _sourceSignal.LNClass;
        extRefNode.Attributes.Append(lnClass);

        XmlAttribute lnInst = xDoc.CreateAttribute("lnInst");
        // The integer is written back in plain form, so an lnInst read as "01" is written as "1".
        lnInst.Value = _sourceSignal.LNInst.ToString();
        extRefNode.Attributes.Append(lnInst);

        XmlAttribute doName = xDoc.CreateAttribute("doName");
        doName.Value = _sourceSignal.DOName;
        extRefNode.Attributes.Append(doName);

        XmlAttribute daName = xDoc.CreateAttribute("daName");
        daName.Value = _sourceSignal.DAName;
        extRefNode.Attributes.Append(daName);

        XmlAttribute intAddr = xDoc.CreateAttribute("intAddr");
        intAddr.Value = _targetSignal.IntAddr;
        extRefNode.Attributes.Append(intAddr);
      }
      catch {
        return null;
      }
      return extRefNode;
    }
  }

  /// <summary>
  /// Describes one end of an ExtRef. Fields start empty, with LNInst at -1 and the logical
  /// condition at "OR", until a constructor fills them.
  /// </summary>
  public class ExtRefSignal
  {
    private string _iedName = "";
    private string _ldInst = "";
    private string _prefix = "";
    private string _lnClass = "";
    private Int32 _lnInst = -1;
    private string _lnType = "";
    private string _doName = "";
    private string _daName = "";
    private bool _isDynamic = false;
    private string _logicalCondition = "OR";
    private string _intAddr = "";
    private string _fbName = "";

    /// <summary>
    /// LNType is the raw prefix, class and instance text joined. IntAddr is eight comma-separated
    /// fields: three empty ones, the dotted signal path, CONFREV, 0, the logical condition and
    /// Dynamic. For example, ldInst LD0, empty prefix, lnClass PTOC, lnInst 1, doName Op and daName
    /// general give ",,,LD0.PTOC1.Op.general,CONFREV,0,OR,Dynamic".
    /// </summary>
    public ExtRefSignal (string iedName, string ldInst, string prefix, string lnClass, string lnInst, string doName, string daName)
    {
      _iedName =iedName;
      _ldInst = ldInst;
      _prefix = prefix;
      _lnClass = lnClass;
      _lnInst = Convert.ToInt32(lnInst);
      _lnType = prefix + lnClass + lnInst;
      _doName = doName;
      _daName = daName;
      _intAddr = ",,," + ldInst + "."+ prefix + lnClass + lnInst + "." + doName + "." + daName + ",CONFREV,0," + _logicalCondition + ",Dynamic";
    }

    /// <summary>
    /// Reverses the format built above: intAddr needs at least eight comma-separated fields. Field
    /// 3 is the dotted path, field 6 the logical condition, and field 7 sets IsDynamic when it
    /// equals Dynamic in any case. The path must have four dot-separated parts, the second being
    /// the LNType.
    /// </summary>
    public ExtRefSignal(string intAddr,string iedName)
    {
      string [] parts;
      parts = intAddr.Split(',');
      string dynamicIntAddr = parts[3];
      _logicalCondition = parts[6];
      if(string.Compare(parts[7],"Dynamic",StringComparison.InvariantCultureIgnoreCase) == 0)
        _isDynamic =true;
      else 
        _isDynamic =false;
      parts = null;
      parts = dynamicIntAddr.Split('.');
      _iedName = iedName;
      _ldInst = parts[0];
      _lnType = parts[1];
      _doName = parts[2];
      _daName = parts[3];
      // Counts the trailing digits of LNType. Longer and longer suffixes are parsed until one
      // fails. For "XPTOC12", "2" and "12" parse but "C12" fails at indx 5, so stringLength is 7 -
      // 5 = 2.
      Int32 stringLength = -1;
      try
      {
        for (Int32 indx = _lnType.Length; indx > 0; indx--)
        {
          // TryParse writes into _lnInst on every pass, including failed ones; the value is set
          // again below.
          if(!Int32.TryParse(_lnType.Substring(indx-1), out _lnInst))
          {
            stringLength = _lnType.Length-indx;
            break;
          }
        }
      }
      catch{}
      // With stringLength 2 in the example, this parses "12". The class is taken as the four
      // characters before the digits ("PTOC"), and everything earlier is the prefix ("X"). The
      // LNType must therefore end in digits and have at least four characters before them, or
      // these calls throw.
      _lnInst = Convert.ToInt32(_lnType.Substring(_lnType.Length - stringLength));
      _lnClass = _lnType.Substring(_lnType.Length - stringLength - 4, 4);
      _prefix = _lnType.Substring(0, _lnType.Length - stringLength - 4);
      // Keeps the given text as it is instead of rebuilding it, so WriteExtrefNode writes out
      // exactly what was read.
      _intAddr = intAddr;
    }

    public string IEDName
    {
      get { return _iedName; }
    }

    public string LDInst
    {
      get { return _ldInst; }
    }

    public string Prefix
    {
      get { return _prefix; }
    }

    public string LNClass
    {
      get { return _lnClass; }
    }

    public Int32 LNInst
    {
      get { return _lnInst; }
    }

    public string LNType
    {
      get { return _lnType; }
    }

    public string DOName
    {
      get { return _doName; }
    }

    public string DAName
    {
      get { return _daName; }
    }
    public bool IsDynamic
    {
      get { return _isDynamic; }
    }

    public string LogicalCondition
    {
      get { return _logicalCondition; }
    }

    public string IntAddr
    {
      get { return _intAddr; }
    }

    /// <summary>
    /// Joins the fields into a dotted path using the parsed instance number, so "XPTOC12" gives a
    /// path such as "LD0.XPTOC12.Op.general".
    /// </summary>
    public string GetSignalName()
    {
      return _ldInst + "." + _prefix + _lnClass + _lnInst + "." + _doName + "." + _daName;
    }

    /// <summary>
    /// Neither constructor sets this, and it is not compared or written to XML; it stays empty
    /// until a caller assigns it.
    /// </summary>
    public string FBName
    {
      get { return _fbName; }
      set { _fbName = value; }
    }
  }

  #region CreationRule

  public class FBCreationRule : IFBCreationRule
  {
    /// <summary>
    /// Shared by all instances; the messages are looked up by base name in the executing assembly.
    /// </summary>
    static System.Resources.ResourceManager localizationResourceManager = new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.CDSDispatcher.Dyn_CSDDispatcher", System.Reflection.Assembly.GetExecutingAssembly());

    public double CycleTimeMs {
        get { throw new Exception(localizationResourceManager.GetString("MethodNotImplemented")); }
    }

    public PIDFnInstance[] GetPIDInstanceList() {
        throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
    }

    public bool IsTimeDriven {
        get { throw new Exception(localizationResourceManager.GetString("MethodNotImplemented")); }
    }

    public int MaxNumberOfInstances {
        get { throw new Exception(localizationResourceManager.GetString("MethodNotImplemented")); }
    }
  }

  #endregion

  #region FunctionBlockType

  /// <summary>
  /// Holds the metadata of one function block type. Signals and creation rules are not constructor
  /// arguments and must be added through AddSignal and AddCreationRule.
  /// </summary>
  public class FunctionBlockType : IFunctionBlockType
  {

    protected string _fnBlockCategory;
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
    /// The parameterless constructor leaves LogicType at its -1 marker and Visibility at this
    /// value; the full constructors replace both.
    /// </summary>
    protected PCMDataVisibility _visibility = (PCMDataVisibility)(0x7FF);
    protected string _internalTypeName;
    protected bool _isNameEditable;


    /// <summary>
    /// Initialized here so they exist for every constructor, including the derived class's.
    /// </summary>
    protected List<IFBCreationRule> _creationRules = new List<IFBCreationRule>();
    protected List<ISignalType> _signals = new List<ISignalType>();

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
    /// The three execution times are fixed at 1000 for every instance.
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

    /// <summary>
    /// Returns a new array on each call in insertion order; changing the array does not change the
    /// stored list.
    /// </summary>
    public IFBCreationRule[] GetCreationRules()
    {
      return _creationRules.ToArray();
    }

    /// <summary>
    /// Matches DIR_INPUT exactly, so signals marked DIR_INPUT_AND_OUTPUT are left out here, unlike
    /// in GetSignalTypeDescriptors.
    /// </summary>
    public ISignalType[] GetInputSignalTypeDescriptors()
    {
      List<ISignalType> signalList = new List<ISignalType>();
      foreach (ISignalType signal in _signals)
      {
        if ( signal.Direction == Direction.DIR_INPUT)
        {
          signalList.Add(signal);
        }
      }
      return signalList.ToArray();
    }

    /// <summary>
    /// Likewise matches only DIR_OUTPUT; bidirectional signals are left out.
    /// </summary>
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

    /// <summary>
    /// Stored as IFBCreationRule and returned by GetCreationRules in the order added.
    /// </summary>
    public void AddCreationRule(CreationRule rule)
    {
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

    /// <summary>
    /// Requesting DIR_INPUT_AND_OUTPUT returns every signal. Any other request returns the signals
    /// with that exact direction plus every bidirectional signal. With signals In, Out and InOut,
    /// DIR_OUTPUT yields Out and InOut, and DIR_INPUT yields In and InOut.
    /// </summary>
    public ISignalType[] GetSignalTypeDescriptors(Direction direction)
    {
      List<ISignalType> signalList = new List<ISignalType>();
      if (direction == Direction.DIR_INPUT_AND_OUTPUT)
      {
        return _signals.ToArray();
      }
      else
      {
        foreach (ISignalType signal in _signals)
        {
          // A bidirectional signal always takes this first branch whatever direction is requested,
          // so it is added once and never again by the else-if.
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

  /// <summary>
  /// Adds ANSI and IEC names on top of the base type; all other behaviour is inherited unchanged.
  /// </summary>
  public class FunctionBlockType_v2 : FunctionBlockType, IFunctionBlockType_v2
  {
    private string _ansiName;
    private string _iecName;

    public FunctionBlockType_v2()
    {
    }

    /// <summary>
    /// The base parameterless constructor runs first and creates the signal and rule lists; this
    /// body then sets the inherited protected fields directly instead of chaining to the base's
    /// full constructor.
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
