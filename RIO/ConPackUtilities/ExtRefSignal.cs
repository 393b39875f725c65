/*
 * Holds one end of an ExtRef binding as separate IEC 61850 reference parts plus the
 * comma-separated internal address string. The three constructors differ in which side is the
 * input: one takes parts plus an address and reads the logical condition and dynamic flag from it;
 * one takes parts and builds the address; one takes only the address and parses the parts back
 * out. GetSignalName joins the parts into a dotted reference, and ExecutionOrder and CycleTime are
 * settable extras used for sorting elsewhere.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
  public class ExtRefSignal
  {
    //Info about signal source
    private string _iedName = "";
    private string _ldInst = "";
    private string _prefix = "";
    private string _lnClass = "";
    private string _lnInst = "";
    private string _lnType = "";
    private string _doName = "";
    private string _daName = "";

    //Info about signal target
    private bool _isDynamic = false;
    /// <summary>
    /// Used when no address supplies a condition, and is what the seven-argument constructor writes
    /// into its generated address.
    /// </summary>
    private string _logicalCondition = "OR";
    private string _intAddr = "";

    //Additional
    private int _executionOrder = -1;
    /// <summary>
    /// -1 in both of these means not yet assigned.
    /// </summary>
    private double _cycleTime = -1;

    public ExtRefSignal(string iedName, string ldInst, string prefix, string lnClass, string lnInst, string doName, string daName, string intAddr)
    {
      _iedName = iedName;
      _ldInst = ldInst;
      _prefix = prefix;

      _lnClass = lnClass;
      _lnInst = lnInst;
      // The combined logical node name, e.g. prefix "" + "XCBR" + "1" gives "XCBR1".
      _lnType = prefix + lnClass + lnInst;

      _doName = doName;
      _daName = daName;

      _intAddr = intAddr;
      string[] intAddrSubString = _intAddr.Split(',');
      // Comma-separated part 6 is the logical condition and part 7 the dynamic flag; both need at
      // least eight parts, otherwise the defaults remain.
      if (intAddrSubString.Length > 7)
        _logicalCondition = intAddrSubString[6];
      if (intAddrSubString.Length > 7 && String.Compare(intAddrSubString[7].ToLower(), "dynamic", StringComparison.InvariantCultureIgnoreCase) == 0)
        _isDynamic = true;
    }

    //Constructor used for signals that have to create an internal address
    public ExtRefSignal(string iedName, string ldInst, string prefix, string lnClass, string lnInst, string doName, string daName)
    {
      _iedName = iedName;
      _ldInst = ldInst;
      _prefix = prefix;

      _lnClass = lnClass;
      _lnInst = lnInst;
      _lnType = prefix + lnClass + lnInst;

      _doName = doName;
      _daName = daName;

      // With ldInst "LD0", empty prefix, "XCBR", "1", "Pos", "stVal" this yields
      // "FF-FF-FF-FF-FF-FF,0,0,LD0.XCBR1.Pos.stVal,CONFREV,0,OR,Dynamic", matching the layout the
      // address parser reads.
      _intAddr = "FF-FF-FF-FF-FF-FF,0,0," + ldInst + "." + prefix + lnClass + lnInst + "." + doName + "." + daName + ",CONFREV,0," + _logicalCondition + ",Dynamic";
    }

    /// <summary>
    /// Rebuilds all parts from an address: part 3 is the dotted reference and parts 6 and 7 must
    /// exist, so fewer than eight comma parts throws.
    /// </summary>
    public ExtRefSignal(string intAddr, string iedName)
    {
      string[] intAddrStrings = null;
      char[] splitChar = { ',' };
      string intAddrSubString = "";

      int lnInstTemp = -1;
      int lnInstStartPos = -1;
      intAddrStrings = intAddr.Split(splitChar);
      intAddrSubString = intAddrStrings[3];
      _logicalCondition = intAddrStrings[6];
      if (String.Compare(intAddrStrings[7], "Dynamic", StringComparison.InvariantCultureIgnoreCase) == 0)
        _isDynamic = true;
      else
        _isDynamic = false;

      intAddrStrings = null;
      splitChar[0] = '.';
      // The dotted reference is split as ldInst.lnType.doName.daName, with any further dots
      // belonging to the attribute name.
      intAddrStrings = intAddrSubString.Split(splitChar);

      _iedName = iedName;
      if (intAddrStrings.Length >= 1)
        _ldInst = intAddrStrings[0];
      if (intAddrStrings.Length >= 2)
        _lnType = intAddrStrings[1];

      if (intAddrStrings.Length >= 3)
        _doName = intAddrStrings[2];
      if (intAddrStrings.Length >= 4)
      {
        // E.g. "LD0.XCBR1.Pos.origin.orCat" gives daName "origin.orCat".
        _daName = intAddrStrings[3];
        for (int i = 4; i < intAddrStrings.Length; i++)
        {
          _daName = _daName + splitChar[0] + intAddrStrings[i];
        }
      }

      //Finding Lninst

      try
      {
        // Grows a suffix from the end until it no longer parses as an integer; lnInstStartPos
        // becomes the count of trailing digits. For "XCBR1": "1" parses, "R1" fails, so
        // lnInstStartPos = 1.
        for (int i = _lnType.Length; i > 0; i--)
        {
          if (!Int32.TryParse(_lnType.Substring(i - 1), out lnInstTemp))
          {
            lnInstStartPos = _lnType.Length - i;
            break;
          }
        }
      }
      catch { }

      // A failing TryParse sets lnInstTemp to 0, so this sets a value that the branches below
      // replace when trailing digits were found.
      if (lnInstTemp > -1)
        _lnInst = lnInstTemp.ToString();

      if (lnInstStartPos > 0)
      {
        // LLN0 ends in a digit that belongs to the class name, so it gets an empty instance.
        if (String.Compare(_lnType, "LLN0", StringComparison.InvariantCultureIgnoreCase) == 0)
        {
          _lnInst = "";
          _lnClass = _lnType;
        }
        else
        {
          _lnInst = _lnType.Substring(_lnType.Length - lnInstStartPos);
          // The class is taken as exactly the four characters before the instance digits, and
          // anything earlier as the prefix; "XCBR1" gives class "XCBR", instance "1", prefix "".
          _lnClass = _lnType.Substring(_lnType.Length - lnInstStartPos - 4, 4);
        }

        if (_lnType.Length >= lnInstStartPos + 4)
          _prefix = _lnType.Substring(0, _lnType.Length - lnInstStartPos - 4);
      }
      else
      {
        // With no trailing digits the instance is taken from the second-to-last dotted part.
        if (intAddrStrings.Length >= 2)
          _lnInst = intAddrStrings[intAddrStrings.Length - 2];
      }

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

    public string LNInst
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

    public int ExecutionOrder
    {
      get { return _executionOrder; }
      set { _executionOrder = value; }
    }

    public double CycleTime
    {
      get { return _cycleTime; }
      set { _cycleTime = value; }
    }

    /// <summary>
    /// E.g. "LD0.XCBR1.Pos.stVal", or "LD0.XCBR1.Pos" when there is no attribute name.
    /// </summary>
    public string GetSignalName()
    {
      if (String.IsNullOrEmpty(_daName))
        return _ldInst + "." + _prefix + _lnClass + _lnInst + "." + _doName;
      else
        return _ldInst + "." + _prefix + _lnClass + _lnInst + "." + _doName + "." + _daName;
    }
  }
}
