/*
 * Exports and imports SCL files for an IED object in the navigator, and provides XML helpers for
 * reading and trimming SCL documents. ExportFile and ImportFile choose a path by the object's
 * structure type. For SwitchgearIED they load the SCL handler's common assembly by reflection,
 * build an options object from named enum fields, and call ExportSCL or ImportSCL on the tool
 * registered as "SCLHandler". If that setup throws, they fall back to the typed IPCMSCLHandler
 * calls without options. ImportFile first reads the IED type attribute from the file, saves the
 * object's IP, and afterwards writes it back to the object fetched again by its Guid.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces;

using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

using System.IO;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    //
    // Methods for holding SCL data ...
    //
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Export file
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <param name="sclFileName">string</param>
        /// <returns>bool</returns>
        public static bool ExportFile(IPCMNavigatorStructureObject nso, string sclFileName, bool progressDlg)
        {
            // ret is the value returned to the caller; sclSuccess is set only when the reflection
            // path finished, and it decides whether the typed fallback below runs.
            bool ret = true;
            bool sclSuccess = false;

            // The SCL handler is given the object returned for DataStructureObjectType.IED rather
            // than nso itself; both the reflection call and the fallback use this same object.
            IPCMNavigatorStructureObject parentNso = GetParentNso(nso, DataStructureObjectType.IED);

            // Only SwitchgearIED objects are exported; for any other structure type nothing is
            // written and the method returns true.
            if (nso.StructureType == DataStructureType.SwitchgearIED) // HV-IED
            {
                try
                {
                    object sclExOpts = null;
                    object objTechKeyDesignation = null;

                    // LoadWithPartialName returns null when the assembly cannot be found, so the
                    // GetType call on the next line throws; the outer catch logs that exception
                    // and the typed fallback then runs.
                    Assembly sclHCAssembly = Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");
                    Type sclObjectNamingType = sclHCAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.SCLObjectNaming");

                    // The enum value is read from a static field, so the argument passed to
                    // GetValue is ignored. If the type is not an enum, null is passed to the
                    // options constructor, whose positional arguments must keep this order:
                    // technical key value first and progressDlg third.
                    if (sclObjectNamingType.IsEnum)
                        objTechKeyDesignation = sclObjectNamingType.GetField("PCMTechnicalKey").GetValue("PCMTechnicalKey");

                    // SCLExportOptions constructor call
                    sclExOpts = sclHCAssembly.CreateInstance("DRAVEVIO.PCM.SCLHandlerCommon.SCLExportOptions", true, BindingFlags.Default, null, new object[] { objTechKeyDesignation, true, progressDlg, false, true }, null, null);

                    // The handler is kept as a plain object so that its options-taking ExportSCL
                    // overload can be called through reflection.
                    object sclHandler = nso.Kernel.GetToolDescriptorInstance("SCLHandler");
                    if (sclHandler == null)
                    {
                        // A missing handler ends the export here with false; the fallback is not
                        // tried, since it would look up the same tool name.
                        MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + localizationResourceManager.GetString("sclHandlerNotFound")
                                      , localizationResourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // Failures inside this inner try return false at once and skip the fallback,
                    // unlike failures while building the options, which do reach it.
                    try
                    {
                        // set current directory to the application base directory
                        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

                        // Exceptions raised inside ExportSCL reach the catch wrapped in a
                        // TargetInvocationException by InvokeMember, which is why the inner errors
                        // are gathered for the message.
                        sclHandler.GetType().InvokeMember("ExportSCL", BindingFlags.InvokeMethod, null, sclHandler, new object[] { parentNso, sclFileName, sclExOpts });

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(ex)
                                      , localizationResourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ret = false;
                        return false;
                    }

                    // Reached only after the reflective ExportSCL call returned normally.
                    sclSuccess = true;
                }
                catch (Exception ex)
                {
                    // Setup errors, for example a missing assembly, type or enum field, are only
                    // logged here, and sclSuccess stays false so the typed call is tried next.
                    new PCMToolMessage(string.Format("ExportFile : {0}", ex.Message), Category.Error);
                    sclSuccess = false;
                }

                if (!sclSuccess)
                {
                    // The fallback casts the same tool to IPCMSCLHandler and calls the
                    // two-argument ExportSCL, so no export options apply on this path and
                    // progressDlg has no effect.
                    IPCMSCLHandler sclHandler = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
                    if (sclHandler == null)
                    {
                        MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + localizationResourceManager.GetString("sclHandlerNotFound")
                                      , localizationResourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                        try
                        {
                            // set current directory to the application base directory
                            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

                            // The working directory is reset here too, because the fallback can
                            // run without the reflective call ever reaching its own reset.
                            sclHandler.ExportSCL(parentNso, sclFileName);
                        }
                        catch(Exception ex)
                        {
                            MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(ex)
                                          , localizationResourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ret = false;
                        }
                }

            }
            // True when the export succeeded or the structure type was not SwitchgearIED; false
            // after any reported failure.
            return ret;
        }



        /// <summary>
        /// Import file
        /// </summary>
        /// <param name="nso">IPCMNavigatorStructureObject</param>
        /// <param name="sclFileName">string</param>
        /// <returns>bool</returns>
        public static bool ImportFile(IPCMNavigatorStructureObject nso, string sclFileName, bool progressDlg)
        {
            // ret stays true unless an import call fails; it also gates the IP restore at the end
            // of the method.
            bool ret = true;
            bool sclSuccess = false;

            Guid nsoGuid;
            IPCMKernel kern = null;
            // The IP is saved before the import and written back afterwards, and only if it is
            // non-empty.
            string iedIP = ""; //get the IP of the IED currently selected

            // The value is the type attribute of the first IED element in the file, not a name; it
            // is empty when no attributed IED is found or the file cannot be read.
            string IEDName = Xml_GetIEDTypeFromSCL(sclFileName);
            DataStructureType structType;


            // An empty IED type cancels the import before any tool is looked up.
            if (IEDName == "")
            {
                MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + localizationResourceManager.GetString("iedNameEmpty")
                              , localizationResourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // preserve old attributes
            try
            {
                // Force IEDType from ChildNso
                if (nso.Dso.HasProperty("IEDType"))
                    nso.Dso.SetPropertyValue("IEDType", nso.Dso.GetPropertyValue("IEDType"));

                // Errors while reading or forcing these properties are shown to the user, but the
                // import continues; iedIP stays empty in that case.
                if (nso.Dso.HasProperty("IP"))
                    iedIP = nso.Dso.GetPropertyValue("IP").ToString();
            }
            catch (Exception ex)
            {
                // Only an error box is shown here; ret is not changed.
                MessageBox.Show(Helper.GetInnerErrors(ex)
                                    , localizationResourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // The Guid, kernel and structure type are saved so that the object can be fetched
            // again from the navigator once the import has finished.
            nsoGuid = nso.GuidValue;
            kern = nso.Kernel;
            structType = nso.StructureType;
            //Client plugin for SCL import can be used only for BayIED structural element
            if (nso.StructureType == DataStructureType.BayIED) // IED
            {
                    // BayIED objects are imported through the separate "SCLImport" tool, which
                    // receives the IED type read from the file as its IED name argument.
                    ISCLImport sclImp = (ISCLImport)nso.Kernel.GetToolDescriptorInstance("SCLImport");
                    if (sclImp == null)
                    {
                        MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + localizationResourceManager.GetString("sclImportToolNotFound")
                                      , localizationResourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    try
                    {
                        sclImp.Import(sclFileName, IEDName, nso);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(ex)
                                      , localizationResourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // On failure the method does not return at once, but ret being false skips
                        // the IP restore below.
                        ret = false;
                    }

            }
            else if (nso.StructureType == DataStructureType.SwitchgearIED)
            {
                // The SwitchgearIED path mirrors ExportFile: reflection with options first, then
                // the typed fallback if building the options fails.
                try
                {
                    object sclImpOpts = null;
                    object objIEDNameHandling = null;
                    object objObjectHandling = null;
                    object objTechKeyDesignation = null;

                    Assembly sclHCAssembly = Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");
                    Type sclIEDNameHandling = sclHCAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumImportType");
                    Type sclObjectHandling = sclHCAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumObjectTypeHandling");
                    Type sclTechKeyDesignation = sclHCAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumTechKeyDesignation");

                    if (sclIEDNameHandling.IsEnum)
                    {
                        // Each enum value is read by field name; a type that is not an enum leaves
                        // its value null for the options constructor.
                        objIEDNameHandling = sclIEDNameHandling.GetField("Update").GetValue("Update");
                    }
                    if (sclObjectHandling.IsEnum)
                    {
                        objObjectHandling = sclObjectHandling.GetField("DontImportUnknown").GetValue("DontImportUnknown");
                    }
                    // Constructor arguments are passed by position: IED name handling, technical
                    // key designation, object handling, null, false, then progressDlg.
                    if (sclTechKeyDesignation.IsEnum)
                    {
                        objTechKeyDesignation = sclTechKeyDesignation.GetField("UseSCLNames").GetValue("UseSCLNames");
                    }

                    // SCLImportOptions constructor call
                    sclImpOpts = sclHCAssembly.CreateInstance("DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions", true, BindingFlags.Default, null, new object[] { objIEDNameHandling, objTechKeyDesignation, objObjectHandling, null, false, progressDlg }, null, null);

                    // A missing handler returns false without trying the fallback, which would
                    // look up the same tool.
                    object sclHandler = nso.Kernel.GetToolDescriptorInstance("SCLHandler");
                    if (sclHandler == null)
                    {
                        MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + localizationResourceManager.GetString("sclHandlerNotFound")
                                      , localizationResourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    try
                    {
                        // set current directory to the application base directory
                        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

                        // Unlike the export, the import passes nso itself to the handler rather
                        // than its IED parent.
                        sclHandler.GetType().InvokeMember("ImportSCL", BindingFlags.InvokeMethod, null, sclHandler, new object[] { nso, sclFileName, sclImpOpts });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(ex)
                                      , localizationResourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ret = false;
                        // An error raised inside ImportSCL returns false immediately, so neither
                        // the fallback nor the IP restore runs.
                        return false;
                    }

                    sclSuccess = true;
                }
                catch (Exception ex)
                {
                    // Only setup errors land here; they are logged and the typed ImportSCL below
                    // is attempted.
                    new PCMToolMessage(string.Format("ImportFile : {0}", ex.Message), Category.Error);
                    sclSuccess = false;
                }

                if (!sclSuccess)
                {
                    // The fallback calls the two-argument ImportSCL, so the Update,
                    // DontImportUnknown and UseSCLNames options are not applied on this path.
                    IPCMSCLHandler sclHandler = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
                    if (sclHandler == null)
                    {
                        MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + localizationResourceManager.GetString("sclHandlerNotFound")
                                      , localizationResourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                        try
                        {
                            // set current directory to the application base directory
                            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

                            // Failures here leave ret false but fall through to the final return.
                            sclHandler.ImportSCL(nso, sclFileName);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(localizationResourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(ex)
                                          , localizationResourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ret = false;
                        }
                }
            }
            // This block also runs for structure types other than BayIED and SwitchgearIED, where
            // no import was attempted.
            if (ret)
            {
                object olrVal = null;
                //update IP address, since we have imported
                IPCMNavigatorStructureObject sNso = kern.Navigator.GetStructure(structType).GetObject(nsoGuid);

                // A missing object or data object produces a warning and returns false even though
                // the import call itself succeeded.
                if (sNso == null || sNso.Dso == null)
                {
                    new PCMToolException(localizationResourceManager.GetString("incompleteNso"), Category.Warning);
                    return false;
                }

                if (sNso != null)
                {
                    try
                    {
                        // The IP is restored only when one was saved and the property exists; a
                        // failure is logged and does not change the result.
                        if (!string.IsNullOrEmpty(iedIP) && sNso.Dso.HasProperty("IP"))
                            sNso.Dso.SetPropertyValue("IP", iedIP);
                    }
                    catch (Exception ex)
                    {
                        new PCMToolMessage(string.Format("ImportFile : {0}", ex.Message), Category.Error);
                    }
                }

                // SCLIedType on the fetched object is preferred; without it the file is read again
                // for its first IED type attribute.
                if (sNso.Dso != null && sNso.Dso.HasProperty("SCLIedType"))
                {
                    olrVal = sNso.Dso.GetPropertyValue("SCLIedType");
                }
                else
                {
                    olrVal = Xml_GetIEDTypeFromSCL(sclFileName);
                }

            }
            // True when every attempted step succeeded, or when no import applied to this
            // structure type.
            return ret;
        }



        /// <summary>
        /// Reading out the type attribute of the first IED element from sclFile.
        /// </summary>
        /// <param name="filePath">Full filename</param>
        /// <returns></returns>
        private static string Xml_GetIEDTypeFromSCL(string filePath)
        {

            // The reader streams the file instead of loading it whole; with XmlResolver set to
            // null, external resources referenced by the file are not resolved.
            XmlTextReader xml = new XmlTextReader(filePath);
            xml.XmlResolver = null;
            string sclIED = "";

            try
            {
                // Scanning stops at the first IED node that has attributes, matched by local name
                // and so regardless of prefix; end tags and attribute-less IED elements are passed
                // over.
                while (xml.Read())
                {
                    if (xml.LocalName == "IED")
                    {
                        if (xml.HasAttributes)
                        {
                            // GetAttribute returns null when that IED has no type attribute, and
                            // that null is what the method then returns.
                            sclIED = xml.GetAttribute("type");
                            break;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Read or parse errors are logged, and the value found so far is returned,
                // normally the initial empty string.
                new PCMToolMessage(string.Format("Xml_GetIEDTypeFromSCL : {0}", ex.Message), Category.Error);
            }


            // The reader is closed only after the loop and catch, so the file handle is released
            // on both success and logged failure.
            xml.Close();
            return sclIED;
        }
        
        
        
        
        


        /// <summary>
        /// Xml_AppendChild - adds a node to an xml document
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="xn"></param>
        public static void Xml_AppendChild(ref XmlDocument xdoc, XmlNode xn_parent, XmlNode xn, string namespaceURI)
        {
            try
            {
                // The copy is created in xdoc with the source node's prefix and local name but
                // under the namespaceURI passed in, not the source's own namespace.
                XmlNode tmpXNode = xdoc.CreateElement(xn.Prefix, xn.LocalName, namespaceURI);
                XmlAttribute tmpXA = null;
                foreach (XmlAttribute xa in xn.Attributes)
                {
                    // Only attributes whose local name is xmlns, such as a default namespace
                    // declaration, are skipped; prefixed declarations like xmlns:p have the local
                    // name p and are copied.
                    if (String.Compare(xa.LocalName, "xmlns", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // Each attribute is recreated by local name, and its prefix and value are
                        // set afterwards.
                        tmpXA = xdoc.CreateAttribute(xa.LocalName);
                        tmpXA.Prefix = xa.Prefix;
                        tmpXA.Value = xa.Value;
                        if (tmpXA != null) tmpXNode.Attributes.Append(tmpXA);
                    }
                }
                // Child content is copied as markup text and parsed again in the context of the
                // new element.
                tmpXNode.InnerXml = xn.InnerXml;

                // The parent's whole InnerXml is serialized and parsed again with the new node
                // appended, so every existing child of xn_parent is replaced by a new node object
                // and older references to those children no longer point into the document.
                xn_parent.InnerXml = xn_parent.InnerXml + tmpXNode.OuterXml;

            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message is the
                // FailedToAddXmlNode text followed by the original message.
                throw new Exception(String.Format("{0}: ", Dyn_ConPackUtilities.FailedToAddXmlNode) + ex.Message);
            }
        }

        /// <summary>
        /// get the entire contents of the SCL file
        /// xls data constraints
        ///     currently no support for complex objects - e.g. 'shortcut' keys like <SDI name="a""><DAI name="cly"/></SDI> should be 
        //      writen out as <SDI name="a"><DAI name="cly" value=></SDI></SDI>
        /// </summary>
        /// <param name="sclFile"></param>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public static XmlDocument Xml_GetSclData(string sclFile, string xPath)
        {
            // The whole file is loaded with no resolver; a missing or malformed file throws from
            // Load, which this overload does not catch.
            XmlDocument xd_ret = new XmlDocument();
            xd_ret.XmlResolver = null;
            xd_ret.Load(sclFile);

            // The loaded document is handed to the overload below, which copies the matches into a
            // new document, so the local reference can be dropped afterwards.
            XmlDocument xd_sclData = Xml_GetSclData(ref xd_ret, xPath);
            xd_ret = null;

            return xd_sclData;
        }
        /// <summary>
        /// get the entire contents of the SCL file
        /// xls data constraints
        ///     currently no support for complex objects - e.g. 'shortcut' keys like <SDI name="a""><DAI name="cly"/></SDI> should be 
        //      writen out as <SDI name="a"><DAI name="cly" value=></SDI></SDI>
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public static XmlDocument Xml_GetSclData(ref XmlDocument xdoc, String xPath)
        {
            XmlDocument xd = null;

            try
            {
                xd = new XmlDocument();
                // Whitespace is kept so that the copied elements keep their original formatting.
                xd.PreserveWhitespace = true;
                XmlNodeList xl_data = XMLHandler.GetXPathNodes(xdoc, xPath);

                XmlNode tmpRootNode = null;

                // With no matches an empty document is returned, without even an XML declaration.
                if (xl_data.Count > 0)
                {
                    // Only the first match's ancestors are used, returned in document order, root
                    // first. The cast throws if the first match is not an element, for example an
                    // attribute; the catch then logs it and returns the document built so far.
                    XmlNodeList xl_ancestors = ((System.Xml.XmlElement)xl_data[0]).SelectNodes("ancestor::*");
                    XmlNode tmpParentNode = null;


                    // for each parent - we always only want the parents for the first element we are trying to retrieve
                    foreach (XmlNode xn in xl_ancestors)
                    {
                        if (tmpParentNode == null)
                        {
                            // The first ancestor becomes the document root after a UTF-8
                            // declaration. Shallow ImportNode copies the element and its
                            // attributes but none of its children.
                            xd.AppendChild(xd.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));
                            xd.AppendChild(xd.ImportNode(xn, false));
                            tmpParentNode = xd.LastChild;
                            tmpRootNode = tmpParentNode;
                        }
                        else
                        {
                            // Each later ancestor is nested inside the previous one, giving a
                            // single chain, e.g. SCL then IED for a match of /SCL/IED/AccessPoint.
                            tmpParentNode.AppendChild(xd.ImportNode(xn, false));
                            tmpParentNode = tmpParentNode.LastChild;
                        }
                    }

                    // A match without ancestors is the root element, so it goes directly into the
                    // document after the declaration.
                    if (tmpParentNode == null)
                    {
                        // Here the declaration is added and the document itself becomes the
                        // parent, so the match is imported as the root element.
                        xd.AppendChild(xd.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));
                        tmpParentNode = xd;
                    }

                    // for each element found I want to retrieve its full element
                    foreach (XmlNode xn in xl_data)
                    {
                        // Every match is deep-copied under the first match's parent chain, even a
                        // match whose real parent differs; several root-level matches would give
                        // the document more than one root, which the catch then logs.
                        tmpParentNode.AppendChild(xd.ImportNode(xn, true));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the partly built document is still returned rather than
                // null.
                new PCMToolMessage("Xml_GetSclData(" + xPath + "): " + ex.Message, Category.Error);
            }

            return xd;
        }




        /// <summary>
        /// Remove the SCL data found by a passed xpath
        /// </summary>
        /// <param name="xdoc">SCL XmlDocument</param>
        /// <param name="xd_data">XmlDocument containing the data to be replaced</param>
        /// <param name="xp_where">xpath to search for on the main SCL XmlDocument</param>
        /// <param name="namespaceURI">namespaceURI for xml elements</param>
        /// <returns></returns>
        public static XmlDocument Xml_ReplaceSclData(ref XmlDocument xdoc, XmlDocument xd_data, string xp_where, string namespaceURI)
        {
            // When xp_where matches nothing, xdoc is returned unchanged.
            XmlNodeList xl_reps = XMLHandler.GetXPathNodes(xdoc, xp_where);
            XmlNode nd_parent = null;
            if (xl_reps.Count < 1) return xdoc;
            // The first match's parent is taken before anything is removed, while the match is
            // still attached to the document.
            nd_parent = xl_reps[0].ParentNode;

            //
            // firstly we are going to remove all elements and attributes
            //

            List<XmlNode> xl_removeNodes = new List<XmlNode>();

            // The matches are copied into a List first, so the removal loop does not walk the node
            // list while the document changes under it.
            foreach (XmlNode xn in xl_reps)
            {
                xl_removeNodes.Add(xn);
            }

            foreach (XmlNode xn in xl_removeNodes)
            {
                // Each match is removed from its own parent, so matches under different parents
                // are all taken out.
                xn.ParentNode.RemoveChild(xn);

            }


            // do a count of all data to replace
            XmlNodeList xl_div = XMLHandler.GetXPathNodes(xd_data, xp_where);

            // The same xdoc instance is returned, changed in place.
            return xdoc;
        }
    }
}
