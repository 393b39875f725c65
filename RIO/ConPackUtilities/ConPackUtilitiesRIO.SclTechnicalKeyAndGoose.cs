/*
 * Edits IEC 61850 SCL XML files for one device: it prunes DataSet entries and report controls that
 * no used function block needs, renames the device's technical key and rewrites its network
 * addresses, and moves GOOSE input references (ExtRef) and SubNetwork sections between SCL files.
 * Most methods load a file into an XmlDocument, select nodes with XMLHandler.GetXPathNodes, change
 * them, and save back to the same path. Steps are wrapped in their own try blocks, so one failing
 * step is reported and later steps still run. Where a method returns bool, false means at least
 * one step failed. Where the technical key appears in a query, steps that select nodes by the old
 * key must run before the step that renames it.
 */
#region using
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;




#endregion

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// This is the main class for ConPackUtilities RIO
    /// </summary>
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, System.IDisposable
    {
        /// <summary>
        /// CleanDataSets
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="newDocument"></param>
        public void CleanDataSets(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, System.Xml.XmlDocument newDocument)
        {
            // Gathers the names that decide which DataSet entries survive: truncated function
            // block names from the applications, then hardware module names from the housing.
            List<string> fbNames = new List<string>();
            Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock> usedFBInstances = new Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock>();
            Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule> IODevices = new Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule>();
            List<System.Xml.XmlNode> nodesToBeRemoved = new List<XmlNode>();
            List<string> rcbsNotInDataSet = new List<string>();
            List<string> rcbsInDataset = new List<string>();
            System.Text.StringBuilder rcbDataSets = new StringBuilder();
            // Set when the ARC function block is in use; it keeps ARC-prefixed DataSet entries
            // that match no used name.
            bool hasArc = false;
            try
            {
                DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer cds = (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED mainObject = cds.GetRootIEDObject(nso);

                // The conversion-function list read from the device's AD file goes to
                // GetFBsFromApplication, which fills usedFBInstances through the ref argument for
                // each application in turn.
                List<string> conversionFunctions = GetConversionFunctions(GetADFilePath(nso));
                foreach (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IApplication application in mainObject.Applications)
                {
                    GetFBsFromApplication(application, ref usedFBInstances, conversionFunctions);
                }

                // The housing's modules replace the empty dictionary; their keys are added to
                // fbNames later without a duplicate check.
                IODevices = GetHWsFromHousing(mainObject.Housing);

                foreach (String name in usedFBInstances.Keys)
                {
                    // Everything from the first underscore on is cut off, so "LD0.PTRC1_2" and
                    // "LD0.PTRC1_3" both become "LD0.PTRC1" and are stored once.
                    if (name.Contains("_"))
                    {
                        if (!fbNames.Contains(name.Substring(0, name.IndexOf("_"))))
                            fbNames.Add(name.Substring(0, name.IndexOf("_")));
                    }
                    else
                    {
                        if (!fbNames.Contains(name))
                            fbNames.Add(name);
                    }
                    // Compared against the untruncated key, case-insensitively.
                    if (String.Compare(name, "LD0.ARCSARC11", StringComparison.InvariantCultureIgnoreCase) == 0)
                        hasArc = true;
                }

                foreach (String name in IODevices.Keys)
                {
                    fbNames.Add(name);
                }

                // Selects every child entry of each DataSet, in any logical node of any LDevice;
                // whole DataSets are handled in the second pass.
                string xpath = "/SCL/IED/AccessPoint/Server/LDevice/*/DataSet/*";
                nodesToBeRemoved.Clear();
                String prefixLN = "";
                String fblName = "";
                try
                {
                    foreach (XmlNode node in XMLHandler.GetXPathNodes(newDocument, xpath))
                    {

                        prefixLN = "";
                        // Only entries that carry a prefix attribute are considered; entries
                        // without one are always kept.
                        if (node.Attributes != null && node.Attributes["prefix"] != null)
                        {
                            if (node.Attributes["lnClass"] != null && (node.Attributes["lnClass"].Value != null))
                            {
                                fblName = "";
                                fblName = node.Attributes["lnClass"].Value;

                                // True when lnClass is GGIO, RREC, SARC or PTRC, ignoring case;
                                // entries of any other class are always kept.
                                if (!(String.Compare(fblName, "GGIO", StringComparison.InvariantCultureIgnoreCase) != 0 && String.Compare(fblName, "RREC", StringComparison.InvariantCultureIgnoreCase) != 0 && String.Compare(fblName, "SARC", StringComparison.InvariantCultureIgnoreCase) != 0) || String.Compare(fblName, "PTRC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // Builds the name used for lookup in fbNames, e.g. ldInst
                                    // "LD0", prefix "ARC", lnClass "SARC", lnInst "11" gives
                                    // "LD0.ARCSARC11".
                                    if (node.Attributes["prefix"] != null && node.Attributes["lnInst"] != null)
                                        prefixLN = node.Attributes["ldInst"].Value + "." + node.Attributes["prefix"].Value + node.Attributes["lnClass"].Value + node.Attributes["lnInst"].Value;
                                    else if (node.Attributes["prefix"] != null && node.Attributes["lnInst"] == null)
                                    {
                                        prefixLN = node.Attributes["ldInst"].Value + "." + node.Attributes["prefix"].Value + node.Attributes["lnClass"].Value;
                                    }
                                    else if (node.Attributes["prefix"] == null && node.Attributes["lnInst"] != null)
                                    {
                                        prefixLN = node.Attributes["ldInst"].Value + "." + node.Attributes["lnClass"].Value + node.Attributes["lnInst"].Value;
                                    }
                                    else
                                    {
                                        prefixLN = node.Attributes["ldInst"].Value + "." + node.Attributes["lnClass"].Value;
                                    }

                                    //ARC CASE: ARCSARC and PTRCARC(which may have been renamed but have the ARC prefix). Currently we support PTRC with ARC prefix. One instance only
                                    //Here we are handling for ARC case. Instance of PTRC with prefix ARC might not be present as LN
                                    if (!fbNames.Contains(prefixLN) && !prefixLN.Contains("MMSGGIO") && !prefixLN.Contains("GSEGGIO"))
                                    {
                                        // An unmatched entry with prefix ARC is dropped only when
                                        // the ARC block is unused; any other unmatched entry is
                                        // dropped. Names containing MMSGGIO or GSEGGIO are never
                                        // dropped.
                                        if (node.Attributes["prefix"] != null && String.Compare(node.Attributes["prefix"].Value, "ARC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            // PTRCARC instance not used- hence removed
                                            if (!hasArc)
                                                nodesToBeRemoved.Add(node);
                                        }
                                        else
                                            nodesToBeRemoved.Add(node);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure here ends the scan, but entries already collected are still
                    // removed below.
                    new PCMToolMessage(("Invalid XML. " + e.Message), Category.Debug);
                }
                // Removal runs after the scan so the document is not changed while its query
                // results are still being enumerated.
                try
                {
                    //Remove nodes of unused function blocks
                    foreach (XmlNode node in nodesToBeRemoved)
                    {
                        node.ParentNode.RemoveChild(node);
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage(("Could not remove DataSets from SCL model. " + e.Message), Category.Debug);
                }
                // Remove empty DataSets.
                nodesToBeRemoved.Clear();
                // Must run after the first removal pass, so DataSets emptied by it are found here.
                xpath = "/SCL/IED/AccessPoint/Server/LDevice/*/DataSet";
                foreach (XmlNode node in XMLHandler.GetXPathNodes(newDocument, xpath))
                {
                    if (node.ChildNodes.Count == 0)
                    {
                        nodesToBeRemoved.Add(node);
                        // The DataSet name is kept so report controls that reference it can be
                        // matched next.
                        rcbsNotInDataSet.Add(node.Attributes["name"].Value);
                    }
                }
                //Remove unnecessary reference in ReportControl
                xpath = "/SCL/IED/AccessPoint/Server/LDevice/*/ReportControl";
                foreach (XmlNode node in XMLHandler.GetXPathNodes(newDocument, xpath))
                {

                    // A ReportControl whose datSet names a DataSet about to be removed is removed
                    // with it.
                    if (node.Attributes["datSet"] != null)
                    {
                        if (rcbsNotInDataSet.Contains(node.Attributes["datSet"].Value))
                        {
                            nodesToBeRemoved.Add(node);
                        }
                        // Every ReportControl that has a datSet attribute is listed here, whether
                        // it is removed or not.
                        rcbsInDataset.Add(node.Attributes["name"].Value);
                    }
                }
                try
                {
                    //Remove nodes which does not have childnodes
                    foreach (XmlNode node in nodesToBeRemoved)
                    {
                        node.ParentNode.RemoveChild(node);
                    }
                    // Only in debug mode are the names listed, each followed by ", ".
                    if (nso.Kernel.DebugModeEnabled)
                    {
                        foreach (string datSet in rcbsNotInDataSet)
                        {
                            rcbDataSets.Append(datSet);
                            rcbDataSets.Append(", ");
                        }
                        new PCMToolMessage(("Removed following datasets -- " + rcbDataSets.ToString()), Category.Debug);

                        rcbDataSets = new StringBuilder();
                        foreach (string datSet in rcbsInDataset)
                        {
                            rcbDataSets.Append(datSet);
                            rcbDataSets.Append(", ");
                        }
                        new PCMToolMessage(("Removed following rcbs -- " + rcbDataSets.ToString()), Category.Debug);
                    }
                }
                catch
                {
                    new PCMToolMessage(("Could not remove empty DataSets and corresponding rcbs from SCL model. "), Category.Debug);
                    // Rethrowing passes the failure to the outer catch, which reports it.
                    throw;
                }
            }
            catch (Exception e)
            {
                // Every exception that reaches here is only reported, so the caller gets no signal
                // of failure, and removals already made stay in newDocument.
                new PCMToolMessage(("Removing unwanted DataSets failed!! " + e.Message), Category.Debug);
            }
        }

        /// <summary>
        /// Rewrites the file in place. The IP address is set first, then the primary and secondary
        /// SNTP addresses, then the old key is renamed to newName in ConnectedAP, IED and ExtRef.
        /// Load and save errors propagate; each other step only clears the return value when it
        /// fails.
        /// </summary>
        public bool ChangeSCLTechnicalKey(String fileLocation, string oldName, string newName, string newIP, string primSNTPAddress, string secSNTPAddress)
        {
            XmlDocument xmlsclDoc = new XmlDocument();
            List<XmlNode> nodesToBeRemoved = new List<XmlNode>();
            bool returnValue = true;

            // Whitespace is dropped on load. PreserveWhitespace is set to true before saving, so
            // Save adds no indentation either.
            xmlsclDoc.PreserveWhitespace = false;
            xmlsclDoc.Load(fileLocation);

            //Change IP addess in /ConnectedAP

            string xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + oldName + "']/Address/P[@type = 'IP']";

			if (!string.IsNullOrEmpty(newIP) && String.Compare(newIP, "192.168.0.254", StringComparison.InvariantCultureIgnoreCase) != 0)
			{
				try
				{
					foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
					{
						node.InnerText = newIP;
					}
				}
				catch (Exception e)
				{
					new PCMToolMessage(("Could not change iedName in ConnectedAP node. " + e.Message), Category.Debug);
					returnValue = false;
				}
			}

            //Change primary SNTP service IP addess in /ConnectedAP

            if (!string.IsNullOrEmpty(primSNTPAddress))
            {
                xpath = "/SCL/Communication/SubNetwork[@type = '8-MMS']/ConnectedAP[@iedName = 'SNTPServer_Primary']/Address/P[@type = 'IP']";
                try
                {
					// Indexing [0] on an empty result throws, so a missing SNTPServer_Primary
					// entry in the 8-MMS subnetwork makes the method return false.
					XMLHandler.GetXPathNodes(xmlsclDoc, xpath)[0].InnerText = primSNTPAddress;
                }
                catch (Exception e)
                {
                    new PCMToolMessage(("Could not set the IP number for primary SNTP server to device AD file. " + e.Message), Category.Debug);
                    returnValue = false;
                }
            }

            //Change secondary SNTP service IP addess in /ConnectedAP

            if (!string.IsNullOrEmpty(secSNTPAddress))
            {
                xpath = "/SCL/Communication/SubNetwork[@type = '8-MMS']/ConnectedAP[@iedName = 'SNTPServer_Secondary']/Address/P[@type = 'IP']";
                try
                {
					XMLHandler.GetXPathNodes(xmlsclDoc, xpath)[0].InnerText = secSNTPAddress;
                }
                catch (Exception e)
                {
                    new PCMToolMessage(("Could not set the IP number for secondary SNTP server to device AD file. " + e.Message), Category.Debug);
                    returnValue = false;
                }
            }

            //Change technical key /ConnectedAP
            xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + oldName + "']";
            // Renaming the ConnectedAP must follow the address updates, which look it up by
            // oldName.
            try
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                {
                    node.Attributes["iedName"].Value = newName;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change iedName in ConnectedAP node. " + e.Message), Category.Debug);
                returnValue = false;
            }

            //Change technical key
            xpath = "/SCL/IED[@name = '" + oldName + "']";
            try
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                {
                    node.Attributes["name"].Value = newName;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change name in IED node. " + e.Message), Category.Debug);
                returnValue = false;
            }

            //Change technical key
            xpath = "/SCL/IED/AccessPoint/Server/LDevice/*/Inputs/ExtRef[@iedName = '" + oldName + "']";
            // Only ExtRef elements that point at the device itself carry the old key; inputs from
            // other IEDs keep their iedName.
            try
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                {
                    node.Attributes["iedName"].Value = newName;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change iedName in ExtRef node. " + e.Message), Category.Debug);
                returnValue = false;
            }

            xmlsclDoc.PreserveWhitespace = true;
            xmlsclDoc.Save(fileLocation);

            // True only if no guarded step threw.
            return returnValue;
        }


		public static string CleanIPAddressLeadingZeros(string ipAddress)
		{
			string cleanIPAddress = ipAddress;
			string[] octets;
			char delimiter = '.';
			bool nonZeroFound = false;
			if (ipAddress.Contains(delimiter))
			{
				cleanIPAddress = "";
				// Split keeps empty parts, so consecutive or trailing dots produce empty octets,
				// which become "0" below.
				octets = ipAddress.Split(delimiter);
				foreach (string ipOctet in octets)
				{
					nonZeroFound = false;
					string cleanOctet = "";
					foreach (char c in ipOctet)
					{
						// Zeros are skipped only until the first non-zero character; after that
						// every character is kept, so "100" stays "100".
						if (String.Compare(c.ToString(), "0", StringComparison.InvariantCultureIgnoreCase) != 0)
						{
							nonZeroFound = true;
							cleanOctet += c.ToString();
						}
						else
						{
							if (nonZeroFound)
							{
								cleanOctet += c.ToString();
							}
						}
					}
					// An octet made only of zeros, or an empty one, becomes "0".
					if (cleanOctet.Equals(""))
					{
						cleanOctet = "0";
					}
					cleanIPAddress += cleanOctet;
					cleanIPAddress += delimiter;
				}
			}
			// Each octet was appended with a trailing dot; the last one is cut off here.
			if (cleanIPAddress.EndsWith(delimiter.ToString()))
				cleanIPAddress = cleanIPAddress.Substring(0,cleanIPAddress.Length-1);
			return cleanIPAddress;
		}

        /// <summary>
        /// Does the same as the six-argument overload, and also sets the gateway and subnet and
        /// renames LNode references in the Substation section. All addresses are first cleaned of
        /// leading zeros. A load failure throws, and a save failure propagates.
        /// </summary>
        public bool ChangeSCLTechnicalKey(String fileLocation, string oldName, string newName, 
			string _communicationIP, string _primSNTPAddress, string _secSNTPAddress, 
			string _gatewayAddress, string _rearPortIP, string _subnet)
        {
            XmlDocument xmlsclDoc = new XmlDocument();
            List<XmlNode> nodesToBeRemoved = new List<XmlNode>();
            bool returnValue = true;

			string communicationIP = CleanIPAddressLeadingZeros(_communicationIP);
			string primSNTPAddress = CleanIPAddressLeadingZeros(_primSNTPAddress);
			string secSNTPAddress = CleanIPAddressLeadingZeros(_secSNTPAddress);
			string gatewayAddress = CleanIPAddressLeadingZeros(_gatewayAddress);
			string rearPortIP = CleanIPAddressLeadingZeros(_rearPortIP);
			string subnet = CleanIPAddressLeadingZeros(_subnet);
			//If we cleanup the _communicationIP we will not get the default IP address check
			string communicationIP_RP = communicationIP;
			if (String.Compare(communicationIP_RP, "192.168.0.254", StringComparison.InvariantCultureIgnoreCase) == 0)
				communicationIP_RP = rearPortIP;

			try
			{
				xmlsclDoc.PreserveWhitespace = false;
				xmlsclDoc.Load(fileLocation);
			}
			catch (Exception e)
			{
				new PCMToolMessage(("Could not change iedName in ConnectedAP node. " + e.Message), Category.Debug);
				returnValue = false;
				// Load failure is rethrown with the file path, so the caller never gets a false
				// return for it.
				throw new Exception("Could not load " + fileLocation);
			}

			//Change IP address in /ConnectedAP
			string xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + oldName + "']/Address/P[@type = 'IP']";
			if (!string.IsNullOrEmpty(communicationIP_RP) && String.Compare(communicationIP_RP, "192.168.0.254", StringComparison.InvariantCultureIgnoreCase) != 0)
			{
				try
				{
					foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
					{
						node.InnerText = communicationIP_RP;
					}
				}
				catch (Exception e)
				{
					new PCMToolMessage(("Could not change IP address in ConnectedAP node. " + e.Message), Category.Debug);
					returnValue = false;
				}
			}

			// Unlike the other overload, any subnetwork type is matched and foreach is used, so a
			// missing SNTP entry is simply skipped and does not make the method return false.
			xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = 'SNTPServer_Primary']/Address/P[@type = 'IP']";
			if (!string.IsNullOrEmpty(primSNTPAddress))
			{
				try
				{
					foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
					{
						node.InnerText = primSNTPAddress;
					}
				}
				catch (Exception e)
				{
					new PCMToolMessage(("Could not change IP address of Primary SNTP Server in ConnectedAP node. " + e.Message), Category.Debug);
					returnValue = false;
				}
			}

			xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = 'SNTPServer_Secondary']/Address/P[@type = 'IP']";
			if (!string.IsNullOrEmpty(secSNTPAddress))
			{
				try
				{
					foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
					{
						node.InnerText = secSNTPAddress;
					}
				}
				catch (Exception e)
				{
					new PCMToolMessage(("Could not change IP address of Secondary SNTP Server in ConnectedAP node. " + e.Message), Category.Debug);
					returnValue = false;
				}
			}

			// The IP-GATEWAY entry is looked up under the old key, so this step has to run before
			// the rename below.
			if (!string.IsNullOrEmpty(gatewayAddress))
			{
				xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + oldName + "']/Address/P[@type = 'IP-GATEWAY']";
				try
				{
					foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
					{
						node.InnerText = gatewayAddress;
					}
				}
				catch (Exception e)
				{
					new PCMToolMessage(("Could not change gateway address in ConnectedAP node. " + e.Message), Category.Debug);
					returnValue = false;
				}
			}

			// The IP-SUBNET entry is looked up under the old key too.
			if (!string.IsNullOrEmpty(subnet))
			{
				xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + oldName + "']/Address/P[@type = 'IP-SUBNET']";
				try
				{
					foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
					{
						node.InnerText = subnet;
					}
				}
				catch (Exception e)
				{
					new PCMToolMessage(("Could not change subnet in ConnectedAP node. " + e.Message), Category.Debug);
					returnValue = false;
				}
			}

            // From here on oldName no longer matches the ConnectedAP, so every address step must
            // stay above this one.
            xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + oldName + "']";
            try
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                {
                    node.Attributes["iedName"].Value = newName;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change iedName in ConnectedAP node. " + e.Message), Category.Debug);
                returnValue = false;
            }

            //Change technical key
            xpath = "/SCL/IED[@name = '" + oldName + "']";
            try
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                {
                    node.Attributes["name"].Value = newName;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change name in IED node. " + e.Message), Category.Debug);
                returnValue = false;
            }

            //Change technical key
            xpath = "/SCL/IED/AccessPoint/Server/LDevice/*/Inputs/ExtRef[@iedName = '" + oldName + "']";
            try
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                {
                    node.Attributes["iedName"].Value = newName;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change iedName in ExtRef node. " + e.Message), Category.Debug);
                returnValue = false;
            }

            //Change technical key in Substation Voltage level
			xpath = "/local:SCL/local:Substation/local:VoltageLevel/local:Bay//local:LNode";
			// The root SCL element is read to check which namespace prefixes the file declares.
			XmlNode node1 = XMLHandler.GetXPathNodes(xmlsclDoc, "/SCL")[0];
			// The esld:Measurement branch is added only when the root declares xmlns:esld, since
			// the query uses that prefix.
			if (node1.Attributes["xmlns:esld"] != null)
				xpath += "|/local:SCL/local:Substation/local:VoltageLevel/local:Bay//esld:Measurement";
			try
            {
                XmlNodeList nodes = XMLHandler.GetXPathNodes(xmlsclDoc, xpath);//Logicalnodes
                foreach (XmlNode node in nodes)
                {

                    // Every matched node that has an iedName attribute gets newName, whatever name
                    // it held; nodes without the attribute are left alone.
                    if (node.Attributes["iedName"] != null)
                        node.Attributes["iedName"].Value = newName;

                }
            }
            catch (Exception e)
            {
				new PCMToolMessage(("Could not change iedName in Substation. " + e.Message), Category.Debug);
				returnValue = false;
            }

            // As in the other overload, the content is written without indentation, because
            // whitespace was dropped on load.
            xmlsclDoc.PreserveWhitespace = true;
            xmlsclDoc.Save(fileLocation);

            return returnValue;
        }

        /// <summary>
        /// Read goose connections from SCL.xml file.
        /// Reads "connections with other devices".
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="fileName"></param>
        /// <returns>List of goose connections</returns>
        public List<string> ReadGooseConnections(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, string fileName)
        {
            XmlDocument xmlsclDoc = new XmlDocument();
            List<string> gooseDownload = new List<string>();
            XmlNodeList gooseDownloadNodeList = null;
            string xpath = "";
            string technicalKey = "";
            // Without the SCLTechnicalKey property the key stays empty, and the queries match only
            // an IED with an empty name.
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
            {
                technicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
            }

            // Errors while loading the file propagate; only query errors are caught below.
            xmlsclDoc.Load(fileName);
            // Selects inputs of this IED that reference a different iedName, i.e. subscriptions to
            // other devices.
            xpath = "/SCL/IED[@name = '" + technicalKey + "']/AccessPoint/Server/LDevice/*/Inputs/ExtRef[not(@iedName = '" + technicalKey + "')]";

            try
            {
                gooseDownloadNodeList = XMLHandler.GetXPathNodes(xmlsclDoc, xpath);

                foreach (XmlNode node in gooseDownloadNodeList)
                {
                    gooseDownload.Add(node.OuterXml);
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not get goose inputs from SCL file. " + e.Message), Category.Debug);
                // Null, unlike an empty list, tells the caller that the query failed.
                gooseDownload = null;
            }
            return gooseDownload;

        }

        /// <summary>
        /// Read connections from SCL.xml file.
        /// Reads "Part of this device".
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="fileName"></param>
        /// <returns>List of connections</returns>
        public List<string> ReadConnections(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, string fileName)
        {
            XmlDocument xmlsclDoc = new XmlDocument();
            List<string> gooseDownload = new List<string>();
            XmlNodeList gooseDownloadNodeList = null;
            string xpath = "";
            string technicalKey = "";
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
            {
                technicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
            }

            xmlsclDoc.Load(fileName);
            // Selects inputs of this IED whose iedName is the IED itself, the complement of the
            // query in ReadGooseConnections.
            xpath = "/SCL/IED[@name = '" + technicalKey + "']/AccessPoint/Server/LDevice/*/Inputs/ExtRef[@iedName = '" + technicalKey + "']";
            string outXml = "";

            try
            {
                gooseDownloadNodeList = XMLHandler.GetXPathNodes(xmlsclDoc, xpath);

                foreach (XmlNode node in gooseDownloadNodeList)
                {
                    outXml = node.OuterXml;
                    // Removes the namespace declaration that OuterXml adds for the element's own
                    // namespace, so the returned string is the bare ExtRef markup.
                    if ((!string.IsNullOrEmpty(node.NamespaceURI)) && (outXml.Contains(" xmlns=\"" + node.NamespaceURI + "\"")))
                        outXml = outXml.Replace(" xmlns=\"" + node.NamespaceURI + "\"", "");
                    gooseDownload.Add(outXml);
                }
            }
            catch (Exception e)
            {
                gooseDownload = null;
                // Unlike ReadGooseConnections, a failure here throws with the cause attached
                // instead of returning null.
                throw new Exception("Could not get connentions from SCL file.", e);
            }
            return gooseDownload;

        }
        /// <summary>
        /// Replaces the external ExtRef inputs of this IED in targetFileName with those found in
        /// sourceFileName, placing them under LN0 of LDevice LD0. The file is saved only if every
        /// step succeeded.
        /// </summary>
        public bool UpdateGooseConnections(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, string sourceFileName, string targetFileName)
        {
            XmlDocument xmlsclDoc = new XmlDocument();
            List<string> gooseDownload = new List<string>();
            bool returnValue = true;
            XmlNodeList gooseDownloadNodeList = null;
            XmlNodeList gooseDownloadNodeListSrc = null;
            string xpath = "";
            XmlElement newnode;

            string technicalKey = "";
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
            {
                technicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
            }

            //Clear Goose Inputs in device
            xmlsclDoc.Load(targetFileName);
            // This query is reused unchanged against the source file below, so it must not be
            // overwritten before that call.
            xpath = "/SCL/IED[@name = '" + technicalKey + "']/AccessPoint/Server/LDevice/*/Inputs/ExtRef[not(@iedName = '" + technicalKey + "')]";
            try
            {
                gooseDownloadNodeList = XMLHandler.GetXPathNodes(xmlsclDoc, xpath);
                foreach (XmlNode node in gooseDownloadNodeList)
                {
                    // Inputs from other devices are removed from every LDevice, not only LD0,
                    // before the source inputs are added.
                    node.ParentNode.RemoveChild(node);
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not remove goose inputs from SCL file. " + e.Message), Category.Debug);
                returnValue = false;
            }

            try
            {
                // This overload takes the file name and queries the source file directly, without
                // loading it into xmlsclDoc.
                gooseDownloadNodeListSrc = XMLHandler.GetXPathNodes(sourceFileName, xpath);
                if (gooseDownloadNodeListSrc.Count > 0)
                {

                    xpath = "/SCL/IED[@name = '" + technicalKey + "']/AccessPoint/Server/LDevice[@inst = 'LD0']/LN0/Inputs";
                    gooseDownloadNodeList = XMLHandler.GetXPathNodes(xmlsclDoc, xpath);

                    // When LD0's LN0 has no Inputs element, one is created in LN0's namespace and
                    // the query is run again to pick it up.
                    if (gooseDownloadNodeList.Count == 0)
                    {
                        new PCMToolMessage(("No Inputs section in " + xpath + ". Adding..."), Category.Debug);

                        xpath = "/SCL/IED[@name = '" + technicalKey + "']/AccessPoint/Server/LDevice[@inst = 'LD0']/LN0";
                        gooseDownloadNodeList = XMLHandler.GetXPathNodes(xmlsclDoc, xpath);
                        foreach (XmlNode node in gooseDownloadNodeList)
                        {
                            newnode = xmlsclDoc.CreateElement("Inputs", node.NamespaceURI);
                            newnode.Attributes.RemoveAll();
                            node.AppendChild(newnode);
                        }

                        xpath = "/SCL/IED[@name = '" + technicalKey + "']/AccessPoint/Server/LDevice[@inst = 'LD0']/LN0/Inputs";
                        gooseDownloadNodeList = XMLHandler.GetXPathNodes(xmlsclDoc, xpath);

                    }

                    if (gooseDownloadNodeList.Count > 0)
                    {
                        XmlNode impNode = null;
                        foreach (XmlNode node in gooseDownloadNodeListSrc)
                        {
                            // A shallow import copies the ExtRef element with its attributes but
                            // no child nodes.
                            impNode = xmlsclDoc.ImportNode(node, false);
                            // All imported inputs go into the first Inputs element found.
                            gooseDownloadNodeList[0].AppendChild(impNode);
                        }
                    }
                    else
                    {
                        new PCMToolMessage(("Adding Goose Inputs section to file failed."), Category.Debug);
                        returnValue = false;
                    }
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not add goose inputs to SCL file. " + e.Message), Category.Debug);
                returnValue = false;
            }

            try
            {
                // Any earlier failure leaves the target file on disk untouched, although the
                // in-memory removals were made.
                if (returnValue)
                    xmlsclDoc.Save(targetFileName);
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Saving SCL file after adding Goose failed. " + e.Message), Category.Debug);
                returnValue = false;
            }
            return returnValue;
        }
        /// <summary>
		/// Adds SubNetwork details from IED.
		/// </summary>
		/// <param name="nso"> context </param>
		/// <param name="targetFileName"> Target File Name which receives the subnetwork entries</param>
        public static void AddSubNetworksFromIED(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, string targetFileName)
        {
            // The IED's copy is fetched next to the target with a "_temp" suffix, e.g.
            // "dir/scd.xml" gives "dir/scd_temp.xml".
            string sourceFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(targetFileName), System.IO.Path.GetFileNameWithoutExtension(targetFileName) + "_temp" + System.IO.Path.GetExtension(targetFileName));

            bool isOnline = false;
            string userName = FTP_USER_NAME;
            string passWord = FTP_PASSWORD;

            try
            {
                CommunicationHelper commHelper = new CommunicationHelper(nso);
				bool? isDeviceOnline = commHelper.IsDeviceOnline(nso);
				bool flag = false;
                // The FTP read is tried when the device reports online or its state is unknown
                // (null), and only if writing configuration to local disk is not allowed.
                if (((isDeviceOnline.GetValueOrDefault() != flag) || (!isDeviceOnline.HasValue)) && !AllowConfigurationWriteToLocalDisk(nso))
                {
                    // The credentials are passed by reference, and whatever values they hold
                    // afterwards are given to ReadFileFromIED.
                    isOnline = commHelper.OpenFTPConnection(nso, ref userName, ref passWord, ConPackUtilitiesRIO.ConnPackDispatcher.Any, false);
                    if (isOnline)
                    {
                        isOnline = commHelper.ReadFileFromIED(nso, sourceFileName, userName, passWord, false);
                        if (commHelper != null)
                        {
                            commHelper.FTPClose(); //close commHelper
                        }
                    }
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage("AddSubNetworksFromIED: scl ftp failed. " + e.Message, Category.Debug);
                isOnline = false;
            }

            // If the FTP read failed or was skipped, the device's AD file becomes the source
            // instead.
            if (!isOnline)
            {
                sourceFileName = GetADFilePath(nso);
            }

            try
            {
                // File.Copy without overwrite throws if a "_bak" file already exists, and the
                // method then returns without changing anything.
                System.IO.File.Copy(targetFileName, (targetFileName + "_bak"));
            }
            catch (Exception e)
            {
                new PCMToolMessage("AddSubNetworksFromIED: scl backup failed. " + e.Message, Category.Debug);
                return;
            }

            // Subnetworks are removed from the target file before it is loaded, so the loaded
            // document no longer has them.
            RemoveSubNetworks(nso, targetFileName);

            XmlDocument targetDoc = new XmlDocument();
            XmlDocument sourceDoc = new XmlDocument();
            sourceDoc.PreserveWhitespace = false;
            // The target keeps its whitespace so that its layout is written back as it was loaded.
            targetDoc.PreserveWhitespace = true;
            try
            {
                targetDoc.Load(targetFileName);
                sourceDoc.Load(sourceFileName);
            }
            catch (Exception e)
            {
                new PCMToolMessage("AddSubNetworksFromIED: scl load failed. " + e.Message, Category.Debug);
                try
                {
                    // When either load fails, the backup is copied back over the file that
                    // RemoveSubNetworks already changed.
                    System.IO.File.Copy((targetFileName + "_bak"), targetFileName, true);
                }
                catch (Exception loadfaileden)
                {
                    throw new Exception(("SubNetworks missing(!) in file: " + targetFileName + ". Message : " + loadfaileden.Message), e.InnerException);
                }
                return;
            }
            try
            {
                // The backup is deleted once both documents have loaded; a failure to delete is
                // only reported.
                System.IO.File.Delete(targetFileName + "_bak");
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("AddSubNetworksFromIED : {0}", e.Message), Category.Debug);
            }

            string xmlns = targetDoc.NamespaceURI;

            // "BAY" is used only if reading the SCLTechnicalKey property throws.
            string technicalKey = "BAY";
            try
            {
                technicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("AddSubNetworksFromIED : {0}", e.Message), Category.Debug);
            }

            string xpath = "/SCL/IED[@name='" + technicalKey + "']/AccessPoint";
            XmlNodeList sourceNodeList = XMLHandler.GetXPathNodes(sourceDoc, xpath);
            List<System.Xml.XmlNode> nodesToAdd = new List<XmlNode>();
            XmlNodeList destNodeList = XMLHandler.GetXPathNodes(targetDoc, xpath);
            if (destNodeList.Count > 0)
            {
                System.Xml.XmlNode parentNode = destNodeList[0].ParentNode;
                foreach (XmlNode node in nodesToAdd)
                {
                    System.Xml.XmlNode storeNode = targetDoc.CreateElement(node.Prefix, node.LocalName, null);
                    System.Xml.XmlAttribute xmlAtt = null;
                    foreach (System.Xml.XmlAttribute att in node.Attributes)
                    {
                        if (String.Compare(att.LocalName, "xmlns", StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            xmlAtt = targetDoc.CreateAttribute(att.LocalName);
                            xmlAtt.Value = att.Value;

                            if (xmlAtt != null)
                                storeNode.Attributes.Append(xmlAtt);
                        }
                    }
                    storeNode.InnerXml = node.InnerXml;
                    parentNode.InnerXml = parentNode.InnerXml + storeNode.OuterXml;
                }

            }
            xpath = "/SCL/Communication/SubNetwork";
            sourceNodeList = XMLHandler.GetXPathNodes(sourceDoc, xpath);
            nodesToAdd = new List<XmlNode>();
            foreach (XmlNode node in sourceNodeList)
            {
                // Only subnetworks that have a type attribute other than "8-MMS" are copied from
                // the source.
                if ((node.Attributes["type"] != null) && (node.Attributes["type"].Value.ToString() != "8-MMS"))
                {
                    nodesToAdd.Add(node);
                }
            }
            destNodeList = XMLHandler.GetXPathNodes(targetDoc, xpath);
            // If the target has no SubNetwork at all, nothing is added, since the copies are
            // placed under the parent of the first one found.
            if (destNodeList.Count > 0)
            {
                System.Xml.XmlNode parentNode = destNodeList[0].ParentNode;
                foreach (XmlNode node in nodesToAdd)
                {
                    // The copy is created with no namespace; attributes are recreated by local
                    // name, and any attribute whose local name is xmlns is skipped.
                    System.Xml.XmlNode storeNode = targetDoc.CreateElement(node.Prefix, node.LocalName, null);
                    System.Xml.XmlAttribute xmlAtt = null;
                    foreach (System.Xml.XmlAttribute att in node.Attributes)
                    {
                        if (String.Compare(att.LocalName, "xmlns", StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            xmlAtt = targetDoc.CreateAttribute(att.LocalName);
                            xmlAtt.Value = att.Value;
                            if (xmlAtt != null)
                                storeNode.Attributes.Append(xmlAtt);
                        }
                    }
                    storeNode.InnerXml = node.InnerXml;
                    // Rebuilding the parent through InnerXml reparses all of its markup in the
                    // parent's namespace scope, so the appended copy takes on the surrounding
                    // namespace. This also replaces every existing child of the parent with newly
                    // parsed nodes.
                    parentNode.InnerXml = parentNode.InnerXml + storeNode.OuterXml;
                }
            }
            try
            {
                // The document is written as UTF-8 through XmlTextWriter, without the indentation
                // that XmlDocument.Save would add.
                XmlTextWriter tWriter = new XmlTextWriter(targetFileName, Encoding.UTF8);
                targetDoc.WriteContentTo(tWriter);
                tWriter.Flush();
                tWriter.Close();
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToWrite) + targetFileName, e.InnerException);
            }
            finally
            {
                targetDoc = null;
                sourceDoc = null;

                // Only the temporary FTP copy is deleted; when the AD file was used as the source,
                // it is kept.
                if (sourceFileName != GetADFilePath(nso) && System.IO.File.Exists(sourceFileName))
                {
                    System.IO.File.Delete(sourceFileName);
                }
            }
        }
    }
}
