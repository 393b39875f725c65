/*
 * Models a single SCL ExtRef binding as a pair of ExtRefSignal objects: the source signal the data
 * comes from and the internal target it is mapped to. An instance is built either by parsing an
 * ExtRef XML node or directly from two signals. CompareExtrefs tests two bindings for equality
 * field by field. WriteExtrefNode turns a binding back into an ExtRef element. The two static
 * comparisons let lists of bindings be sorted by the execution order stored on either signal.
 */
using System;
using System.Xml;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
  public class ExtRefObject
  {
    private ExtRefSignal _sourceSignal = null;
    private ExtRefSignal _targetSignal = null;
    /// <summary>
    /// Only the three-argument constructor or the Path setter assigns this, so it stays null
    /// otherwise.
    /// </summary>
    private string _path = null;

    /// <summary>
    /// Parses an ExtRef element whose source attributes and intAddr are read by name; any missing
    /// required attribute is caught and logged, not thrown.
    /// </summary>
    public ExtRefObject(XmlNode extRefNode)
    {
      // The prefix attribute is optional, so an absent prefix becomes an empty string rather than
      // stopping the parse.
      string prefiX = "";
      if (extRefNode.Attributes["prefix"] != null)
        prefiX = extRefNode.Attributes["prefix"].Value;

      try
      {
        // Calls the seven-argument ExtRefSignal constructor, so the source's internal address is
        // generated from these parts rather than read from the node.
        _sourceSignal = new ExtRefSignal(extRefNode.Attributes["iedName"].Value,
          extRefNode.Attributes["ldInst"].Value, prefiX, extRefNode.Attributes["lnClass"].Value,
          extRefNode.Attributes["lnInst"].Value, extRefNode.Attributes["doName"].Value,
          extRefNode.Attributes["daName"].Value);
      }
      catch
      {
        // On failure _sourceSignal stays null, which later makes CompareExtrefs throw and
        // WriteExtrefNode return null.
        new PCMToolMessage("Malformed SCL!!! Couldn't create source signal from Extref.", Category.ErrorMessage);
      }

      try
      {
        // The target's IED name is the name attribute of the element six parent levels above the
        // ExtRef, so the node must sit at exactly that depth in the SCL tree.
        _targetSignal = new ExtRefSignal(extRefNode.Attributes["intAddr"].Value, extRefNode.ParentNode.ParentNode.
          ParentNode.ParentNode.ParentNode.ParentNode.Attributes["name"].Value);
      }
      catch
      {
        // A missing intAddr attribute lands here and leaves _targetSignal null.
        new PCMToolMessage("Couldn't find target signal from ExtRef. Propably unmapped Goose.", Category.ErrorMessage);
      }
    }

    public ExtRefObject(ExtRefSignal sourceSignal, ExtRefSignal targetSignal, string path)
    {
      _sourceSignal = sourceSignal;
      _targetSignal = targetSignal;
      _path = path;
    }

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

    public string Path
    {
      get { return _path; }
      set { _path = value; }
    }

    /// <summary>
    /// Returns true only if every source field and then every target field match, with all string
    /// fields but LNInst compared case-insensitively; LNInst uses exact string equality, and
    /// IEDName is checked only when compareIEDName is true. Both objects need non-null source and
    /// target signals.
    /// </summary>
    public bool CompareExtrefs(ExtRefObject compareObject, bool compareIEDName)
    {
      //Compare all source signal attributes
      if (String.Compare(_sourceSignal.DAName, compareObject.SourceSignal.DAName, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      else if (String.Compare(_sourceSignal.DOName, compareObject.SourceSignal.DOName, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      else if (String.Compare(_sourceSignal.LDInst, compareObject.SourceSignal.LDInst, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      else if (String.Compare(_sourceSignal.LNClass, compareObject.SourceSignal.LNClass, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      else if (_sourceSignal.LNInst != compareObject.SourceSignal.LNInst)
        return false;
      else if (String.Compare(_sourceSignal.LNType, compareObject.SourceSignal.LNType, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      else if (String.Compare(_sourceSignal.LogicalCondition, compareObject.SourceSignal.LogicalCondition,
        StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      else if (String.Compare(_sourceSignal.Prefix, compareObject.SourceSignal.Prefix, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      else
      {
        // Skipping the IED name lets the same binding match when it is configured on a different
        // IED.
        if (compareIEDName)
        {
          if (String.Compare(_sourceSignal.IEDName, compareObject.SourceSignal.IEDName, StringComparison.InvariantCultureIgnoreCase) != 0)
            return false;
        }

        //Compare all target signal attributes
        if (String.Compare(_targetSignal.DAName, compareObject.TargetSignal.DAName, StringComparison.InvariantCultureIgnoreCase) != 0)
          return false;
        else if (String.Compare(_targetSignal.DOName, compareObject.TargetSignal.DOName, StringComparison.InvariantCultureIgnoreCase) != 0)
          return false;
        else if (String.Compare(_targetSignal.LDInst, compareObject.TargetSignal.LDInst, StringComparison.InvariantCultureIgnoreCase) != 0)
          return false;
        else if (String.Compare(_targetSignal.LNClass, compareObject.TargetSignal.LNClass, StringComparison.InvariantCultureIgnoreCase) != 0)
          return false;
        else if (_targetSignal.LNInst != compareObject.TargetSignal.LNInst)
          return false;
        else if (String.Compare(_targetSignal.LNType, compareObject.TargetSignal.LNType, StringComparison.InvariantCultureIgnoreCase) != 0)
          return false;
        else if (String.Compare(_targetSignal.LogicalCondition, compareObject.TargetSignal.LogicalCondition,
          StringComparison.InvariantCultureIgnoreCase) != 0)
          return false;
        else if (String.Compare(_targetSignal.Prefix, compareObject.TargetSignal.Prefix, StringComparison.InvariantCultureIgnoreCase) != 0)
          return false;
        else
        {
          // The target IED name comes from the ancestor element name in the XML constructor, so it
          // is checked only when compareIEDName is true.
          if (compareIEDName)
          {
            if (String.Compare(_targetSignal.IEDName, compareObject.TargetSignal.IEDName, StringComparison.InvariantCultureIgnoreCase) != 0)
              return false;
          }
          return true;
        }
      }
    }

    /// <summary>
    /// Builds a detached ExtRef element with the source's seven address attributes and the target's
    /// intAddr; the caller must append it, and any exception, such as from a null signal, yields
    /// null.
    /// </summary>
    public XmlElement WriteExtrefNode(XmlNode parentNode, XmlDocument xDoc)
    {
      try
      {
        XmlElement extRef;
        // Created in the parent's namespace so the element stays in the same XML namespace as the
        // element it will be added to.
        extRef = xDoc.CreateElement("ExtRef", parentNode.NamespaceURI);

        XmlAttribute iedName = xDoc.CreateAttribute("iedName");
        iedName.Value = _sourceSignal.IEDName;
        extRef.Attributes.Append(iedName);

        XmlAttribute ldInst = xDoc.CreateAttribute("ldInst");
        ldInst.Value = _sourceSignal.LDInst;
        extRef.Attributes.Append(ldInst);

        // The prefix attribute is always written, even when the prefix is empty.
        XmlAttribute prefixX = xDoc.CreateAttribute("prefix");
        prefixX.Value = _sourceSignal.Prefix;
        extRef.Attributes.Append(prefixX);

        XmlAttribute lnClass = xDoc.CreateAttribute("lnClass");
        lnClass.Value = _sourceSignal.LNClass;
        extRef.Attributes.Append(lnClass);

        XmlAttribute lnInst = xDoc.CreateAttribute("lnInst");
        lnInst.Value = _sourceSignal.LNInst.ToString();
        extRef.Attributes.Append(lnInst);

        XmlAttribute doName = xDoc.CreateAttribute("doName");
        doName.Value = _sourceSignal.DOName;
        extRef.Attributes.Append(doName);

        XmlAttribute daName = xDoc.CreateAttribute("daName");
        daName.Value = _sourceSignal.DAName;
        extRef.Attributes.Append(daName);

        // Only the target's internal address is written; its other parsed fields are not written.
        XmlAttribute intAddr = xDoc.CreateAttribute("intAddr");
        intAddr.Value = _targetSignal.IntAddr;
        extRef.Attributes.Append(intAddr);

        return extRef;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// For List.Sort; sorts ascending by the source signal's ExecutionOrder, so signals still at
    /// the default -1 come first.
    /// </summary>
    public static Comparison<ExtRefObject> sourceExecOrderComparison = delegate(ExtRefObject e1, ExtRefObject e2)
      {
        return e1.SourceSignal.ExecutionOrder.CompareTo(e2.SourceSignal.ExecutionOrder);
      };
     
    /// <summary>
    /// Same ordering but keyed on the target signal's ExecutionOrder.
    /// </summary>
    public static Comparison<ExtRefObject> targetExecOrderComparison = delegate(ExtRefObject e1, ExtRefObject e2)
      {
        return e1.TargetSignal.ExecutionOrder.CompareTo(e2.TargetSignal.ExecutionOrder);
      };
  }
}
