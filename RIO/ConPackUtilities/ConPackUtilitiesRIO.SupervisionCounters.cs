/*
 * Provides helpers that merge missing SCL data type templates into an exported CID file, read IRF
 * and application type settings from the navigator object, and adjust module names and Modbus
 * addresses for IO export. They also maintain two supervision counters kept in the IO parameter
 * XML file. The two UpdateSuperVisionDataCounters entry points run in a fixed order: first they
 * write counter entries holding the device's current values into the local file, then
 * IsUpdateCounterRequired decides whether the local and device files differ, and last
 * UpdateCounterValue with GetUpdatedCounterValue raises the counter. Differences come from the
 * NamPlt configRev and the tACT private section of configuration files, or from the parameter
 * dictionaries of IO parameter files. Counter work is skipped for IED versions below 1.7, and
 * failures are logged as tool messages instead of being thrown.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Class to hold the utilities for Con Connect Construction Data Exchange
    /// </summary>
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Copies into the exported CID each DataTypeTemplates child of the subtype configuration
        /// whose element name and id have no match in the CID. A null or empty path, or a missing
        /// file, leaves the CID untouched, and the CID is only saved when at least one definition
        /// was added.
        /// </summary>
        public void UpdateMissingDataTypeTemplateSection(string subtypeConfFile, string exportedCIDFile)
        {
            // if any of the input file is missing return with out any update
            if (string.IsNullOrEmpty(subtypeConfFile) || string.IsNullOrEmpty(exportedCIDFile))
                return;
            if (File.Exists(subtypeConfFile) == false || File.Exists(exportedCIDFile) == false)
                return;
            XmlDocument subTypeConfDoc = new XmlDocument();
            XmlDocument exportedCidDoc = new XmlDocument();
            subTypeConfDoc.Load(subtypeConfFile);
            exportedCidDoc.Load(exportedCIDFile);
            List<XmlNode> missingSubTypeDefinitions = new List<XmlNode>();
            string lNodeNode = "LNodeType";
            string doTypeNode = "DOType";
            string daTypeNode = "DAType";
            string enumTypeNode = "EnumType";
            string id = "id";

            string strXPath = "/local:SCL/local:DataTypeTemplates";
            XmlNodeList nodeList = XMLHandler.GetXPathNodes(subTypeConfDoc, strXPath);
            if (nodeList == null || nodeList[0].ChildNodes == null)
                return;
            string strAttributeXPath = strXPath + "/local:";
            // Each child is looked up in the CID by its own element name and id. For example, a
            // DOType with id X builds /local:SCL/local:DataTypeTemplates/local:DOType[@id='X'].
            foreach (XmlNode aNode in nodeList[0].ChildNodes)
            {
                // Non-element nodes such as comments have no attribute collection and are skipped.
                if (aNode.Attributes == null)
                    continue;
                string lNodeID = aNode.Attributes[id].Value;
                
                if ((aNode.Attributes[id] == null) || (string.IsNullOrEmpty(lNodeID)))
                    continue;

                // The path is rebuilt from the base for every node so the previous node's
                // predicate is not carried over.
                strAttributeXPath = strXPath + "/local:";
                strAttributeXPath = strAttributeXPath + aNode.Name + "[@" + id + "=\'" + lNodeID + "\']";
                XmlNodeList attributeNodes = XMLHandler.GetXPathNodes(exportedCidDoc, strAttributeXPath);
                // A null list or zero matches marks the definition as missing. One or more matches
                // keep it out of the list.
                if (attributeNodes == null || attributeNodes.Count ==0)
                {
                    missingSubTypeDefinitions.Add(aNode);
                }
            }
            //Insert missing subtype definition in exported CID.
            strXPath = "/local:SCL/local:DataTypeTemplates";
            XmlNodeList rootNodes = XMLHandler.GetXPathNodes(exportedCidDoc, strXPath);
            foreach (XmlNode missingNode in missingSubTypeDefinitions)
            {
                // ImportNode with deep set to true copies the whole definition subtree into the
                // CID document. A node owned by another XmlDocument cannot be appended directly.
                XmlNode importNode = exportedCidDoc.ImportNode(missingNode, true);
                // All missing definitions are appended under the first DataTypeTemplates element
                // of the CID, after the existing ones.
                rootNodes[0].AppendChild(importNode);
            }
            if (missingSubTypeDefinitions.Count > 0)
                exportedCidDoc.Save(exportedCIDFile);
        }


        /// <summary>
        /// Fetches the IRF Mapping from ds and populates
        /// the module number and channel number property 
        /// in SCM
        /// </summary>
        /// <param name="nso"></param>
        public static void SaveIRFMappings(IPCMNavigatorStructureObject nso)
        {
            string irfModNr = "General.IRFMODNR";
            string irfChanNr = "General.IRFCHANR";
            string irfModuleNumber = "IRFModuleNumber";
            string irfChannelNumber = "IRFChannelNumber";
            string parameterDataServer = "ParameterDataServer";

            // Both properties are reset to 0 first, so every early return, a module number of 0 or
            // below, or a parse failure leaves them at 0. For example, IRFMODNR 3 with IRFCHANR 5
            // stores 3 and 5, while IRFMODNR 0 stores 0 and 0.
            nso.SetPropertyValue(irfModuleNumber, typeof(int), 0);
            nso.SetPropertyValue(irfChannelNumber, typeof(int), 0);

            // If the parameter data server tool is absent, or does not implement
            // IParameterDataServer, the method ends with the zero defaults.
            IPCMTool pst = nso.Kernel.GetServiceTool(parameterDataServer);
            if (pst == null)
                return;

            IParameterDataServer pstServer = pst as IParameterDataServer;
            if (pstServer == null)
                return;

            // The IRF parameters are read from the parent IED, not from the object passed in.
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
            try
            {
                IParameter param = pstServer.GetParameter(iedNso, irfModNr, true);
                if (param == null)
                    return;

                if (param.GetValue() == null)
                    return;

                // int.Parse throws on non-numeric text. The catch below logs it, and both
                // properties stay 0.
                int modNr = int.Parse(param.GetValue().ToString());
                if (modNr <= 0)
                    return;

                param = pstServer.GetParameter(iedNso, irfChanNr, true);
                if (param == null)
                    return;

                if (param.GetValue() == null)
                    return;

                // Only the module number is range checked; any channel number that parses is
                // stored as it is.
                int chanNr = int.Parse(param.GetValue().ToString());

                // Both values are written together only after both reads succeed, so a failed
                // channel read never leaves a module number set on its own.
                nso.SetPropertyValue(irfModuleNumber, typeof(int), modNr);
                nso.SetPropertyValue(irfChannelNumber, typeof(int), chanNr);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Error while getting IRF Module and Channel Number Parameter Values: " + ex.Message, Category.INFORMATION);
            }
        }

        /// <summary>
        /// Reports whether any IO module application type read from the IO parameter file differs
        /// from the SCM ApplicationTypes entry with the same key. Keys present on only one side are
        /// ignored. A missing, null or empty SCM collection, or any exception, gives false.
        /// Example: SCM {M1: A, M2: B} against IO {M1: A, M2: C, M3: D} returns true because of M2.
        /// </summary>
        public bool IsSCMAppTypesMisMatch(IPCMNavigatorStructureObject nso)
        {
            bool isMisMatchIdentified = false;
            try
            {
                // The property value comes back as an object through the ref parameter and is then
                // cast to a string dictionary.
                object scmApptypeColl = new Dictionary<string, string>();
                if (nso.TryGetPropertyValue("ApplicationTypes", ref scmApptypeColl))
                {
                    if (scmApptypeColl == null)
                        return isMisMatchIdentified;

                    Dictionary<string, string> colSCMAppTypes = (Dictionary<string, string>)scmApptypeColl;

                    if (colSCMAppTypes.Count <= 0)
                        return isMisMatchIdentified;

                    object ioAppTypes = new Dictionary<string, string>();
                    // UpdateApptypeCollectionFromIOParamFile fills the dictionary created just
                    // above in place.
                    UpdateApptypeCollectionFromIOParamFile(nso,(Dictionary<string, string>)ioAppTypes);

                    if (ioAppTypes == null)
                        return isMisMatchIdentified;

                    //Convert RIO Value format to Sclhandler Value Format
                    Dictionary<string, string> colIOAppTypes = (Dictionary<string, string>)ioAppTypes;

                    foreach (KeyValuePair<string, string> ioModuleApptype in colIOAppTypes)
                    {
                        if (colSCMAppTypes.ContainsKey(ioModuleApptype.Key))
                        {
                            // string.Equals compares ordinally and case-sensitively, so values
                            // that differ only in case count as a mismatch. The loop continues
                            // after a mismatch, but the flag is never set back to false.
                            if (!colSCMAppTypes[ioModuleApptype.Key].Equals(ioModuleApptype.Value))
                                isMisMatchIdentified = true;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                new PCMToolMessage(string.Format("Error in checking SCM Modules Application Types in Read Operation. Message : {0}", ex.Message), Category.INFORMATION);
                isMisMatchIdentified = false;
            }
            return isMisMatchIdentified;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Drops the ConnPackEvent reference so the delegates it holds are no longer referenced
        /// from here. An exception while doing so is only logged.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (ConnPackEvent != null)
                {
                    ConnPackEvent = null;
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("Dispose : {0}", ex.Message), Category.INFORMATION);
            }
        }

        /// <summary>
        /// Treats an IED compare as ongoing when the parent IED's PD_IEDValue table holds both
        /// ICTUsername and ICTPassword with non-null values. A missing table, either property
        /// missing, or either value null returns false.
        /// </summary>
        public static bool IsIedCompareOngoing(IPCMNavigatorStructureObject nso)
        {
            bool result = false;
            // fetch the Ied Nso 
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);

            if (iedNso.Dso.HasPropertyTable("PD_IEDValue"))
            {
                if (iedNso.Dso.HasProperty("ICTUsername", "PD_IEDValue") && iedNso.Dso.HasProperty("ICTPassword", "PD_IEDValue"))
                {
                    object iedUserName = iedNso.Dso.GetPropertyValue("ICTUsername", "PD_IEDValue");
                    object iedPassword = iedNso.Dso.GetPropertyValue("ICTPassword", "PD_IEDValue");

                    if (iedUserName != null && iedPassword != null)
                        result = true;
                }
            }
            return result;
        }

        public static bool IsNewPCMFeaturesSupported(IPCMNavigatorStructureObject nso)
        {
            
            // The kernel's frame version decides the result. Versions such as 1.x or 2.8 fall
            // outside the accepted range below and return false.
            Version ver = nso.Kernel.PCMFrameVersion;
            // Accepts version 2.9 and any version with major above 2; for
            // example 3.0, 3.1 and 4.0 return true.
            if ((ver.Major > 2) || (ver.Major == 2 && ver.Minor == 9))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects, as strings, the function block instance numbers of every hardware module in
        /// the IED housing whose internal type name contains DOMGGIO or DOM4. Modules without a
        /// type descriptor, and numbers of 0 or less, are left out. An exception ends the scan,
        /// logs a message and returns the numbers gathered so far.
        /// </summary>
        public static ArrayList GetAvailableDOMInstanceList(IPCMNavigatorStructureObject nso)
        {
            IIED iedIED;
            Dictionary<System.Guid, IChannel> iedHWTerminals = new Dictionary<System.Guid, IChannel>();
            ArrayList arrDOMinstanceNo = new ArrayList();
            int fbNo = 0;
            string fbDescription = string.Empty;
            try
            {
                // GetIIEDFromNso resolves the IED model whose housing lists the hardware modules
                // scanned below.
                iedIED = GetIIEDFromNso(nso);

                foreach (IHardwareModule iedHWmodule in iedIED.Housing.HardwareModules)
                {
                    if (iedHWmodule.GetTypeDescriptor() != null)
                    {
                        fbDescription = iedHWmodule.GetTypeDescriptor().InternalTypeName;
                        if ((fbDescription.Contains("DOMGGIO")) || fbDescription.Contains("DOM4"))
                        {
                            fbNo = GetFbInstNo(fbDescription);
                            if (fbNo > 0)
                                arrDOMinstanceNo.Add(fbNo.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("Error occured while reading the HW Channels in CDS. Message : {0}", ex.Message), Category.INFORMATION);
            }
            return arrDOMinstanceNo;
        }

        /// <summary>
        /// Calculate the adjustment pos given the modules position
        /// </summary>
        /// <param name="sortedModulePositions"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static int GetActulaPositionNumber(IOrderedEnumerable<KeyValuePair<string, int>> sortedModulePositions, int position)
        {
            // Counts every key that contains PSM anywhere, so the ordering of the input does not
            // affect the result. Example: with PSM1 and PSM2 present and position 5, the result is
            // 5 - (2 + 1) = 2.
            int psmCount = sortedModulePositions.Where(x => x.Key.Contains("PSM")).Count();

            return (position - (psmCount + 1));
        }

        /// <summary>
        /// This method returns the modified module name for IO config
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="nso"></param>
        /// <returns></returns>
        public static string GetModifiedModuleName(string moduleName, IPCMNavigatorStructureObject nso)
        {
            // A null or empty name is returned as given.
            if(string.IsNullOrEmpty(moduleName))
            {
                return moduleName;
            }
            // Only names containing SIM8F_LNName are rewritten; all other names come back
            // unchanged.
            if (moduleName.Contains(SIM8F_LNName))
            {
                if (nso.Dso.HasProperty("SimModulesInformation"))
                {
                    // SimModulesInformation maps a full module name to a tuple whose first item is
                    // the replacement label. The second dot-separated segment of the name is
                    // replaced by that label wherever the segment occurs in the name. This
                    // requires the name to contain a dot and to exist as a key in the map.
                    Dictionary<string, Tuple<string, int>> dicModuleNames = (Dictionary<string, Tuple<string, int>>)nso.Dso.GetPropertyValue("SimModulesInformation");
                    if (dicModuleNames.Any())
                    {
                        //Replace LDIN label with corresponding HWIN label in moduleName.
                        moduleName = moduleName.Replace(moduleName.Split('.')[1], dicModuleNames[moduleName].Item1);
                    }
                    else
                    {
                        // With an empty map, or with no SimModulesInformation property at all, the
                        // SIM8F_LNName text is replaced by sim8F_HWName instead.
                        moduleName = moduleName.Replace(SIM8F_LNName, sim8F_HWName);
                    }
                }
                else
                {
                    moduleName = moduleName.Replace(SIM8F_LNName, sim8F_HWName);
                }
            }
            return moduleName;
        }

        /// <summary>
        /// Example: 6378.0 becomes '6378.0', while 6378.5 and 6378 are returned unchanged because
        /// they fail the dot-and-trailing-zero test. A null or empty address is returned as given.
        /// </summary>
        public static string GetAdjustedModubusAddress(string modbusAddress)
        {
            if (string.IsNullOrEmpty(modbusAddress))
                return modbusAddress;
            /*In csv file Excel treat the modbus address (Ex: 6378.0) as a float and process format.So adding single quotes to formatted address*/
            if (modbusAddress.Contains(".") && modbusAddress.EndsWith("0"))
            {
                modbusAddress = "'" + modbusAddress + "'"; 
            }
            return modbusAddress;
        }

        #endregion

        #region RIO 600 Counter updation
        /// <summary>
        /// Shows the folder dialog on the UI thread always
        /// </summary>
        /// <param name="dialog"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static DialogResult ShowFolderBrowserDialog(FolderBrowserDialog dialog, Form parent = null)
        {
            // Without a parent, the most recently opened form becomes the owner. Enumerable.Last
            // throws if no form is open.
            if (parent == null)
            {
                parent = Application.OpenForms.Cast<Form>().Last<Form>();
            }

            DialogResult result = DialogResult.Cancel;
            // Off the UI thread, Invoke runs the dialog synchronously on the form's thread and
            // blocks until it closes. The lambda writes the dialog result into the captured local.
            if (parent.InvokeRequired)
            {
                parent.Invoke(new MethodInvoker(() => { result = dialog.ShowDialog(parent); }));
            }
            else
            {
                result = dialog.ShowDialog(parent);
            }

            return result;
        }

        /// <summary>
        /// This method returns a flag indicating whether to allow writing the configuration to local disk or not
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        public static bool AllowConfigurationWriteToLocalDisk(IPCMNavigatorStructureObject nso)
        {
            // Returns the boolean stored in the export status property. A missing or null property
            // means false.
            bool isAllReadCompleted = false;
            object exportStatus = null;

            if (nso.TryGetPropertyValue(EXPORTCONFIGSTATUAPROPERTY, ref exportStatus) && exportStatus != null)
            {
                isAllReadCompleted = (bool)exportStatus;
            }
            return isAllReadCompleted;
        }

        public static string GetExportConfigFilesDirectory(IPCMNavigatorStructureObject nso)
        {
            // Returns the export directory property as a string, or an empty string when the
            // property is missing or null.
            string filesDirectory = string.Empty;
            object exportedFilesDirectory = null;

            if (nso.TryGetPropertyValue(EXPORTCONFIGDIRECTORYPROPERTY, ref exportedFilesDirectory) && exportedFilesDirectory != null)
            {
                filesDirectory = exportedFilesDirectory.ToString();
            }
            return filesDirectory;
        }

        /// <summary>
        /// Decides whether a supervision counter must be raised by comparing the local file with
        /// the copy read from the IED. A missing or empty IED file means true. A missing local
        /// file, a property name matching neither counter, or an exception means false. The IO
        /// parameter counter compares non-position parameters, and the configuration counter
        /// compares configRev and the tACT section.
        /// </summary>
        public static bool IsUpdateCounterRequired(IPCMNavigatorStructureObject nso, string localFilePath, string iedFilePath, string propertyName)
        {
            try
            {
                // The || chain stops before ReadAllBytes when the path is empty or the file is
                // absent, so the zero-length read only runs on an existing file.
                if ((string.IsNullOrEmpty(iedFilePath) || File.Exists(iedFilePath) == false) || File.ReadAllBytes(iedFilePath).Length==0)
                {
                    new PCMToolMessage("No Configuration in IED: " + propertyName + " Result= true ", Category.INFORMATION, string.Empty, nso.Caption);
                    return true;
                }

                if (string.IsNullOrEmpty(localFilePath))
                    return false;

                if (File.Exists(localFilePath) == false)
                    return false;

                //The Files should exist to compare and determine the checksums.
                bool result = false;

                //For Comparing the Io Param files ,Iedio param file will be created in CRW operation
                if (propertyName.Equals(IoParamCounterParameter))
                {
                    // Both checks compare the property name with fixed counter names, so a name
                    // matching neither leaves the result false.
                    result = CheckIoParamFileDifferences(nso, localFilePath, iedFilePath, false);
                }

                if (propertyName.Equals(RioConfigCounterParameter))
                {
                    result = IsConfigurationChanged(nso, localFilePath, iedFilePath);
                }

                new PCMToolMessage("Checksum Validation Done for PropertyName: " + propertyName + " Result= " + result.ToString(), Category.INFORMATION, string.Empty, nso.Caption);
                return result;
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Error in Updating the Counter Property " + propertyName + " Exception= " + ex, Category.INFORMATION, string.Empty, nso.Caption);
            }
            return false;
        }

        /// <summary>
        /// Returns true when the files differ or cannot be compared: either file missing, the IED
        /// file empty, or either NamPlt configRev value absent. When the configRev values agree,
        /// the tACT private section decides. An exception while loading or comparing is logged and
        /// gives false.
        /// </summary>
        private static bool IsConfigurationChanged(IPCMNavigatorStructureObject nso, string localFilePath, string iedFilePath)
        {
            try
            {
                //The Files should exist to compare and determine the checksums.
                if (File.Exists(localFilePath) == false || File.Exists(iedFilePath) == false)
                    return true;

                if (File.ReadAllBytes(iedFilePath).Length == 0)
                    return true;

                // Whitespace is not preserved, so indentation-only text nodes are dropped before
                // the tACT children's OuterXml is compared.
                XmlDocument xmlDocLocal = new XmlDocument();
                xmlDocLocal.PreserveWhitespace = false;
                xmlDocLocal.Load(localFilePath);

                XmlDocument xmlDocIed = new XmlDocument();
                xmlDocIed.PreserveWhitespace = false;
                xmlDocIed.Load(iedFilePath);

                //compare the namplt configRev first.
                string xPath = "/SCL/IED/AccessPoint/Server/LDevice[@inst = 'LD0']/LN0[@lnClass = 'LLN0']/DOI[@name='NamPlt']/DAI[@name='configRev']/Val";

                XmlNode localNamePlateChecksum = XMLHandler.GetXPathNode(xmlDocLocal, xPath);
                XmlNode ledIdNamePlateChecksum = XMLHandler.GetXPathNode(xmlDocIed, xPath);

                if (localNamePlateChecksum == null || ledIdNamePlateChecksum == null)
                    return true;

                new PCMToolMessage("Local File NamPlt Checksum: " + localNamePlateChecksum.InnerText, Category.INFORMATION, string.Empty, nso.Caption);
                new PCMToolMessage("Ied File NamPlt Checksum: " + ledIdNamePlateChecksum.InnerText, Category.INFORMATION, string.Empty, nso.Caption);

                //Check the confRev of the namplt
                if (localNamePlateChecksum.InnerText.Equals(ledIdNamePlateChecksum.InnerText) == false)
                {
                    // configRev values are compared as raw text, so 1 and 01 count as different.
                    return true;
                }

                //tACTSection compare
                xPath = "/local:SCL/local:IED/local:Private[@type='tACT']";
                if (VerifyTactSection(nso, xmlDocLocal, xPath, xmlDocIed) == true)
                    return true;
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Error in Comparing RioConf File. Exception= " + ex, Category.INFORMATION, string.Empty, nso.Caption);
            }
            return false;
        }

        /// <summary>
        /// Returns true when the tACT sections differ. Both nodes must exist and have the same
        /// number of children, and then only their first children are compared. Every child of the
        /// local one must have an identical OuterXml among the IED one's children, in any order.
        /// Example: local {a, b} against IED {b, a} gives false, while local {a, c} gives true.
        /// </summary>
        private static bool VerifyTactSection(IPCMNavigatorStructureObject nso, XmlDocument xLocalDoc, string xPath, XmlDocument xIedDoc)
        {
            bool isMatched = true;
            try
            {
                XmlNode localXmlNode = XMLHandler.GetXPathNode(xLocalDoc, xPath);
                XmlNode iedXmlNode = XMLHandler.GetXPathNode(xIedDoc, xPath);

                if (localXmlNode == null || iedXmlNode == null)
                    return true;

                if (localXmlNode.ChildNodes.Count != iedXmlNode.ChildNodes.Count)
                    return true;

                localXmlNode = localXmlNode.ChildNodes[0];
                iedXmlNode = iedXmlNode.ChildNodes[0];

                foreach (XmlNode localChildNode in localXmlNode.ChildNodes)
                {
                    // isMatched is reset for each local child, and the outer loop stops at the
                    // first child with no identical counterpart. If the local first child has no
                    // children at all, isMatched stays true and the method returns false.
                    isMatched = false;
                    foreach (XmlNode iedChildNode in iedXmlNode.ChildNodes)
                    {
                        isMatched = iedChildNode.OuterXml.Equals(localChildNode.OuterXml);
                        if (isMatched == true)
                        {
                            break;
                        }
                    }
                    if (isMatched == false)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Error in Verifying tACT Section. Exception= " + ex, Category.INFORMATION, string.Empty, nso.Caption);
            }
            return !isMatched;
        }

        /// <summary>
        /// Treats the files as different when either checksum is empty, which is how
        /// CalculateFileCheckSum reports a failure, or when any exception occurs. Otherwise it
        /// compares the two MD5 hex strings.
        /// </summary>
        private static bool CompareFileCheckSums(IPCMNavigatorStructureObject nso, string localFile, string iedFile)
        {
            try
            {
                string strLocalChecksum = CalculateFileCheckSum(nso, localFile);

                if (string.IsNullOrEmpty(strLocalChecksum))
                    return true;

                new PCMToolMessage("Checksum Calculation For : " + localFile + " Checksum= " + strLocalChecksum, Category.INFORMATION, string.Empty, nso.Caption);

                string strIedChecksum = CalculateFileCheckSum(nso, iedFile);
                if (string.IsNullOrEmpty(strIedChecksum))
                    return true;

                new PCMToolMessage("Checksum Calculation For : " + iedFile + " Checksum= " + strIedChecksum, Category.INFORMATION, string.Empty, nso.Caption);

                return !strLocalChecksum.Equals(strIedChecksum);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Failed to Compare the File Checksums: " + ex, Category.INFORMATION, string.Empty, nso.Caption);
            }
            return true;
        }

        private static string CalculateFileCheckSum(IPCMNavigatorStructureObject nso, string filePath)
        {
            string strChecksum = string.Empty;
            try
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, (int)stream.Length);
                    byte[] byteArray = buffer;

                    // MD5 yields 16 bytes, each written as two lowercase hex digits, so a
                    // successful result is 32 characters. A failure is logged and returns an empty
                    // string.
                    byte[] hash = new MD5CryptoServiceProvider().ComputeHash(byteArray);
                    strChecksum = hash.Aggregate(strChecksum, (current, b) => current + b.ToString("x2").ToLowerInvariant());
                }
                return strChecksum;
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Failed to Calculate the File Checksum: " + filePath + " " + ex, Category.INFORMATION, string.Empty, nso.Caption);
            }
            return strChecksum;
        }

        /// <summary>
        /// This method will create the Supervision Counter if it is being request RIO600 390 SP5. 
        /// A new counter is appended to the /IED/Position[@id = '0' and @type = 'General'] node in the local .xml file.
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="filePath"></param>
        /// <param name="parameterName"></param>
        public static void CreateSuperVisionCounter(IPCMNavigatorStructureObject nso, string filePath, string parameterName)
        {
            // A null name does nothing, and names other than the two counter parameters pass both
            // checks below without effect. GetIEDVersion's string goes through Version.Parse, so
            // 1.6 stops here while 1.7 or 2.0 continue.
            if (parameterName == null)
                return;

            //This featrue is not applicable for all the builds
            if (Version.Parse(GetIEDVersion(nso)) < new Version(1, 7))
                return;

            if (RioConfigCounterParameter.Equals(parameterName))
            {
                CreateConfigCounterEntry(nso, filePath, RioConfigCounterParameter);
            }

            if (IoParamCounterParameter.Equals(parameterName))
            {
                CreateConfigCounterEntry(nso, filePath, IoParamCounterParameter);
            }
        }

        /// <summary>
        /// This method sets the counter value for each Counter i.e  RIOConfigCounter and ParamConfigCounter
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="filePath"></param>
        /// <param name="parameterName"></param>
        /// <param name="isUpdateRequired"></param>
        public static void UpdateSuperVisionCounterValue(IPCMNavigatorStructureObject nso, string filePath, string parameterName, bool isUpdateRequired)
        {
            // Same gate and dispatch as CreateSuperVisionCounter, but the chosen counter is then
            // raised or kept depending on isUpdateRequired.
            if (parameterName == null)
                return;

            //This featrue is not applicable for all the builds
            if (Version.Parse(GetIEDVersion(nso)) < new Version(1, 7))
                return;

            if (RioConfigCounterParameter.Equals(parameterName))
            {
                UpdateCounterValue(nso, filePath, RioConfigCounterParameter, isUpdateRequired);
            }

            if (IoParamCounterParameter.Equals(parameterName))
            {
                UpdateCounterValue(nso, filePath, IoParamCounterParameter, isUpdateRequired);
            }
        }

        /// <summary>
        /// Ensures the General position node holds a P element named after the counter, and sets
        /// its text to the value currently in the device's IO parameter file, or 0 if there is
        /// none. A missing file or General node leaves the file untouched; otherwise it is saved
        /// even when the value did not change.
        /// </summary>
        private static void CreateConfigCounterEntry(IPCMNavigatorStructureObject nso, string filePath, string parameterName)
        {
            if (File.Exists(filePath) == false)
                return;

            XmlDocument xmlDoc = new XmlDocument();
            string xPath = "/IED/Position[@id = '0' and @type = 'General']";

            xmlDoc.PreserveWhitespace = false;
            xmlDoc.Load(filePath);

            // Counters are kept only under the Position element with id 0 and type General.
            XmlNode genderNode = xmlDoc.SelectSingleNode(xPath);

            if (genderNode == null)
                return;

            xPath += "/P[@name = '" + parameterName + "']";
            XmlNode configCounter = xmlDoc.SelectSingleNode(xPath);

            string existingCounter = GetExistingCounterValue(nso, parameterName).ToString();

            if (configCounter == null)
            {
                configCounter = genderNode.AppendChild(xmlDoc.CreateElement("P"));
                if (configCounter.Attributes != null)
                {
                    XmlAttribute nameAtt = configCounter.Attributes.Append(xmlDoc.CreateAttribute("name"));
                    nameAtt.Value = parameterName;
                }
            }
            configCounter.InnerText = existingCounter;
            new PCMToolMessage("CreateConfigCounterEntry Value for  : " + parameterName + " Value= " + existingCounter, Category.INFORMATION, string.Empty, nso.Caption);

            xmlDoc.Save(filePath);
        }

        /// <summary>
        /// Reads the counter from the IED IO parameter file in the AD file directory, never from
        /// the local file. A missing or empty file, a missing or empty node, or non-integer text
        /// all give 0. Exceptions are logged and also give 0.
        /// </summary>
        private static int GetExistingCounterValue(IPCMNavigatorStructureObject nso, string parameterName)
        {
            int counterValue = 0;
            try
            {
                string iedFilePath = Path.Combine(GetADFileDirectory(nso), IedIoParamFileName);

                if ((string.IsNullOrEmpty(iedFilePath) || File.Exists(iedFilePath) == false) || File.ReadAllBytes(iedFilePath).Length==0)
                    return 0;

                string xPath = "/IED/Position[@id = '0' and @type = 'General']/P[@name = '" + parameterName + "']";

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.PreserveWhitespace = false;
                xmlDoc.Load(iedFilePath);

                XmlNode node = xmlDoc.SelectSingleNode(xPath);

                if (node == null || string.IsNullOrEmpty(node.InnerText))
                    return 0;

                int counter = 0;
                counterValue = int.TryParse(node.InnerText, out counter) ? counter : 0;
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Error in GetExistingCounterValue. Exception= " + ex, Category.INFORMATION, string.Empty, nso.Caption);
            }

            return counterValue;
        }
        
        #endregion

        #region SCL Handler

        /// <summary>
        /// Uses the same lookup as CreateConfigCounterEntry, but the final text comes from
        /// GetUpdatedCounterValue, so the written value is the device's counter, raised by one when
        /// an update is required. Example: a device counter of 7 with isUpdateRequired true writes
        /// 8; with false it writes 7.
        /// </summary>
        private static void UpdateCounterValue(IPCMNavigatorStructureObject nso, string filePath, string parameterName, bool isUpdateRequired)
        {
            if (File.Exists(filePath) == false)
                return;

            string xPath = "/IED/Position[@id = '0' and @type = 'General']";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.PreserveWhitespace = false;
            xmlDoc.Load(filePath);

            XmlNode genderNode = xmlDoc.SelectSingleNode(xPath);

            if (genderNode == null)
                return;

            xPath += "/P[@name = '" + parameterName + "']";
            XmlNode configCounter = xmlDoc.SelectSingleNode(xPath);

            string existingCounter = GetExistingCounterValue(nso, parameterName).ToString();

            if (configCounter == null)
            {
                configCounter = genderNode.AppendChild(xmlDoc.CreateElement("P"));
                if (configCounter.Attributes != null)
                {
                    XmlAttribute nameAtt = configCounter.Attributes.Append(xmlDoc.CreateAttribute("name"));
                    nameAtt.Value = parameterName;
                    // A newly created node first receives the device value; it is overwritten
                    // below in every case.
                    configCounter.InnerText = existingCounter;
                }
            }

            string counterValue = GetUpdatedCounterValue(nso, parameterName, isUpdateRequired, existingCounter);

            configCounter.InnerText = counterValue;
            new PCMToolMessage("Counter Value for  : " + parameterName + " Value= " + counterValue, Category.INFORMATION, string.Empty, nso.Caption);

            xmlDoc.Save(filePath);
        }

        /// <summary>
        /// Without an update, the device value passes through unchanged. With an update, an integer
        /// below 65535 is incremented, 65535 logs an error message and wraps to 1, and non-integer
        /// text or any value above 65535 becomes 1. Example: 65534 gives 65535, and 65535 gives 1.
        /// </summary>
        private static string GetUpdatedCounterValue(IPCMNavigatorStructureObject nso, string parameterName, bool isUpdateRequired, string existingCounterInFile)
        {
            string updatedVal = existingCounterInFile;
            try
            {
                if (isUpdateRequired == true)
                {
                    int existingCounter = 1;
                    if (int.TryParse(existingCounterInFile, out existingCounter) == true)
                    {
                        //A ushort counter can have a max value of 65535
                        if (existingCounter == ushort.MaxValue)
                        {
                            new PCMToolMessage(
                                    string.Format(Dyn_ConPackUtilities.ParameterErrorMsg, parameterName),
                                    Category.ERROR, string.Empty, nso.Caption);
                        }
                        updatedVal = (65535 > existingCounter) ? (existingCounter + 1).ToString() : "1";
                    }
                    else
                    {
                        updatedVal = "1";
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Error while updating the counter. " + ex, Category.INFORMATION, string.Empty, nso.Caption);
                updatedVal = existingCounterInFile;
            }
            return updatedVal;
        }

        /// <summary>
        /// This method does all the supervision counter activities required to be performed post upload data/information
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="localPath"></param>
        /// <param name="iedFilePath"></param>
        public static void UpdateSuperVisionDataCountersDuringPstWrite(IPCMNavigatorStructureObject nso, string localPath, string iedFilePath)
        {
            //This featrue is not applicable for all the builds
            if (Version.Parse(GetIEDVersion(nso)) < new Version(1, 7))
                return;

            // Runs after a parameter write. Both counter entries are first set to the device
            // values in the local file. Only the IO parameter counter is then raised, and only
            // when non-position parameters differ from the device copy; the configuration counter
            // is not raised here. Any exception is logged as a warning.
            try
            {
                //Create the IoParamCounter if not present before comparison
                CreateSuperVisionCounter(nso, localPath, IoParamCounterParameter);
                CreateSuperVisionCounter(nso, localPath, RioConfigCounterParameter);

                // This comparison runs after both entries are written, so the local file already
                // carries the device's counter values when it is read.
                bool isUpdateRequired = IsUpdateCounterRequired(nso, localPath, iedFilePath, IoParamCounterParameter);
                UpdateSuperVisionCounterValue(nso, localPath, IoParamCounterParameter, isUpdateRequired);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(Dyn_ConPackUtilities.ErrorInUpdatingSupervisionDataCounters + " " + ex, Category.WARNING, string.Empty, nso.Caption);
            }
        }

        /// <summary>
        /// This method does all the supervision counter activities required to be performed post upload configuration
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="pcmConfigFile"></param>
        /// <param name="deviceConfigFile"></param>
        /// <param name="ioParamFilePath"></param>
        public static void UpdateSuperVisionDataCountersDuringCrw(IPCMNavigatorStructureObject nso, string pcmConfigFile, string deviceConfigFile, string ioParamFilePath)
        {
            //This featrue is not applicable for all the builds
            if (Version.Parse(GetIEDVersion(nso)) < new Version(1, 7))
                return;

            // Runs after a configuration write. The configuration counter is raised when the
            // configuration files differ or, failing that, when the position parameters of the IO
            // parameter files differ. The IO parameter counter is raised when non-position
            // parameters differ. Both counters are written to the local IO parameter file.
            string iedIoParamFile = Path.Combine(GetADFileDirectory(nso), IedIoParamFileName);

            try
            {
                //Create the param file counters if not present before comparison
                CreateSuperVisionCounter(nso, ioParamFilePath, RioConfigCounterParameter);
                CreateSuperVisionCounter(nso, ioParamFilePath, IoParamCounterParameter);

                bool isRioConfigUpdateRequired = IsUpdateCounterRequired(nso, pcmConfigFile, deviceConfigFile, RioConfigCounterParameter);
                bool isIoParamUpdateRequired = IsUpdateCounterRequired(nso, ioParamFilePath, iedIoParamFile, IoParamCounterParameter);
                //Set the Io Param Counter value to local file

                if (isRioConfigUpdateRequired == false)
                {
                    //Check the Io params if is Rio Configuration did not update
                    isRioConfigUpdateRequired = CheckIoParamFileDifferences(nso, ioParamFilePath, iedIoParamFile, true);
                }
                UpdateSuperVisionCounterValue(nso, ioParamFilePath, RioConfigCounterParameter, isRioConfigUpdateRequired);

                UpdateSuperVisionCounterValue(nso, ioParamFilePath, IoParamCounterParameter, isIoParamUpdateRequired);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(Dyn_ConPackUtilities.ErrorInUpdatingSupervisionDataCountersCRW + " " + ex, Category.WARNING, string.Empty, nso.Caption);
            }
            finally
            {
                // The IED IO parameter file and the device configuration file are deleted here on
                // success and failure alike. A later GetExistingCounterValue call therefore finds
                // no file and returns 0 until the file is fetched again.
                if (File.Exists(iedIoParamFile))
                {
                    File.Delete(iedIoParamFile);
                }

                if (File.Exists(deviceConfigFile))
                {
                    File.Delete(deviceConfigFile);
                }
            }
        }
        /// <summary>
        /// This method returns whether configurations have updated in IedIOParams.xml post CRW operation
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="localFile"></param>
        /// <param name="deviceFile"></param>
        /// <returns></returns>
        private static bool CheckIoParamFileDifferences(IPCMNavigatorStructureObject nso, string localFile, string deviceFile, bool checkPositionUpdates)
        {
            //If params file not updated then also check the Io param file values difference
            
            Dictionary<string, string> localParams = new Dictionary<string, string>();
            // Compares either the position parameters (checkPositionUpdates true) or the other
            // parameters of the two files. It returns true on a different count, a key missing
            // from the device file, or a different value. GetParameterDictionary returns the
            // non-position parameters and hands back the position ones through its out argument,
            // replacing the dictionaries created here.
            Dictionary<string, string> localPositionParams = new Dictionary<string, string>();

            Dictionary<string, string> deviceParams = new Dictionary<string, string>();
            Dictionary<string, string> devicePositionParams = new Dictionary<string, string>();

            // Get the parameter dictionary from the local file
            localParams = GetParameterDictionary(localFile, out localPositionParams);
            // Get the parameter dictionary from the Device file
            deviceParams = GetParameterDictionary(deviceFile, out devicePositionParams);

            if (checkPositionUpdates == true)
            {
                // Position mode uses direct key lookup. Example: local {p1: 1, p2: 2} against
                // device {p1: 1, p2: 3} returns true at p2 without logging.
                if (localPositionParams.Count.Equals(devicePositionParams.Count) == false)
                    return true;

                bool isDifferent = false;
                foreach (KeyValuePair<string, string> keyValPair in localPositionParams)
                {
                    //Check if device param file contains the same keycontent like that of local file
                    if (devicePositionParams.ContainsKey(keyValPair.Key) == false)
                        return true;

                    isDifferent = !devicePositionParams[keyValPair.Key].Equals(keyValPair.Value);
                    if (isDifferent == true)
                    {
                        break;
                    }
                }
                return isDifferent;
            }
            else
            { 
                // This branch scans the device entries linearly for each local key. It logs a
                // changed value and returns true on the first difference or missing key. Example:
                // local {a: 1} and device {a: 2} logs a and returns true.
                if (localParams.Count.Equals(deviceParams.Count) == false)
                    return true;

                bool isDifferent = false;
                foreach (KeyValuePair<string, string> keyValPair in localParams)
                {
                    bool isFound = false;
                    // Find the Idenetified signal in the device file by comparing the keys
                    foreach (KeyValuePair<string, string> deviceKeyValPair in deviceParams)
                    {
                        isFound = keyValPair.Key.Equals(deviceKeyValPair.Key);
                        if (isFound == true)
                        {
                            isDifferent = !keyValPair.Value.Equals(deviceKeyValPair.Value);
                            if (isDifferent == true)
                            {
                                new PCMToolMessage("RIO600: Param Value Updated For " + keyValPair.Key +
                                    " IED Value= " + deviceKeyValPair.Value + " Local Value=" + keyValPair.Value,
                                    Category.INFORMATION, string.Empty, nso.Caption);
                            }
                            break;
                        }
                    }
                    if (isFound == false)
                        return true;

                    if (isDifferent == true)
                        return true;
                }
                return false;
            }
        }

        
        #endregion

        
    }
}
