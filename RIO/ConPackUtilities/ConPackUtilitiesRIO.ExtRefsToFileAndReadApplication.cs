/*
 * Edits IEC 61850 SCL XML documents and reads a device file's application data into CDS objects.
 * WriteExtRefsToFile first removes ExtRef entries that link an IED to itself or carry an
 * unrecognised logical condition. It then queues ExtRef elements for the supplied links that are
 * not already present, creates Inputs sections where none exist, and appends the whole queue at
 * the end. AddClientReferencesToFile rewrites report client entries, declares missing client IEDs
 * and their LNodeType, and adds a Private element that holds the object type name.
 * ReadApplicationFromIEDToCDS collects links, function blocks and hardware, then builds
 * connections from either tACT data or ExtRefs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using System.Diagnostics;


    /// <summary>
    /// Class to enable utilities inside server for importing/exporting data.
    /// </summary>
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Method to create new ExtRef% elements to received file base on Link Actions that are not in CDS nor in File
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="extRefs">List of ExtRefObjects that should exists based on Logic Block connections in CDS</param>
        /// <param name="xDoc">XML-file as XmlDocument format</param>
        public void WriteExtRefsToFile(IPCMNavigatorStructureObject nso, List<ExtRefObject> extRefs, ref XmlDocument xDoc)
        {
            XmlNodeList extrefNodeList;
            bool areaOk = true;
            ExtRefObject newExtRef = null;
            // Nodes to drop from the current Inputs section. They are collected during the scan
            // and removed afterwards, because removing children while enumerating ChildNodes would
            // disturb the enumeration. The list is cleared after each Inputs section.
            List<XmlNode> removeExtref = new List<XmlNode>();
            // New ExtRef elements, keyed by the Inputs node that will receive them. Appending is
            // deferred to the end of the method, so the duplicate checks compare only against
            // ExtRefs already in the document, not against ones queued earlier in this call.
            Dictionary<XmlNode, List<XmlElement>> appendElements = new Dictionary<XmlNode, List<XmlElement>>();
            XmlElement logicBlockElement, extrefElement = null;
            // Names of the LogicType enum members. An existing ExtRef with a logical condition is
            // kept only when that condition matches one of these names upper-cased.
            List<string> logicValues = new List<string>(Enum.GetNames(typeof(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LogicType)));
            string path = "";
            bool addExrefElem = true;

            // The * step matches any child of LDevice, such as LN or LN0, so every Inputs section
            // in the file is scanned.
            path = "/SCL/IED/AccessPoint/Server/LDevice/*/Inputs";
            extrefNodeList = XMLHandler.GetXPathNodes(xDoc, path);
            int removal_count = 0;
            DateTime start = DateTime.Now;
            foreach (XmlNode inputsLNode in extrefNodeList)
            {
                if (inputsLNode.ChildNodes != null)
                {
                    foreach (XmlNode extrefNode in inputsLNode.ChildNodes)
                    {
                        // Reset for each child so a failure on this node cannot reuse the previous
                        // node's object or verdict.
                        newExtRef = null;
                        areaOk = true;
                        // Every child of Inputs is parsed, not only ExtRef elements. A child whose
                        // parse throws, or that lacks a source or target signal, is left in place.
                        try
                        {
                            newExtRef = new ExtRefObject(extrefNode);
                            if (newExtRef == null || newExtRef.TargetSignal == null || newExtRef.SourceSignal == null)
                            {
                                areaOk = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage(string.Format("WriteExtRefsToFile : {0}", ex.Message), Category.Debug);
                            areaOk = false;
                        }
                        if (areaOk)
                        {
                            // RIOIV-470 SourceSignal IEDName was NULL
                            if (newExtRef.TargetSignal.IEDName == null) new PCMToolMessage("TargetSignal IEDName was null!!", Category.Debug);
                            else if (newExtRef.SourceSignal.IEDName == null) new PCMToolMessage("SourceSignal IEDName was null ", Category.Debug);
                            else
                            if (string.Compare(newExtRef.TargetSignal.IEDName, newExtRef.SourceSignal.IEDName, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // Target and source on the same IED: the existing internal link is
                                // removed here. The second loop then adds internal links from
                                // extRefs to the target LN's Inputs, so the file's internal links
                                // are replaced by the supplied ones.
                                removeExtref.Add(extrefNode);
                            }
                            else
                            {
                                //RIOIV-478 Added LogicalCondition check
                                if (newExtRef.TargetSignal != null && newExtRef.TargetSignal.LogicalCondition != null)
                                {
                                    string t_logic = newExtRef.TargetSignal.LogicalCondition;
                                    // Only the first '!' is removed, and t_logic itself is not
                                    // upper-cased. Example: "!XYZ" becomes "XYZ" and is kept only
                                    // if some LogicType name upper-cased equals "XYZ"; a condition
                                    // written in lower case does not match.
                                    if (t_logic.Contains("!")) t_logic = t_logic.Remove(t_logic.IndexOf('!'), 1);
                                    int logIndex = logicValues.FindIndex(s => s.ToUpper() == t_logic);
                                    // The entry is also removed when its target signal name
                                    // contains "..", even if the condition matched.
                                    if (logIndex < 0 || newExtRef.TargetSignal.GetSignalName().Contains(".."))
                                        removeExtref.Add(extrefNode);
                                }
                            }
                        }
                    }

                    // Removal happens only after the scan of this Inputs section is complete. Each
                    // collected node is a child of inputsLNode, so RemoveChild applies to the
                    // right parent.
                    if (removeExtref.Count > 0)
                    {
                        foreach (XmlNode removeNode in removeExtref)
                        {
                            inputsLNode.RemoveChild(removeNode);
                            removal_count++;
                        }
                        removeExtref.Clear();
                    }
                }
            }
            // A tick is 100 ns, so dividing by 10000 gives milliseconds; for example, 25,000,000
            // ticks become 2500 ms.
            long time = DateTime.Now.Ticks - start.Ticks;
            time /= 10000;
            new PCMToolMessage("Removing " + removal_count + " old ExtRef nodes took time (ms): " + time, Category.Debug);
            extrefNodeList = null;

            // Second phase, which runs only for links with both IED names set. Links whose target
            // and source IED names match go into the target LN's Inputs. Links between different
            // IEDs that have a Path go into LN0 Inputs. Any other link is skipped.
            foreach(ExtRefObject extref in extRefs)
            {
                if (extref.TargetSignal != null && extref.TargetSignal.IEDName != null && extref.SourceSignal != null && extref.SourceSignal.IEDName != null)
                {

                    if (string.Compare(extref.TargetSignal.IEDName, extref.SourceSignal.IEDName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (string.IsNullOrEmpty(extref.TargetSignal.Prefix))
                        {
                            // With an empty prefix the predicate omits @prefix, so an LN with the
                            // same class and instance but any prefix also matches, in any LDevice.
                            path = "/SCL/IED/AccessPoint/Server/LDevice/LN[@lnClass = '" + extref.TargetSignal.LNClass + "' and @inst = '" + extref.TargetSignal.LNInst + "']/Inputs";
                        }
                        else
                        {
                            path = "/SCL/IED/AccessPoint/Server/LDevice/LN[@prefix = '" + extref.TargetSignal.Prefix + "' and @lnClass = '" + extref.TargetSignal.LNClass + "' and @inst = '" + extref.TargetSignal.LNInst + "']/Inputs";
                        }

                        extrefNodeList = XMLHandler.GetXPathNodes(xDoc, path);
                        // The LN0 fallback is tried only when the class is LLN0. The LN0 path is
                        // built only for an empty prefix, so with a prefix the same LN query
                        // simply runs again.
                        if (extrefNodeList.Count == 0 && string.Compare(extref.TargetSignal.LNClass, "LLN0", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            new PCMToolMessage("No LN in " + path + ". Testing for LLN0", Category.Debug);

                            if (string.IsNullOrEmpty(extref.TargetSignal.Prefix))
                            {
                                path = "/SCL/IED/AccessPoint/Server/LDevice/LN0[@lnClass = '" + extref.TargetSignal.LNClass + "' and @inst = '" + extref.TargetSignal.LNInst + "']/Inputs";
                            }

                            extrefNodeList = XMLHandler.GetXPathNodes(xDoc, path);
                        }
                        // No Inputs was found. The code locates the LN (or LN0) element itself,
                        // gives each match an empty Inputs child, then queries the Inputs path
                        // again.
                        if (extrefNodeList.Count == 0)
                        {
                            new PCMToolMessage("No Inputs section in " + path + ". Adding...", Category.Debug);

                            if (string.IsNullOrEmpty(extref.TargetSignal.Prefix))
                            {
                                path = "/SCL/IED/AccessPoint/Server/LDevice/LN[@lnClass = '" + extref.TargetSignal.LNClass + "' and @inst = '" + extref.TargetSignal.LNInst + "']";
                            }
                            else
                            {
                                path = "/SCL/IED/AccessPoint/Server/LDevice/LN[@prefix = '" + extref.TargetSignal.Prefix + "' and @lnClass = '" + extref.TargetSignal.LNClass + "' and @inst = '" + extref.TargetSignal.LNInst + "']";
                            }
                            extrefNodeList = XMLHandler.GetXPathNodes(xDoc, path);
                            if (extrefNodeList.Count == 0 && string.Compare(extref.TargetSignal.LNClass, "LLN0", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                new PCMToolMessage("No LN in " + path + ". Testing for LLN0", Category.Debug);

                                if (string.IsNullOrEmpty(extref.TargetSignal.Prefix))
                                {
                                    path = "/SCL/IED/AccessPoint/Server/LDevice/LN0[@lnClass = '" + extref.TargetSignal.LNClass + "' and @inst = '" + extref.TargetSignal.LNInst + "']";
                                }
                                extrefNodeList = XMLHandler.GetXPathNodes(xDoc, path);
                            }

                            // Every matching element gets a new Inputs, so a match in several
                            // LDevices creates one in each.
                            foreach (XmlNode optimizeLN0Node in extrefNodeList)
                            {
                                extrefElement = xDoc.CreateElement("Inputs", optimizeLN0Node.NamespaceURI);
                                extrefElement.Attributes.RemoveAll();
                                optimizeLN0Node.AppendChild(extrefElement);
                            }
                            if (string.IsNullOrEmpty(extref.TargetSignal.Prefix))
                            {
                                path = "/SCL/IED/AccessPoint/Server/LDevice/LN[@lnClass = '" + extref.TargetSignal.LNClass + "' and @inst = '" + extref.TargetSignal.LNInst + "']/Inputs";
                            }
                            else
                            {
                                path = "/SCL/IED/AccessPoint/Server/LDevice/LN[@prefix = '" + extref.TargetSignal.Prefix + "' and @lnClass = '" + extref.TargetSignal.LNClass + "' and @inst = '" + extref.TargetSignal.LNInst + "']/Inputs";
                            }

                            extrefNodeList = XMLHandler.GetXPathNodes(xDoc, path);

                            if (extrefNodeList.Count == 0 && string.Compare(extref.TargetSignal.LNClass, "LLN0", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                new PCMToolMessage("No LN in " + path + ". Testing for LLN0", Category.Debug);

                                if (string.IsNullOrEmpty(extref.TargetSignal.Prefix))
                                {
                                    path = "/SCL/IED/AccessPoint/Server/LDevice/LN0[@lnClass = '" + extref.TargetSignal.LNClass + "' and @inst = '" + extref.TargetSignal.LNInst + "']/Inputs";
                                }

                                extrefNodeList = XMLHandler.GetXPathNodes(xDoc, path);
                            }
                        }
                        // If no Inputs exists even now, the link is only logged and the loop below
                        // does nothing for it.
                        if (extrefNodeList.Count == 0)
                        {
                            new PCMToolMessage("No Inputs section in " + path + ". Adding failed!!", Category.Debug);
                        }
                        // Each candidate Inputs is checked for an equal existing ExtRef. The first
                        // candidate without one receives the new element and the loop breaks, so
                        // at most one element is queued per link. A candidate that already holds
                        // an equal ExtRef is passed over for the next one.
                        foreach (XmlNode testNode in extrefNodeList)
                        {
                            addExrefElem = true;
                            foreach (XmlNode testNode2 in testNode.ChildNodes)
                            {
                                if (string.Compare(testNode2.LocalName, "ExtRef", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // Only children named ExtRef, compared case-insensitively, are
                                    // parsed again and compared, with false passed as
                                    // CompareExtrefs' second argument.
                                    if (extref.CompareExtrefs(new ExtRefObject(testNode2), false))
                                    {
                                        addExrefElem = false;
                                        break;
                                    }
                                }
                            }
                            if (addExrefElem)
                            {
                                // The element returned by WriteExtrefNode is queued rather than
                                // appended here. It joins this Inputs node's list, or starts a new
                                // one.
                                logicBlockElement = extref.WriteExtrefNode(testNode, xDoc);
                                if (appendElements.ContainsKey(testNode))
                                {
                                    appendElements[testNode].Add(logicBlockElement);
                                    break;
                                }
                                else
                                {
                                    appendElements.Add(testNode, new List<XmlElement>());
                                    appendElements[testNode].Add(logicBlockElement);
                                    break;
                                }
                            }
                        }
                    }
                    else if (extref.Path != null)
                    {
                        // Links between different IEDs go into LN0 Inputs of any LDevice, without
                        // matching the target LN.
                        path = "/SCL/IED/AccessPoint/Server/LDevice/LN0/Inputs";

                        extrefNodeList = XMLHandler.GetXPathNodes(xDoc, path);
                        // Inputs elements are created under every LN0 only when no LN0 in the file
                        // has one. If some LN0 already have Inputs, only those are used.
                        if (extrefNodeList.Count == 0)
                        {
                            path = "/SCL/IED/AccessPoint/Server/LDevice/LN0";
                            extrefNodeList = XMLHandler.GetXPathNodes(xDoc, path);

                            foreach (XmlNode inputsNode in extrefNodeList)
                            {
                                extrefElement = xDoc.CreateElement("Inputs", inputsNode.NamespaceURI);
                                extrefElement.Attributes.RemoveAll();
                                inputsNode.AppendChild(extrefElement);
                            }
                            path = "/SCL/IED/AccessPoint/Server/LDevice/LN0/Inputs";

                            extrefNodeList = XMLHandler.GetXPathNodes(xDoc, path);
                        }

                        if (extrefNodeList.Count == 0)
                        {
                            new PCMToolMessage("No Inputs section in " + path + ". Adding failed!!", Category.Warning);
                        }
                        else
                        {
                            // Same rule as for internal links: the first LN0 Inputs without an
                            // equal ExtRef receives the element, and at most one is queued per
                            // link.
                            foreach (XmlNode testNode in extrefNodeList)
                            {
                                addExrefElem = true;
                                foreach (XmlNode testNode2 in testNode.ChildNodes)
                                {
                                    if (string.Compare(testNode2.LocalName, "ExtRef", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        if (extref.CompareExtrefs(new ExtRefObject(testNode2), false))
                                        {
                                            addExrefElem = false;
                                            break;
                                        }
                                    }
                                }
                                if (addExrefElem)
                                {
                                    logicBlockElement = extref.WriteExtrefNode(testNode, xDoc);
                                    if (appendElements.ContainsKey(testNode))
                                    {
                                        appendElements[testNode].Add(logicBlockElement);
                                        break;
                                    }
                                    else
                                    {
                                        appendElements.Add(testNode, new List<XmlElement>());
                                        appendElements[testNode].Add(logicBlockElement);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Queued elements are appended in the order they were queued, after all duplicate
            // checks have finished.
            if (appendElements.Count > 0)
            {
                foreach (XmlNode node in appendElements.Keys)
                {
                    foreach (XmlElement element in appendElements[node])
                    {
                        node.AppendChild(element);
                    }
                }
            }
        }

        /// <summary>
        /// Add client references where RIO applications have connections to external IEDs and SCL version is SA61850.
        /// </summary>
        /// <param name="tempFileLocation">SCD file location</param>
        /// <param name="nso"></param>
        /// <returns>True if adding succeeded, false if not.</returns>
        public bool AddClientReferencesToFile(string tempFileLocation, IPCMNavigatorStructureObject nso)
        {
            // Loads the file, applies the in-memory overload, and saves the result back to the
            // same path. That overload's bool result is not checked, so the file is saved and true
            // is returned even when it reports false. Only exceptions from loading, saving or the
            // overload give false.
            try
            {
                var doc = new XmlDocument();
                doc.Load(tempFileLocation);
                AddClientReferencesToFile(ref doc, nso);
                doc.Save(tempFileLocation);
                return true;
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Attaching Client references failed. " + ex.Message, Category.Debug);
                return false;
            }
        }

        /// <summary>
        /// Add clientReferences where RIO applications have connections to external IEDs and SCL version is SA61850.
        /// </summary>  
        /// <param name="xDoc">XmlDocument containing configuration of file.</param>
        /// <param name="nso"></param>
        /// <returns>True if adding succeeded, false if not.</returns>
        public bool AddClientReferencesToFile(ref XmlDocument xDoc, IPCMNavigatorStructureObject nso)
        {
            XmlNodeList nodeList;
            string path = "";
            // "REF615" is used as the object type name when the navigator object's type cannot be
            // read. It ends up as the text of the DRAVEVIO_PCMObjectTypeName private element.
            string actual = "REF615";
            // Distinct iedName values of report clients, in first-seen order. Each one becomes a
            // new client IED if the file does not declare it.
            List<string> handledIEDs = new List<string>();

            // If the navigator object's type cannot be read, the default name above stays in use.
            try
            {
                actual = nso.PCMObjectType.Name;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("AddClientReferencesToFile : {0}", ex.Message), Category.Debug);
            }

            // Every child of every RptEnabled element is treated as a client entry.
            path = "/SCL/IED/AccessPoint/Server/LDevice/LN0/ReportControl/RptEnabled";
            nodeList = XMLHandler.GetXPathNodes(xDoc, path);
            try
            {
                // A child without an iedName attribute throws at this point. The outer catch then
                // returns true and skips all later steps, so only entries processed before it have
                // been rewritten.
                foreach (XmlNode rptEnabled in nodeList)
                {
                    foreach (XmlNode clientRef in rptEnabled.ChildNodes)
                    {
                        if (!handledIEDs.Contains(clientRef.Attributes["iedName"].Value))
                            handledIEDs.Add(clientRef.Attributes["iedName"].Value);
                        try
                        {
                            // Each overwrite has its own catch, so a missing attribute is only
                            // logged and the other two are still set. The values ldInst none,
                            // lnInst 1 and lnClass IHMI are the same class and instance given to
                            // the LN of each client IED created below.
                            clientRef.Attributes["ldInst"].Value = "none";
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage(string.Format("Could not change ldInst! Message : {0}", ex.Message), Category.Debug);
                        }
                        try
                        {
                            clientRef.Attributes["lnInst"].Value = "1";
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage(string.Format("Could not change lnInst! Message : {0}", ex.Message), Category.Debug);
                        }
                        try
                        {
                            clientRef.Attributes["lnClass"].Value = "IHMI";
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage(string.Format("Could not change lnClass! Message : {0}", ex.Message), Category.Debug);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not get clients fro file. " + ex.Message, Category.Debug);
                return true;
            }
            path = "/SCL/DataTypeTemplates";
            try
            {
                XmlNodeList nodeList2 = null;
                // DataTypeTemplates is the insertion point: new IEDs go before it, and the new
                // LNodeType goes inside it. The 8-MMS subnetwork supplies the namespace for the
                // new IED elements.
                XmlNode optemp = XMLHandler.GetXPathNodes(xDoc, path)[0];
                path = "/SCL/Communication/SubNetwork[@type = '8-MMS']";
                XmlNode optimizeMMS = XMLHandler.GetXPathNodes(xDoc, path)[0];

                foreach (string clientRef in handledIEDs)
                {
                    nodeList2 = null;
                    // An IED is created only when no IED with exactly this name exists.
                    nodeList2 = XMLHandler.GetXPathNodes(xDoc, "/SCL/IED[@name = '" + clientRef + "']");

                    if (nodeList2 == null || nodeList2.Count < 1)
                    {
                        // Builds a minimal client IED. Name and desc are both the client name, and
                        // one AccessPoint named LD0 holds an IHMI LN, instance 1, typed by the
                        // reporting-client LNodeType added below.
                        XmlElement newIED = xDoc.CreateElement("IED", optimizeMMS.NamespaceURI);
                        XmlAttribute nameAttribute = xDoc.CreateAttribute("name");
                        nameAttribute.Value = clientRef;
                        XmlAttribute descAttribute = xDoc.CreateAttribute("desc");
                        descAttribute.Value = clientRef;
                        XmlAttribute typeAttribute = xDoc.CreateAttribute("type");
                        typeAttribute.Value = "IEC61850 IED";
                        XmlElement accessPoint = xDoc.CreateElement("AccessPoint", optimizeMMS.NamespaceURI);
                        XmlAttribute accessPointName = xDoc.CreateAttribute("name");
                        accessPointName.Value = "LD0";
                        accessPoint.Attributes.Append(accessPointName);
                        XmlElement LN = xDoc.CreateElement("LN", optimizeMMS.NamespaceURI);
                        XmlAttribute lnClass = xDoc.CreateAttribute("lnClass");
                        lnClass.Value = "IHMI";
                        XmlAttribute lnType = xDoc.CreateAttribute("lnType");
                        lnType.Value = "IEC61850_IED_RIO_Default_Reporting_client";
                        XmlAttribute lnInst = xDoc.CreateAttribute("inst");
                        lnInst.Value = "1";
                        LN.Attributes.Append(lnClass);
                        LN.Attributes.Append(lnType);
                        LN.Attributes.Append(lnInst);
                        accessPoint.AppendChild(LN);
                        newIED.Attributes.Append(nameAttribute);
                        newIED.Attributes.Append(descAttribute);
                        newIED.Attributes.Append(typeAttribute);
                        newIED.AppendChild(accessPoint);
                        // The IED is inserted under the document's second top-level node, which
                        // must be the SCL root holding optemp. InsertBefore requires
                        // DataTypeTemplates to be a direct child of that node.
                        xDoc.FirstChild.NextSibling.InsertBefore(newIED, optemp);
                    }
                }
                // The LNodeType is added only when it is absent. Its id is the lnType used by
                // every client LN created above.
                path = "/SCL/DataTypeTemplates/LNodeType[@id = 'IEC61850_IED_RIO_Default_Reporting_client']";
                if (XMLHandler.GetXPathNodes(xDoc, path) == null || XMLHandler.GetXPathNodes(xDoc, path).Count < 1)
                {
                    XmlElement newType = xDoc.CreateElement("LNodeType", optemp.NamespaceURI);
                    XmlAttribute idAttribute = xDoc.CreateAttribute("id");
                    idAttribute.Value = "IEC61850_IED_RIO_Default_Reporting_client";
                    XmlAttribute classAttribute = xDoc.CreateAttribute("lnClass");
                    classAttribute.Value = "IHMI";
                    newType.Attributes.Append(idAttribute);
                    newType.Attributes.Append(classAttribute);
                    // baseDA is empty, so each DO type is exactly its literal name.
                    string baseDA = "";

                    XmlElement DO = xDoc.CreateElement("DO", optemp.NamespaceURI);
                    XmlAttribute nameAttribute = xDoc.CreateAttribute("name");
                    nameAttribute.Value = "Mod";
                    XmlAttribute typeAttribute = xDoc.CreateAttribute("type");
                    typeAttribute.Value = baseDA + "INC_Mod_On";
                    DO.Attributes.Append(nameAttribute);
                    DO.Attributes.Append(typeAttribute);
                    XmlElement DO2 = xDoc.CreateElement("DO", optemp.NamespaceURI);
                    XmlAttribute nameAttribute2 = xDoc.CreateAttribute("name");
                    nameAttribute2.Value = "Beh";
                    XmlAttribute typeAttribute2 = xDoc.CreateAttribute("type");
                    typeAttribute2.Value = baseDA + "INS_beh";
                    DO2.Attributes.Append(nameAttribute2);
                    DO2.Attributes.Append(typeAttribute2);
                    XmlElement DO3 = xDoc.CreateElement("DO", optemp.NamespaceURI);
                    XmlAttribute nameAttribute3 = xDoc.CreateAttribute("name");
                    nameAttribute3.Value = "Health";
                    XmlAttribute typeAttribute3 = xDoc.CreateAttribute("type");
                    typeAttribute3.Value = baseDA + "INS_health";
                    DO3.Attributes.Append(nameAttribute3);
                    DO3.Attributes.Append(typeAttribute3);
                    XmlElement DO4 = xDoc.CreateElement("DO", optemp.NamespaceURI);
                    XmlAttribute nameAttribute4 = xDoc.CreateAttribute("name");
                    nameAttribute4.Value = "NamPlt";
                    XmlAttribute typeAttribute4 = xDoc.CreateAttribute("type");
                    typeAttribute4.Value = baseDA + "LPL_simple";
                    DO4.Attributes.Append(nameAttribute4);
                    DO4.Attributes.Append(typeAttribute4);
                    // Prepending in reverse order leaves the DOs as Mod, Beh, Health, NamPlt. The
                    // new LNodeType then becomes the first child of DataTypeTemplates.
                    newType.PrependChild(DO4);
                    newType.PrependChild(DO3);
                    newType.PrependChild(DO2);
                    newType.PrependChild(DO);
                    optemp.PrependChild(newType);
                }

                // Chooses which IED receives the Private element. It scans the ConnectedAPs whose
                // first child contains a child with type IP, compared case-insensitively.
                path = "/SCL/Communication/SubNetwork[@type = '8-MMS']/ConnectedAP";
                XmlNode newClientPrivateOwner = null;
                string iedName = "";
                List<string> subnetworkIedNames = new List<string>();
                foreach (XmlNode subIED in XMLHandler.GetXPathNodes(xDoc, path))
                {
                    if (subIED.FirstChild != null)
                    {
                        // Only the first child of each ConnectedAP is searched, and at most one
                        // name is added per ConnectedAP.
                        foreach (XmlNode connectedAP in subIED.FirstChild.ChildNodes)
                        {
                            if (connectedAP.Attributes != null && connectedAP.Attributes["type"] != null)
                            {
                                if (string.Compare(connectedAP.Attributes["type"].Value, "IP", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // iedName is updated only for names that do not start with
                                    // SNTPServer. For those it keeps the previous value, an empty
                                    // string at first, which is still added. Example: ConnectedAPs
                                    // SNTPServer1 then IED_A give the list "", "IED_A"; the empty
                                    // name matches no IED, so IED_A becomes the owner.
                                    if (!subIED.Attributes["iedName"].Value.StartsWith("SNTPServer"))
                                    {
                                        iedName = subIED.Attributes["iedName"].Value;
                                    }
                                    subnetworkIedNames.Add(iedName);
                                    break;
                                }
                            }
                        }
                    }
                }
                nodeList = null;
                // The first listed name that matches an IED becomes the owner. If none matches,
                // the owner stays null, creating the Private below throws, and the method returns
                // false.
                foreach (string ied in subnetworkIedNames)
                {
                    path = "/SCL/IED[@name = '" + ied + "']";
                    nodeList = XMLHandler.GetXPathNodes(xDoc, path);
                    if (nodeList != null && nodeList.Count > 0)
                    {
                        newClientPrivateOwner = nodeList[0];
                        break;
                    }
                }

                // The Private is added only when no IED in the file already has one of this type,
                // so at most one is created per call.
                path = "/SCL/IED/Private[@type = 'DRAVEVIO_PCMObjectTypeName']";
                nodeList = XMLHandler.GetXPathNodes(xDoc, path);
                if (nodeList == null || nodeList.Count == 0)
                {
                    XmlElement privateElement = xDoc.CreateElement("Private", newClientPrivateOwner.NamespaceURI);
                    XmlAttribute privateAttribute = xDoc.CreateAttribute("type");
                    privateAttribute.Value = "DRAVEVIO_PCMObjectTypeName";
                    privateElement.Attributes.Append(privateAttribute);
                    // InnerXml parses the value as XML, so a type name that contains markup
                    // characters is not stored as plain text.
                    privateElement.InnerXml = actual;

                    // The Private is prepended so it becomes the owner IED's first child.
                    newClientPrivateOwner.PrependChild(privateElement);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not append client references to file. " + ex.Message, Category.Debug);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read application file from specific IED device.
        /// </summary>
        /// <param name="fileName">File name to read</param>
        /// <param name="currentIED">IED object where CDS is going to write.</param>
        /// <param name="targetApp">Application object to write into if applicable.</param>
        /// <param name="populateDone">Is populate as applications ready?</param>
        /// <param name="useExtRefs">Use ExtRefs or Target Address Connections as data source.</param>
        /// <param name="nso"></param>
        /// <param name="conversionFunctions"></param>
        /// <returns>True if reading succeeded, false if not.</returns>
        public bool ReadApplicationFromIEDToCDS(string fileName, IIED currentIED, IApplication targetApp, bool populateDone, bool useExtRefs, IPCMNavigatorStructureObject nso, List<string> conversionFunctions)
        {
            List<ExtRefObject> extRefs = new List<ExtRefObject>();
            List<ExtRefObject> extRefsOutgoingLinks = new List<ExtRefObject>();
            Dictionary<string, IFunctionBlock> fBs = new Dictionary<string, IFunctionBlock>();
            Dictionary<string, IFunctionBlock> filesFormattedFBs = new Dictionary<string, IFunctionBlock>();
            Dictionary<string, IHardwareModule> hwList = new Dictionary<string, IHardwareModule>();
            // objFBs holds the non-system function blocks handed to the connection builders; how
            // it is keyed depends on the branch below.
            Dictionary<string, IFunctionBlock> objFBs = new Dictionary<string, IFunctionBlock>();
            Dictionary<string, List<string>> tACTLinks = new Dictionary<string, List<string>>();

            // The method's result, set only by whichever connection builder runs.
            bool createConnectionsOk = false;
            long now = DateTime.Now.Ticks;
            new PCMToolMessage("TIME CONSUMPTION: Starting Reading Application from device file to CDS.", Category.Debug);

            // The kernel version is stored in the class field before the file readers run.
            _kernelVersion = nso.Kernel.PCMFrameVersion;
            // ExtRef links are read from the file. Outgoing links come back separately through the
            // out parameter and are used only on the tACT path.
            extRefs = GetLinksFromExtRefs(fileName, out extRefsOutgoingLinks);
            List<string> gooseRBlocks = GetGooseReceiveBlocks(fileName);

            // Getting current blocks in CDS

            if (!useExtRefs && targetApp != null)
                GetFBsFromApplication(targetApp, ref fBs, conversionFunctions);
            else
            {
                // Blocks come from every IED application when ExtRefs are the source or there is
                // no target application. Otherwise they come only from the target application.
                foreach (IApplication app in currentIED.Applications)
                {
                    GetFBsFromApplication(app, ref fBs, conversionFunctions);
                }
            }

            hwList = GetHWsFromHousing(currentIED.Housing);
            // lastSources is passed by reference to GetACTLinksFromtACTPrivate and later to
            // CreateFBsToNewTargetApp. Whatever the first call leaves in it reaches the second, so
            // this call must stay before that one.
            Dictionary<string, int> lastSources = new Dictionary<string, int>();
            tACTLinks = GetACTLinksFromtACTPrivate(fileName, conversionFunctions, ref lastSources);

            // Elapsed ticks divided by 10000 give milliseconds for the collection step.
            long timeConsumption = DateTime.Now.Ticks;
            timeConsumption -= now;
            timeConsumption /= 10000;
            now = DateTime.Now.Ticks;

            new PCMToolMessage("TIME CONSUMPTION: Collectiong connections and functions from file ready. Took " + timeConsumption + "ms.", Category.Debug);

            if (targetApp != null)
            {
                filesFormattedFBs = CreateFBsToNewTargetApp(fBs, targetApp, conversionFunctions, ref lastSources, useExtRefs);

                // Blocks returned for the target application are copied into objFBs under the same
                // keys, skipping system functions; the first block per key wins.
                foreach (string str in filesFormattedFBs.Keys)
                {
                    if (!filesFormattedFBs[str].GetTypeDescriptor().IsSystemFunction)
                    {
                        if (!objFBs.ContainsKey(str))
                            objFBs.Add(str, filesFormattedFBs[str]);
                    }
                }

                // tACT links drive the connections only when ExtRefs are not requested and the
                // file has at least one tACT link. Otherwise ExtRefs are used.
                if (!useExtRefs && tACTLinks.Count > 0)
                    createConnectionsOk = CreateConnectionsWithTACT(tACTLinks, objFBs, hwList, conversionFunctions, extRefsOutgoingLinks, gooseRBlocks);
                else
                    createConnectionsOk = CreateConnectionsWithExtrefs(extRefs, objFBs, hwList, conversionFunctions, gooseRBlocks);
            }
            else
            {
                // Without a target application, non-system blocks are keyed by internal type name.
                // A second block of the same type is keyed by type name plus instance number, and
                // any further collision is dropped. Example: two blocks of type T with instance
                // numbers 1 and 2 give the keys T and T2.
                foreach (string str in fBs.Keys)
                {
                    if (!fBs[str].GetTypeDescriptor().IsSystemFunction)
                    {
                        if (!objFBs.ContainsKey(((ICDSTypeDescriptor)fBs[str].GetTypeDescriptor()).InternalTypeName))
                            objFBs.Add(((ICDSTypeDescriptor)fBs[str].GetTypeDescriptor()).InternalTypeName, fBs[str]);
                        else
                        {
                            if (!objFBs.ContainsKey(((ICDSTypeDescriptor)fBs[str].GetTypeDescriptor()).InternalTypeName + fBs[str].InstanceNumber))
                            {
                                objFBs.Add(((ICDSTypeDescriptor)fBs[str].GetTypeDescriptor()).InternalTypeName + fBs[str].InstanceNumber, fBs[str]);
                            }
                        }
                    }
                }

                createConnectionsOk = CreateConnectionsWithExtrefs(extRefs, objFBs, hwList, conversionFunctions, gooseRBlocks);
            }

            // Same millisecond conversion, now covering block creation and connection building.
            timeConsumption = DateTime.Now.Ticks;
            timeConsumption -= now;
            timeConsumption /= 10000;
            now = DateTime.Now.Ticks;

            new PCMToolMessage("TIME CONSUMPTION: Reading file and creating CDS objects ready. Took " + timeConsumption + "ms.", Category.Debug);

            return createConnectionsOk;
        }
    }
}
