/*
 * Prunes an SCL configuration file down to the function blocks listed in blockNames, adds
 * single-line-diagram layout data to its bay, adjusts a few device sections and saves the result
 * under a new name. Each block name is text, a dot, a prefix, four characters and trailing digits.
 * Names are first split into signal records that choose which LNode elements survive, and the same
 * full names are later matched against tACT functions, logical nodes and DataSet members. All
 * stages work in a fixed order on one in-memory XmlDocument, and most sit in their own try/catch,
 * so a failure is wrapped in a PCMToolMessage and the next stage still runs. The walk over the Bay
 * children must come before the SLD stage, because the flags it sets decide which ConnectivityNode
 * elements are created. The IED version gates both DataSet stages, the COM600 product check skips
 * the HMI and IP stages, and the composition-update-tool check skips the SLD, HMI and
 * DataSet-member stages.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;


using DRAVEVIO.PCM.Data.EnumTypes;

using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Diagnostics.Contracts;
using System.Runtime.Remoting.Metadata.W3cXsd2001;



namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        

        /// <summary>
        /// Removes unnecessary content from the AD file.
        /// Saves the updated AD file as a new name.
        /// </summary>
        public bool PruneADFile(IPCMNavigatorStructureObject nso, string fileLocation, List<string> blockNames, out string newFileLocation)
        {
            // These locals hold the split of the current block name and are reused from one name
            // to the next without reset; instNum, prefix and phase change only when a name passes
            // the length test further down.
            int instNum = -1;
            string lnClass = "";
            string prefix = "";
            string phase = "";
            string extSignal = "";
            // anum is the count of trailing characters that parse as an integer. A name ending in
            // a non-digit gives 0, which fails the anum > 0 test below, so that name adds no
            // signal record.
            int anum = -1;

            // These flags are filled during the walk over the Bay children and tell the SLD stage
            // which ConnectivityNode elements it still has to create; hasEss becomes true once a
            // kept LNode has the prefix ESS.
            bool gndNodeFound = false;
            bool cnode7Found = false;
            bool cnode8Found = false;
            bool hasEss = false;
            // extSignals gets one record per block name that splits into prefix, four-character
            // part and instance number; the keep-list queries below are built from these records.
            List<ExtRefSignal> extSignals = new List<ExtRefSignal>();
            // tempVersion is replaced by the parsed IED version before use and is read twice, once
            // for each DataSet stage that runs only below version 1.2.
            Version tempVersion = new Version(1, 0);

            // Load is outside any try block, so a missing or malformed input file throws out of
            // the method before anything else happens.
            XmlDocument adFile = new XmlDocument();
            adFile.Load(fileLocation);

            foreach (string name in blockNames)
            {
                try
                {
                    // The suffix grows one character at a time from the end of the name, and the
                    // loop stops at the first suffix that does not parse; anum is then the length
                    // of the last suffix that did. Example: "CTRL.Q0XCBR12" parses "2" and "12",
                    // fails on "R12" at i = 11, giving anum = 13 - 11 = 2.
                    for (int i = name.Length; i > 0; i--)
                    {
                        int instNumTemp = -1;
                        // A name made only of digits never reaches the break, so anum keeps the
                        // value it had for the previous name.
                        if (!Int32.TryParse(name.Substring(i - 1), out instNumTemp))
                        {
                            anum = name.Length - i;
                            break;
                        }
                    }

                }
                catch (Exception e1)
                {
                    // Errors here are wrapped in a PCMToolMessage of category Error, and the same
                    // name is still split below.
                    PCMToolMessage pm = new PCMToolMessage(String.Format("PruneADFile : {0}", e1.Message), Category.Error);
                }


                // Only the first dot splits the name: the text before it goes to lnClass and
                // everything after it, further dots included, goes to extSignal. A name without a
                // dot leaves lnClass empty.
                if (name.Contains("."))
                {
                    extSignal = name.Substring(name.IndexOf(".") + 1);
                    lnClass = name.Substring(0, name.IndexOf("."));
                }
                else
                {
                    extSignal = name;
                    lnClass = "";
                }
                // The split needs the anum digits plus four more characters, so extSignal must be
                // longer than 3 + anum. Example: "Q0XCBR1" with anum 1 gives instNum 1, phase
                // "XCBR" from index 2 and prefix "Q0"; "XCBR1" also passes (5 > 4) and gives an
                // empty prefix.
                if (extSignal.Length > 3 + anum && anum > 0)
                {

                    instNum = Int32.Parse(extSignal.Substring(extSignal.Length - anum));
                    phase = extSignal.Substring(extSignal.Length - anum - 4, 4);
                    prefix = extSignal.Substring(0, extSignal.Length - anum - 4);
                    // The instance number is stored as the decimal string of the parsed int, so
                    // leading zeros are lost: a suffix "01" becomes "1" and matches only lnInst =
                    // '1' in the queries below.
                    extSignals.Add(new ExtRefSignal("", lnClass, prefix, phase, instNum.ToString(), "", ""));
                }
            }

            try
            {
                // OrderNumber is a class member that is built and initialised from the navigator
                // object on first use; later calls reuse it. A failure in Init_OrderCodeData is
                // wrapped in a message and pruning continues.
                if (OrderNumber == null)
                {
                    OrderNumber = new OrderNumber();
                    OrderNumber.Init_OrderCodeData(nso);
                }
            }
            catch (Exception ex)
            {
                PCMToolMessage pm = new PCMToolMessage(String.Format("PruneADFile : {0}", ex.Message), Category.Error);
            }

            // notToBeRemovedNodes is the keep list for the Bay walk. toBeRemovedNodes is scratch
            // space shared by the tACT, LN and DataSet stages, and each stage clears it first.
            List<XmlNode> toBeRemovedNodes = new List<XmlNode>();
            List<XmlNode> notToBeRemovedNodes = new List<XmlNode>();

            try
            {
                // For each record, the query keeps LNode elements whose lnClass, prefix and lnInst
                // attributes equal the record's values as exact strings, both directly under a Bay
                // and under its ConductingEquipment.
                foreach (ExtRefSignal ers in extSignals)
                {
                    XmlNodeList xnl = null;
                    // GetXPathNodes can return null here, which is checked; the count test then
                    // skips empty results.
                    if ((xnl = XMLHandler.GetXPathNodes(adFile, "/SCL/Substation/VoltageLevel/Bay/LNode[@lnClass = '" + ers.LNClass + "' and @prefix = '" + ers.Prefix + "' and @lnInst = '" + ers.LNInst.ToString() + "']")) != null)
                    {
                        if (xnl.Count > 0)
                        {
                            foreach (XmlNode xn in xnl)
                            {
                                notToBeRemovedNodes.Add(xn);
                            }
                        }
                    }
                    xnl = null;
                    if ((xnl = XMLHandler.GetXPathNodes(adFile, "/SCL/Substation/VoltageLevel/Bay/ConductingEquipment/LNode[@lnClass = '" + ers.LNClass + "' and @prefix = '" + ers.Prefix + "' and @lnInst = '" + ers.LNInst.ToString() + "']")) != null)
                    {
                        if (xnl.Count > 0)
                        {
                            foreach (XmlNode xn in xnl)
                            {
                                notToBeRemovedNodes.Add(xn);
                            }
                        }
                    }
                }

                // Every Bay-level LNode with lnClass LLN0 is kept, whatever the block names are.
                // This loop has no null check, so a null result throws into the catch below. Nodes
                // already collected stay on the keep list.
                foreach (XmlNode xn in XMLHandler.GetXPathNodes(adFile, "/SCL/Substation/VoltageLevel/Bay/LNode[@lnClass = 'LLN0']"))
                {
                    notToBeRemovedNodes.Add(xn);
                }
            }
            catch (Exception ex)
            {
                PCMToolMessage pm = new PCMToolMessage("Invalid XML. " + ex.Message, Category.Error);
            }

            // Every IED-level Private of this type is removed unconditionally, before any version
            // or product check.
            string xmlPath = "/SCL/IED/Private[@type = 'DRAVEVIO_CommonSA_FBDescription']";
            try
            {
                foreach (XmlNode xn in XMLHandler.GetXPathNodes(adFile, xmlPath))
                {
                    xn.ParentNode.RemoveChild(xn);
                }
            }
            catch (Exception ex)
            {
                PCMToolMessage pm = new PCMToolMessage("Could not remove DRAVEVIO_CommonSA_FBDescription section from XML. " + ex.Message, Category.Error);
            }

            #region ED2
            // The IED version must parse as a Version such as "1.1". Version.Parse is outside any
            // try, so a malformed string throws out of the method. For any version below 1.2,
            // every DataSet directly under an LN0 is deleted.
            tempVersion = Version.Parse(GetIEDVersion(nso));
            if (tempVersion < new Version(1, 2))
            {
                xmlPath = "/SCL/IED/AccessPoint/Server/LDevice/LN0/DataSet";
                try
                {
                    foreach (XmlNode xn in XMLHandler.GetXPathNodes(adFile, xmlPath))
                    {
                        xn.ParentNode.RemoveChild(xn);
                    }
                }
                catch (Exception ex)
                {
                    PCMToolMessage pm = new PCMToolMessage("Could not remove DataSet section from XML. " + ex.Message, Category.Error);
                }
            }
            #endregion

            try
            {
                // ConductingEquipment left empty by the pruning is gathered here and removed only
                // after the walk over the Bay children has finished.
                List<XmlNode> toBeRemovedCENodes = new List<XmlNode>();
                // One pass over the direct Bay children does three jobs: it drops LNode elements
                // not on the keep list, prunes ConductingEquipment children and records which
                // known ConnectivityNode names exist. An exception, such as a ConnectivityNode
                // without a name attribute, ends the pass at that point, leaving later children
                // unchecked and their flags false.
                foreach (XmlNode xn in XMLHandler.GetXPathNodes(adFile, "/SCL/Substation/VoltageLevel/Bay/*"))
                {
                    if (String.Compare(xn.LocalName, "LNode", StringComparison.InvariantCulture) == 0)
                    {
                        if (!notToBeRemovedNodes.Contains(xn))
                        {
                            xn.ParentNode.RemoveChild(xn);
                        }
                        else
                        {
                            // hasEss is set only from kept nodes, so an ESS LNode that was pruned
                            // does not lead to a grounded node being created later.
                            if (!hasEss)
                            {
                                if (xn.Attributes["prefix"] != null)
                                {
                                    if (String.Compare(xn.Attributes["prefix"].Value, "ESS", StringComparison.InvariantCulture) == 0) hasEss = true;
                                }

                            }
                        }
                    }
                    if (String.Compare(xn.LocalName, "ConductingEquipment", StringComparison.InvariantCulture) == 0)
                    {
                        // The children are copied with ToList so that removing them does not
                        // disturb the enumeration. Every child not on the keep list is removed,
                        // not only LNode elements, so any Terminal already present is dropped too;
                        // the SLD stage adds Terminals back for the named switches.
                        foreach (XmlNode xn2 in xn.ChildNodes.Cast<XmlNode>().ToList())
                        {
                            if (!notToBeRemovedNodes.Contains(xn2))
                            {
                                xn2.ParentNode.RemoveChild(xn2);
                            }
                            else
                            {
                                if (!hasEss)
                                {
                                    if (xn2.Attributes["prefix"] != null)
                                    {
                                        if (String.Compare(xn2.Attributes["prefix"].Value, "ESS", StringComparison.InvariantCulture) == 0) hasEss = true;
                                    }

                                }
                            }
                        }
                        // Equipment with no children left is queued for removal; equipment that
                        // kept at least one LNode stays.
                        if (xn.ChildNodes.Count == 0)
                        {
                            toBeRemovedCENodes.Add(xn);
                        }
                    }
                    // Unlike the other checks, this name match ignores case. Only "grounded",
                    // "ConnectivityNode_7" and "ConnectivityNode_8" set flags; any other name
                    // stays in the file and is only reported as unknown.
                    if (String.Compare(xn.LocalName, "ConnectivityNode", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        switch (xn.Attributes["name"].Value)
                        {
                            case "grounded":
                                gndNodeFound = true;
                                break;
                            case "ConnectivityNode_7":
                                cnode7Found = true;
                                break;
                            case "ConnectivityNode_8":
                                cnode8Found = true;
                                break;
                            default:
                                PCMToolMessage pm = new PCMToolMessage("Unknown ConnectivityNode in file. " + xn.Attributes["name"].Value, Category.Error);
                                break;
                        }
                    }
                }
                // The queued equipment is detached here, and a node whose ParentNode is already
                // null is passed over.
                foreach (XmlNode xn in toBeRemovedCENodes)
                {
                    if (xn.ParentNode != null) xn.ParentNode.RemoveChild(xn);
                }
            }
            catch (Exception ex)
            {
                PCMToolMessage pm = new PCMToolMessage("Invalid XML. " + ex.Message, Category.Error);
            }

            try
            {
                // For files from the composition update tool the SLD stage does nothing; the
                // pruning above still applies to them.
                if (IsFromCompositionUpdateTool(nso))
                {


                }
                else
                {

                    #region SLD stuff

                    string stationName = "";
                    string voltageLevelName = "";
                    // Only the first Substation, VoltageLevel and Bay are used, and their names
                    // form the path prefix of every Terminal and ConnectivityNode written below.
                    // Example: "S1", "V1" and "B1" give "S1/V1/B1/ConnectivityNode_7". A missing
                    // element or name attribute throws into this stage's catch, and no SLD data is
                    // added.
                    XmlNode bayNode = XMLHandler.GetXPathNodes(adFile, "/SCL/Substation/VoltageLevel/Bay")[0];
                    string bayName = "";

                    bool outFound = false;
                    stationName = XMLHandler.GetXPathNodes(adFile, "/SCL/Substation")[0].Attributes["name"].Value;
                    voltageLevelName = XMLHandler.GetXPathNodes(adFile, "/SCL/Substation/VoltageLevel")[0].Attributes["name"].Value;
                    bayName = bayNode.Attributes["name"].Value;
                    XmlNode sclNode = XMLHandler.GetXPathNodes(adFile, "/SCL")[0];
                    // The sxy and esld prefixes are declared on the SCL root so the coordinate and
                    // SLD attributes created below serialise with them.
                    // XmlAttributeCollection.Append replaces an attribute of the same name that is
                    // already there, so a file that already declares them keeps one copy.
                    XmlAttribute newAttr1 = adFile.CreateAttribute("xmlns:sxy");
                    newAttr1.Value = "http://www.iec.ch/61850/2003/SCLcoordinates";
                    XmlAttribute esldNsAttr = adFile.CreateAttribute("xmlns:esld");
                    esldNsAttr.Value = "http://www.dravevio.com/61850/2006/SCL_SLD";
                    sclNode.Attributes.Append(newAttr1);
                    sclNode.Attributes.Append(esldNsAttr);



                    // Each ConductingEquipment named exactly Q0, Q1, Q2, Q3 or Q9 gets a fixed
                    // position and Terminal elements; any other equipment is left as the pruning
                    // left it. In the x = 52 column, Q1 (y 84) sits above ConnectivityNode_8 (y
                    // 116), and Q0 (y 148) sits between node 8 and ConnectivityNode_7 (y 180). An
                    // equipment without a name attribute throws and ends the whole stage.
                    foreach (XmlNode xn in XMLHandler.GetXPathNodes(adFile, "/SCL/Substation/VoltageLevel/Bay/ConductingEquipment"))
                    {
                        // Q0 links ConnectivityNode_8 and ConnectivityNode_7, the two nodes this
                        // stage creates when they are missing, which matches its position between
                        // them.
                        if (String.Compare(xn.Attributes["name"].Value, "Q0", StringComparison.InvariantCulture) == 0)
                        {
                            XmlAttribute newAttr = adFile.CreateAttribute("sxy:x", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr.Value = "52";
                            XmlAttribute newAttr2 = adFile.CreateAttribute("sxy:y", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr2.Value = "148";
                            xn.Attributes.Append(newAttr);
                            xn.Attributes.Append(newAttr2);
                            // Terminals take the equipment's own namespace URI. connectivityNode
                            // holds the full path, while substationName, voltageLevelName, bayName
                            // and cNodeName hold its parts, and name is "T_" plus the node name.
                            XmlElement newElem = adFile.CreateElement("Terminal", xn.NamespaceURI);
                            XmlAttribute termAttr1 = adFile.CreateAttribute("connectivityNode");
                            termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_8";
                            XmlAttribute termAttr2 = adFile.CreateAttribute("substationName");
                            termAttr2.Value = stationName;
                            XmlAttribute termAttr3 = adFile.CreateAttribute("voltageLevelName");
                            termAttr3.Value = voltageLevelName;
                            XmlAttribute termAttr4 = adFile.CreateAttribute("bayName");
                            termAttr4.Value = bayName;
                            XmlAttribute termAttr5 = adFile.CreateAttribute("cNodeName");
                            termAttr5.Value = "ConnectivityNode_8";
                            XmlAttribute termAttr6 = adFile.CreateAttribute("name");
                            termAttr6.Value = "T_ConnectivityNode_8";
                            newElem.Attributes.Append(termAttr1);
                            newElem.Attributes.Append(termAttr2);
                            newElem.Attributes.Append(termAttr3);
                            newElem.Attributes.Append(termAttr4);
                            newElem.Attributes.Append(termAttr5);
                            newElem.Attributes.Append(termAttr6);
                            xn.AppendChild(newElem);
                            // The second Terminal reuses the local variables but gets freshly
                            // created attributes instead of sharing the first Terminal's.
                            newElem = adFile.CreateElement("Terminal", xn.NamespaceURI);
                            termAttr1 = adFile.CreateAttribute("connectivityNode");
                            termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_7";
                            termAttr2 = adFile.CreateAttribute("substationName");
                            termAttr2.Value = stationName;
                            termAttr3 = adFile.CreateAttribute("voltageLevelName");
                            termAttr3.Value = voltageLevelName;
                            termAttr4 = adFile.CreateAttribute("bayName");
                            termAttr4.Value = bayName;
                            termAttr5 = adFile.CreateAttribute("cNodeName");
                            termAttr5.Value = "ConnectivityNode_7";
                            termAttr6 = adFile.CreateAttribute("name");
                            termAttr6.Value = "T_ConnectivityNode_7";
                            newElem.Attributes.Append(termAttr1);
                            newElem.Attributes.Append(termAttr2);
                            newElem.Attributes.Append(termAttr3);
                            newElem.Attributes.Append(termAttr4);
                            newElem.Attributes.Append(termAttr5);
                            newElem.Attributes.Append(termAttr6);
                            xn.AppendChild(newElem);
                        }
                        // Q1 links ConnectivityNode_8, the node just below it, and
                        // ConnectivityNode_9.
                        if (String.Compare(xn.Attributes["name"].Value, "Q1", StringComparison.InvariantCulture) == 0)
                        {
                            XmlAttribute newAttr = adFile.CreateAttribute("sxy:x", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr.Value = "52";
                            XmlAttribute newAttr2 = adFile.CreateAttribute("sxy:y", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr2.Value = "84";
                            xn.Attributes.Append(newAttr);
                            xn.Attributes.Append(newAttr2);
                            XmlElement newElem = adFile.CreateElement("Terminal", xn.NamespaceURI);
                            XmlAttribute termAttr1 = adFile.CreateAttribute("connectivityNode");
                            termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_8";
                            XmlAttribute termAttr2 = adFile.CreateAttribute("substationName");
                            termAttr2.Value = stationName;
                            XmlAttribute termAttr3 = adFile.CreateAttribute("voltageLevelName");
                            termAttr3.Value = voltageLevelName;
                            XmlAttribute termAttr4 = adFile.CreateAttribute("bayName");
                            termAttr4.Value = bayName;
                            XmlAttribute termAttr5 = adFile.CreateAttribute("cNodeName");
                            termAttr5.Value = "ConnectivityNode_8";
                            XmlAttribute termAttr6 = adFile.CreateAttribute("name");
                            termAttr6.Value = "T_ConnectivityNode_8";
                            newElem.Attributes.Append(termAttr1);
                            newElem.Attributes.Append(termAttr2);
                            newElem.Attributes.Append(termAttr3);
                            newElem.Attributes.Append(termAttr4);
                            newElem.Attributes.Append(termAttr5);
                            newElem.Attributes.Append(termAttr6);
                            xn.AppendChild(newElem);

                            newElem = adFile.CreateElement("Terminal", xn.NamespaceURI);
                            termAttr1 = adFile.CreateAttribute("connectivityNode");
                            termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_9";
                            termAttr2 = adFile.CreateAttribute("substationName");
                            termAttr2.Value = stationName;
                            termAttr3 = adFile.CreateAttribute("voltageLevelName");
                            termAttr3.Value = voltageLevelName;
                            termAttr4 = adFile.CreateAttribute("bayName");
                            termAttr4.Value = bayName;
                            termAttr5 = adFile.CreateAttribute("cNodeName");
                            termAttr5.Value = "ConnectivityNode_9";
                            termAttr6 = adFile.CreateAttribute("name");
                            termAttr6.Value = "T_ConnectivityNode_9";
                            newElem.Attributes.Append(termAttr1);
                            newElem.Attributes.Append(termAttr2);
                            newElem.Attributes.Append(termAttr3);
                            newElem.Attributes.Append(termAttr4);
                            newElem.Attributes.Append(termAttr5);
                            newElem.Attributes.Append(termAttr6);
                            xn.AppendChild(newElem);
                        }
                        // Q2 sits one column step of 64 to the right of Q1 (52 + 64 = 116) and
                        // links ConnectivityNode_10 and ConnectivityNode_11.
                        if (String.Compare(xn.Attributes["name"].Value, "Q2", StringComparison.InvariantCulture) == 0)
                        {
                            XmlAttribute newAttr = adFile.CreateAttribute("sxy:x", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr.Value = "116";
                            XmlAttribute newAttr2 = adFile.CreateAttribute("sxy:y", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr2.Value = "84";
                            xn.Attributes.Append(newAttr);
                            xn.Attributes.Append(newAttr2);

                            XmlElement newElem = adFile.CreateElement("Terminal", xn.NamespaceURI);
                            XmlAttribute termAttr1 = adFile.CreateAttribute("connectivityNode");
                            termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_10";
                            XmlAttribute termAttr2 = adFile.CreateAttribute("substationName");
                            termAttr2.Value = stationName;
                            XmlAttribute termAttr3 = adFile.CreateAttribute("voltageLevelName");
                            termAttr3.Value = voltageLevelName;
                            XmlAttribute termAttr4 = adFile.CreateAttribute("bayName");
                            termAttr4.Value = bayName;
                            XmlAttribute termAttr5 = adFile.CreateAttribute("cNodeName");
                            termAttr5.Value = "ConnectivityNode_10";
                            XmlAttribute termAttr6 = adFile.CreateAttribute("name");
                            termAttr6.Value = "T_ConnectivityNode_10";
                            newElem.Attributes.Append(termAttr1);
                            newElem.Attributes.Append(termAttr2);
                            newElem.Attributes.Append(termAttr3);
                            newElem.Attributes.Append(termAttr4);
                            newElem.Attributes.Append(termAttr5);
                            newElem.Attributes.Append(termAttr6);
                            xn.AppendChild(newElem);

                            newElem = adFile.CreateElement("Terminal", xn.NamespaceURI);
                            termAttr1 = adFile.CreateAttribute("connectivityNode");
                            termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_11";
                            termAttr2 = adFile.CreateAttribute("substationName");
                            termAttr2.Value = stationName;
                            termAttr3 = adFile.CreateAttribute("voltageLevelName");
                            termAttr3.Value = voltageLevelName;
                            termAttr4 = adFile.CreateAttribute("bayName");
                            termAttr4.Value = bayName;
                            termAttr5 = adFile.CreateAttribute("cNodeName");
                            termAttr5.Value = "ConnectivityNode_11";
                            termAttr6 = adFile.CreateAttribute("name");
                            termAttr6.Value = "T_ConnectivityNode_11";
                            newElem.Attributes.Append(termAttr1);
                            newElem.Attributes.Append(termAttr2);
                            newElem.Attributes.Append(termAttr3);
                            newElem.Attributes.Append(termAttr4);
                            newElem.Attributes.Append(termAttr5);
                            newElem.Attributes.Append(termAttr6);
                            xn.AppendChild(newElem);
                        }
                        // Q3 sits one more step of 64 to the right (116 + 64 = 180), on the same
                        // row y 84, and links ConnectivityNode_12 and ConnectivityNode_13.
                        if (String.Compare(xn.Attributes["name"].Value, "Q3", StringComparison.InvariantCulture) == 0)
                        {
                            XmlAttribute newAttr = adFile.CreateAttribute("sxy:x", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr.Value = "180";
                            XmlAttribute newAttr2 = adFile.CreateAttribute("sxy:y", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr2.Value = "84";
                            xn.Attributes.Append(newAttr);
                            xn.Attributes.Append(newAttr2);

                            XmlElement newElem = adFile.CreateElement("Terminal", xn.NamespaceURI);
                            XmlAttribute termAttr1 = adFile.CreateAttribute("connectivityNode");
                            termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_12";
                            XmlAttribute termAttr2 = adFile.CreateAttribute("substationName");
                            termAttr2.Value = stationName;
                            XmlAttribute termAttr3 = adFile.CreateAttribute("voltageLevelName");
                            termAttr3.Value = voltageLevelName;
                            XmlAttribute termAttr4 = adFile.CreateAttribute("bayName");
                            termAttr4.Value = bayName;
                            XmlAttribute termAttr5 = adFile.CreateAttribute("cNodeName");
                            termAttr5.Value = "ConnectivityNode_12";
                            XmlAttribute termAttr6 = adFile.CreateAttribute("name");
                            termAttr6.Value = "T_ConnectivityNode_12";
                            newElem.Attributes.Append(termAttr1);
                            newElem.Attributes.Append(termAttr2);
                            newElem.Attributes.Append(termAttr3);
                            newElem.Attributes.Append(termAttr4);
                            newElem.Attributes.Append(termAttr5);
                            newElem.Attributes.Append(termAttr6);
                            xn.AppendChild(newElem);

                            newElem = adFile.CreateElement("Terminal", xn.NamespaceURI);
                            termAttr1 = adFile.CreateAttribute("connectivityNode");
                            termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_13";
                            termAttr2 = adFile.CreateAttribute("substationName");
                            termAttr2.Value = stationName;
                            termAttr3 = adFile.CreateAttribute("voltageLevelName");
                            termAttr3.Value = voltageLevelName;
                            termAttr4 = adFile.CreateAttribute("bayName");
                            termAttr4.Value = bayName;
                            termAttr5 = adFile.CreateAttribute("cNodeName");
                            termAttr5.Value = "ConnectivityNode_13";
                            termAttr6 = adFile.CreateAttribute("name");
                            termAttr6.Value = "T_ConnectivityNode_13";
                            newElem.Attributes.Append(termAttr1);
                            newElem.Attributes.Append(termAttr2);
                            newElem.Attributes.Append(termAttr3);
                            newElem.Attributes.Append(termAttr4);
                            newElem.Attributes.Append(termAttr5);
                            newElem.Attributes.Append(termAttr6);
                            xn.AppendChild(newElem);
                        }


                        // Q9 sits at (116,212) between grounded and ConnectivityNode_7. Its second
                        // Terminal carries a Private "DRAVEVIO SLD" line with a via point at
                        // (116,180), so the drawn line bends at the height of node 7.
                        if (String.Compare(xn.Attributes["name"].Value, "Q9", StringComparison.InvariantCulture) == 0)
                        {
                            XmlAttribute newAttr = adFile.CreateAttribute("sxy:x", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr.Value = "116";
                            XmlAttribute newAttr2 = adFile.CreateAttribute("sxy:y", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr2.Value = "212";
                            xn.Attributes.Append(newAttr);
                            xn.Attributes.Append(newAttr2);

                            // The first Terminal points at the grounded node instead of a numbered
                            // one; its path has the same station/voltage level/bay form.
                            XmlElement newElem = adFile.CreateElement("Terminal", xn.NamespaceURI);
                            XmlAttribute termAttr1 = adFile.CreateAttribute("connectivityNode");
                            termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/grounded";
                            XmlAttribute termAttr2 = adFile.CreateAttribute("substationName");
                            termAttr2.Value = stationName;
                            XmlAttribute termAttr3 = adFile.CreateAttribute("voltageLevelName");
                            termAttr3.Value = voltageLevelName;
                            XmlAttribute termAttr4 = adFile.CreateAttribute("bayName");
                            termAttr4.Value = bayName;
                            XmlAttribute termAttr5 = adFile.CreateAttribute("cNodeName");
                            termAttr5.Value = "grounded";
                            XmlAttribute termAttr6 = adFile.CreateAttribute("name");
                            termAttr6.Value = "T_grounded";
                            newElem.Attributes.Append(termAttr1);
                            newElem.Attributes.Append(termAttr2);
                            newElem.Attributes.Append(termAttr3);
                            newElem.Attributes.Append(termAttr4);
                            newElem.Attributes.Append(termAttr5);
                            newElem.Attributes.Append(termAttr6);
                            xn.AppendChild(newElem);

                            newElem = adFile.CreateElement("Terminal", xn.NamespaceURI);
                            termAttr1 = adFile.CreateAttribute("connectivityNode");
                            termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_7";
                            termAttr2 = adFile.CreateAttribute("substationName");
                            termAttr2.Value = stationName;
                            termAttr3 = adFile.CreateAttribute("voltageLevelName");
                            termAttr3.Value = voltageLevelName;
                            termAttr4 = adFile.CreateAttribute("bayName");
                            termAttr4.Value = bayName;
                            termAttr5 = adFile.CreateAttribute("cNodeName");
                            termAttr5.Value = "ConnectivityNode_7";
                            termAttr6 = adFile.CreateAttribute("name");
                            termAttr6.Value = "T_ConnectivityNode_7";
                            newElem.Attributes.Append(termAttr1);
                            newElem.Attributes.Append(termAttr2);
                            newElem.Attributes.Append(termAttr3);
                            newElem.Attributes.Append(termAttr4);
                            newElem.Attributes.Append(termAttr5);
                            newElem.Attributes.Append(termAttr6);

                            // The Private is attached only to the ConnectivityNode_7 Terminal. Its
                            // esld:Line and esld:Via elements are created in ESLD_NAMESPACE, while
                            // the Via's x and y are plain unprefixed attributes.
                            XmlElement privElem = adFile.CreateElement("Private", xn.NamespaceURI);
                            XmlAttribute termAttr11 = adFile.CreateAttribute("type");
                            termAttr11.Value = "DRAVEVIO SLD";
                            privElem.Attributes.Append(termAttr11);

                            XmlElement lineElem = adFile.CreateElement("esld:Line", ESLD_NAMESPACE);
                            XmlElement viaElem = adFile.CreateElement("esld:Via", ESLD_NAMESPACE);
                            XmlAttribute termAttr12 = adFile.CreateAttribute("x");
                            termAttr12.Value = "116";
                            XmlAttribute termAttr13 = adFile.CreateAttribute("y");
                            termAttr13.Value = "180";
                            viaElem.Attributes.Append(termAttr12);
                            viaElem.Attributes.Append(termAttr13);
                            lineElem.AppendChild(viaElem);

                            privElem.AppendChild(lineElem);
                            newElem.AppendChild(privElem);
                            xn.AppendChild(newElem);
                        }
                        // An existing equipment named Out sets outFound, so the default feeder
                        // below is not added a second time.
                        if (String.Compare(xn.Attributes["name"].Value, "Out", StringComparison.InvariantCulture) == 0)
                        {
                            outFound = true;
                        }
                    }

                    //Now add each element

                    if (!outFound)
                    {
                        // When no Out exists, an IFL feeder named Out is created at (52,308) with
                        // esld:feederType outFeeder and esld:powerSourcePriority 2. It is
                        // connected by one Terminal to ConnectivityNode_7 and appended after the
                        // existing Bay children, and the Append order fixes the attribute order in
                        // the saved file.
                        XmlElement newElem = adFile.CreateElement("ConductingEquipment", bayNode.NamespaceURI);
                        XmlAttribute newAttr2 = adFile.CreateAttribute("sxy:x", "http://www.iec.ch/61850/2003/SCLcoordinates");
                        newAttr2.Value = "52";
                        XmlAttribute newAttr3 = adFile.CreateAttribute("sxy:y", "http://www.iec.ch/61850/2003/SCLcoordinates");
                        newAttr3.Value = "308";
                        XmlAttribute newAttr4 = adFile.CreateAttribute("esld:feederType", "http://www.dravevio.com/61850/2006/SCL_SLD");
                        newAttr4.Value = "outFeeder";
                        XmlAttribute newAttr5 = adFile.CreateAttribute("esld:powerSourcePriority", "http://www.dravevio.com/61850/2006/SCL_SLD");
                        newAttr5.Value = "2";
                        XmlAttribute newAttr6 = adFile.CreateAttribute("name");
                        newAttr6.Value = "Out";
                        XmlAttribute newAttr7 = adFile.CreateAttribute("type");
                        newAttr7.Value = "IFL";
                        newElem.Attributes.Append(newAttr7);
                        newElem.Attributes.Append(newAttr6);
                        newElem.Attributes.Append(newAttr4);
                        newElem.Attributes.Append(newAttr5);
                        newElem.Attributes.Append(newAttr2);
                        newElem.Attributes.Append(newAttr3);

                        XmlElement termElem = adFile.CreateElement("Terminal", bayNode.NamespaceURI);
                        XmlAttribute termAttr1 = adFile.CreateAttribute("connectivityNode");
                        termAttr1.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_7";
                        XmlAttribute termAttr2 = adFile.CreateAttribute("substationName");
                        termAttr2.Value = stationName;
                        XmlAttribute termAttr3 = adFile.CreateAttribute("voltageLevelName");
                        termAttr3.Value = voltageLevelName;
                        XmlAttribute termAttr4 = adFile.CreateAttribute("bayName");
                        termAttr4.Value = bayName;
                        XmlAttribute termAttr5 = adFile.CreateAttribute("cNodeName");
                        termAttr5.Value = "ConnectivityNode_7";
                        XmlAttribute termAttr6 = adFile.CreateAttribute("name");
                        termAttr6.Value = "T_ConnectivityNode_7";
                        termElem.Attributes.Append(termAttr1);
                        termElem.Attributes.Append(termAttr2);
                        termElem.Attributes.Append(termAttr3);
                        termElem.Attributes.Append(termAttr4);
                        termElem.Attributes.Append(termAttr5);
                        termElem.Attributes.Append(termAttr6);
                        newElem.AppendChild(termElem);

                        bayNode.AppendChild(newElem);
                    }
                    // ConnectivityNode_7 at (52,180) and ConnectivityNode_8 at (52,116) are
                    // created only when the Bay walk did not record them. Their pathName uses the
                    // same station/voltage level/bay form as the Terminal connectivityNode values
                    // above.
                    if (!cnode7Found)
                    {
                        XmlElement newElem = adFile.CreateElement("ConnectivityNode", bayNode.NamespaceURI);
                        XmlAttribute newAttr2 = adFile.CreateAttribute("sxy:x", "http://www.iec.ch/61850/2003/SCLcoordinates");
                        newAttr2.Value = "52";
                        XmlAttribute newAttr3 = adFile.CreateAttribute("sxy:y", "http://www.iec.ch/61850/2003/SCLcoordinates");
                        newAttr3.Value = "180";
                        XmlAttribute newAttr6 = adFile.CreateAttribute("name");
                        newAttr6.Value = "ConnectivityNode_7";
                        XmlAttribute newAttr7 = adFile.CreateAttribute("pathName");
                        newAttr7.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_7";
                        newElem.Attributes.Append(newAttr2);
                        newElem.Attributes.Append(newAttr3);
                        newElem.Attributes.Append(newAttr6);
                        newElem.Attributes.Append(newAttr7);
                        bayNode.AppendChild(newElem);
                    }
                    if (!cnode8Found)
                    {
                        XmlElement newElem = adFile.CreateElement("ConnectivityNode", bayNode.NamespaceURI);
                        XmlAttribute newAttr2 = adFile.CreateAttribute("sxy:x", "http://www.iec.ch/61850/2003/SCLcoordinates");
                        newAttr2.Value = "52";
                        XmlAttribute newAttr3 = adFile.CreateAttribute("sxy:y", "http://www.iec.ch/61850/2003/SCLcoordinates");
                        newAttr3.Value = "116";
                        XmlAttribute newAttr6 = adFile.CreateAttribute("name");
                        newAttr6.Value = "ConnectivityNode_8";
                        XmlAttribute newAttr7 = adFile.CreateAttribute("pathName");
                        newAttr7.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/ConnectivityNode_8";
                        newElem.Attributes.Append(newAttr2);
                        newElem.Attributes.Append(newAttr3);
                        newElem.Attributes.Append(newAttr6);
                        newElem.Attributes.Append(newAttr7);
                        bayNode.AppendChild(newElem);
                    }

                    // The grounded node at (116,308) is added only when a kept LNode had prefix
                    // ESS and no grounded node was found; its pathName matches the path written
                    // into Q9's first Terminal.
                    if (hasEss)
                    {
                        if (!gndNodeFound)
                        {
                            XmlElement newElem = adFile.CreateElement("ConnectivityNode", bayNode.NamespaceURI);
                            XmlAttribute newAttr2 = adFile.CreateAttribute("sxy:x", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr2.Value = "116";
                            XmlAttribute newAttr3 = adFile.CreateAttribute("sxy:y", "http://www.iec.ch/61850/2003/SCLcoordinates");
                            newAttr3.Value = "308";
                            XmlAttribute newAttr6 = adFile.CreateAttribute("name");
                            newAttr6.Value = "grounded";
                            XmlAttribute newAttr7 = adFile.CreateAttribute("pathName");
                            newAttr7.Value = stationName + "/" + voltageLevelName + "/" + bayName + "/grounded";
                            newElem.Attributes.Append(newAttr2);
                            newElem.Attributes.Append(newAttr3);
                            newElem.Attributes.Append(newAttr6);
                            newElem.Attributes.Append(newAttr7);
                            bayNode.AppendChild(newElem);

                        }
                    }
                }

                #endregion


            }
            catch (Exception ex)
            {
                // A failure ends the SLD stage where it happened; anything already appended stays
                // in the document and is saved.
                PCMToolMessage pm = new PCMToolMessage("Adding SLD things failed. " + ex.Message, Category.Error);
            }


            #region HMI
            // The HMI stage is skipped for product ID COM600, compared without regard to case, and
            // for files from the composition update tool.
            if (String.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                try
                {
                    if (IsFromCompositionUpdateTool(nso))
                    {


                    }
                    else
                    {

                        // The first matching Private is renamed by appending XXX to its type
                        // rather than removed, so it no longer matches its original type. The
                        // query runs twice, and only the first match is changed.
                        if (XMLHandler.GetXPathNodes(adFile, "/SCL/IED/Private[@type = 'DRAVEVIO_CommonSA_FunctionListDescriptions']") != null) XMLHandler.GetXPathNodes(adFile, "/SCL/IED/Private[@type = 'DRAVEVIO_CommonSA_FunctionListDescriptions']")[0].Attributes["type"].Value = "DRAVEVIO_CommonSA_FunctionListDescriptionsXXX";
                    }
                }
                catch (Exception ex)
                {
                    PCMToolMessage pm = new PCMToolMessage("Could not remove FunctionListDescriptions. " + ex.Message, Category.Error);
                }
            }
            #endregion

            #region tACTblocks

            // Among the children of each tACT Private, those whose FD attribute contains a dot are
            // dropped unless FD equals a block name exactly (List.Contains, case-sensitive). FD
            // values without a dot, and children without FD, are kept.
            xmlPath = "/SCL/IED/Private[@type = 'tACT']";
            // The shared scratch list is cleared so that nodes from earlier use are not removed
            // here.
            toBeRemovedNodes.Clear();
            string fullName = "";
            try
            {
                foreach (XmlNode xn in XMLHandler.GetXPathNodes(adFile, xmlPath))
                {
                    foreach (XmlNode xn1 in xn.ChildNodes)
                    {
                        if (xn1.Attributes["FD"] != null)
                        {
                            fullName = xn1.Attributes["FD"].Value;
                            if (fullName.Contains("."))
                            {
                                if (!blockNames.Contains(fullName))
                                {
                                    toBeRemovedNodes.Add(xn1);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                PCMToolMessage pm = new PCMToolMessage("Invalid XML 1. " + e1.Message, Category.Error);
            }
            try
            {
                foreach (XmlNode xn in toBeRemovedNodes)
                {
                    // Each collected node is detached from the first tACT Private the query
                    // returns.
                    XMLHandler.GetXPathNodes(adFile, xmlPath)[0].RemoveChild(xn);
                }
            }
            catch (Exception ex)
            {
                PCMToolMessage pm = new PCMToolMessage("Could not remove tACT functions. " + ex.Message, Category.Error);
            }
            // Every tACT:LOGIC element under a tACT Private is removed, whatever the block names
            // are. The nodes are collected first and then detached, so the query result is not
            // changed while it is being walked.
            xmlPath = "/SCL/IED/Private[@type = 'tACT']/tACT:LOGIC";
            toBeRemovedNodes.Clear();
            try
            {
                foreach (XmlNode xn in XMLHandler.GetXPathNodes(adFile, xmlPath)) toBeRemovedNodes.Add(xn);
                foreach (XmlNode xn in toBeRemovedNodes) xn.ParentNode.RemoveChild(xn);
            }
            catch (Exception ex)
            {
                PCMToolMessage pm = new PCMToolMessage("Could not remove tACT logics. " + ex.Message, Category.Error);
            }
            #endregion

            #region LNs
            // Each LDevice child with a prefix attribute gets a full name: the LDevice inst, a
            // dot, then prefix, lnClass and inst joined together, the same shape as the block
            // names. Example: inst "CTRL" with prefix "Q0", lnClass "XCBR", inst "1" gives
            // "CTRL.Q0XCBR1", and the node is kept only if blockNames holds exactly that string.
            // Children without a prefix attribute are always kept, while an empty prefix still
            // counts as present.
            xmlPath = "/SCL/IED/AccessPoint/Server/LDevice/*";
            toBeRemovedNodes.Clear();
            try
            {
                foreach (XmlNode xn in XMLHandler.GetXPathNodes(adFile, xmlPath))
                {
                    fullName = "";
                    if (xn.Attributes != null && xn.Attributes["prefix"] != null)
                    {

                        // A missing inst or lnClass attribute throws into the catch and ends the
                        // collection; nodes gathered before that are still removed by the next
                        // block.
                        fullName = xn.ParentNode.Attributes["inst"].Value + "." + xn.Attributes["prefix"].Value + xn.Attributes["lnClass"].Value + xn.Attributes["inst"].Value;
                        if (!blockNames.Contains(fullName)) toBeRemovedNodes.Add(xn);
                    }
                }
            }
            catch (Exception e1)
            {
                PCMToolMessage pm = new PCMToolMessage("Invalid XML 2. " + e1.Message, Category.Error);
            }
            try
            {
                foreach (XmlNode xn in toBeRemovedNodes)
                {
                    xn.ParentNode.RemoveChild(xn);
                }
            }
            catch (Exception ex)
            {
                PCMToolMessage pm = new PCMToolMessage("Could not remove LNs from SCL model. " + ex.Message, Category.Error);
            }

            #region ED2
            // DataSet members are pruned only below version 1.2 and not for composition-update
            // files. Each member with a prefix attribute is named from its own ldInst, prefix,
            // lnClass and lnInst in the same form, and it is removed when that name is not in
            // blockNames.
            if (tempVersion < new Version(1, 2))
            {
                xmlPath = "/SCL/IED/AccessPoint/Server/LDevice/*/DataSet/*";
                toBeRemovedNodes.Clear();
                try
                {
                    if (!IsFromCompositionUpdateTool(nso))
                    {

                        foreach (XmlNode xn in XMLHandler.GetXPathNodes(adFile, xmlPath))
                        {
                            fullName = "";
                            if (xn.Attributes != null && xn.Attributes["prefix"] != null)
                            {

                                fullName = xn.Attributes["ldInst"].Value + "." + xn.Attributes["prefix"].Value + xn.Attributes["lnClass"].Value + xn.Attributes["lnInst"].Value;
                                if (!blockNames.Contains(fullName)) toBeRemovedNodes.Add(xn);
                            }
                        }
                    }
                }
                catch (Exception e1)
                {
                    PCMToolMessage pm = new PCMToolMessage("Invalid XML 3. " + e1.Message, Category.Error);
                }
                try
                {
                    // The composition check is repeated in both blocks, so for such files nothing
                    // is collected and nothing is removed.
                    if (!IsFromCompositionUpdateTool(nso))
                    {

                        foreach (XmlNode xn in toBeRemovedNodes)
                        {
                            xn.ParentNode.RemoveChild(xn);
                        }
                    }
                }
                catch (Exception ex)
                {
                    PCMToolMessage pm = new PCMToolMessage("Could not remove DataSets from SCL model. " + ex.Message, Category.Error);
                }
            }
            #endregion

            #endregion

            // batchID holds the IP address read from the navigator object; it stays empty for
            // COM600.
            string batchID = "";;

            //Get current IP address
            if (String.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                batchID = GetCurrentIPAddress(nso);

                // The address is written only when it is non-empty and is neither of the two fixed
                // addresses compared here; otherwise the file keeps the IP it already has.
                if (!String.IsNullOrEmpty(batchID) && (String.Compare(batchID, "127.0.0.1", StringComparison.InvariantCultureIgnoreCase) != 0) && (String.Compare(batchID, "192.168.0.254", StringComparison.InvariantCultureIgnoreCase) != 0))
                {
                    xmlPath = "/SCL/Communication/SubNetwork/ConnectedAP/Address/P[@type = 'IP']";
                    try
                    {
                        // Only the first P element of type IP under Communication is set; a
                        // missing element is reported and the method goes on.
                        XMLHandler.GetXPathNodes(adFile, xmlPath)[0].InnerText = batchID;
                    }
                    catch (Exception ex)
                    {
                        PCMToolMessage pm = new PCMToolMessage("Could not set the IP number to device AD file. " + ex.Message, Category.Error);
                    }
                }
            }

            // The output path is the input's directory, then the navigator object's GUID, an
            // underscore, the caption of its BAY ancestor and ".xml". Example: GUID g and bay
            // caption "Bay1" give "<dir>/g_Bay1.xml", and the input file itself is not written.
            newFileLocation = Path.Combine(Path.GetDirectoryName(fileLocation), nso.GuidValue.ToString() + "_" + GetParentNso(nso, DataStructureObjectType.BAY).Caption + ".xml");
            // Save replaces any file already at that path. This call and the name lookup above are
            // unguarded, so their errors go to the caller.
            adFile.Save(newFileLocation);
            // The method returns true whenever it returns normally; errors caught by the stages
            // above only produce messages and do not change the result.
            return true;

        }

    }

}
