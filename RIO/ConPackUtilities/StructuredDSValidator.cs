/*
 * Builds and then uses a per-device cache of data attribute paths read from an SCL device file.
 * CreateSignalsFile walks each logical node of the named IED through its LNodeType, DOType and
 * DAType templates, using GetLNTypeSCL, GetLNodeType, GetDOs and the recursive GetDAs. It writes
 * every leaf path, dotted as LD.PrefixClass.DO.DA, as a Signal element in a file next to the AD
 * file. IsDataSetHavingStructuredData creates that file when it is absent and then checks each
 * dataset entry of the IED against it. Failures are caught and turned into error PCMToolMessages
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Reflection;
using System.IO;

using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public class StructuredDSValidator
    {
        /// <summary>
        /// Path under construction, shared between GetDOs and GetDAs: GetDOs sets it to the LN and
        /// DO name, GetDAs appends DA names and resets it to its dosignal argument after each
        /// child, so calls on one instance must not overlap.
        /// </summary>
        private string signal = string.Empty;

        protected static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities", System.Reflection.Assembly.GetExecutingAssembly());

        public StructuredDSValidator()
        {
        }

        /// <summary>
        /// Creates a signals file which holds all the structured data signals for a given device.
        /// </summary>
        /// <param name="nso">device's NSO</param>
        /// <param name="ad_doc_device">device's ad</param>
        public void CreateSignalsFile(IPCMNavigatorStructureObject nso, string ad_doc_device, string iedName)
        {
            string filePath = string.Empty;
            string state = string.Empty;
            string structDataConfig = string.Empty;
            // Every generated signal starts with the inst of the LDevice that holds the node, or
            // "LD0" when that LDevice has no inst.
            string strPrefix = "LD0";
            List<string> l_LNTypes = new List<string>();
            XmlDocument signalsDoc = null;
            XmlDocument adDeviceDoc = null;
            string LNName = string.Empty;
            string prefix = string.Empty;
            string lnClass = string.Empty;

            try
            {
                adDeviceDoc = new XmlDocument();
                adDeviceDoc.Load(ad_doc_device);
                
                // The name combines the NSO GUID with the hash of the order code value, so a
                // different order code gives a different file; the writer below overwrites an
                // existing file of the same name.
                filePath = Path.Combine(new FileInfo(ConPackUtilitiesRIO.GetADFilePath(nso)).DirectoryName,
                    nso.GuidValue + "_" + ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso).GetHashCode() + "_Signals.xml");

                signalsDoc = new XmlDocument();
                signalsDoc.PreserveWhitespace = true;
                signalsDoc.AppendChild(signalsDoc.CreateElement("Signals"));
                // Selects every child element of every LDevice of the named IED, so LN0 is walked
                // as well as LN.
                structDataConfig = "/SCL/IED[@name = '" + iedName + "']/AccessPoint/Server/LDevice/*";

                foreach (XmlNode lnNode in XMLHandler.GetXPathNodes(adDeviceDoc, structDataConfig))
                {
                    XmlAttribute ldInstAttr = lnNode.ParentNode.Attributes["inst"];
                    strPrefix = ldInstAttr != null ? ldInstAttr.Value : "LD0";
                    // Example: inst CTRL, prefix Q0, lnClass XCBR, lnType T1 give LNName
                    // CTRL.Q0XCBR and key CTRL.Q0XCBR.T1; a node without lnClass changes neither
                    // value and keeps those of the previous node.
                    if (lnNode.Attributes["prefix"] != null && lnNode.Attributes["lnClass"] != null)
                    {
                        LNName = strPrefix + "." + lnNode.Attributes["prefix"].Value + lnNode.Attributes["lnClass"].Value;
                        prefix = strPrefix + "." + lnNode.Attributes["prefix"].Value + lnNode.Attributes["lnClass"].Value + "." + lnNode.Attributes["lnType"].Value;
                    }
                    else if (lnNode.Attributes["prefix"] == null && lnNode.Attributes["lnClass"] != null)
                    {
                        LNName = strPrefix + "." + lnNode.Attributes["lnClass"].Value;
                        prefix = strPrefix + "." + lnNode.Attributes["lnClass"].Value + "." + lnNode.Attributes["lnType"].Value;
                    }

                    // The key holds the LN name and its type, so one logical node listed twice is
                    // expanded once, while different nodes sharing a type are each expanded
                    // because their names differ.
                    if (!l_LNTypes.Contains(prefix) && lnNode.Attributes["lnType"] != null)
                    {
                        l_LNTypes.Add(prefix);
                        GetLNTypeSCL(lnNode.Attributes["lnType"].Value, ref adDeviceDoc, ref signalsDoc, LNName);
                    }
                }

                XmlTextWriter writer = new XmlTextWriter(filePath, System.Text.Encoding.UTF8);
                signalsDoc.WriteContentTo(writer);
                writer.Flush();
                writer.Close();
                signalsDoc = null;
                writer = null;
            }
            catch (Exception ex)
            {
                // No exception leaves this method; the error message combines the resource text
                // with the exception message, and no file is written when the failure happens
                // before the writer is opened.
                PCMToolMessage err = new PCMToolMessage(resourceManager.GetString("err_CreatingSignalsFile") +
                    ex.Message, Category.Error);
            }
        }

        /// <summary>
        /// Each call starts its own l_signals list, so duplicate suppression works per logical
        /// node, not across the whole file.
        /// </summary>
        private void GetLNTypeSCL(string LNType, ref XmlDocument ad_doc, ref XmlDocument res_doc, string ln_Name)
        {
            string state = string.Empty;
            string xp_root = "/SCL/DataTypeTemplates";
            string xp_LNodeType = xp_root + "/LNodeType[@id='" + LNType + "']";
            List<String> l_signals = new List<string>();
            GetLNodeType(LNType, xp_root, ref ad_doc, ref res_doc, ref l_signals, ln_Name);
            xp_root = null;
        }

        private void GetLNodeType(string LNType, string xp_root, ref XmlDocument ad_doc, ref XmlDocument res_doc, ref List<String> l_signals, string ln_Name)
        {
            // Children of the matching LNodeType, normally its DO elements; an unknown LNType
            // selects nothing and adds no signals.
            string xPath = xp_root + "/LNodeType[@id='" + LNType + "']/*";
            GetDOs(ref ad_doc, xp_root, xPath, ref res_doc, ref l_signals, ln_Name);
        }

        private void GetDOs(ref XmlDocument ad_doc, string xp_root, string xPath, ref XmlDocument res_doc, ref List<string> l_signals, string ln_Name)
        {
            XmlNodeList lst_DOs = XMLHandler.GetXPathNodes(ad_doc, xPath);
            string doName = string.Empty;
            string DOType = string.Empty;

            foreach (XmlNode n_DO in lst_DOs)
            {
                // Children without a type attribute are skipped; one with a type but no name
                // attribute throws, and that exception reaches the catch in CreateSignalsFile.
                if (n_DO.Attributes["type"] != null)
                {
                    DOType = n_DO.Attributes["type"].Value.ToString();
                    doName = n_DO.Attributes["name"].Value.ToString();
                    // Example: LNName CTRL.Q0XCBR and DO Pos give CTRL.Q0XCBR.Pos, which is also
                    // passed to GetDAs as the path to restore after each attribute.
                    signal = ln_Name + "." + doName;
                    xPath = xp_root + "/DOType[@id='" + DOType + "']/*";
                    GetDAs(ref ad_doc, xp_root, ref res_doc, xPath, signal, ref l_signals);
                }
            }

            lst_DOs = null;
        }

        private void GetDAs(ref XmlDocument ad_doc, string xp_root, ref XmlDocument res_doc, string xPath, string dosignal, ref List<string> l_signals)
        {
            XmlNodeList lst_DAs = XMLHandler.GetXPathNodes(ad_doc, xPath);
            string daName = string.Empty;
            string bType = string.Empty;
            string DAType = string.Empty;
            try
            {
                foreach (XmlNode n_DA in lst_DAs)
                {
                    // Three cases: a child with both bType and type is either an enum leaf or a
                    // structure to expand; one with only a type is expanded through DOType as a
                    // sub-object; anything else is a leaf.
                    if (n_DA.Attributes["bType"] != null && n_DA.Attributes["type"] != null)
                    {
                        bType = n_DA.Attributes["bType"].Value.ToString();
                        DAType = n_DA.Attributes["type"].Value.ToString();
                        daName = n_DA.Attributes["name"].Value.ToString();
                        signal = signal + "." + daName;

                        if (!string.Equals(bType, "Enum", StringComparison.InvariantCultureIgnoreCase))
                        {
                            xPath = xp_root + "/DAType[@id='" + DAType + "']/*";
                            XmlNodeList daTypeNodes = XMLHandler.GetXPathNodes(ad_doc, xPath);

                            foreach (XmlNode node in daTypeNodes)
                            {
                                if (bType != "Enum" && !l_signals.Contains(signal))
                                {
                                    // The extended path becomes the callee's dosignal, so signal
                                    // is back to this path when the call returns; the call runs
                                    // once per child found, and leaves already recorded are not
                                    // added again.
                                    GetDAs(ref ad_doc, xp_root, ref res_doc, xPath, signal, ref l_signals);
                                }
                            }
                        }
                        else
                        {
                            if (!l_signals.Contains(signal))
                            {
                                // Enum attributes are leaves: the full path is recorded in
                                // l_signals and appended as a Signal element.
                                l_signals.Add(signal);
                                XmlElement newNode = res_doc.CreateElement("Signal");
                                newNode.InnerText = signal;
                                res_doc.DocumentElement.AppendChild(newNode);
                            }
                        }
                    }
                    else if (n_DA.Attributes["type"] != null)
                    {
                        DAType = n_DA.Attributes["type"].Value.ToString();
                        daName = n_DA.Attributes["name"].Value.ToString();
                        xPath = xp_root + "/DOType[@id='" + DAType + "']";
                        XmlNodeList daTypeNodes = XMLHandler.GetXPathNodes(ad_doc, xPath);

                        foreach (XmlNode node in daTypeNodes)
                        {
                            if (!l_signals.Contains(signal))
                            {
                                signal = signal + "." + daName;
                                xPath = xp_root + "/DOType[@id='" + DAType + "']/*";
                                GetDAs(ref ad_doc, xp_root, ref res_doc, xPath, signal, ref l_signals);
                            }
                        }
                    }
                    else
                    {
                        // Children without a type end the path here; for example CTRL.Q0XCBR.Pos
                        // plus q gives the leaf CTRL.Q0XCBR.Pos.q.
                        daName = n_DA.Attributes["name"].Value.ToString();
                        signal = signal + "." + daName;

                        if (!l_signals.Contains(signal))
                        {
                            l_signals.Add(signal);
                            XmlElement newNode = res_doc.CreateElement("Signal");
                            newNode.InnerText = signal;
                            res_doc.DocumentElement.AppendChild(newNode);
                        }
                    }

                    // Restores the caller's path so the next sibling starts from the same prefix
                    // rather than from this child's extended name.
                    signal = dosignal;
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop at this level, leaving the remaining siblings
                // unvisited, but the calling level carries on with its own next child.
                PCMToolMessage err1 = new PCMToolMessage(resourceManager.GetString("err_GettingDataAttribs") +
                    signal + ex.Message, Category.Error);
            }

            lst_DAs = null;
        }

        #region StructuredData validation

        /// <summary>
        /// Returns true at the first dataset entry whose path is not among the cached signals, and
        /// false when every entry is found, when no dataset matches, or when an exception is
        /// caught.
        /// </summary>
        public bool IsDataSetHavingStructuredData(IPCMNavigatorStructureObject nso, string deviceFileLocation)
        {
            XmlDocument adDoc = null;
            string filePath = string.Empty;
            string deviceXpath = string.Empty;
            List<string> structuredDO = new List<string>();
            string LNName = string.Empty;
            string IEDName = string.Empty;

            try
            {
                // Without SCLTechnicalKey the IED name stays empty, so both the walk and the
                // dataset query match only an IED whose name attribute is empty.
                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                {
                    IEDName = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                }

                filePath = Path.Combine(new FileInfo(ConPackUtilitiesRIO.GetADFilePath(nso)).DirectoryName,
                    nso.GuidValue + "_" + ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso).GetHashCode() + "_Signals.xml");

                // An existing file is reused as it is, even if the device file has changed under
                // the same GUID and order code.
                if (!File.Exists(filePath))
                {
                    CreateSignalsFile(nso, deviceFileLocation, IEDName);
                }

                adDoc = new XmlDocument();
                adDoc.Load(filePath);
                deviceXpath = "/Signals/*";

                foreach (XmlNode signalNode in XMLHandler.GetXPathNodes(adDoc, deviceXpath))
                {
                    structuredDO.Add(signalNode.InnerText);
                }

                LNName = string.Empty;
                adDoc = new XmlDocument();
                adDoc.Load(deviceFileLocation);
                deviceXpath = "/SCL/IED[@name='" + IEDName + "']/AccessPoint/Server/LDevice/LN0/DataSet";

                foreach (XmlNode dataSetNode in XMLHandler.GetXPathNodes(adDoc, deviceXpath))
                {
                    foreach (XmlNode dsElement in dataSetNode.ChildNodes)
                    {
                        // Builds the same dotted form as the signals; ldInst CTRL, prefix Q0,
                        // lnClass XCBR, doName Pos, daName q give CTRL.Q0XCBR.Pos.q, and without
                        // daName the string ends in a dot, CTRL.Q0XCBR.Pos., and is compared that
                        // way.
                        LNName = System.Convert.ToString(dsElement.Attributes["ldInst"].Value) + ".";

                        if (dsElement.Attributes["prefix"] != null)
                        {
                            LNName += System.Convert.ToString(dsElement.Attributes["prefix"].Value) +
                                System.Convert.ToString(dsElement.Attributes["lnClass"].Value) + "." +
                                System.Convert.ToString(dsElement.Attributes["doName"].Value) + ".";
                        }
                        else
                        {
                            LNName += System.Convert.ToString(dsElement.Attributes["lnClass"].Value) + "." +
                                System.Convert.ToString(dsElement.Attributes["doName"].Value) + ".";
                        }

                        if (dsElement.Attributes["daName"] != null)
                            LNName += System.Convert.ToString(dsElement.Attributes["daName"].Value);

                        if (!structuredDO.Contains(LNName))
                        {
                            PCMToolMessage err = new PCMToolMessage("Structured data: " + LNName + " in dataset - " +
                                System.Convert.ToString(dataSetNode.Attributes["name"].Value), Category.Error);
                            // Returns on the first missing entry, so later entries and datasets
                            // are not checked and only this one is reported.
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PCMToolMessage err = new PCMToolMessage(resourceManager.GetString("err_CheckingForStructuredData") +
                    ex.Message, Category.Error);
            }

            return false;
        }
        #endregion

    }
}
