/*
 * Trims an SCL document down to the logical nodes, data objects and data set entries that the
 * configuration of an IED actually uses. The configuration's LN list comes from a saved node list
 * file or from the application design file, as keys of the form "ldInst.prefixLnClassInst"; DO and
 * DA keys add ".doName" and ".daName" to that. RemoveUnusedLnFromDocument works on a document in
 * memory. RemoveUnusedEntries rewrites a plain or gzipped file on disk through a temporary copy,
 * and only when the file's Header toolID contains "PCM". Both paths run
 * RemoveUnusedEntriesFromDocument, which disables DNP points of DOs that are not used, drops FCDA
 * entries that no longer match, removes emptied DataSets along with their ReportControl, and for
 * some order codes empties DataTypeTemplates.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using DRAVEVIO.PCM.ConnPackUtil;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
	/// <Project>FISICON090</Project>
	public static class SclFileCleanupUtil
	{
		/// <summary>
		/// Zero-based positions of the comma-separated fields in a "DNP,..." entry of an sAddr
		/// attribute; DisableChildDnpPoints writes "0" into the enabled field.
		/// </summary>
		private const int DNP_PROTOCOL_FIELD = 0;
		private const int DNP_POINT_TYPE_FIELD = 1;
		private const int DNP_POINT_INDEX_FIELD = 2;
		private const int DNP_POINT_CLASS_FIELD = 3;
		private const int DNP_ENABLED_FIELD = 4;
		private const int DNP_DESCRIPTION_FIELD = 5;
		private const int DNP_SCALING_MODE_FIELD = 6;
		private const int DNP_SCALING_PARAM1_FIELD = 7;
		private const int DNP_SCALING_PARAM2_FIELD = 8;
		private const int DNP_SCALING_PARAM3_FIELD = 9;
		private const int DNP_SCALING_PARAM4_FIELD = 10;
			   
		/// <summary>
		/// This function removes unused LNs from the document.
		/// </summary>
		/// <Project>FISICON090</Project>
		public static void RemoveUnusedLnFromDocument(IPCMNavigatorStructureObject nso, XmlDocument document)
		{
			// Stays null until both arguments pass the null check, so the catch only reloads a
			// document whose text was captured first.
			string originalFileText = null;
			try
			{
				if (nso != null && document != null)
				{
					originalFileText = document.OuterXml;
					// Climbs to the IED ancestor because GetLnForConfiguration builds its node
					// list path from the IED's GUID and order code.
					nso = GetIedNso(nso);
					ConnPackUtil.DravevioNamespaceManager namespaceManager = new ConnPackUtil.DravevioNamespaceManager(document);
					//Get LNs for the configuration
					List<string> configLnList = GetLnForConfiguration(nso);
                               
					XmlNodeList nodes = document.SelectNodes(
						namespaceManager.GetXPathQuery("SCL/IED/AccessPoint/Server/LDevice/LN[@lnClass]"),
						namespaceManager.NamespaceManager);
					List<XmlNode> unusedNodes = new List<XmlNode>();
							   
					foreach (XmlElement xmlElem in nodes)
					{
						// The key is the parent LDevice's inst, a dot, then prefix + lnClass +
						// inst, e.g. "LD0." + "" + "XCBR" + "1" gives "LD0.XCBR1"; a missing
						// prefix reads as an empty string.
						string instAttribute = ((xmlElem.ParentNode as XmlElement).GetAttribute("inst"));
						string lnElemName = instAttribute + "." +
							xmlElem.GetAttribute("prefix") + xmlElem.GetAttribute("lnClass") +
							xmlElem.GetAttribute("inst");
						// If GetLnForConfiguration returned null, this call throws and the catch
						// below restores the document unchanged.
						if (!configLnList.Contains(lnElemName))
						{
							unusedNodes.Add(xmlElem);
						}
					}
					// Removal runs after the scan so that the node list is not changed while it is
					// being enumerated.
					foreach (XmlNode unusedNode in unusedNodes)
					{
						unusedNode.ParentNode.RemoveChild(unusedNode);
					}

				}
			}
			catch
			{
				// Any failure part way through rolls back all removals by reloading the text
				// captured before the first change.
				if (originalFileText != null)
				{
					document.LoadXml(originalFileText);
				}
			}
		}

		/// <summary>
		/// This function retrieves the nearest parent IED nso for the given nso.
		/// </summary>
		/// <Project>FISICON090</Project>
		private static IPCMNavigatorStructureObject GetIedNso(IPCMNavigatorStructureObject nso)
		{
			while (nso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
			{
				nso = nso.GetParent();
			}
			return nso;
		}

		/// <summary>
		/// This function removes the DataSets' unused LN entries
		/// </summary>
		/// <Project>FISICON090</Project>
		public static void RemoveUnusedEntries(IPCMNavigatorStructureObject nso, string localFilePath)
		{
			try
			{
				if (nso != null && !string.IsNullOrEmpty(localFilePath))
				{
					// Files whose Header toolID does not contain "PCM" are left as they are.
					if (NeedToFixFile(localFilePath))
					{
						// Returns null when the rewrite failed, in which case the original file is
						// kept.
						string filePath = CreateFixedFileForDataSets(nso, localFilePath);
						if (filePath != null && File.Exists(filePath))
						{
							try
							{
								// The original is deleted before the copy because File.Copy
								// without overwrite fails when the target exists; a failure at
								// this step is only reported as a warning.
								File.Delete(localFilePath);
								File.Copy(filePath, localFilePath);
								File.Delete(filePath);
							}
							catch (Exception exc)
							{
								new PCMToolMessage(exc.Message, Category.Warning);
							}
						}
					}
				}
			}
			catch
			{
				// do nothing if there is an error
			}
		}

		/// <summary>
		/// Checks if the file is created by this Tool and not previously updated.
		/// </summary>
		/// <Project>FISICON090</Project>
		private static bool NeedToFixFile(string localFilePath)
		{
			bool fixFile = false;
			Stream reader = null;
			Debug.Assert(!string.IsNullOrEmpty(localFilePath), "localFilePath may not be empty");
			try
			{
				reader = new FileStream(localFilePath, FileMode.Open, FileAccess.Read);
				// The ".gz" check ignores case; such files are read through a decompressing
				// stream.
				if (localFilePath.ToLower().EndsWith(".gz"))
				{
					reader = new GZipStream(reader, CompressionMode.Decompress);
				}
				XmlReader sclFile = XmlReader.Create(reader);
				// Reads only as far as the first Header element, so large files are not parsed to
				// the end.
				while (sclFile.Read())
				{
					if (sclFile.NodeType == XmlNodeType.Element && sclFile.LocalName == "Header")
					{
						string toolID = sclFile.GetAttribute("toolID");
						if (!string.IsNullOrEmpty(toolID) && toolID.Contains("PCM"))
						{
							fixFile = true;
						}
						break;
					}
				}
			}
			catch
			{
				// An unreadable or malformed file is treated as one that needs no fix.
				fixFile = false;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
			return fixFile;
		}

		/// <summary>
		/// Creates a new SCL file with the unused DataSets removed.
		/// </summary>
		/// <Project>FISICON090</Project>
		private static string CreateFixedFileForDataSets(IPCMNavigatorStructureObject nso, string localFilePath)
		{
			Stream filereader = null;
			Stream filewriter = null;
			StreamWriter writer = null;
			StreamReader reader = null;
                      
			// A random name in the temp folder; FileMode.CreateNew below fails rather than
			// overwrite an existing file.
			string tempFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(Path.GetRandomFileName()));
                         
			Debug.Assert(nso != null, "nso may not be null");
			Debug.Assert(!string.IsNullOrEmpty(localFilePath), "localFilePath may not be empty");
			try
			{
				filereader = new FileStream(localFilePath, FileMode.Open, FileAccess.Read);
				filewriter = new FileStream(tempFilePath, FileMode.CreateNew, FileAccess.Write);

				// Output is compressed whenever input is, so the copied file keeps the format of
				// the original.
				if (localFilePath.ToLower().EndsWith(".gz"))
				{
					filereader = new GZipStream(filereader, CompressionMode.Decompress);
					filewriter = new GZipStream(filewriter, CompressionMode.Compress);
				}
				reader = new System.IO.StreamReader(filereader);
				writer = new System.IO.StreamWriter(filewriter);
				RemoveUnusedEntriesFromFile(nso, reader, writer);
			}
			catch
			{
				// On failure the partial temporary file is closed, deleted, and null is returned
				// so the caller leaves the original alone.
				if (writer != null)
				{
					writer.Close();
				}
				if (File.Exists(tempFilePath))
				{
					File.Delete(tempFilePath);
				}
				tempFilePath = null;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				if (filereader != null)
				{
					filereader.Close();
				}
				if (writer != null)
				{
					writer.Close();
				}
				if (filewriter != null)
				{
					filewriter.Close();
				}
			}

			return tempFilePath;
		}

		/// <summary>
		/// Reads an SCL file and writes out a new version with unused DataSets removed.
		/// </summary>
		/// <Project>FISICON090</Project>
		private static void RemoveUnusedEntriesFromFile(IPCMNavigatorStructureObject nso, StreamReader reader, StreamWriter writer)
		{
			Debug.Assert(nso != null, "nso may not be null");
			Debug.Assert(reader != null, "reader may not null");
			Debug.Assert(writer != null, "writer may not null");
			XmlDocument target = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched
			// while loading.
			target.XmlResolver = null;
			target.Load(reader);
			RemoveUnusedEntriesFromDocument(nso, target);
			target.Save(writer);
		}

		/// <summary>
		/// Creates a namespace manager for the XML
		/// </summary>
		/// <Project>FISICON090</Project>
		private static XmlNamespaceManager CreateNamespaceManager(XmlDocument doc)
		{
			string defaultNamespace = GetDefaultNamespace(doc);
			XmlNamespaceManager namespaceManager = new XmlNamespaceManager(doc.NameTable);
			// XPath 1.0 matches unprefixed names only in no namespace, so every query in this
			// class binds the prefix "ns" to the document's default namespace.
			namespaceManager.AddNamespace("ns", defaultNamespace);
			return namespaceManager;
		}

		/// <summary>
		/// Retrieves the namespace of the document
		/// </summary>
		/// <Project>FISICON090</Project>
		private static string GetDefaultNamespace(XmlDocument doc)
		{
			// Adds the length of "xmlns=" plus one to skip the opening quote; for xmlns="urn:x"
			// the text between that point and the next double quote, "urn:x", is returned. The
			// first "xmlns=" anywhere in the text is used.
			int nsBegin = doc.OuterXml.IndexOf("xmlns=") + "xmlns=".Length + 1;
			int nsEnd = doc.OuterXml.IndexOf('"', nsBegin);
			return doc.OuterXml.Substring(nsBegin, nsEnd - nsBegin);
		}

		/// <summary>
		/// Returns the items of allLnList that are not in usedLnList; neither input list is changed.
		/// </summary>
		public static List<string> GetUnusedDoList(List<string> allLnList, List<string> usedLnList)
		{
			// Uses List.Contains for each item, so duplicates in allLnList are kept and the cost
			// grows with the product of both list lengths.
			List<string> unusedList = new List<string>();
			// Collect the items that are not in the used list
			foreach (string doElem in allLnList)
			{
				if (!usedLnList.Contains(doElem))
				{
					unusedList.Add(doElem);
				}
			}
			return unusedList;
		}

		/// <summary>
		/// This function disables the unused dnp points in the document.
		/// </summary>
		/// <Project>FISICON090</Project>
		private static void DisableUnusedDnpPoints(
			IPCMNavigatorStructureObject nso,
			XmlDocument target,
			XmlNamespaceManager namespaceManager,
			List<string> usedDoList)
		{
			// The full DO set comes from the LNs of the application design file but is looked up
			// in the target document; the configuration's used DOs are then subtracted.
			List<string> allDoList = GetAllDo(target, namespaceManager, GetAllLnInFile(ConPackUtilities.GetADFilePath(nso)));
			List<string> unusedList = GetUnusedDoList(allDoList, usedDoList);
			string[] splitValue;
			foreach (string doElem in unusedList)
			{
				// Only disable dnp stuff because IEC is ok for disable or not
				// Parse the doelem by split.
				splitValue = doElem.Split('.');
				// Splits a key such as "LD0.XCBR1.Pos" into LDevice inst, LN name and DO name; LN
				// elements are matched on prefix+lnClass+inst and LN0 on lnClass+inst.
				XmlElement doNode = target.SelectSingleNode(String.Format("ns:SCL/ns:IED//ns:LDevice[@inst='{0}']/ns:LN[concat(@prefix,@lnClass,@inst)='{1}']/ns:DOI[@name='{2}']|ns:SCL/ns:IED//ns:LDevice[@inst='{0}']/ns:LN0[concat(@lnClass,@inst)='{1}']/ns:DOI[@name='{2}']", splitValue[0], splitValue[1], splitValue[2]), namespaceManager) as XmlElement;
				if (doNode != null)
				{
					DisableChildDnpPoints(doNode);
				}
			}
		}

		public static void RemoveUnusedEntriesFromDocument(IPCMNavigatorStructureObject nso, XmlDocument target)
		{
			// Namespace lookups for every query below must use this manager's "ns" prefix.
			XmlNamespaceManager namespachesLulz = CreateNamespaceManager(target);
			string iedName = GetIedName(target, namespachesLulz);

			// Retrieve the complete set of DO items
			// This will be used to validate DOs in the existing set of dataSets
			List<string> doList = GetAllDo(target, namespachesLulz, GetLnForConfiguration(nso));

			// Runs before the FCDA filtering below; doList is not changed by this call.
			DisableUnusedDnpPoints(nso, target, namespachesLulz, doList);

			List<XmlNode> nodesToRemove = new List<XmlNode>();

			bool? removeFcda;
			string doKey;
			List<string> validDaList;
			string daKey;
			string strFc;

			foreach (XmlElement fcdaNode in target.SelectNodes("//ns:DataSet/ns:FCDA[@ldInst]", namespachesLulz))
			{
				// Null means undecided; an FCDA still null at the end is removed.
				removeFcda = null;
				// Only the first segment of doName counts, so doName "A.phsA" yields a key ending
				// ".A", e.g. "LD0.MMXU1.A".
				doKey = string.Format("{0}.{1}{2}{3}.{4}",
					fcdaNode.GetAttribute("ldInst"),
					fcdaNode.GetAttribute("prefix"),
					fcdaNode.GetAttribute("lnClass"),
					fcdaNode.GetAttribute("lnInst"),
					fcdaNode.GetAttribute("doName").Split('.')[0]);
				if (doList.Contains(doKey))
				{
					validDaList = ConPackUtilities.DataTypeTemplates.GetAllDaForDo(doKey, nso);
					if (fcdaNode.HasAttribute("daName"))
					{
						daKey = string.Format("{0}.{1}{2}{3}.{4}.{5}",
							fcdaNode.GetAttribute("ldInst"),
							fcdaNode.GetAttribute("prefix"),
							fcdaNode.GetAttribute("lnClass"),
							fcdaNode.GetAttribute("lnInst"),
							fcdaNode.GetAttribute("doName").Split('.')[0],
							fcdaNode.GetAttribute("daName"));

						// A daName listed among the DO's data attributes keeps the FCDA; otherwise
						// it is marked for removal.
						if (validDaList.Contains(daKey))
						{
							removeFcda = false;
						}

						if (!removeFcda.HasValue)
							removeFcda = true;
					}

					// A later fc match overrides a removal chosen from daName: the FCDA stays if
					// any data attribute of the DO has this functional constraint.
					if (fcdaNode.HasAttribute("fc"))
					{
						strFc = fcdaNode.GetAttribute("fc");
						foreach (string daString in validDaList)
						{
							if (ConPackUtilities.DataTypeTemplates.GetFC(daString, nso) == strFc)
							{
								removeFcda = false;
							}
						}
						if (!removeFcda.HasValue)
							removeFcda = true;
					}
					// valid names but no more attributes set is valid; remove 
				}

				// FCDAs whose DO is not in doList, or that have neither daName nor fc, stay null
				// here and are removed.
				if (removeFcda ?? true)
				{
					nodesToRemove.Add(fcdaNode);
				}
			}
			foreach (XmlNode nodeToRemove in nodesToRemove)
			{
				XmlNode dataSetNode = nodeToRemove.ParentNode;
				dataSetNode.RemoveChild(nodeToRemove);
				// A DataSet left without FCDA children is removed together with the ReportControl
				// that references it.
				if (dataSetNode.SelectNodes("ns:FCDA", namespachesLulz).Count == 0)
				{
					RemoveReportControlBlock(dataSetNode as XmlElement, namespachesLulz);
					dataSetNode.ParentNode.RemoveChild(dataSetNode);
				}
			}

			try
			{
				// Failures here are reported as errors and do not undo the changes made above.
				RemoveDataTypeTemplatesFromTargetFileForANSI(nso, target);
			}
			catch (Exception exc)
			{
				new PCMToolMessage("Could not remove DatatypeTemplates section from XML. " + exc.Message, Category.Error);
			}
		}

		private static void RemoveDataTypeTemplatesFromTargetFileForANSI(IPCMNavigatorStructureObject nso, XmlDocument target)
		{
			string orderCode = ConPackUtilities.GetOrderCode(nso);
			// Reads the single character at index 17 of the order code; a shorter order code
			// throws, and the caller reports this as an error.
			string status = orderCode.Substring(17, 1);
			if (status == "A" || status == "B")
			{
				string xPath = "/local:SCL/local:DataTypeTemplates";
				try
				{
					foreach (XmlNode node in XMLHandler.GetXPathNodes(target, xPath))
					{
						// RemoveAll clears children and attributes but leaves an empty
						// DataTypeTemplates element in place.
						node.RemoveAll();
					}
				}
				catch (Exception exc)
				{
					new PCMToolMessage("Could not remove DataTypetemplate section from XML. " + exc.Message, Category.Error);
				}
			}
		}

		/// <summary>
		/// Gets the IED's name.
		/// </summary>
		private static string GetIedName(XmlDocument sclDocument, XmlNamespaceManager namespaceManager)
		{
			// Scan the document to get the IED name which is necessary for the RC bit filtering and
			// in general for determining what the PCM IED's name is 
			//    allow IED that is not a "CFG" or "CPU_N", but requires at least that it starts with "RE"
			XmlNode iedNode = sclDocument.SelectSingleNode("ns:SCL/ns:IED[@name][starts-with(@type,'RE')]", namespaceManager);
			// Returns an empty string when no IED has a name and a type starting with "RE".
			if (iedNode != null && iedNode.NodeType == XmlNodeType.Element)
			{
				XmlElement iedElement = iedNode as XmlElement;
				return iedElement.GetAttribute("name");
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// This functions scopes the document for IED and returns list of LN.
		/// </summary>
		/// <Project>FISICON070</Project>
		private static List<string> GetAllLnInFile(string fileName)
		{
			List<string> allLnList = new List<string>();

			XmlDocument sclDocument = new XmlDocument();
			sclDocument.XmlResolver = null;
			// Loads the whole file with no resolver, so external references are not fetched.
			sclDocument.Load(fileName);
			XmlNamespaceManager namespachesLulz = CreateNamespaceManager(sclDocument);

			foreach (XmlElement lnElem in sclDocument.SelectNodes("ns:SCL/ns:IED//ns:LDevice/ns:LN|ns:SCL/ns:IED//ns:LDevice/ns:LN0", namespachesLulz))
			{
				// Produces the same "ldInst.prefixLnClassInst" key as the other lookups; an LN0
				// usually has no prefix, so its key is ldInst plus lnClass and inst.
				allLnList.Add(string.Format("{0}.{1}{2}{3}", lnElem.ParentNode.Attributes["inst"].Value, lnElem.GetAttribute("prefix"), lnElem.GetAttribute("lnClass"), lnElem.GetAttribute("inst")));
			}
			return allLnList;
		}

		/// <summary>
		/// This functions takes the SCL document and LNs as input and returns 
		/// all the DOs in the LNs specified.
		/// </summary>
		/// <Project>FISICON070</Project>
		private static List<string> GetAllDo(XmlDocument sclDocument, XmlNamespaceManager man, List<string> lnNames)
		{
			List<string> unusedDos = new List<string>();

			string[] lnNamesSplit;

			XmlElement currDevice;
			string temp;

			foreach (string lnName in lnNames)
			{
				try
				{
					lnNamesSplit = lnName.Split('.');
					// Unlike the other lookups, LN0 is matched here on lnClass alone, not
					// lnClass+inst.
					currDevice = sclDocument.SelectSingleNode(String.Format("ns:SCL/ns:IED//ns:LDevice[@inst='{0}']/ns:LN[concat(@prefix,@lnClass,@inst)='{1}']|ns:SCL/ns:IED//ns:LDevice[@inst='{0}']/ns:LN0[@lnClass='{1}']",
						lnNamesSplit[0], lnNamesSplit[1]), man) as XmlElement;
					// The DO names come from the LNodeType in DataTypeTemplates whose id equals
					// the LN's lnType.
					foreach (XmlElement doElem in sclDocument.SelectNodes(String.Format("ns:SCL/ns:DataTypeTemplates/ns:LNodeType[@id='{0}']/ns:DO", currDevice.GetAttribute("lnType")), man))
					{
						unusedDos.Add(string.Format("{0}.{1}", lnName, doElem.GetAttribute("name")));
					}
				}
				catch (Exception exc)
				{
					// An LN that cannot be found, or a key with no dot, just contributes no DOs
					// and the loop goes on.
					temp = exc.Message;
					// ignore
				}
			}

			return unusedDos;
		}

		/// <summary>
		/// Removes the reportcontrolblock from the CommunicationServer section
		/// </summary>
		private static void RemoveReportControlBlock(XmlElement dataSetNode, XmlNamespaceManager namespaceManager)
		{
			string dataSetName = dataSetNode.GetAttribute("name");
			// Searches ReportControl under any LN of any LDevice and removes only the first one
			// whose datSet equals the DataSet name.
			XmlNode reportControlBlock =
				dataSetNode.OwnerDocument.SelectSingleNode(
					"ns:SCL/ns:IED/ns:AccessPoint/ns:Server/ns:LDevice/*/ns:ReportControl[@datSet='" + dataSetName + "']",
					namespaceManager);
			if (reportControlBlock != null)
			{
				reportControlBlock.ParentNode.RemoveChild(reportControlBlock);
			}
		}

		/// <summary>
		/// This function disables the unused dnp points in the given xml node.
		/// </summary>
		/// <Project>FISICON090</Project>
		private static void DisableChildDnpPoints(XmlNode xmlNode)
		{
			Debug.Assert(xmlNode != null, "xmlNode may not be null");
			// Text and other non-element children have null Attributes and are skipped before
			// recursing.
			if (xmlNode.Attributes != null && xmlNode.Attributes["sAddr"] != null)
			{
				string[] points = xmlNode.Attributes["sAddr"].Value.Split(';');
				for (int i = 0; i < points.Length; i++)
				{
					if (points[i].StartsWith("DNP,"))
					{
						string[] dnpDescriptor = points[i].Split(',');
						// Only the first "DNP," entry with at least five fields is changed, e.g.
						// "IEC,a;DNP,1,2,3,1,x" becomes "IEC,a;DNP,1,2,3,0,x"; other entries are
						// rejoined unchanged.
						if (dnpDescriptor.Length > DNP_ENABLED_FIELD)
						{
							dnpDescriptor[DNP_ENABLED_FIELD] = "0";
							points[i] = String.Join(",", dnpDescriptor);
							xmlNode.Attributes["sAddr"].Value = String.Join(";", points);
							break;
						}
					}
				}
			}
			// Recurses into every child so that all DNP points below a DOI are disabled.
			foreach (XmlNode chilXmlNode in xmlNode.ChildNodes)
			{
				DisableChildDnpPoints(chilXmlNode);
			}
		}

		/// <summary>
		/// Gets ln for configuration.
		/// </summary>
		/// <Project>FISICON070</Project>
		private static List<string> GetLnForConfiguration(IPCMNavigatorStructureObject nso)
		{
			Debug.Assert(nso != null, "nso may not be null");
			List<string> lnList = null;
			// Returns null when the object has no OrderCode property or no application design file
			// path.
			if (nso.Dso.HasProperty("OrderCode"))
			{
				if (ConPackUtilities.GetADFilePath(nso) != null)
				{
					// The path is PCMDataLocation/FIConPackImportedCID/<object type
					// name>/Application Designs/<GUID>_<application
					// caption>/<OrderCode>_NodeList.txt.
					string filePath = Path.Combine(Path.Combine(Path.Combine(
						Path.Combine(Path.Combine
						(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"),
						nso.PCMObjectType.Name), "Application Designs"),
						nso.GuidValue.ToString() + "_" + ConPackUtilities.GetParentNso(nso, DataStructureObjectType.Application).Caption),
						nso.Dso.GetPropertyValue("OrderCode") + "_NodeList.txt");
					if (File.Exists(filePath))
					{
						// Each line of the node list file is taken as one LN key; a read error
						// turns the whole result into null.
						lnList = new List<string>();
						StreamReader reader = null;
						try
						{
							reader = new StreamReader(filePath);
							while (!reader.EndOfStream)
							{
								lnList.Add(reader.ReadLine());
							}
						}
						catch
						{
							lnList = null;
						}
						finally
						{
							if (reader != null)
							{
								reader.Close();
							}
						}

					}
					else
					{
						// With no node list file, every LN found under the IEDs in the application
						// design file counts as configured.
						lnList = GetAllLnInFile(ConPackUtilities.GetADFilePath(nso));
					}
				}
			}
			return lnList;
		}
	}
}
