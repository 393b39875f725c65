/*
 * Imports a device configuration file into the tool's object model and rewrites such XML
 * configuration files in place so that they fit the device they are loaded for. ImportToPCM clears
 * the file's read-only flag, runs ChangeSCLVersion, and then calls the object type's
 * ImportConfigurationFromWizard through reflection. ComplementFileFromIed assembles a new file
 * from the device's AD file and the given file, then passes the saved result through a fixed chain
 * of editors: version, IP settings, services limits, subnetworks, caption, product filtering and,
 * for newer device versions, quality-bit removal. Each editor loads the file from disk, changes
 * it, and saves it again. Most failures are raised as PCMToolMessage entries rather than thrown.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.PCM.Communication;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities {
	public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher,
 IDisposable {

        /// <summary>
        /// Finds the IP address for the device in three steps: the address selected in a new
        /// PCMCommunicationWrapper, then the DSO's "IP" property, then the literal default. The
        /// property is consulted only when the wrapper returns null or empty. If
        /// GetSelectedIPAddress throws instead, ipForCid keeps the default and the property is
        /// never read. If the wrapper gives an empty value and there is no "IP" property, the empty
        /// or null value is returned.
        /// </summary>
        private string GetCurrentIPAddress(IPCMNavigatorStructureObject nso)
        {
            // Default result, kept when the wrapper call throws.
            string ipForCid = "192.168.2.10";

            try
            {
                PCMCommunicationWrapper commanager = null;
                try
                {
                    if (commanager == null)
                    {
                        commanager = new PCMCommunicationWrapper();
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage(string.Format("GetCurrentIPAddress : {0}", e.Message), Category.Info);
                }

                try
                {
                    // A null or empty result from this call falls through to the property check
                    // below.
                    ipForCid = commanager.GetSelectedIPAddress(nso);
                }
                catch (Exception e)
                {
                    new PCMToolMessage(string.Format("Getting active IP address from communication wrapper failed. Message : {0}", e.Message)
                    , Category.Info);
                }

                // Reading the DSO property here is the only fallback; failures at any step are
                // raised as Info messages and never thrown.
                if (string.IsNullOrEmpty(ipForCid))
                {
                    if (nso.Dso.HasProperty("IP"))
                        ipForCid = (string)nso.Dso.GetPropertyValue("IP");
                    else
                    {
                        new PCMToolMessage("Can't find IEDs IP address.", Category.Info);
                    }
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("GetCurrentIPAddress : {0}", e.Message), Category.Info);
            }

            return ipForCid;
        }


        /// <summary>
        /// Runs the wizard import of fileLocation for the object behind nso. The folder setup,
        /// read-only clearing and SCL version change must all finish before the reflective call,
        /// because that call reads the already-corrected file. Any exception is caught and raised
        /// as an ErrorRelatedToFunctionality message, so callers cannot tell success from failure.
        /// </summary>
        public void ImportToPCM(IPCMNavigatorStructureObject nso, string fileLocation)
        {
            PCMVerbCollection cList = new PCMVerbCollection();

            try
            {
                //Create directory for importing SCL files to PCM
                //if directory doesnt exist
                if (!Directory.Exists(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID")))
                {
                    // Import folders are created under the kernel's data location if missing;
                    // CreateDirectory does nothing when the folder already exists.
                    Directory.CreateDirectory(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"));
                }

                // hot fix -Check in the FIConPackImportedCID whether RIOConfFiles directory exist or not then create.
                // This is the output location of the Hostcontroller in release 1.6 due to SC016
                if (!Directory.Exists(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "RIOConfFiles")))
                {
                    // The RIOConfFiles subfolder is created as well, as an output location nested
                    // inside FIConPackImportedCID.
                    Directory.CreateDirectory(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "RIOConfFiles"));
                }



                FileAttributes attributes = File.GetAttributes(fileLocation);

                // Clearing the read-only flag lets ChangeSCLVersion and later editors save back to
                // the same path. All other attribute bits are kept as they were.
                if ((attributes & FileAttributes.ReadOnly) != 0)
                {
                    attributes = attributes & ~FileAttributes.ReadOnly;
                    File.SetAttributes(fileLocation, attributes);
                }

                // Modify the screen shot scl file version relevant to PCM600 version
                if (ChangeSCLVersion(fileLocation))
                    new PCMToolMessage("Changed the SCL version from 2006 to 2003.\nPCM 600 doesn't support SCL 2006.", Category.Info);

                if (nso != null)
                {
                    Type t;
                    // The SCLTechnicalKey value is captured before the import and written back
                    // after it, so the import cannot leave a different key on the DSO.
                    string txtSCLTechnicalKey = "";

                    if (nso.Dso.HasProperty("SCLTechnicalKey"))
                        txtSCLTechnicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

                    // ImportConfigurationFromWizard is looked up by name at run time on the
                    // concrete object type and called with (nso, fileLocation). A missing method
                    // throws and lands in the catch below.
                    t = nso.PCMObjectType.GetType();
                    if (t != null)
                        t.InvokeMember("ImportConfigurationFromWizard",
                        BindingFlags.InvokeMethod, null,
                        nso.PCMObjectType,
                        new object[] { nso, fileLocation });

                    // Restores the key captured before the import; an empty string is written back
                    // if the property held none.
                    if (nso.Dso.HasProperty("SCLTechnicalKey"))
                        nso.Dso.SetPropertyValue("SCLTechnicalKey", txtSCLTechnicalKey);
                }
            }
            catch (Exception e)
            {
                // The localized failure text is followed by the exception message.
                new PCMToolMessage(string.Format("{0}", Dyn_ConPackUtilities.FailedImportingFile) + " " + e.Message, Category.ErrorRelatedToFunctionality);
            }
        }




		
	/// <summary>
		/// Chnage the scl version to the PCM supported one
		/// </summary>
		/// <param name="fileLocation">Location to the scl file, that has to be corrected</param>
		/// <returns>true if any change has been made</returns>
		private bool ChangeSCLVersion(string fileLocation)
		{
		    // Rewrites the root element's attributes so that every occurrence of "2006" in their
		    // values becomes "2003". The file is saved only when at least one value changed.
		    XmlDocument doc = new XmlDocument();
		    doc.Load(fileLocation);

		    // The root is cloned and then stripped of all its attributes. Every attribute is then
		    // appended back from the clone in its original order, either changed or as is.
		    var clonedElement = (XmlElement) doc.DocumentElement.Clone();
            doc.DocumentElement.RemoveAllAttributes();
            bool sclVersionChanged = false;


            foreach (XmlAttribute clonedAttribute in clonedElement.Attributes)
		    {
		        // For example, version="2006" is appended back as version="2003". Any attribute
		        // whose value contains "2006" is rewritten this way, including namespace
		        // declarations.
		        if (clonedAttribute.Value.Contains("2006")) {
                
                    XmlAttribute crashAttribute = (XmlAttribute)clonedAttribute.Clone();

		            string valueInString = clonedAttribute.Value;
		            crashAttribute.Value = valueInString.Replace("2006", "2003");
                    doc.DocumentElement.Attributes.Append(crashAttribute);

		            sclVersionChanged = true;

                    new PCMToolMessage("Changed SCL version.", Category.Info);
		        } 
                else
		        {
		            XmlAttribute crashAttribute = (XmlAttribute)clonedAttribute.Clone();
		            doc.DocumentElement.Attributes.Append(crashAttribute);
		        }
		    }

		    // With no change the in-memory edits are dropped and the file stays untouched on disk.
		    if(sclVersionChanged)
                doc.Save(fileLocation);
		    

		    return sclVersionChanged;
		}

		/// <summary>
		/// Writes the caption of the IED to the desc attribute of the IED element
		/// </summary>
		/// <param name="nso">IEDs navigator struct object</param>
		/// <param name="fileLocation">location to the SCL file</param>
		/// <returns>False if setting or saving the caption failed</returns>
		private bool ChangeCaptionInSCL(IPCMNavigatorStructureObject nso, string fileLocation)
		{
			XmlDocument SCD_doc = new XmlDocument();
			bool fileSave = false;
			// A null caption skips all work and still returns true.
			if (nso.Caption != null)
			{
				try
				{
					SCD_doc.Load(fileLocation);
				}
				catch (Exception e)
				{
					SCD_doc = null;
					throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToOpenFile) + fileLocation, e.InnerException);
				}

				// Only the first IED element is edited, and only if it already has a desc
				// attribute; a desc attribute is never added.
				string Xpath = "/SCL/IED";
				try
				{
					XmlNodeList node_list = XMLHandler.GetXPathNodes(SCD_doc, Xpath);
					if (node_list.Count > 0)
					{
						XmlNode node = node_list[0];
						XmlNode parent = node.ParentNode;
						XmlAttribute attr = node.Attributes["desc"];
						if (attr != null && attr.Value != null)
						{
							// The IED element is deep-cloned, desc is set on the clone, and the
							// clone replaces the original under the same parent.
							XmlElement nodeClone = (XmlElement) node.CloneNode(true);
							nodeClone.SetAttribute("desc", nso.Caption);
							parent.ReplaceChild(nodeClone, node);
							fileSave = true;
						}
					}
				}
				catch (Exception e)
				{
					new PCMToolMessage("Could not set Caption to device file. " + e.Message, Category.Info);
					return false;
				}

				try
				{
					if (fileSave)
						SCD_doc.Save(fileLocation);
				}
				catch (Exception e)
				{
					SCD_doc = null;
					new PCMToolMessage("Could not save the device file. " + e.Message, Category.Info);
					return false;
				}
			}
			// True is also returned when nothing was changed or the caption was null; false only
			// comes from the two caught failures.
			return true;
		}

        /// <summary>
		/// Change IP address, IP Subnet, IP Gateway of the IED with the new ones
		/// </summary>
		/// <param name="nso">IEDs navigator struct object</param>
		/// <param name="fileLocation">location to the SCL file</param>
		/// <param name="_ipAddress">IP Address</param>
		/// <returns>True if IP Address changed</returns>
		public bool ChangeIPAddressInSCL(IPCMNavigatorStructureObject nso, string fileLocation, string _ipAddress)
		{

			XmlDocument SCD_doc = new XmlDocument();
			string ip = _ipAddress;

			// The address passed in is replaced by its cleaned form before any use.
			ip = CleanIPAddressLeadingZeros(_ipAddress);

			// The IED name in the XPath comes from DEFAULT_IED_NAME unless the DSO has an
			// SCLTechnicalKey property, which then takes over.
			string Station_name = DEFAULT_IED_NAME; ;
			try
			{
                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                {
                    Station_name = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                }
			}
			catch(Exception ex)
			{
				new PCMToolMessage(string.Format("ChangeIPAddressInSCL : {0}", ex.Message), Category.Info);
				return false;
			}

			try
			{
				SCD_doc.Load(fileLocation);
			}
			catch (Exception ex)
			{
				SCD_doc = null;
				throw new Exception("Could not open file " + fileLocation, ex.InnerException);
			}

            // An empty address or the loopback address skips all three writes, but the file is
            // still loaded and saved below.
            if (!String.IsNullOrEmpty(ip) && string.Compare(ip, "127.0.0.1", StringComparison.InvariantCultureIgnoreCase) != 0 ) {
				// The XPath selects the IP P element of the ConnectedAP whose iedName matches, but
				// only inside the 8-MMS SubNetwork; the name is placed between single quotes in
				// the query.
				string Xpath = "/SCL/Communication/SubNetwork[@type = '8-MMS']/ConnectedAP[@iedName = '" + Station_name + "']/Address/P[@type = 'IP']";
				XmlNodeList SCD_node_list;
				try
				{
					SCD_node_list = XMLHandler.GetXPathNodes(SCD_doc, Xpath);
					// Only the first match is changed; if there is no match, the indexer throws
					// and the method returns false without saving.
					SCD_node_list[0].InnerText = ip;
				}
				catch (Exception ex)
				{
					new PCMToolMessage("Could not set the IP number to device AD file. " + ex.Message, Category.Info);
					return false;
				}
				/* Added IP-SUBNET to SCD file */
				Xpath = "/SCL/Communication/SubNetwork[@type = '8-MMS']/ConnectedAP[@iedName = '" + Station_name + "']/Address/P[@type = 'IP-SUBNET']";
				try
				{
                    // Subnet and gateway are written only when the DSO has the NewSubNet or
                    // NewGateWay property. A missing matching P element makes the method return
                    // false before the file is saved.
                    if (nso.Dso.HasProperty("NewSubNet"))
                        XMLHandler.GetXPathNodes(SCD_doc, Xpath)[0].InnerText = nso.Dso.GetPropertyValue("NewSubNet").ToString();
				}
				catch (Exception ex)
				{
					new PCMToolMessage("Could not set the IP-SUBNET number to device AD file. " + ex.Message, Category.Info);
					return false;
				}
				/* Added IP-GATEWAY to SCD file */
				Xpath = "/SCL/Communication/SubNetwork[@type = '8-MMS']/ConnectedAP[@iedName = '" + Station_name + "']/Address/P[@type = 'IP-GATEWAY']";
				try
				{
                    if (nso.Dso.HasProperty("NewGateWay"))
                        XMLHandler.GetXPathNodes(SCD_doc, Xpath)[0].InnerText = nso.Dso.GetPropertyValue("NewGateWay").ToString();
				}
				catch (Exception ex)
				{
					new PCMToolMessage("Could not set the IP-GATEWAY number to device AD file. " + ex.Message, Category.Info);
					return false;
				}
			}
			// The save happens unconditionally, even when the address branch was skipped.
			try
			{
				SCD_doc.Save(fileLocation);
			}
			catch (Exception ex)
			{
				SCD_doc = null;
				new PCMToolMessage("Could not save the device file. " + ex.Message, Category.Info);
				return false;
			}
			SCD_doc = null;
			return true;
		}
		/// <summary>
		/// 
		/// Changes Max number of configurable datasets, to max that the
		/// modules allow
		/// 
		/// </summary>
		/// <param name="nso">IEDs navigator struct obj</param>
		/// <param name="fileLocation">Location of device file i.e. SCD file</param>
		public bool ChangeServicesInSCL(IPCMNavigatorStructureObject nso, string fileLocation)
		{
			string datasetMax = "";
			string conReportMax = "";
		    XmlDocument SCD_doc = new XmlDocument();
		    try {
		        try {
		            // Both limits are read from the parent IED's AD file. The last matching node
		            // with a max attribute wins, and a limit stays empty when no node has one.
		            SCD_doc.Load(GetADFilePath(GetParentIEDNso(nso)));
		            // Get max number from IED AD doc
		            string Xpath = "/SCL/IED/Services/ConfReportControl";
		            XmlNodeList node_list = XMLHandler.GetXPathNodes(SCD_doc, Xpath);
		            // Services/ConfReportControl max is read first, then Services/ConfDataSet max
		            // is read the same way.
		            foreach (XmlNode node in node_list) {
		                if (node.Attributes["max"] != null)
		                    conReportMax = node.Attributes["max"].Value.ToString();
		            }
		            Xpath = "/SCL/IED/Services/ConfDataSet";
		            node_list = XMLHandler.GetXPathNodes(SCD_doc, Xpath);
		            foreach (XmlNode node in node_list) {
		                if (node.Attributes["max"] != null)
		                    datasetMax = node.Attributes["max"].Value.ToString();
		            }
		        } catch (Exception e) {
		            new PCMToolMessage((e.InnerException ?? e).ToString(), Category.ErrorRelatedToPCM);
		            return false;
		        }
		    } finally {
		        // The finally block runs on both the normal path and the early return false above.
		        SCD_doc = null;
		    }


		    XmlDocument SCD_doc1 = new XmlDocument();
		    bool fileSave = false;
		    try {
		        SCD_doc1.Load(fileLocation);
		    } catch (Exception e) {
		        SCD_doc1 = null;
		        new PCMToolMessage("Could not open file " + fileLocation + ". Message : " + e.Message, Category.Info);
		        return false;
		    }

		    //ConfReportControl
		    if (!String.IsNullOrEmpty(conReportMax)) {
		        string Xpath = "/SCL/IED/Services/ConfReportControl";
		        try {
		            XmlNodeList node_list = XMLHandler.GetXPathNodes(SCD_doc1, Xpath);
		            if (node_list.Count > 0) {
		                XmlNode node = node_list[0];
		                XmlNode parent = node.ParentNode;
		                XmlAttribute attr = node.Attributes["max"];

		                // Only an existing max on the first matching node is replaced, via
		                // clone-and-replace. For example, AD max="20" and file max="10" results in
		                // max="20".
		                if (attr != null && attr.Value != null) {
		                    XmlElement parentClone = (XmlElement) node.CloneNode(true);
		                    parentClone.SetAttribute("max", conReportMax);
		                    parent.ReplaceChild(parentClone, node);
		                    fileSave = true;
		                }
		            }
		        } catch (Exception e) {
		            new PCMToolMessage("Could not set ConfReportControl max to device file. " + e.Message, Category.Info);
		            return false;
		        }


		    }
		    //ConfDataSet
		    if (!String.IsNullOrEmpty(datasetMax)) {
		        string Xpath = "/SCL/IED/Services/ConfDataSet";
		        try {
		            XmlNodeList node_list = XMLHandler.GetXPathNodes(SCD_doc1, Xpath);
		            if (node_list.Count > 0) {
		                XmlNode node = node_list[0];
		                XmlNode parent = node.ParentNode;
		                XmlAttribute attr = node.Attributes["max"];
		                if (attr != null && attr.Value != null) {
		                    XmlElement parentClone = (XmlElement) node.CloneNode(true);
		                    parentClone.SetAttribute("max", datasetMax);
		                    parent.ReplaceChild(parentClone, node);
		                    fileSave = true;
		                }
		            }
		        } catch (Exception e) {
		            new PCMToolMessage("Could not set ConfDataSet max to device file. " + e.Message, Category.Info);
		            return false;
		        }
		    }
		    try {
		        // The file is written only if at least one max was replaced; true is returned in
		        // both cases.
		        if (fileSave)
		            SCD_doc1.Save(fileLocation);
		    } catch (Exception e) {
		        SCD_doc1 = null;
		        new PCMToolMessage("Could not save the device file. " + e.Message, Category.Info);
		        return false;
		    }

		    SCD_doc1 = null;
		    return true;
		}
		
		/// <summary>
		/// This method will update the IED LN and LD types from updated parameter.xml by FILoginsc
		/// </summary>
		/// <param name="nso">IEDs navigator struct object</param>
		/// <param name="fileLocation">SCD</param>
		/// <param name="ipAddress">IP Address</param>
		public void UpdateIEDLNTypes(IPCMNavigatorStructureObject nso, string fileLocation, string ipAddress)
		{
			Version ver = new Version(1, 0);
			XmlDocument IED_doc = new XmlDocument();
            IED_doc.PreserveWhitespace = false;
			try
			{
				// The AD file of the parent IED is the reference document; a load failure is
				// rethrown with the localized message.
				IED_doc.Load(GetADFilePath(GetParentIEDNso(nso)));
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("{0}", Dyn_ConPackUtilities.FailedToOpenObjectTypeDataFile), e.InnerException);
			}
			XmlDocument SCD_doc = new XmlDocument();
			try
			{
				SCD_doc.Load(fileLocation);
			}
			catch (Exception e)
			{
				IED_doc = null;
				throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToOpenFile) + fileLocation, e.InnerException);
			}

			string Xpath = "/SCL";
			XmlNodeList SCD_node_list = XMLHandler.GetXPathNodes(SCD_doc, Xpath);

			XmlNodeList IED_node_list = XMLHandler.GetXPathNodes(IED_doc, Xpath);
			// Both documents must have an SCL root before anything is compared.
			if (SCD_node_list.Count > 0 && IED_node_list.Count > 0)
			{
				// This list is taken from the target file, not the AD file, and only checks that
				// some LDevice has child elements.
				Xpath = "/SCL/IED/AccessPoint/Server/LDevice/*";
				IED_node_list = XMLHandler.GetXPathNodes(SCD_doc, Xpath);
				if (IED_node_list != null && IED_node_list.Count != 0)
				{
					Dictionary<string, string> changedIds = new Dictionary<string, string>();
                    // UpdateLNTypeAttribute receives both documents. The target is saved and a
                    // message raised only when the returned map is non-null and non-empty.
                    changedIds = UpdateLNTypeAttribute(SCD_doc, IED_doc);
					if (changedIds != null && changedIds.Count != 0)
					{
						SCD_doc.Save(fileLocation);
						new PCMToolMessage("SCL lnTypes Updated in : " + fileLocation, Category.Info);
					}
				}
				IED_doc = null;
				SCD_doc = null;
			}
			IED_doc = null;
			SCD_doc = null;
			IED_node_list = null;
			SCD_node_list = null;
		}
		
		/// <summary>
		/// Complements the FILogiSC created IED file with required information from the AD file
		/// </summary>
		/// <param name="fileLocation">location of the SCL file</param>
		/// 
		/// <param name="ipAddress">Desired IP-Address</param>
		/// <param name="nso">IEDs navigator struct object</param>
		public void ComplementFileFromIed(IPCMNavigatorStructureObject nso, string fileLocation, string ipAddress)
		{
			Version ver = new Version(1, 0);
			XmlDocument iedDoc = new XmlDocument();
            iedDoc.PreserveWhitespace = false;
			try
			{
				iedDoc.Load(GetADFilePath(GetParentIEDNso(nso)));
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("{0}", Dyn_ConPackUtilities.FailedToOpenObjectTypeDataFile), e.InnerException);
			}
			XmlDocument sclDoc = new XmlDocument();
			try
			{
				sclDoc.Load(fileLocation);
			}
			catch (Exception e)
			{
				iedDoc = null;
				throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToOpenFile) + fileLocation, e.InnerException);
			}

			// A separate document collects the result so that the loaded documents are never
			// modified. It is written over fileLocation only after it has been fully assembled.
			XmlDocument tmpDoc = new XmlDocument();
            tmpDoc.PreserveWhitespace = true;
		    string Xpath = "/SCL";
			XmlNodeList sclNodeList = XMLHandler.GetXPathNodes(sclDoc, Xpath);
			XmlNodeList iedNodeList = XMLHandler.GetXPathNodes(iedDoc, Xpath);
			XmlNode parentNode = null;
			XmlNode currentNode = null;

			// Nothing is written unless both documents have an SCL root.
			if (sclNodeList.Count > 0 && iedNodeList.Count > 0)
			{
				// "/SCL" matches at most the single root element, so this loop adds the
				// declaration and a shallow copy of the AD root, with its attributes but no
				// children. That copy becomes both currentNode and parentNode.
				foreach (XmlNode node in iedNodeList)
				{
					if (currentNode == null)
					{
						tmpDoc.AppendChild(tmpDoc.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));
						tmpDoc.AppendChild(tmpDoc.ImportNode(node, false));
						currentNode = tmpDoc.LastChild;
						parentNode = currentNode;
					}
					else
					{
						currentNode.AppendChild(tmpDoc.ImportNode(node, false));
						currentNode = currentNode.LastChild;
					}
				}

				// Every child element of the target's root is copied under the new root, except
				// DataTypeTemplates, which is handled separately below.
				Xpath = "/SCL/*";
				sclNodeList = XMLHandler.GetXPathNodes(sclDoc, Xpath);
                foreach (XmlNode node in sclNodeList)
                {
                    if (node.Name != "DataTypeTemplates")
                    {
                        // Each child is rebuilt as a new element with no namespace, and its
                        // attributes are copied one by one.
                        XmlNode tmpNode = tmpDoc.CreateElement(node.Prefix, node.LocalName, null);
                        XmlAttribute tmpAttr = null;
                        foreach (XmlAttribute oneAttr in node.Attributes)
                        {
                            // The attribute named xmlns is left out of the rebuilt element.
                            if (string.Compare(oneAttr.LocalName, "xmlns", StringComparison.InvariantCultureIgnoreCase) != 0)
                            {
                                tmpAttr = tmpDoc.CreateAttribute(oneAttr.LocalName);
                                tmpAttr.Value = oneAttr.Value;
                                if (tmpAttr != null) tmpNode.Attributes.Append(tmpAttr);
                            }
                        }
                        tmpNode.InnerXml = node.InnerXml;
                        // The rebuilt element is appended as text by re-parsing the root's
                        // InnerXml with the new element's OuterXml added on. Child order therefore
                        // follows the target file.
                        currentNode.InnerXml = currentNode.InnerXml + tmpNode.OuterXml;

                    }
                }




                // HACK: Because of a bug in FDTGenerator.exe lnType attributes are missing. Lets check if they are there:
                Xpath = "/SCL/DataTypeTemplates";
                sclNodeList = XMLHandler.GetXPathNodes(sclDoc, Xpath);
                // When the target has no DataTypeTemplates, or has an empty one,
                // UpdateLNNodeTypeIDs builds the node list from both documents instead.
                if ((sclNodeList == null || sclNodeList.Count == 0) || sclNodeList[0].ChildNodes.Count == 0)
                {
                    sclNodeList = UpdateLNNodeTypeIDs(sclDoc, iedDoc);
                }

                // Each node is imported deeply under parentNode, and parentNode then moves to the
                // node just appended.
                foreach (XmlNode node in sclNodeList)
                {
                    parentNode.AppendChild(tmpDoc.ImportNode(node, true));
                    parentNode = parentNode.LastChild;
                }

                iedDoc = null;
				sclDoc = null;
				try
				{
					// The writer is flushed and closed before the editors below run, because each
					// of them reloads this file from disk.
					XmlTextWriter writer = new XmlTextWriter(fileLocation, Encoding.UTF8);
					tmpDoc.WriteContentTo(writer);
					writer.Flush();
					writer.Close();	
                    

                    // The order of the editors matters. For example, the IP change looks inside
                    // the 8-MMS SubNetwork before RemoveSubNetworks strips the other subnetworks.
                    ChangeSCLVersion(fileLocation);

					// The return values of these editors are ignored; their failures are only
					// raised as messages or thrown.
					ChangeIPAddressInSCL(nso, fileLocation, ipAddress);

					ChangeServicesInSCL(nso, fileLocation);
					
					// RemoveSubNetworks also drops AccessPoints not named LD0 from the IED that
					// matches the object type name.
					RemoveSubNetworks(nso, fileLocation);
					ChangeCaptionInSCL(nso, fileLocation);
					FilterThroughProductsFile(nso, fileLocation);

				    // Version.Parse needs at least major.minor, so "1" throws. For example, "1.2"
				    // passes the check, while "1.1" skips the quality-bit removal.
				    ver = Version.Parse(GetIEDVersion(nso));
				    if (ver >= new Version(1, 2))
                        RemoveQualityBitPosFrmInternalAddress(nso, fileLocation);

				}
				catch (Exception e)
				{

					// Exceptions from writing or from any editor are rethrown with the localized
					// write-failure text and the file path.
					throw new Exception(string.Format("{0} ", Dyn_ConPackUtilities.FailedToWriteFile) + fileLocation, e.InnerException);
				}
				finally
				{
					tmpDoc = null;
					sclNodeList = null;
					iedNodeList = null;
				}
			}
			
			iedDoc = null;
			sclDoc = null;
			tmpDoc = null;
			sclNodeList = null;
			iedNodeList = null;
		}
		
		/// <summary>
		/// This method will filter not supported Lss signals & mappings, based 
		/// on order code selections
		/// </summary>
		/// <param name="nso"></param>
		/// <param name="sclDataFile"></param>
		/// <returns></returns>
		private bool FilterThroughProductsFile(IPCMNavigatorStructureObject nso, string sclDataFile)
		{
			// Empty order codes and the codes A, B and C skip filtering and return false.
			string order_code = GetOrderCode(nso);
			if (order_code == "" || (order_code == "A" || order_code == "B") || order_code == "C") return false;

			// OrderNumber is created and initialized once for nso, then reused on later calls.
			if (OrderNumber == null)
			{
				OrderNumber = new OrderNumber();
				OrderNumber.Init_OrderCodeData(nso);
			}

			List<Dictionary<string, string>> allfunctionModules = null;
			List<Dictionary<string, string>> allProtocolModules = null;
			Dictionary<string, string> prodTypeCodconfigurationModule = null;
			List<string> SigDataIdsToExclude = new List<string>();
			List<string> _dataTypeTmpIdsToExcludeList = null;
			List<string> dataTypeTmpdaObjectsToExcludeList = null;
			bool fileSaved = false;
			List<Dictionary<string, string>> dintToStringMapinFileLocRed = null;
			List<Dictionary<string, string>> modulesDescDataInFile = null;
			List<Dictionary<string, string>> alreadyAvailableFunctionsListInFile = null;
			// The filtered copy goes next to the source file, with "_mangled.xml" appended to the
			// full file name. For example, dev.cid becomes dev.cid_mangled.xml.
			string newSclDataFile = Path.Combine(Path.GetDirectoryName(sclDataFile), Path.GetFileName(sclDataFile) + "_mangled.xml");

			try
			{
				OptionSetConfiguration CurrentoptionSetConfiguration = null;
				CurrentoptionSetConfiguration = OrderNumber.GetConfiguration_of_OrderCode(nso, order_code);

				// The configuration for the order code is passed by ref. The modules file name and
				// the exclusion lists taken from it feed CreateSubTypeConfFile.
				string prodModulFileName = OrderNumber.GetProdTypeCodeConfigurationModulesFileName(nso, ref CurrentoptionSetConfiguration);

				//Getting function modules
				SigDataIdsToExclude = OrderNumber.GetFunctionListFromModulesFile(prodModulFileName, ref OrderNumber,
																				out allfunctionModules, out allProtocolModules,
																				out _dataTypeTmpIdsToExcludeList,
																				out dataTypeTmpdaObjectsToExcludeList,
																				out prodTypeCodconfigurationModule);
				//Cloning actual scl file
				fileSaved = OrderNumber.CreateSubTypeConfFile(nso, ref allfunctionModules, ref allProtocolModules, ref _dataTypeTmpIdsToExcludeList, sclDataFile, ref newSclDataFile,
																ref dintToStringMapinFileLocRed, ref modulesDescDataInFile, ref alreadyAvailableFunctionsListInFile);
				// Only when a filtered copy was saved does it overwrite the original; the
				// temporary file is then deleted.
				if (fileSaved)
				{
					File.Copy(newSclDataFile, sclDataFile, true);
					File.Delete(newSclDataFile);
				}
			}
			catch (Exception ex)
			{
                new PCMToolMessage(string.Format("FilterThroughProductsFile : {0}", ex.Message), Category.Info);
			}
			finally
			{
				allfunctionModules = null;
				allProtocolModules = null;
				prodTypeCodconfigurationModule = null;
				_dataTypeTmpIdsToExcludeList = null;
				dataTypeTmpdaObjectsToExcludeList = null;
			}
			return fileSaved;
		}
		
		/// <summary>
		/// Removes subnetwork accesspoints and communication subnetworks, which are
		/// not MMS.
		/// </summary>
		/// <param name="nso">IEDs navigator struct object</param>
		/// <param name="fileLocation">Location of SCL file where to remove sub networks</param>
		public static void RemoveSubNetworks(IPCMNavigatorStructureObject nso, string fileLocation)
		{
			string myFileLocation = fileLocation;
			try
			{
                System.Xml.XmlDocument SCD_doc = new System.Xml.XmlDocument();
				SCD_doc.Load(myFileLocation);
				// A fixed type name is used when the object type name cannot be read.
				string IEDType = "REF615";
				try
				{
					IEDType = nso.PCMObjectType.Name;
				}
				catch (Exception e)
				{
					new PCMToolMessage(string.Format("RemoveSubNetworks : {0}", e.Message), Category.Info);
				}
				// Remove subnetwork accesspoints
				string Xpath = "/SCL/IED[@type='" + IEDType + "']/AccessPoint";
				// AccessPoints of the IED whose type attribute equals the object type name are
				// examined. Those with a name other than LD0 are removed, and those without a name
				// attribute are kept.
				XmlNodeList nodes = XMLHandler.GetXPathNodes(SCD_doc, Xpath);
				List<System.Xml.XmlNode> removeNodes = new List<XmlNode>();
				XmlNode parentNode = null;
				bool fileChanged = false;

				foreach (XmlNode node in nodes)
				{
					if (node.Attributes["name"] != null && node.Attributes["name"].Value.ToString() != "LD0")
					{
						removeNodes.Add(node);
					}
				}
				// Nodes are collected first and removed afterwards, so removing them does not
				// disturb the enumeration of the node list.
				foreach (XmlNode node in removeNodes)
				{
					parentNode = node.ParentNode;
					parentNode.RemoveChild(node);
					fileChanged = true;
				}

				// Remove subnetworks
				Xpath = "/SCL/Communication/SubNetwork";
				nodes = XMLHandler.GetXPathNodes(SCD_doc, Xpath);
				removeNodes = new List<XmlNode>();
				parentNode = null;
				foreach (XmlNode node in nodes)
				{
					// Every SubNetwork with a type other than 8-MMS is removed; a SubNetwork
					// without a type attribute is kept.
					if (node.Attributes["type"] != null && node.Attributes["type"].Value.ToString() != "8-MMS")
					{
						removeNodes.Add(node);
					}
				}
				foreach (XmlNode node in removeNodes)
				{
					parentNode = node.ParentNode;
					parentNode.RemoveChild(node);
					fileChanged = true;
				}

				// The file is saved only if something was removed. Any failure, including load
				// failure, is raised as an Info message and never thrown.
				if (fileChanged) SCD_doc.Save(myFileLocation);
			}
			catch (Exception e)
			{
				new PCMToolMessage("Could not remove Subnetwork AccessPoints. " + e.Message, Category.Info);
			}
		}

		/// <summary>
		/// 
		/// This method will check if the scl contains communication element!!!
		/// 
		/// </summary>
		/// <param name="scl_doc"> scl file </param>
		/// <returns>Returns true/false if element Communication exists!</returns>
		public bool CheckIfCommunicationInSclFile(ref XmlDocument scl_doc)
		{
			// A missing Communication element raises a localized ErrorRelatedToPCM message and
			// returns false.
			string Xpath = "/SCL/Communication";
			XmlNodeList commNodeList = XMLHandler.GetXPathNodes(scl_doc, Xpath);
			if (commNodeList.Count > 0)
			{
				return true;
			}
			else
			{
				new PCMToolMessage(localizationResourceManager.GetString("commSectionMissing"), Category.ErrorRelatedToPCM);
				return false;
			}

		}
		
		/// <summary>
		/// Method to get strings typename or name from FI products file, that does not define whether we have a function or
		/// signal, so we need to know from the structure parameter, that is given.
		/// </summary>
		/// <param name="guid">guid</param>
		/// <param name="IEDnso">IEDs nso</param>
		/// <param name="isFunction">True, if is function and false if is signal</param>
		/// <param name="fbRevision">Function/Signal revision</param>
		/// <returns></returns>
		public static string GetTypeNameWithGuid(Guid guid, IPCMNavigatorStructureObject IEDnso, bool isFunction, string fbRevision)
		{
			string typeName = "";
            string shortName = "";
            System.Xml.XmlNodeList tempGuidNodeList;
			bool isFunctionOrSignalPresent = false;

			// The GUID file is resolved relative to the parent of the description file directory.
			string guidFile = Path.Combine(Directory.GetParent(GetDescriptionFileDirectory(IEDnso)).FullName, GUID_STORAGE_PATH);
            System.Xml.XmlDocument TempDoc = new System.Xml.XmlDocument();
			TempDoc.Load(guidFile);
			// The search looks under Functions or Signals for elements whose text equals the
			// GUID's string form.
			if (isFunction)
				tempGuidNodeList = XMLHandler.GetXPathNodes(TempDoc, "/Tempo/Functions/*[. = '" + guid + "']");
			else
				tempGuidNodeList = XMLHandler.GetXPathNodes(TempDoc, "/Tempo/Signals/*[. = '" + guid + "']");

			if (tempGuidNodeList.Count > 0)
			{
				foreach (XmlNode tempNode in tempGuidNodeList)
				{
					// A matching node without a name attribute only supplies its element name as
					// typeName, and only when no typeName is set yet.
					if (tempNode.Attributes != null && tempNode.Attributes["name"] != null)
					{
						// When fbRevision is not "A", nodes whose revision differs are skipped.
						// When fbRevision is "A", a node is accepted if it has no revision or its
						// revision equals "A". Nodes that are not accepted still pass on their
						// name and short name.
						if (tempNode.Attributes["revision"] != null && !fbRevision.Equals("A"))
						{
							if (!tempNode.Attributes["revision"].Value.Equals(fbRevision))
							{
								continue;
							}
							else
							{
								isFunctionOrSignalPresent = true;
							}
						}
						else if (tempNode.Attributes["revision"] == null && fbRevision.Equals("A"))											//Hot Fix to get the type name for RIO600, FIConpackUtilites not working for the different revision for FB
						{
							isFunctionOrSignalPresent = true;
						}
						else if (tempNode.Attributes["revision"] != null && tempNode.Attributes["revision"].Value.Equals(fbRevision))		 //Hot Fix to get the type name for RIO600, FIConpackUtilites not working for the different revision for FB
						{
							isFunctionOrSignalPresent = true;
						}

						// typeName keeps the first name seen, even if a later node is the one
						// accepted.
						if (string.IsNullOrEmpty(typeName)) typeName = tempNode.Attributes["name"].Value;
					
						if(tempNode.Attributes["revision"] != null)
						{
							// The short name cuts the name at the last "_" plus revision. For
							// example, name "XYZ_B" with revision "B" gives "XYZ". It is
							// overwritten by every later node that carries a revision.
							if(tempNode.Attributes["name"].Value.Contains("_" + tempNode.Attributes["revision"].Value))
							{
								shortName = tempNode.Attributes["name"].Value.Substring(0, tempNode.Attributes["name"].Value.LastIndexOf("_" + tempNode.Attributes["revision"].Value));

							}
						}
						if (isFunctionOrSignalPresent)
						{
							break;
						}
					}
					else
					{
						if (string.IsNullOrEmpty(typeName)) typeName = tempNode.LocalName;
					}
				}
			}
		    

            //Bug fix for underscores in shortname handling -->

		    var deviceProtocol = ((string) IEDnso.Dso.GetPropertyValue("OrderCode")).Substring(17, 1);
		    // Single characters at indexes 2 and 17 of the order code select the trimming rule. An
		    // order code shorter than 18 characters makes Substring throw.
		    var deviceType = ((string) IEDnso.Dso.GetPropertyValue("OrderCode")).Substring(2, 1);

		    // For the matching type and protocol pairs, a suffix of at most one character after
		    // the last underscore is dropped. For example, "ABC_1" becomes "ABC", while "ABC_X1"
		    // stays as it is.
		    if (((deviceType.Equals("F") && (deviceProtocol.Equals("A") || deviceProtocol.Equals("B"))) || (deviceType.Equals("D") && deviceProtocol.Equals("A"))))
		    {
                if (!string.IsNullOrEmpty(shortName) && shortName.Contains("_"))
                {
                    if (shortName.Length - shortName.Substring(0, shortName.LastIndexOf("_")).Length < 3)
                    {
                        shortName = shortName.Substring(0, shortName.LastIndexOf("_"));
                    }
                }

		        if (!string.IsNullOrEmpty(typeName) && typeName.Contains("_"))
		        {
		            if (typeName.Length - typeName.Substring(0, typeName.LastIndexOf("_")).Length < 3)
		            {
		                typeName = typeName.Substring(0, typeName.LastIndexOf("_"));
		            }
		        }
		    }

		    //Bug fix for underscores in shortname handling <--

		    if (!string.IsNullOrEmpty(shortName))
				return shortName;
			else
				return typeName;
		}

		/// <summary>
		/// Mapping between the file name of the functions´ files and the respective function type guid (extracted from selected module)
		/// </summary>
		/// <param name="IEDnso"></param>
		/// <returns></returns>
		public static Dictionary<string, Guid> GetFunctionGuidToTypeNameMapping(IPCMNavigatorStructureObject IEDnso)
		{
            System.Xml.XmlNodeList tempNodeList;
			Dictionary<string, Guid> returnGuidTable = new Dictionary<string, Guid>();

			// Every child of Functions is mapped from its name attribute to the GUID parsed from
			// its inner XML, with the first entry per name kept.
			string guidFile = Path.Combine(Directory.GetParent(GetDescriptionFileDirectory(IEDnso)).FullName, GUID_STORAGE_PATH);
            System.Xml.XmlDocument TempDoc = new System.Xml.XmlDocument();

			TempDoc.Load(guidFile);
			tempNodeList = XMLHandler.GetXPathNodes(TempDoc, "/Tempo/Functions/*");

			if (tempNodeList.Count > 0)
			{
				foreach (XmlNode tempNode in tempNodeList)
				{
				    // A node without a name attribute, or with text that does not parse as a GUID,
				    // throws, and nothing here catches it.
				    if (!returnGuidTable.ContainsKey(tempNode.Attributes["name"].Value))
				        returnGuidTable.Add(tempNode.Attributes["name"].Value, new Guid(tempNode.InnerXml));
				}
			}
			return returnGuidTable;
		}


	    public void Unload_ad_docs(IPCMNavigatorStructureObject nso)
	    {
	        if (nso != null)
	        {
	            Type t;
	            t = nso.PCMObjectType.GetType();
	            // The call is made only if the object type exposes a public Unload_ad_documents
	            // method. Failures inside the call are raised as Info messages.
	            if (t != null && t.GetMethod("Unload_ad_documents") != null)
	            {
	                try
	                {
	                    object[] p = { nso };
	                    t.InvokeMember("Unload_ad_documents",
	                        BindingFlags.InvokeMethod, null,
	                        nso.PCMObjectType, p);
	                }
	                catch (Exception e)
	                {
	                    new PCMToolMessage(string.Format("Unload_ad_docs : {0}", e.Message),
	                        Category.Info);
	                }
	            }

	        }
	    }

	}
	
}
