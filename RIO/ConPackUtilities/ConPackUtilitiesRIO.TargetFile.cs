/*
 * Builds a per-IED SCL target file from a source SCL file. CreateTargetFile first resolves the
 * complete file that matches the order-code configuration and runs the subnetwork helpers on the
 * target path. It then loads the source and rewrites the Header toolID. Next it strips Substation,
 * DataTypeTemplates and tACT private data, drops AFL-prefixed short addresses, and keeps only the
 * ConnectedAPs and IEDs named SNTPServer_Primary, SNTPServer_Secondary or the SCLTechnicalKey,
 * with the keyed one placed first. SNTPClock IEDs are replaced from the complete file, logical
 * nodes are sorted by inst, the document is saved, and ChangeSCLTechnicalKey then renames the IED
 * in the saved file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Resources;
using System.Runtime.InteropServices;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {


        //Resource manager is used to get the strings from the resource file
        internal static ResourceManager localizationResourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities", typeof(ConPackUtilitiesRIO).Assembly);

        private void UpdateSNTPIEDSection(ref IPCMNavigatorStructureObject nso, ref XmlDocument xTargetDoc, ref string strCompleteFilePath)
        {
            /********************************************************************************************
                $Summary  : Function add the required SNTP IED sections if any from the complete file to the target output document
                $Parameter : IPCMNavigatorStructureObject nso - 1
                            XmlDocument xTargetDoc - 2
                            string strCompleteFilePath - 3
                $Returns  : void
                ********************************************************************************************/
            XmlDocument xComDoc = new XmlDocument();
            string strXPath = string.Empty;
            XmlNodeList xnodelEnabledServices = null;
            XmlNode xRefnode = null;
            try
            {
                // The first pass looks at every IED under the root; the loop below decides which
                // of them to drop.
                strXPath = @"/SCL/IED";
                xnodelEnabledServices = XMLHandler.GetXPathNodes(xTargetDoc, strXPath);

                foreach (XmlNode node in xnodelEnabledServices)
                {
                    // The parent of the first IED found becomes the insertion point for the
                    // imported clocks, so they land beside the remaining IEDs.
                    if (xRefnode == null) xRefnode = node.ParentNode;
                    // IEDs without a type attribute are left in place; only a type equal to
                    // SNTPClock, ignoring case, is removed.
                    if ((node.Name.Equals("IED", StringComparison.InvariantCultureIgnoreCase)) && (node.Attributes["type"] != null) && (node.Attributes["type"].Value.Equals("SNTPClock", StringComparison.InvariantCultureIgnoreCase)))
                        xRefnode.RemoveChild(node);
                }

                if (System.IO.File.Exists(strCompleteFilePath))
                {
                    xComDoc.Load(strCompleteFilePath);
                    // Unlike the removal pass, this XPath test matches the attribute value
                    // exactly, including case.
                    strXPath = @"/SCL/IED[@type='SNTPClock']";
                    xnodelEnabledServices = XMLHandler.GetXPathNodes(xComDoc, strXPath);

                    foreach (XmlNode xnod in xnodelEnabledServices)
                    {
                        // ImportNode with deep=true copies the whole subtree into the target's
                        // owner document. A node that belongs to xComDoc cannot be appended to
                        // another document directly.
                        xRefnode.AppendChild(xRefnode.OwnerDocument.ImportNode(xnod, true));
                    }
                }
                else
                {
                    // The bare exception only routes control to the catch below, which logs the
                    // reason a second time and rethrows.
                    new PCMToolMessage(localizationResourceManager.GetString("unableToLoadCompleteFile"), Category.Rise);
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(localizationResourceManager.GetString("unableToUpdateSNTPIEDSection") + ex.Message, Category.Rise);
                // A plain throw keeps the original exception and its stack for the caller.
                throw;
            }
            finally
            {
                xComDoc = null;
            }
        }

        /*Obtain complete file path based on configuration code*/
        private String GetCompleteFilePath(IPCMNavigatorStructureObject nso)
        {
            // Returns String.Empty when the data object has no OrderCode property. Otherwise it
            // returns the configuration's ConfigFile taken from the folder of the AD file, falling
            // back to the AD file path itself when that file does not exist. Example: if the AD
            // file is in folder D and the configuration names file F, the candidate is D\F.
            OptionSetConfiguration currentConfig = null;
            String completeFilePath = String.Empty;
            FileInfo adfi = null;
            FileInfo cidToUse = null;
            String orderCode = String.Empty;
            try
            {
                if (nso.Dso.HasProperty("OrderCode"))
                {
                    // OrderNumber is a member of the class, not a local, so each call replaces the
                    // instance other members of this partial class see.
                    OrderNumber = new OrderNumber();

                    // The three initialisation calls run before Set, so product types, their codes
                    // and the options are loaded before the order code is parsed against them.
                    OrderNumber.Init_ProductTypes(nso);
                    OrderNumber.Xml_ReadProductTypeCodes(nso);
                    OrderNumber.InitOptions();

                    orderCode = GetOrderCodePropertyValue(nso);
                    OrderNumber.Set(orderCode);
                    currentConfig = OrderNumber.GetConfiguration_of_OrderCode(nso, orderCode);
                    
                    // Only the directory of the AD file is used here; the file name comes from the
                    // configuration below.
                    completeFilePath = GetADFilePath(nso, false, false);
                    adfi = new FileInfo(completeFilePath);
                    cidToUse = new FileInfo(Path.Combine(adfi.DirectoryName, currentConfig.ConfigFile));

                    // Both branches log the configuration description, so the log shows which
                    // configuration was chosen even when its file is absent.
                    if (cidToUse.Exists)
                    {
                        completeFilePath = cidToUse.FullName;
                        new PCMToolMessage("Using file " + cidToUse.FullName, Category.Rise);
                        new PCMToolMessage("(" + currentConfig.Description + ")", Category.Rise);
                    }
                    else
                    {
                        new PCMToolMessage("Missing file " + cidToUse.FullName, Category.Rise);
                        new PCMToolMessage("(" + currentConfig.Description + ")", Category.Rise);
                        // The fallback calls GetADFilePath again with the same arguments rather
                        // than reusing the earlier value.
                        completeFilePath = GetADFilePath(nso, false, false);
                    }
                }

                // Without an OrderCode property this is still String.Empty, which later makes
                // UpdateSNTPIEDSection report a missing complete file.
                return completeFilePath;
            }
            catch
            {
                // Logs and rethrows, so a failing order-code lookup aborts CreateTargetFile before
                // any file is touched.
                new PCMToolMessage(localizationResourceManager.GetString("unableToReturnCompleteFilePath."), Category.Rise);
                throw;
            }
        }

        /// <summary>
        /// Method which creates the target file by removing the unnecessary lines from the source file.
        /// </summary>
        public bool CreateTargetFile(string sourceFilePath, string targetFilePath, IPCMNavigatorStructureObject nso, string primSNTPAddress, string secSNTPAddress, string gateAddress, string rearPortIP, string subnet)
        {
            // xRemoveList is reused by several steps below and is cleared before each one. Nodes
            // are queued while a node list is walked and removed only after the walk.
            XmlDocument xpcmDoc = new XmlDocument();
            List<XmlNode> xRemoveList = new List<XmlNode>();
            // The complete file is resolved before anything else. It feeds UpdateSubNetworkSection
            // and, later, UpdateSNTPIEDSection.
            String completeFilePath = GetCompleteFilePath(nso);

            String SCL_key = String.Empty;
            String IEDjunk = String.Empty;
            // An empty IED version is treated as 1.0. For example, "1.5" enables the FB-only tACT
            // pruning and skips the MinTime rewrite, while 1.0 does the opposite. A malformed
            // string makes Version.Parse throw out of this method.
            Version sclVersion = (!string.IsNullOrEmpty(GetIEDVersion(nso)) ? Version.Parse(GetIEDVersion(nso)) : new Version(1, 0));

            //get the name of the IED and desired IP address for this IED from CDS.
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
            {
                // SCL_key is the IED name used below to choose which ConnectedAP and IED survive
                // and which goes first; without the property it stays empty.
                SCL_key = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                try
                {
                    DRAVEVIO.PCM.Communication.PCMCommunicationWrapper CommObj = null;
                    try
                    {
                        if (CommObj == null)
                        {
                            CommObj = new DRAVEVIO.PCM.Communication.PCMCommunicationWrapper();
                        }
                    }
                    catch(Exception ex)
                    {
                        // If construction fails, CommObj stays null and the next call fails inside
                        // its own try, so both problems are only logged.
                        new PCMToolMessage(string.Format("CreateTargetFile : {0}", ex.Message), Category.Rise);
                    }
                    try
                    {
                        // IEDjunk holds the IED address that is later compared with ConnectedAP IP
                        // entries and passed to ChangeSCLTechnicalKey.
                        IEDjunk = CommObj.GetSelectedIPAddress(nso);
                    }
                    catch(Exception ex)
                    {
                        new PCMToolMessage(string.Format("Getting active IP address from communication wrapper failed. Message : {0}", ex.Message), Category.Rise);
                    }
                    
                    // When the wrapper gives no address, the IP property of the data object is
                    // used; if that is also missing, the address stays empty and only a message is
                    // logged.
                    if (string.IsNullOrEmpty(IEDjunk))
                    {
                        if (nso.Dso.HasProperty("IP"))
                            IEDjunk = (string)nso.Dso.GetPropertyValue("IP");
                        else
                        {
                            //error handling
                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Can't find IEDs IP address.", DRAVEVIO.PCM.Utility.Logging.Category.Rise);
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("CreateTargetFile : {0}", ex.Message), Category.Rise);
                }
            }

            // Add the required SubNetwork(s) from SARF-E to the configured IEDS and update the gateway address, subnetwork cidr address for cSMT

            AddSubNetworksFromIED(nso, targetFilePath);

            // Both subnetwork helpers are given the target path before the source document is
            // loaded; the final save writes the processed source to that same path.
            UpdateSubNetworkSection(ref nso, targetFilePath, ref completeFilePath);

            //Load the source file or original file.

            xpcmDoc.PreserveWhitespace = false;
            // With PreserveWhitespace false, whitespace-only text nodes are dropped on load.
            // Because of this, the HasChildNodes tests below see only elements and other markup.
            xpcmDoc.Load(sourceFilePath);

            string xpath = "/SCL/Header";
            try
            {
                XmlNode node_of_Interest = null;
                // Each Header gets an empty toolID if it lacks one. The last Header visited is the
                // one whose toolID is rewritten.
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                {
                    if (node.Attributes != null && node.Attributes["toolID"] != null && node.Attributes["toolID"].Value != null)
                    {
                        node_of_Interest = node;
                    }
                    else
                    {
                        node_of_Interest = node;
                        XmlAttribute addTID = xpcmDoc.CreateAttribute("toolID");
                        addTID.Value = "";
                        node_of_Interest.Attributes.Append(addTID);
                    }
                }
                if (node_of_Interest != null)
                {
                    string newToolID = "";
                    string nodeToolID = "";
                    nodeToolID = node_of_Interest.Attributes["toolID"].Value;

                    string[] tids;
                    char[] split_chars = new char[] { ';' };

                    string newPCMstring = "";
                    // The PCM entry has the form PCM_major_minor_build from the kernel product
                    // version.
                    newPCMstring = "PCM_" + nso.Kernel.ProductVersion.Major + "_" + nso.Kernel.ProductVersion.Minor + "_" + nso.Kernel.ProductBuildNumber;

                    string newCPstring = "";
                    if (nso.Dso.HasProperty("ConPackRevision") && nso.Dso.GetPropertyValue("ConPackRevision") != null)
                    {
                        // The ConnPack entry is ConnPack_revision, plus _build when ConPackBuild
                        // has a value.
                        newCPstring = "ConnPack_" + nso.Dso.GetPropertyValue("ConPackRevision").ToString();
                        if (nso.Dso.HasProperty("ConPackBuild") && nso.Dso.GetPropertyValue("ConPackBuild") != null)
                        {
                            newCPstring = newCPstring + "_" + nso.Dso.GetPropertyValue("ConPackBuild").ToString();
                        }
                    }
                    else
                        new PCMToolMessage("Could not find ConnPack version for " + nso.Caption, Category.Rise);
                

                    bool newPCMfound = false;
                    bool newCPfound = false;
                    // Entries starting with PCM_ or ConnPack_ are replaced in place and the others
                    // kept. Example: "PCM_2_6_100;ConnPack_1.0_5;X" with product 2.7 build 120 and
                    // ConPack 2.0 build 3 gives "PCM_2_7_120;ConnPack_2.0_3;X".
                    tids = nodeToolID.Split(split_chars);
                    for (int tidIndex = 0; tidIndex < tids.Length; tidIndex++)
                    {
                        if (tids[tidIndex].StartsWith("PCM_"))
                        {
                            tids[tidIndex] = newPCMstring;
                            newPCMfound = true;
                        }
                        else if (tids[tidIndex].StartsWith("ConnPack_"))
                        {
                            tids[tidIndex] = newCPstring;
                            newCPfound = true;
                        }
                    }
                    newToolID = string.Join(";", tids);
                    // Missing entries are prepended, ConnPack first and then PCM, so PCM ends up
                    // in front. Example: an empty toolID splits to one empty entry and becomes
                    // "PCM_2_7_120;ConnPack_2.0_3;".
                    if (!newCPfound && !string.IsNullOrEmpty(newCPstring))
                        newToolID = newCPstring + ";" + newToolID;
                    if (!newPCMfound && !string.IsNullOrEmpty(newPCMstring))
                        newToolID = newPCMstring + ";" + newToolID;
                    node_of_Interest.Attributes["toolID"].Value = newToolID;
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not change ToolID in XML. " + ex.Message, Category.Rise);
            }

            //Get the node
            xpath = @"/SCL/Substation";

            // Failures in this and the following clean-up steps are only logged, and processing
            // continues with the next step.
            try
            {
                //Get all the nodes with name as NodeName in XML doc.
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                {
                    //Remove the node.
                    node.ParentNode.RemoveChild(node);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not remove Substation section from XML. " + ex.Message, Category.Rise);
            }

            // Every DataTypeTemplates section under the root is dropped from the target.
            xpath = @"/SCL/DataTypeTemplates";
            try
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not remove DataTypeTemplates section from XML. " + ex.Message, Category.Rise);
            }


            try
            {
                // From SCL 1.5 on, only tACT:FB children of tACT-typed Private elements are
                // removed and the Private element stays. Older versions remove each IED Private
                // whose type contains "tACT".
                if (sclVersion >= new Version(1, 5))
                {
                    xpath = @"/SCL/IED/Private[@type='tACT']";
                    // Children are collected first and removed afterwards, so the ChildNodes lists
                    // are not changed while they are being enumerated.
                    xRemoveList.Clear();
                    foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                    {
                        foreach (XmlNode nodeFB in node.ChildNodes)
                        {
                            // The comparison uses the qualified name, so the prefix must be
                            // exactly tACT.
                            if (nodeFB.Name.Equals("tACT:FB"))
                                xRemoveList.Add(nodeFB);
                        }
                    }
                    foreach (XmlNode node in xRemoveList)
                        node.ParentNode.RemoveChild(node);
                }
                else
                {
                    xpath = @"/SCL/IED/Private";
                    foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                    {
                        // A Private element without a type attribute raises an exception here,
                        // which ends this step through the catch below.
                        if (node.Attributes["type"].Value.Contains("tACT"))
                            node.ParentNode.RemoveChild(node);
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not remove Private tACT section from XML. " + ex.Message, Category.Rise);
            }

            // Remove unused LNs from DO Health
            bool ok_to_remove = true;
            // Selects the Health DOI of every logical node in every LDevice.
            xpath = @"/SCL/IED/AccessPoint/Server/LDevice/*/DOI[@name = 'Health']";
            try
            {
                string[] healthAddrs;
                var splitter = new[] { ';' };
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                {
                    // A Health DOI is cleared when none of its children's sAddr values has a
                    // non-empty entry outside the AFL prefix. Example: "AFL1;AFL2" allows
                    // clearing, while "AFL1;X3" keeps the DOI; a DOI with no sAddr at all is also
                    // cleared.
                    ok_to_remove = true;
                    foreach (XmlNode srcNode in node.ChildNodes)
                    {
                        if (srcNode.Attributes != null && srcNode.Attributes.Count > 0 && srcNode.Attributes["sAddr"] != null)
                        {
                            healthAddrs = srcNode.Attributes["sAddr"].Value.Split(splitter);
                            if (healthAddrs.Length > 0)
                            {
                                foreach (string healthAddr in healthAddrs)
                                {
                                    if (healthAddr.Length > 0 && !healthAddr.StartsWith("AFL"))
                                    {
                                        ok_to_remove = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!ok_to_remove)
                        {
                            break;
                        }
                    }
                    if (ok_to_remove)
                    {
                        // clear the Health DOI, keeping only its name attribute
                        var att = (XmlAttribute)node.Attributes["name"].Clone();
                        // RemoveAll drops attributes as well as children, which is why the name
                        // attribute is cloned first and appended back.
                        node.RemoveAll();
                        node.Attributes.Append(att);
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not remove Healths from XML. " + ex.Message, Category.Rise);
            }

            // Remove sAddrs which are not GOOSE ones
            xpath = @"/SCL/IED/AccessPoint/Server/LDevice/*/DOI//DAI/@sAddr";
            try
            {
                string newAddrs = "";
                string[] addrs;
                char[] splitter = new char[]{';'};
                xRemoveList.Clear();
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                {
                    newAddrs = "";
                    // Keeps only the non-empty entries not starting with AFL, in their original
                    // order. Example: "AFL1;;G2;AFL3;G4" becomes "G2;G4".
                    addrs = node.Value.Split(splitter);
                    
                    if (addrs.Length > 0 )
                    {
                        foreach (string addr in addrs)
                        {
                            if (addr.Length > 0 && !addr.StartsWith("AFL"))
                            {
                                if (string.IsNullOrEmpty(newAddrs))
                                    newAddrs = addr;
                                else
                                    newAddrs = newAddrs + ";" + addr;
                            }
                        }
                        node.Value = newAddrs;
                    }

                    //Also remove nodes with no sAddr and child nodes
                    if (string.IsNullOrEmpty(newAddrs) && !((XmlAttribute)node).OwnerElement.HasChildNodes)
                    {
                        xRemoveList.Add(node);
                    }
                    if (string.IsNullOrEmpty(newAddrs) && ((XmlAttribute)node).OwnerElement.HasChildNodes)
                    {
                        ((XmlAttribute)node).OwnerElement.RemoveAttribute(node.Name);
                    }
                }
                
                // Removal happens after the walk so the attribute node list is not changed while
                // it is enumerated. Each queued attribute removes its owner element from that
                // element's parent.
                foreach (XmlNode node in xRemoveList)
                {
                    ((XmlAttribute)node).OwnerElement.ParentNode.RemoveChild(((XmlAttribute)node).OwnerElement);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not prune sAddrs. " + ex.Message, Category.Rise);
            }

            //Remove all the Comments from the XML.
            try
            {
                // Comments are removed before the empty-subnetwork check, so a SubNetwork holding
                // only a comment counts as empty there.
                XMLHandler.RemoveComments(ref xpcmDoc);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not remove comments from XML. " + ex.Message, Category.Rise);
            }
            //******** Always do the following actions at the last********

            //Remove SubNetwork(s) which does not have any connected AP(s)
            xpath = @"/SCL/Communication/SubNetwork[@type = '8-MMS']";
            try
            {
                xRemoveList.Clear();
                // An 8-MMS SubNetwork with no child nodes left has no connected access point and
                // is removed.
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                {
                    if(!node.HasChildNodes)
                    {
                        xRemoveList.Add(node);
                    }
                }
                foreach (XmlNode node in xRemoveList)
                {
                    node.ParentNode.RemoveChild(node);
                }

            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not remove useless stub IEDs from XML. " + ex.Message, Category.Rise);
            }

            //Move the IED which has matching iedName of SCLTechnicalKey(in CDS) to the top of the target file.
            //This is a temporary fix, since using iedName in the project leading to other issues.
            //And at the end of the all the operations, update the SNTP IED name based on user input.

            //Get the connectedAP node of the respected iedName.
            xpath = @"/SCL/Communication/SubNetwork[@type = '8-MMS']/ConnectedAP";
            XmlNode refNode = null;

            List<XmlNode> attachedIEDNode = new List<XmlNode>();

            try
            {
                xRemoveList.Clear();
                bool isOK_to_remove = false;
                // Only ConnectedAPs named SNTPServer_Primary, SNTPServer_Secondary or SCL_key that
                // have an IP-typed entry under their first child are kept. All others are queued
                // for removal, and SA-typed entries of kept candidates are queued as well. A
                // missing iedName attribute throws and aborts the method through the outer catch.
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                {
                    isOK_to_remove = false;
                    //make sure node has a child node first
                    if (node.FirstChild != null)
                    {
                        if ((string.Compare(node.Attributes["iedName"].Value, "SNTPServer_Primary", StringComparison.InvariantCultureIgnoreCase) == 0) ||
                            (string.Compare(node.Attributes["iedName"].Value, "SNTPServer_Secondary", StringComparison.InvariantCultureIgnoreCase)) == 0 ||
                            string.Compare(node.Attributes["iedName"].Value, SCL_key, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            foreach (XmlNode src in node.FirstChild.ChildNodes)
                            {
                                if (src.Attributes != null && src.Attributes["type"] != null)
                                {
                                    if (string.Compare(src.Attributes["type"].Value, "SA", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        xRemoveList.Add(src);
                                    }
                                    else if (string.Compare(src.Attributes["type"].Value, "IP", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        if ((string.Compare(CleanIPAddressLeadingZeros(src.InnerXml), CleanIPAddressLeadingZeros(IEDjunk), StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                            string.Compare(IEDjunk, "192.168.2.10", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                            string.Compare(CleanIPAddressLeadingZeros(rearPortIP), CleanIPAddressLeadingZeros(IEDjunk), StringComparison.InvariantCultureIgnoreCase) == 0)
                                            && string.Compare(node.Attributes["iedName"].Value, SCL_key, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            refNode = node;
                                        }
                                        isOK_to_remove = true;
                                        attachedIEDNode.Add(node);
                                    }
                                }
                            }
                        }
                    }
                    if (!isOK_to_remove)
                        xRemoveList.Add(node);
                }

                foreach (XmlNode node in xRemoveList)
                {
                    node.ParentNode.RemoveChild(node);
                }

                XmlNode firstNode = null;
                int firstNodeCount = 0;
                // The first kept AP named SCL_key takes the place of the first ConnectedAP in the
                // document, and every other ConnectedAP is detached. The kept ones are then
                // re-appended after it under that same SubNetwork. ReplaceChild moves firstNode
                // out of its old position.
                foreach (XmlNode node in attachedIEDNode)
                {
                    if (string.Compare(node.Attributes["iedName"].Value, SCL_key, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        firstNode = node;
                        foreach (XmlNode nodeToo in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                        {
                            if (firstNodeCount == 0)
                                nodeToo.ParentNode.ReplaceChild(firstNode, nodeToo);
                            else
                            {
                                if (firstNode != nodeToo)
                                    nodeToo.ParentNode.RemoveChild(nodeToo);
                            }
                            firstNodeCount++;
                        }
                        break;
                    }
                }
                attachedIEDNode.Remove(firstNode);

                // If SNTPServer_Secondary is first among the remaining APs, it is moved to the end
                // so Primary comes before it. Example: [Secondary, Primary] becomes [Primary,
                // Secondary]. The break is needed because changing a List during foreach throws on
                // the next step.
                foreach (XmlNode nodeNew in attachedIEDNode)
                {
                    if (string.Compare(nodeNew.Attributes["iedName"].Value, "SNTPServer_Secondary", StringComparison.InvariantCultureIgnoreCase) == 0 &&
                        attachedIEDNode.IndexOf(nodeNew) == 0)
                    {
                        attachedIEDNode.Remove(nodeNew);
                        attachedIEDNode.Add(nodeNew);
                        break;
                    }
                }
                foreach (XmlNode nodeNew in attachedIEDNode)
                {
                    // AppendChild on a node already in the tree moves it, so no duplicate is
                    // created.
                    firstNode.ParentNode.AppendChild(nodeNew);
                }

                //set the GSE MinTime/MaxTime units to milliseconds
                try
                {
                    // For the matched access point, every GSE MinTime and MaxTime gets unit s and
                    // multiplier m, which makes the values milliseconds. A missing multiplier
                    // attribute is added, while a missing unit is not.
                    if (refNode != null)
                    {
                        XmlNode grandParent;
                        foreach (XmlNode refChild in refNode.ChildNodes)
                        {
                            if (string.Compare(refChild.LocalName, "GSE", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                foreach (XmlNode grandChild in refChild.ChildNodes)
                                {
                                    if (string.Compare(grandChild.LocalName, "MinTime", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        bool updatedUnit = false;

                                        foreach (XmlAttribute attribute in grandChild.Attributes)
                                        {
                                            if (string.Compare(attribute.LocalName, "unit", StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                attribute.Value = "s";
                                            }
                                            else if (string.Compare(attribute.LocalName, "multiplier", StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                attribute.Value = "m";
                                                updatedUnit = true;
                                            }
                                        }
                                        // For SCL versions below 1.2, the MinTime text is also
                                        // replaced with 4.
                                        if (sclVersion < new Version(1, 2))
                                            grandChild.InnerXml = "4";

                                        if (!updatedUnit)
                                        {
                                            XmlAttribute unitAttr = xpcmDoc.CreateAttribute("multiplier");
                                            unitAttr.Value = "m";
                                            grandChild.Attributes.Append(unitAttr);
                                        }
                                    }
                                    else if (string.Compare(grandChild.LocalName, "MaxTime", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        bool updatedUnit = false;

                                        foreach (XmlAttribute attribute in grandChild.Attributes)
                                        {
                                            if (string.Compare(attribute.LocalName, "unit", StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                attribute.Value = "s";
                                            }
                                            else if (string.Compare(attribute.LocalName, "multiplier", StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                attribute.Value = "m";
                                                updatedUnit = true;
                                            }
                                        }
                                        if (!updatedUnit)
                                        {
                                            XmlAttribute unitAttr = xpcmDoc.CreateAttribute("multiplier");
                                            unitAttr.Value = "m";
                                            grandChild.Attributes.Append(unitAttr);
                                        }
                                    }
                                }
                            }
                        }
                        //also move the refNode at first line of ConnectedAP
                        grandParent = refNode.ParentNode;
                        refNode.ParentNode.RemoveChild(refNode);
                        grandParent.PrependChild(refNode);
                        //and move its SubNetwork to the top of the Communication section
                        grandParent = refNode.ParentNode.ParentNode;
                        refNode.ParentNode.ParentNode.RemoveChild(refNode.ParentNode);
                        grandParent.PrependChild(refNode.ParentNode);
                    }
                    else
                    {
                        // Without a matching access point the method fails. The exception is
                        // rethrown with the same message and then logged and wrapped again by the
                        // outer catch.
                        throw new Exception(string.Format("{0}", Dyn_ConPackUtilities.FailedFindingIEDFromSCL));
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }

                //Update the SNTPClock IED section from Complete.CID
                UpdateSNTPIEDSection(ref nso, ref xpcmDoc, ref completeFilePath);

                xpath = @"/SCL/IED";
                refNode = null;
                xRemoveList.Clear();
                isOK_to_remove = false;
                attachedIEDNode.Clear();
                firstNodeCount = 0;
                // An IED named SNTPServer_Primary, SNTPServer_Secondary or SCL_key is kept once an
                // AccessPoint child is found, and every other IED is removed. As with
                // ConnectedAPs, a missing name attribute throws.
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                {
                    isOK_to_remove = false;
                    if (node.Attributes != null)
                    {
                        if ((string.Compare(node.Attributes["name"].Value, "SNTPServer_Primary", StringComparison.InvariantCultureIgnoreCase) == 0) ||
                            (string.Compare(node.Attributes["name"].Value, "SNTPServer_Secondary", StringComparison.InvariantCultureIgnoreCase)) == 0 ||
                            string.Compare(node.Attributes["name"].Value, SCL_key, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            foreach (XmlNode src in node.ChildNodes)
                            {
                                if (string.Compare(src.LocalName, "AccessPoint", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    //type is not always there but we still need to keep the node as the old conpack also has it
                                    if (node.Attributes != null && node.Attributes["name"] != null)
                                    {
                                        isOK_to_remove = true;
                                        attachedIEDNode.Add(node);
                                        break;
                                    }
                                    else if (src.ChildNodes.Count > 0 && src.ChildNodes[0].ChildNodes.Count > 0)
                                    {
                                        if (node.Attributes != null && node.Attributes["name"] != null &&
                                            string.Compare(node.Attributes["name"].Value, SCL_key, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            refNode = src.ParentNode;
                                            isOK_to_remove = true;
                                            attachedIEDNode.Add(node);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (!isOK_to_remove)
                        xRemoveList.Add(node);
                }

                foreach (XmlNode node in xRemoveList)
                {
                    node.ParentNode.RemoveChild(node);
                }

                // The same gathering as for ConnectedAPs is applied: the SCL_key IED takes the
                // position of the first IED, the other IEDs are detached, and the rest of the kept
                // ones are appended after it under the root.
                foreach (XmlNode node in attachedIEDNode)
                {
                    if (string.Compare(node.Attributes["name"].Value, SCL_key, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        firstNode = node;
                        foreach (XmlNode nodeToo in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                        {
                            if (firstNodeCount == 0)
                                nodeToo.ParentNode.ReplaceChild(firstNode, nodeToo);
                            else
                            {
                                if (firstNode != nodeToo)
                                    nodeToo.ParentNode.RemoveChild(nodeToo);
                            }
                            firstNodeCount++;
                        }
                        break;
                    }
                }
                attachedIEDNode.Remove(firstNode);

                foreach (XmlNode nodeNew in attachedIEDNode)
                {
                    firstNode.ParentNode.AppendChild(nodeNew);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Removing client references failed. " + ex.Message, Category.Rise);
                throw new Exception(ex.Message, ex);
            }

            //Move the refnode right after the Communication section.
            try
            {
                // Runs only when refNode was set during the IED filtering; that node is then moved
                // to directly follow the first Communication element.
                if (refNode != null)
                {
                    xpath = "/SCL/Communication";
                    XmlNode xRef = XMLHandler.GetXPathNodes(xpcmDoc, xpath)[0];
                    XmlNode parent = refNode.ParentNode;
                    refNode.ParentNode.RemoveChild(refNode);

                    parent.InsertAfter(refNode, xRef);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Moving IED as first IED node failed. " + ex.Message, Category.Rise);
                throw new Exception(ex.Message, ex);
            }

            //Sort the LDevices in each of the IED as per the lan instance ids.
            xRemoveList.Clear();
            attachedIEDNode.Clear();
            xpath = @"/SCL/IED/AccessPoint/Server/LDevice";
            int j = 0;
            int i = 0;
            List<int> refVals = new List<int>();
            XmlNode parentNode = null;
            Dictionary<XmlNode, XmlNode> lnParents = new Dictionary<XmlNode, XmlNode>();
            try
            {
                // Every logical node is mapped to its own LDevice in lnParents. LLN0 and LPHD go
                // first in document order, and the rest are queued with their inst parsed as an
                // integer; a missing or non-numeric inst throws.
                foreach (XmlNode src in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                {
                    // Each logical node's own LDevice is recorded, so the sorted nodes are
                    // appended back to the LDevice they came from.
                    parentNode = src;
                    foreach (XmlNode node in src.ChildNodes)
                    {
                        lnParents[node] = src;
                        if ((string.Compare(node.Attributes["lnClass"].Value, "LLN0", StringComparison.InvariantCultureIgnoreCase) == 0) ||
                            (string.Compare(node.Attributes["lnClass"].Value, "LPHD", StringComparison.InvariantCultureIgnoreCase) == 0))
                            attachedIEDNode.Add(node);
                        else
                        {
                            xRemoveList.Add(node);
                            refVals.Add(Int32.Parse(node.Attributes["inst"].Value));
                        }
                    }
                }

                // refVals holds the inst values of all LDevices together, sorted ascending.
                refVals.Sort();
                xpath = @"/SCL/IED/AccessPoint/Server/LDevice/*";
                XmlNode sNode = null;
                // For each sorted value, the queue is scanned from the start for the first node
                // with that inst, which is then moved to the output. Example: insts [3,1,2] become
                // nodes in the order 1,2,3. Because each scan restarts at 0, equal insts keep
                // document order.
                do
                {
                    sNode = xRemoveList[i++];
                    if (refVals[j] == Int32.Parse(sNode.Attributes["inst"].Value))
                    {
                        attachedIEDNode.Add(sNode);
                        xRemoveList.Remove(sNode);
                        i = 0;
                        j++;
                    }
                } while (j != refVals.Count);

                // Every LDevice child is detached, then re-appended to its own recorded LDevice.
                // Each LDevice ends up with LLN0/LPHD first and its other nodes in ascending inst
                // order.
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xpcmDoc, xpath))
                {
                    node.ParentNode.RemoveChild(node);
                }

                foreach (XmlNode node in attachedIEDNode)
                {
                    lnParents[node].AppendChild(node);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Sorting of LNs failed. " + ex.Message, Category.Rise);
                throw new Exception(ex.Message, ex);
            }

            //Clear the xRemoveList.

            xRemoveList.Clear();
            attachedIEDNode.Clear();

            // CleanDataSets runs on the finished in-memory document, just before it is written.
            CleanDataSets(nso, xpcmDoc);

            // With PreserveWhitespace true, Save does not add indentation. Because whitespace was
            // dropped on load, the file is written without it.
            xpcmDoc.PreserveWhitespace = true;
            xpcmDoc.Save(targetFilePath);

            // Change the IEDNames of the target to Selected IED names and update the desired IP address
            try
            {
                // DEFAULT_IED_NAME is used when the saved file cannot be read back or has no
                // ConnectedAP.
                string oldIEDName = DEFAULT_IED_NAME;
                try
                {
                    //this part of code reads the knoweed IEDName From .xml file 
                    oldIEDName = XMLHandler.GetXPathNodes(targetFilePath, "/SCL/Communication/SubNetwork/ConnectedAP")[0].Attributes["iedName"].Value;
                }
                catch(Exception ex)
                {
                    new PCMToolMessage("Could not get iedName from REF615.xml. " + ex.Message, Category.Rise);
                }
                // The first ConnectedAP in the saved file is the SCL_key access point moved to the
                // top earlier. Its iedName is the old name that ChangeSCLTechnicalKey replaces
                // along with the addresses.
                ChangeSCLTechnicalKey(targetFilePath, oldIEDName, SCL_key, IEDjunk, primSNTPAddress, secSNTPAddress, gateAddress, rearPortIP, subnet);
            }
            catch(Exception ex)
            {
                new PCMToolMessage("Could not change the IEDNames in target file. " + ex.Message, Category.Rise);
            }
            // Failures in renaming and in the logged-only steps still end in true. Only the access
            // point, IED, LN sorting and earlier uncaught steps make the method throw instead.
            return true;
        }
    }
}
