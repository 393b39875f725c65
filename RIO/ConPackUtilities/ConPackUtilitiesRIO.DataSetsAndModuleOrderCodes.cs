//---------------------------------------------------------------------------------------------------------------------
// Filename: ConPackUtilitiesRIO.cs
// Project Name : 650 HW ConPack Support
//---------------------------------------------------------------------------------------------------------------------

#region USINGS
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Data.EnumTypes;

using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
#endregion

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region public functions
        /// <summary>
		/// Splits the dataset in cid file
		/// </summary>
		/// <param name="nso"></param>
		/// <param name="blockNames"></param>
		/// <param name="fileLocation"></param>
        public void SplitDSsByModules(IPCMNavigatorStructureObject nso, String fileLocation, List<String> blockNames, String iedNameStr)
        {
            XmlDocument cidXml = null;
            String xPathQuery = string.Empty;
            // dsCount is shared by the binary, health and analog branches, and it is checked
            // before it is incremented. A new DataSet can therefore be created while it is 0
            // through 5, which allows at most six new DataSets in all, given out in the order the
            // DataSet nodes are visited. binaryDsCnt and analogDsCnt only number the names.
            int binaryDsCnt = 0, analogDsCnt = 0, dsCount = 0;
            // These lists hold the middle part of each block name, split by module kind. Their
            // order sets the order in which the per-module DataSets are created and named.
            List<string> DOMDSLst = new List<string>();
            List<XmlNode> otherLNsLst = new List<XmlNode>();
            List<string> dimLst = new List<string>();
            List<string> rtdLst = new List<string>();
            List<string> analog_aomLst = new List<string>();
            // others holds the prefix-less LNs of the DataSet being split. It is rebuilt for each
            // DataSet, so LNs never carry over from one original DataSet to another.
            List<XmlNode> others = null;
            // added gathers the matching child LNs before any are moved, so the ChildNodes list
            // being enumerated is not changed inside its own loop. It is cleared before each
            // module.
            List<XmlNode> added = new List<XmlNode>();
            List<XmlNode> tmpLst = new List<XmlNode>();

            try
            {
                // Sort the block names by module type
                foreach (String blk in blockNames)
                {
                    // Each block name must contain a dot, and only the part after the first dot is
                    // used. For example, "X.DIM_3" gives "DIM_3". A name without a dot throws
                    // here, and the catch reports it without saving.
                    String[] nameArray = blk.Split('.');
                    // The three checks are independent, so a name containing both DIM and RTD
                    // lands in both lists and is handled in two branches.
                    if (nameArray[1].Contains("DIM"))
                        dimLst.Add(nameArray[1].ToString());
                    if (nameArray[1].Contains("RTD"))
                        rtdLst.Add(nameArray[1].ToString());
                    // AOM and DOM modules share one list, and all of them are placed in the single
                    // HealthDS built below.
                    if (nameArray[1].Contains("AOM") || nameArray[1].Contains("DOM"))
                        analog_aomLst.Add(nameArray[1].ToString());
                }

                //Operate over actual IED cid file with DataSets
                cidXml = new XmlDocument();
                // The file is edited in memory and written back to the same path only at the end
                // of the try, so any failure leaves the file on disk as it was.
                cidXml.Load(fileLocation);

                //Get all the terminal nodes
                xPathQuery = "/SCL/IED[@name='" + iedNameStr + "']/AccessPoint/Server/LDevice/LN0/DataSet";
                // Only DataSets in LN0 of the IED whose name equals iedNameStr are split. A
                // DataSet whose name contains none of BinaryDS, HealthDS or AnalogDS is left in
                // place.
                foreach (XmlNode ds in XMLHandler.GetXPathNodes(cidXml, xPathQuery))
                {
                    // Binary
                    if (ds.Attributes["name"].Value.Contains("BinaryDS"))
                    {
                        others = new List<XmlNode>();

                        // Children with an empty prefix are the LNs that belong to no module.
                        // Every child must carry a prefix attribute, or the Value access throws
                        // and the whole split is abandoned.
                        foreach (XmlNode otherLns in ds.ChildNodes)
                        {
                            if (string.IsNullOrEmpty(otherLns.Attributes["prefix"].Value))
                            {
                                others.Add(otherLns);
                            }
                        }
                        XmlElement newLstElem = null;
                        String fbNumStr = string.Empty;
                        String LNPrefixStr = string.Empty;
                        foreach (string dimStr in dimLst)
                        {
                            fbNumStr = GetFbInstNo(dimStr).ToString();
                            LNPrefixStr = GetPrefix(dimStr);

                            // Example: with four DIM modules and dsCount at 0, the loop creates
                            // BinaryDS, BinaryDS_1, BinaryDS_2 and BinaryDS_3, and dsCount ends at
                            // 4. The later branches then have two creations left.
                            if (dsCount <= 5)
                            {
                                dsCount++;
                                binaryDsCnt++;
                                newLstElem = cidXml.CreateElement("DataSet");
                                // The first binary DataSet keeps the bare name, and later ones get
                                // a suffix one less than their count, so the suffixes start at 1.
                                if (binaryDsCnt == 1)
                                    newLstElem.SetAttribute("name", "BinaryDS");
                                else
                                    newLstElem.SetAttribute("name", "BinaryDS_" + (binaryDsCnt - 1));

                                // The prefix-less LNs go only into the DataSet of the module whose
                                // instance number is "1". AppendChild moves them out of ds, so if
                                // no such module exists they are discarded when ds is removed.
                                if (String.Equals(fbNumStr, "1"))
                                {
                                    //Add Statistical, settings etc. LNs
                                    foreach (XmlNode othr in others)
                                    {
                                        newLstElem.AppendChild(othr);
                                    }
                                }
                                added.Clear();
                                // add Dimension nodes to respective DS and delete from Parent DS LNList
                                foreach (XmlNode dim in ds.ChildNodes)
                                {
                                    // A child joins this module's DataSet when its lnInst equals
                                    // the module's instance number and its prefix equals the
                                    // module's prefix. Children without lnInst are skipped.
                                    if (dim.Attributes["lnInst"] != null &&
                                        String.Equals(dim.Attributes["lnInst"].Value, fbNumStr) &&
                                        String.Equals(dim.Attributes["prefix"].Value, LNPrefixStr))
                                    {
                                        added.Add(dim);
                                    }
                                }

                                foreach (XmlNode add in added)
                                {
                                    newLstElem.AppendChild(add);
                                }

                                // The new DataSet is attached under the same LN0 as the original,
                                // after the LN0's existing children.
                                ds.ParentNode.AppendChild(newLstElem);
                            }
                            else
                                break;
                        }
                        // The original is removed once its split is done. Children not moved into
                        // a new DataSet, including those of modules past the six-DataSet limit,
                        // are removed with it.
                        ds.ParentNode.RemoveChild(ds);
                    }
                    // Health
                    else if (ds.Attributes["name"].Value.Contains("HealthDS"))
                    {
                        others = new List<XmlNode>();

                        foreach (XmlNode otherLns in ds.ChildNodes)
                        {
                            // This collects the same prefix-less LNs as in the binary branch, here
                            // for the HealthDS.
                            if (string.IsNullOrEmpty(otherLns.Attributes["prefix"].Value))
                            {
                                others.Add(otherLns);
                            }
                        }
                        XmlElement newLstElem = null;
                        String fbNumStr = string.Empty;
                        String LNPrefixStr = string.Empty;
                        // Only one HealthDS is created, and only while the shared limit allows. If
                        // the limit is already reached, newLstElem stays null and the loop below
                        // adds no module.
                        if (dsCount <= 5)
                        {
                            newLstElem = cidXml.CreateElement("DataSet");
                            newLstElem.SetAttribute("name", "HealthDS");
                            dsCount++;
                        }
                        
                        // Each AOM or DOM module's matching LNs are moved into the one HealthDS.
                        // If the list is empty, the new HealthDS is never attached, so the
                        // original is removed with nothing in its place.
                        foreach (string doaStr in analog_aomLst)
                        {
                            if (newLstElem == null)
                                break;
                            fbNumStr = GetFbInstNo(doaStr).ToString();
                            LNPrefixStr = GetPrefix(doaStr);

                            // As in the binary branch, the prefix-less LNs are added only when a
                            // module with instance number "1" is present in the list.
                            if (String.Equals(fbNumStr, "1"))
                            {
                                //Add Statistical, settings etc. LNs
                                foreach (XmlNode othr in others)
                                {
                                    newLstElem.AppendChild(othr);
                                }
                            }
                            added.Clear();
                            // add Dimension nodes to respective DS and delete from Parent DS LNList
                            foreach (XmlNode doa in ds.ChildNodes)
                            {
                                if (doa.Attributes["lnInst"] != null &&
                                    String.Equals(doa.Attributes["lnInst"].Value, fbNumStr) &&
                                    String.Equals(doa.Attributes["prefix"].Value, LNPrefixStr))
                                {
                                    added.Add(doa);
                                }
                            }

                            foreach (XmlNode add in added)
                            {
                                newLstElem.AppendChild(add);
                            }
                            // Appending the same element again for every module does not duplicate
                            // it. AppendChild on a node already in the tree moves it, so LN0 keeps
                            // one HealthDS.
                            ds.ParentNode.AppendChild(newLstElem);
                        }
                        ds.ParentNode.RemoveChild(ds);
                    }
                    //Analog
                    else if (ds.Attributes["name"].Value.Contains("AnalogDS"))
                    {
                        others = new List<XmlNode>();
                        foreach (XmlNode otherLns in ds.ChildNodes)
                        {
                            // This collects the prefix-less LNs of the AnalogDS being split. They
                            // are used only by the DataSet opened by an instance-1 RTD.
                            if (string.IsNullOrEmpty(otherLns.Attributes["prefix"].Value))
                            {
                                others.Add(otherLns);
                            }
                        }

                        XmlElement newLstElem = null;
                        String fbNumStr = string.Empty;
                        String LNPrefixStr = string.Empty;
                        // anadsCnt starts at 2, so the first RTD opens a DataSet. It is reset to 0
                        // on creation and incremented after each RTD, so each DataSet takes two
                        // RTD modules. Example: RTD modules r1, r2, r3 give AnalogDS holding r1
                        // and r2, and AnalogDS_1 holding r3.
                        int anadsCnt = 2;
                        foreach (string rtdStr in rtdLst)
                        {
                            fbNumStr = GetFbInstNo(rtdStr).ToString();
                            LNPrefixStr = GetPrefix(rtdStr);

                            // The limit is tested for every RTD, not only for those that open a
                            // DataSet. Once dsCount reaches 6, the loop stops, even if the last
                            // opened DataSet holds only one RTD.
                            if (dsCount <= 5)
                            {
                                // Create new DS object for every second RTD
                                if (anadsCnt == 2)
                                {
                                    dsCount++;
                                    analogDsCnt++;
                                    newLstElem = cidXml.CreateElement("DataSet");
                                    if (analogDsCnt == 1)
                                        newLstElem.SetAttribute("name", "AnalogDS");
                                    else
                                        newLstElem.SetAttribute("name", "AnalogDS_" + (analogDsCnt - 1));
                                    anadsCnt = 0;
                                    
                                    // The prefix-less LNs are added only when the RTD that opens a
                                    // DataSet has instance number "1". An instance-1 RTD that is
                                    // second in a pair does not bring them.
                                    if (String.Equals(fbNumStr, "1"))
                                    {
                                        // add non FB stuffs here - Statistical LNs etc
                                        foreach (XmlNode othr in others)
                                        {
                                            newLstElem.AppendChild(othr);
                                        }
                                    }
                                }
                                //Find node with same fb# as RTD#
                                added.Clear();
                                // The module's LNs are matched in the same way as in the other
                                // branches, on lnInst and prefix together.
                                foreach (XmlNode rtd in ds.ChildNodes)
                                {
                                    if (rtd.Attributes["lnInst"] != null &&
                                        String.Equals(rtd.Attributes["lnInst"].Value, fbNumStr) && 
                                        String.Equals(rtd.Attributes["prefix"].Value, LNPrefixStr))
                                    {
                                        added.Add(rtd);
                                    }
                                }

                                foreach (XmlNode add in added)
                                {
                                    newLstElem.AppendChild(add);
                                }

                                // For the second RTD of a pair, this re-appends the already
                                // attached DataSet, which moves it to the end of LN0 rather than
                                // adding a copy.
                                ds.ParentNode.AppendChild(newLstElem);
                                anadsCnt++;
                            }
                            else
                                break;
                        }
                        ds.ParentNode.RemoveChild(ds);
                    }
                }
                // The file is saved only after all DataSets have been visited, so the splits of
                // every kind are written together.
                cidXml.Save(fileLocation);
            }
            catch (Exception exp)
            {
                // Any exception, such as a missing attribute or an unreadable file, ends here. The
                // file stays unchanged, and the message is the localized "splitDSFailure" text
                // followed by the exception text.
                new PCMToolMessage(localizationResourceManager.GetString("splitDSFailure") + exp.Message, Category.Critical);
            }
        }

        /// <summary>
        /// This strips every DataSet under the LN0 of any IED in the file, with no IED name filter,
        /// and saves the result back to the same path.
        /// </summary>
        public void RemoveDataSetsFrmTmpTypeDataFiles(String fileLocation)
        {
            XmlDocument cidXml = null;
            String xPathQuery = string.Empty;

            try
            {
                //Operate over actual IED cid file with DataSets
                cidXml = new XmlDocument();
                cidXml.Load(fileLocation);

                //Get all the terminal nodes
                xPathQuery = "/SCL/IED/AccessPoint/Server/LDevice/LN0/DataSet"; ;
                foreach (XmlNode ds in XMLHandler.GetXPathNodes(cidXml, xPathQuery))
                {
                    // Each match is removed from its own parent LN0, so DataSets of different
                    // logical devices are all taken out.
                    ds.ParentNode.RemoveChild(ds);
                }

                cidXml.Save(fileLocation);
            }
            catch (Exception exp)
            {
                // On failure, the file is left unchanged and the localized "rmvDSFailure" text is
                // reported with the exception message.
                new PCMToolMessage(localizationResourceManager.GetString("rmvDSFailure") + exp.Message, Category.Critical);
            }
        }

        public void RemoveUnwantedGCBsFromConfigurationFile(IPCMNavigatorStructureObject nso, String fileLocation)
        {
            XmlDocument cidXml = null;
            String xPathQuery = string.Empty;
            String removeNodeXpath = string.Empty;
            List<String> deletedGCBs = new List<string>();
            List<String> dsNames = new List<String>();
            // sTechnicalKey stays empty when the property is absent. All three queries then match
            // only an IED or access point whose name attribute is empty.
            string sTechnicalKey = string.Empty;

            try
            {
                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                {
                    sTechnicalKey = Convert.ToString(nso.Dso.GetPropertyValue("SCLTechnicalKey"));
                }

                //Operate over actual IED cid file with DataSets
                cidXml = new XmlDocument();
                cidXml.Load(fileLocation);

                xPathQuery = "/SCL/IED[@name='"+ sTechnicalKey + "']/AccessPoint/Server/LDevice/LN0";
                // The names of all DataSets in the IED's LN0 elements are collected first, because
                // the next pass judges each GOOSE control against this list.
                foreach (XmlNode ln in XMLHandler.GetXPathNodes(cidXml, xPathQuery))
                {
                    foreach (XmlNode lnChild in ln.ChildNodes)
                    {
                        if (lnChild.Name.Equals("DataSet"))
                            dsNames.Add(lnChild.Attributes["name"].Value);
                    }
                }

                //Get all the terminal nodes
                xPathQuery = "/SCL/IED[@name='" + sTechnicalKey + "']/AccessPoint/Server/LDevice/LN0/GSEControl";
                foreach (XmlNode ld in XMLHandler.GetXPathNodes(cidXml, xPathQuery))
                {
                    // A GSEControl is removed when it has no datSet attribute, an empty one, or
                    // one naming a DataSet not collected above. Its name is recorded so that its
                    // communication entry can be removed next.
                    if (ld.Attributes["datSet"] == null)
                    {
                        deletedGCBs.Add(ld.Attributes["name"].Value);
                        ld.ParentNode.RemoveChild(ld);
                    }
                    else if (String.IsNullOrEmpty(ld.Attributes["datSet"].Value) || !dsNames.Contains(ld.Attributes["datSet"].Value))
                    {
                        deletedGCBs.Add(ld.Attributes["name"].Value);
                        ld.ParentNode.RemoveChild(ld);
                    } 
                }

                //Get all the terminal nodes
                xPathQuery = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName='" + sTechnicalKey +"']/GSE";
                // GSE entries of the IED's ConnectedAP are removed when their cbName matches a
                // removed control name. Each GSE must carry a cbName attribute, or the Value
                // access throws.
                foreach (XmlNode gse in XMLHandler.GetXPathNodes(cidXml, xPathQuery))
                {
                    if (deletedGCBs.Contains(gse.Attributes["cbName"].Value))
                        gse.ParentNode.RemoveChild(gse);
                }
                // The controls and their GSE entries are written back together, and only when no
                // step above threw.
                cidXml.Save(fileLocation);
            }
            catch (Exception exp)
            {
                new PCMToolMessage(localizationResourceManager.GetString("rmvDSFailure") + exp.Message, Category.Critical);
            }
        }

        /// <summary>
		/// This function extracts specified node from the given config file
		/// and Replaces the corresponding nodes in another file.
		/// </summary>
		/// <param name="iedType"></param>
		/// <param name="deviceFile"></param>
		/// <param name="exportedDeviceFile"></param>
		/// <param name="xPathQuery"></param>
		/// <param name="cidXPathQuery"></param>
        public void ExtractReplaceNodes(string iedType, string deviceFile, string exportedDeviceFile, string xPathQuery,string cidXPathQuery)
        {
            XmlDocument iedConfigFile = new XmlDocument();
            XmlDocument exportedIEDConfigFile = new XmlDocument();
            XmlNode iedRequiredNode, exportedIedRequiredNode, iEDRequiredNode,
                    exportedICDConfigFileNode = null;
            string dataSetName = string.Empty;
            // This is the query split into its path steps.
            string[] exportedICDConfigFileXpath = xPathQuery.Split('/');

            try
            {

                iedConfigFile.Load(deviceFile);
                // Only the first node matched by xPathQuery in the source file is copied.
                // ImportNode with deep set to true makes a full copy owned by the exported
                // document, which is required before the copy can be inserted there.
                iedRequiredNode = XMLHandler.GetXPathNode(iedConfigFile, xPathQuery);

                exportedIEDConfigFile.Load(exportedDeviceFile);
                exportedIedRequiredNode = exportedIEDConfigFile.ImportNode(iedRequiredNode, true);

                // cidXPathQuery selects the parent in the exported file whose children are
                // searched. A child is replaced when its element name equals the copied node's
                // name.
                iEDRequiredNode = XMLHandler.GetXPathNode(exportedIEDConfigFile, cidXPathQuery);

                // If that parent has no children, nothing is replaced, but the exported file is
                // still saved.
                if (iEDRequiredNode.HasChildNodes)
                {
                    foreach (XmlNode childNode in iEDRequiredNode.ChildNodes)
                    {
                        if (exportedIedRequiredNode.Name.Equals(childNode.Name))
                            iEDRequiredNode.ReplaceChild(exportedIedRequiredNode, childNode);
                    }
                }

                // Saving is reached only when no step above threw. A query that matches nothing
                // leaves a null node, which throws on use, and the catch then reports it without
                // saving.
                if (exportedIEDConfigFile != null)
                {
                    exportedIEDConfigFile.Save(exportedDeviceFile);
                    exportedIEDConfigFile = null;
                }
            }
            catch (Exception exp)
            {
                new PCMToolMessage(exp.Message, Category.Critical);
            }
        }

        /// <summary>
        /// Sets the value of the attribute in the node
        /// </summary>
        /// <param name="exportedICDFilePath"></param>
        /// <param name="icdNode"></param>
        /// <param name="attributeName"></param>
        /// <param name="atrributeValue"></param>
		/// <param name="technicalKey"></param>
        public void SetAttributValue(string exportedICDFilePath, string icdNode,
            string attributeName, string atrributeValue, string technicalKey)
        {
            // This method has no try/catch, so load, lookup and save errors propagate to the
            // caller.
            XmlDocument iccFile = new XmlDocument();
            iccFile.Load(exportedICDFilePath);
            XmlNode icdNodes = XMLHandler.GetXMLNode(iccFile, icdNode, technicalKey);
            if (icdNodes != null)
            {
                // Only an attribute that already exists is changed. A missing node or attribute
                // leaves the content as it was, but the file is still written back.
                if (icdNodes.Attributes[attributeName] != null)
                {
                    icdNodes.Attributes[attributeName].Value = atrributeValue;
                }
            }
            if (iccFile != null)
            {
                iccFile.Save(exportedICDFilePath);
            }
        }

        /// <summary>
        /// This function saves the IO UserName and Password on CreateLogicalDevice IOCreator Ext.
        /// </summary>
        /// <param name="nso">Selected Nso</param>
        public void SaveIedUserPassword(IPCMNavigatorStructureObject nso, String tableName, String userNameProp, String passwdProp, String IEDusername, String IEDpasswd)
        {
            // A null nso is ignored. A null nso.Dso is not checked here and would throw.
            if (nso == null)
                return;

            // The table and both property specs are created on demand, so repeated calls are
            // allowed. Each call overwrites the previously stored values.
            if (!nso.Dso.HasPropertyTable(tableName))
                nso.Dso.CreatePropertyTable(tableName);
            if (!nso.Dso.HasProperty(userNameProp, tableName))
                nso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec(userNameProp, typeof(String)), tableName);
            if (!nso.Dso.HasProperty(passwdProp, tableName))
                nso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec(passwdProp, typeof(String)), tableName);

            nso.Dso.SetPropertyValue(userNameProp, tableName, IEDusername);
            nso.Dso.SetPropertyValue(passwdProp, tableName, IEDpasswd);
        }

        /// <summary>
        /// This function removes the IO UserName and Password on CreateLogicalDevice IOCreator Ext.
        /// </summary>
        /// <param name="nso">Selected Nso</param>
        public void RemoveIedUserPassword(IPCMNavigatorStructureObject nso, String tableName, String userNameProp, String passwdProp)
        {
            try
            {
                // removeUnPwdObject serializes removals that share this lock. The early returns
                // inside still release it, because lock exits on any return.
                lock (removeUnPwdObject)
                {
                    if (nso == null)
                        return;
                    if (nso.Dso == null)
                        return;
                    if (nso.Dso.HasPropertyTable(tableName))
                    {
                        // The property specs themselves are deleted, not only their values, so a
                        // later SaveIedUserPassword call creates them again.
                        if (nso.Dso.HasProperty(userNameProp, tableName))
                            nso.Dso.DeletePropertySpec(userNameProp, tableName);

                        if (nso.Dso.HasProperty(passwdProp, tableName))
                            nso.Dso.DeletePropertySpec(passwdProp, tableName);
                    }
                }
            }
            catch (Exception exp)
            {
                // Failures are reported with the method name as a prefix and are not rethrown.
                new PCMToolMessage("RemoveIedUserPassword: " + exp.Message, Category.Critical);
            }
        }

        /// <summary>
        /// Replace datasets in Exported CID with datasets from Device complete CID.
        /// </summary>
        /// <param name="exportedCIDFile"></param>
        /// <param name="iedConfFile"></param>
        /// <param name="updatedConfFile"></param>
        public void ReplaceDsInExportedCID(IPCMNavigatorStructureObject nso, string exportedCIDFile, string iedConfFile, out string updatedConfFile)
        {
            // updatedConfFile stays empty when a failure happens before its path is built, which
            // callers can test for.
            updatedConfFile = string.Empty;
            XmlDocument cidXMLFile = null;
            String cidXPathQuery = string.Empty;
            try
            {
                XmlNodeList hwMap_nodeList = null, newNodeList;
                List<XmlNode> removeNodeList = new List<XmlNode>();
                Dictionary<string, XmlNode> newDSInCid = new Dictionary<string, XmlNode>();
                XmlNode fl_parNode = null;

                // Get the IED CID dataset list
                cidXMLFile = new XmlDocument();
                cidXMLFile.Load(iedConfFile);

                // The complete file is always read under DEFAULT_IED_NAME. The exported file uses
                // the IED's SCLTechnicalKey when it has one.
                string iedName = DEFAULT_IED_NAME;
                cidXPathQuery = "/SCL/IED[@name='" + iedName + "']/AccessPoint/Server/LDevice/LN0/DataSet";
                newNodeList = XMLHandler.GetXPathNodes(cidXMLFile, cidXPathQuery);

                foreach (XmlNode ld in newNodeList)
                {
                    // Each DataSet is indexed by its name. A repeated name makes Add throw, which
                    // ends the method through the catch.
                    newDSInCid.Add(ld.Attributes["name"].Value, ld);
                }

                // Get the exported CID dataset list
                cidXMLFile = null;
                cidXMLFile = new XmlDocument();
                cidXMLFile.Load(exportedCIDFile);

                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                {
                    iedName = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                }

                // This query targets the exported file's own IED name, which can differ from the
                // name used in the complete file.
                cidXPathQuery = "/SCL/IED[@name='"+ iedName +"']/AccessPoint/Server/LDevice/LN0/DataSet";

                // If the complete file has no DataSets, this loop never runs, so nothing is
                // replaced or removed and the exported DataSets are all kept.
                foreach (XmlNode ld in newNodeList)
                {
                    // The exported list is queried again for each source DataSet, so each pass
                    // sees the nodes that earlier replacements put in.
                    hwMap_nodeList = XMLHandler.GetXPathNodes(cidXMLFile, cidXPathQuery);
                    foreach (XmlNode hw in hwMap_nodeList)
                    {
                        if (hw.Attributes["name"] != null &&
                            ld.Attributes["name"] != null)
                        {
                            // Example: the complete file has A and B, and the exported file has A
                            // and C. For A, the exported A is replaced by a copy of the complete
                            // A, and C is queued for removal. For B, the new A is kept because its
                            // name is in the complete file. Result: only A, taken from the
                            // complete file. B is not added.
                            if (hw.Attributes["name"].Value == ld.Attributes["name"].Value)
                            {
                                XmlNode fl_node =
                                hw.OwnerDocument.ImportNode(ld, true);
                                hw.ParentNode.ReplaceChild(fl_node, hw);
                            }
                            else
                            {
                                // Removal is deferred until after the loops, so the lists being
                                // enumerated are not changed by it.
                                if (!removeNodeList.Contains(hw) && !newDSInCid.ContainsKey(hw.Attributes["name"].Value))
                                {
                                    removeNodeList.Add(hw);
                                }
                            }
                        }
                    }
                }

                foreach (XmlNode cidDS in removeNodeList)
                {
                    cidDS.ParentNode.RemoveChild(cidDS);
                }
                // The result goes to a new file beside the exported CID, named from the nso's GUID
                // and the parent IED's caption with a "_tmp.CID" ending. The exported CID itself
                // is not overwritten.
                updatedConfFile = Path.Combine(Path.GetDirectoryName(exportedCIDFile), nso.GuidValue.ToString() + "_" + GetParentNso(nso, DataStructureObjectType.IED).Caption + "_tmp.CID");
                cidXMLFile.Save(updatedConfFile);
            }
            catch (Exception exp)
            {
                new PCMToolMessage("Could not replace the datasets from Complete file. " + exp.Message, Category.Critical);
            }
        }

        public Dictionary<String, List<String>> RemoveGOOSEConnections(IPCMNavigatorStructureObject nso)
        {
            // Each key identifies one GOOSE receive data attribute, and its list holds the
            // recorded targets it was connected to. AddGOOSEConnections uses this result to
            // restore the connections.
            Dictionary<String, List<String>> removedConnections = new Dictionary<String, List<String>>();
            IConnectableObject[] connectionObject = null;
            IPCMConfigurationDataServer _cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
            List<DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveIED> goReceiveIEDs =
                new List<DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveIED>();
            IApplication cdsApplication = null;
            DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IPCMSCLDataServer _sds;

            try
            {
                // If this fails, cdsApplication stays null and is still passed to
                // GetGooseReceiveIEDs below.
                cdsApplication = _cds.GetRootIEDObject(nso).Applications[0];
            }
            catch (Exception exp)
            {
                new PCMToolMessage("Could not get application from CDS. " + exp.Message, Category.Critical);
            }

            _sds = (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IPCMSCLDataServer)nso.Kernel.GetServiceTool("SCLDataServer");
            try
            {
                // If this fails, goReceiveIEDs stays the empty list made above. Nothing is then
                // disconnected, but Store still runs.
                goReceiveIEDs = _sds.GetGooseReceiveIEDs(nso.Dso, cdsApplication);
            }
            catch (Exception exp)
            {
                new PCMToolMessage("Could not get goose receive IEDs from SCLDS. " + exp.Message, Category.Critical);
            }

            foreach (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveIED goReceiveIED in goReceiveIEDs)
            {
                foreach (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveLogicalDevice goReceiveLD in goReceiveIED.LogicalDevices)
                {
                    foreach (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveLogicalNode goReceiveLn in goReceiveLD.LogicalNodes)
                    {
                        foreach (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveDataObject goReceiveDO in goReceiveLn.DataObjects)
                        {
                            foreach (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveDataAttribute goReceiveDA in goReceiveDO.DataAttributes)
                            {
                                connectionObject = ((IConnectableObject)goReceiveDA).GetTargetObjects();

                                // Example: IED "IED2", LD "LD0", LN "GGIO1", DO "Ind1" and DA
                                // "stVal" give "IED2_LD0.GGIO1.Ind1.stVal", the same key
                                // AddGOOSEConnections builds.
                                String dataAtt = goReceiveIED.IEDName + "_" + goReceiveLD.LDInst + "." + goReceiveLn.LNName + "." + goReceiveDO.DOIName + "." + goReceiveDA.DAIName;
                                if (connectionObject != null)
                                {
                                    // A key is added whenever the target array is non-null, even
                                    // if none of its targets can be recorded, so the caller still
                                    // sees that attribute.
                                    if (!removedConnections.ContainsKey(dataAtt))
                                        removedConnections.Add(dataAtt, new List<String>());
                                    for (int j = 0; j < connectionObject.Length; j++)
                                    {
                                        // Null entries are skipped. Every non-null target is
                                        // disconnected, whatever its kind.
                                        if (connectionObject[j] != null)
                                        {
                                            if (connectionObject[j] is IChannel)
                                            {
                                                // A channel target is recorded as
                                                // "type_moduleIdentifier" and a signal target as
                                                // "type_instanceNumber.signalType". AddGOOSEConnections
                                                // matches those exact forms. Other target kinds are
                                                // disconnected without being recorded.
                                                removedConnections[dataAtt].Add(((connectionObject[j] as IChannel).GetTypeDescriptor().InternalTypeName) + "_" + (connectionObject[j] as IChannel).HWModule.ModuleIdentifier);
                                            }
                                            else if (connectionObject[j] is ISignal)
                                            {
                                                removedConnections[dataAtt].Add((((connectionObject[j] as ISignal).FBlock.GetTypeDescriptor().InternalTypeName) + "_" + ((connectionObject[j] as ISignal).FBlock.InstanceNumber)) + "." + (connectionObject[j] as ISignal).GetTypeDescriptor().InternalTypeName);
                                            }
                                            ((IConnectableObject)goReceiveDA).Disconnect(connectionObject[j]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // One Store call after all loops persists every disconnection made for this nso.
            _sds.Store(nso);
            return removedConnections;
        }

        public void AddGOOSEConnections(IPCMNavigatorStructureObject nso, Dictionary<String, List<String>> existingConnections)
        {
            IConnectableObject[] connectionObject = null;
            IIED cdsIEDObj;
            IHardwareModule cdsIOModule = null;
            List<String> hwModuleTypes = new List<string>();
            IHardwareModuleType ioModuleType = null;
            // This method has no try/catch, so any failure propagates and Store is not reached.
            IPCMConfigurationDataServer _cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");

            cdsIEDObj = _cds.GetRootIEDObject(nso);
            // Receive IEDs are taken from the first application only, while candidate signals
            // below are searched in every application of the IED.
            IApplication cdsApplication = cdsIEDObj.Applications[0];
            IHousing cdsHousing = cdsIEDObj.Housing;

            DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IPCMSCLDataServer _sds = (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IPCMSCLDataServer)nso.Kernel.GetServiceTool("SCLDataServer");
            List<DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveIED> goReceiveIEDs = _sds.GetGooseReceiveIEDs(nso.Dso, cdsApplication);
            foreach (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveIED goReceiveIED in goReceiveIEDs)
            {
                foreach (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveLogicalDevice goReceiveLD in goReceiveIED.LogicalDevices)
                {
                    foreach (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveLogicalNode goReceiveLn in goReceiveLD.LogicalNodes)
                    {
                        foreach (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveDataObject goReceiveDO in goReceiveLn.DataObjects)
                        {
                            foreach (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.IGooseReceiveDataAttribute goReceiveDA in goReceiveDO.DataAttributes)
                            {
                                String dataAtt = goReceiveIED.IEDName + "_" + goReceiveLD.LDInst + "." + goReceiveLn.LNName + "." + goReceiveDO.DOIName + "." + goReceiveDA.DAIName;

                                // Only data attributes recorded in existingConnections are
                                // touched. Connections they already have are not removed first.
                                if (existingConnections.ContainsKey(dataAtt))
                                {
                                    List<String> connToRetain = existingConnections[dataAtt];
                                    List<IConnectableObject> iConnectables = new List<IConnectableObject>();
                                    // Channel candidates are the external channels of each
                                    // hardware module in the housing, matched by
                                    // "type_moduleIdentifier" as recorded by
                                    // RemoveGOOSEConnections.
                                    foreach (IHardwareModule ioModule in cdsHousing.HardwareModules)
                                    {
                                        // A module without external channels returns null here and
                                        // is skipped.
                                        if (ioModule.GetChannels(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.External) != null)
                                        {
                                            foreach (IChannel channel in ioModule.GetChannels(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.External))
                                            {
                                                if (connToRetain.Contains(channel.GetTypeDescriptor().InternalTypeName + "_" + channel.HWModule.ModuleIdentifier))
                                                {
                                                    iConnectables.Add(channel as IConnectableObject);
                                                }
                                            }
                                        }
                                    }
                                    foreach (IApplication app in cdsIEDObj.Applications)
                                    {
                                        IFunctionBlock[] fbArr = cdsIEDObj.GetFunctions(app);
                                        // A null function list for an application is skipped.
                                        if (fbArr != null)
                                        {
                                            foreach (IFunctionBlock fb in fbArr)
                                            {
                                                if (fb.GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.External) != null)
                                                {
                                                    foreach (ISignal signals in fb.GetSignals(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.External))
                                                    {
                                                        // A recorded signal is matched as "type_instanceNumber.signalType".
                                                        // A block named alone ("type_instanceNumber", as the
                                                        // migration names a GOOSE receive block) has every
                                                        // external signal connected.
                                                        if (connToRetain.Contains((fb.GetTypeDescriptor().InternalTypeName + "_" + fb.InstanceNumber)) || connToRetain.Contains(fb.GetTypeDescriptor().InternalTypeName + "_" + fb.InstanceNumber + "." + signals.GetTypeDescriptor().InternalTypeName))
                                                        {
                                                            iConnectables.Add(signals as IConnectableObject);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Targets are connected only after both searches are done, in
                                    // the order they were found: channels first, then signals.
                                    foreach (IConnectableObject iConn in iConnectables)
                                    {
                                        ((IConnectableObject)goReceiveDA).Connect(iConn);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Store persists the restored connections for nso.
            _sds.Store(nso);
        }

        public string GetRootPropertyValue(string propertyName, IPCMNavigatorStructureObject nso)
        {
            string propertyValue = string.Empty;
            try
            {
                IPCMNavigatorStructureObject rootNso = nso;
                // The loop stops when GetParent returns null, leaving rootNso on the topmost
                // object. For an nso with no parent, that is nso itself.
                for (IPCMNavigatorStructureObject parent = rootNso;
                        parent != null; parent = parent.GetParent())
                {
                    rootNso = parent;
                }
                // A missing property or a null value throws here. The catch reports it, and the
                // method returns the empty string.
                propertyValue = rootNso.Dso.GetPropertyValue(propertyName).ToString();
            }
            catch (Exception exp)
            {
                new PCMToolMessage(string.Format("GetRootPropertyValue : {0}", exp.Message), Category.Critical);
            }

            return propertyValue;
        }

        #endregion

        #region private functions

        /// <summary>
        /// Gets the order codes of the ConPack complete file saved on this IED
        /// by checking the property value of COMP_EXPORT_PATH, which is the Path of the complete .CID
        /// </summary>
        /// <param name="nso">IED Nso for which the export has happened</param>
        /// <param name="moduleOrderCodes">Dictionary containing module order codes, 
        /// where Key represents the position (0 - left)
        /// and Value represents the module order code as string</param>
        /// <returns></returns>
        public Boolean GetModulesOrdercodes(IPCMNavigatorStructureObject nso, out Object modulesOrderCodes)
        {
            // modulesOrderCodes is typed Object but always holds a Dictionary<int, String>, so
            // callers must cast it. It stays empty whenever false is returned.
            modulesOrderCodes = new Dictionary<int, String>();
            String hwComposFile = string.Empty;
            try
            {
                Dictionary<int, string> moduleOrderCodes_ = new Dictionary<int, string>();
                int i = 0;
                // The path set by DownloadHWComposFile is deleted in the finally block, whether
                // reading succeeds or fails.
                bool bResult = DownloadHWComposFile(nso, out hwComposFile);
                if (bResult)
                {
                    XmlDocument hwComposDoc_ = new XmlDocument();
                    hwComposDoc_.Load(hwComposFile);
                    String positionPath = "/IED/HWComposition/Position";
                    XmlNodeList positionNodes = XMLHandler.GetXPathNodes(hwComposDoc_, positionPath);
                    foreach (XmlNode node_ in positionNodes)
                    {
                        // Positions whose text is "-----" are skipped, and the rest are numbered
                        // from 0 without gaps. A key is therefore the index among filled
                        // positions, not the slot. Example: "A", "-----", "B" gives {0: "A", 1:
                        // "B"}.
                        if (!node_.InnerText.Equals("-----"))
                        {
                            moduleOrderCodes_.Add(i, node_.InnerText);
                            i++;
                        }
                    }

                    modulesOrderCodes = moduleOrderCodes_;

                    return true;
                }

                return false;
            }
            catch (Exception exp)
            {
                new PCMToolMessage(string.Format("GetModulesOrderCodes : {0}", exp.Message), Category.Critical);
                return false;
            }
            finally
            {
                // File.Exists returns false for the empty path, so nothing is deleted when no file
                // path was set.
                if(File.Exists(hwComposFile))
                    File.Delete(hwComposFile);
            }

            
        }

        /// <summary>
        /// From the order code gets firmware revision.
        /// From Module Order Code layout (5 characters), firmware revision is the 4th character.
        /// </summary>
        /// <param name="moduleOrderCode">this is a string that will come from Module order codes. for eg: "P2VBA" -> returns B</param>
        /// <returns>firmware revision</returns>
        public bool GetModuleFWRevision(string moduleOrderCode, out string fwRevision)
        {
            fwRevision = string.Empty;
            // Any length other than 5 returns false with an empty revision. A null order code
            // throws, because there is no null check. Example: "ABCDE" gives "D".
            if (moduleOrderCode.Length == 5)
            {
                fwRevision = Convert.ToString(moduleOrderCode[3]);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// This utility function just joins the module order codes based on position, 
        /// to produce a things that resembles an IED Order code
        /// </summary>
        /// <param name="moduleOrderCodes"></param>
        /// <returns></returns>
        public string GetOrderCodeFromModuleOrderCodes(Dictionary<int,string> moduleOrderCodes)
        {
            String combinedOrderCode = string.Empty;
            // The values are joined with no separator, in the dictionary's enumeration order. An
            // empty dictionary gives an empty string. Example: {0: "P2VBA", 1: "X1Y2Z"} gives
            // "P2VBAX1Y2Z".
            foreach(string comboFragment in moduleOrderCodes.Values)
                combinedOrderCode += comboFragment;

            return combinedOrderCode;
        }
        #endregion

    }
}
