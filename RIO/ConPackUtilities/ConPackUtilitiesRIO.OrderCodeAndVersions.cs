/*
 * Converts product order codes between two string layouts, reads version data from them, and
 * rewrites SCL files for a connection package. The OrderCode property of a structure object is
 * stored in the old layout when its version character is 'A' and is read back in the new layout,
 * so SetOrderCodePropertyValue and GetOrderCodePropertyValue undo each other, and the version
 * helpers read through the getter. A static revision table and the last seen version character are
 * cached between calls. The three SCL editors load a file, change ExtRef internal addresses or
 * split data sets, and save only if nothing threw. Most methods log failures through
 * PCMToolMessage and return an empty or default value rather than throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {

        /// <summary>
        /// Returns true only when the first SCL Header's toolID lacks "ConnPack_" and the user then
        /// picks Cancel in the warning box. Any other outcome returns false, including OK, a toolID
        /// containing "ConnPack_", and any exception from loading or querying the file.
        /// </summary>
        public static bool Is_InitialCrwReadWriteNeeded(IPCMNavigatorStructureObject nso, string sclFileName, string dialogCaption)
        {
            XmlDocument sclDoc = new XmlDocument();
            try
            {
                sclDoc.Load(sclFileName);

                string xPath = "/local:SCL/local:Header";
                XmlNodeList appIdList = XMLHandler.GetXPathNodes(sclDoc, xPath);
                // A missing Header node or toolID attribute throws here, so the catch below logs
                // it and the method returns false without asking the user.
                if (!appIdList[0].Attributes["toolID"].Value.Contains("ConnPack_"))
                {
                    DialogResult dlgInitCommonReadWrite;
                    // Button2 (Cancel) is the default, so pressing Enter without reading the
                    // warning also gives true.
                    dlgInitCommonReadWrite = MessageBox.Show(localizationResourceManager.GetString("initialCommonReadWriteNeeded"), dialogCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    if (dlgInitCommonReadWrite == DialogResult.Cancel)
                        return true;
                }
            }
            catch (System.Exception exc)
            {
                // The exception is only reported; the method still falls through to return false.
                PCMToolMessage message = new PCMToolMessage(String.Format("Is_InitialCrwReadWriteNeeded : {0}", exc.Message), Category.Error);
            }
            finally
            {
                sclDoc = null;
            }
           //returns false when ConnectionPackage was created 1.1 and newer.
            return false;

        }

      
        /// <summary>
        /// Changes a new-layout code back to the old layout, only when its length is
        /// ORDER_CODE_LENGTH and its ninth character is 'A' in any case. The six-character head
        /// "---AA-" becomes "AA-" and "AA-AA-" becomes "BA-", so the result is three characters
        /// shorter. Any other input, including null or empty, is returned unchanged.
        /// </summary>
        public static string GetOrderCodeInOldFormat(string orderCode)
        {
           string version = string.Empty,orderPart=string.Empty;
           string AA_ = "AA-";
           string BA_ = "BA-";
           string LAA = "---AA-";
           string AALAA = "AA-AA-";

            try
            {
                if(!String.IsNullOrEmpty(orderCode))
                {
                    if (orderCode.Length == ORDER_CODE_LENGTH)
                    {
                        // Index 8 of the new layout is the same tail character that GetVersion
                        // reads at index 5 in the old layout, because the heads differ by three
                        // characters.
                        version = orderCode[8].ToString();
                        if (version.Equals("A", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The tail after the six-character head is kept as it is; for "---AA-"
                            // plus tail T the result is "AA-" plus T.
                            orderPart = orderCode.Substring(6);
                            if ((orderCode.StartsWith(LAA, StringComparison.InvariantCultureIgnoreCase)))
                                orderCode = AA_ + orderPart;
                            else if ((orderCode.StartsWith(AALAA, StringComparison.InvariantCultureIgnoreCase)))
                                orderCode = BA_ + orderPart;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // On an exception the caller gets an empty string rather than the input.
                orderCode = string.Empty;
                PCMToolMessage message = new PCMToolMessage("GetOrderCodeInOldFormat: " + ex.Message, Category.Error);
            }

            return orderCode;
        }
        
        /// <summary>
        /// The inverse of GetOrderCodeInOldFormat for codes of length OLD_ORDER_CODE_LENGTH: "AA-"
        /// plus tail T becomes "---AA-" plus T, and "BA-" plus T becomes "AA-AA-" plus T. Codes of
        /// any other length or head, null and empty are returned unchanged.
        /// </summary>
        public static string GetOrderCodeInNewFormat(string orderCode)
        {
            string orderPart = string.Empty;
            string AA_ = "AA-";
            string BA_ = "BA-";
            string LAA = "---AA-";
            string AALAA = "AA-AA-";

            try
            {
                if (!String.IsNullOrEmpty(orderCode))
                {
                    if (orderCode.Length == OLD_ORDER_CODE_LENGTH)
                    {
                        // The tail starts after the three-character head, so the rebuilt code is
                        // three characters longer than the input.
                        orderPart = orderCode.Substring(3);
                        if ((orderCode.StartsWith(AA_, StringComparison.InvariantCultureIgnoreCase)))
                            orderCode = LAA + orderPart;
                        else if ((orderCode.StartsWith(BA_, StringComparison.InvariantCultureIgnoreCase)))
                            orderCode = AALAA + orderPart;
                    }
                }
            }
            catch (System.Exception ex)
            {
                orderCode = string.Empty;
                PCMToolMessage message = new PCMToolMessage("GetOrderCodeInNewFormat: " + ex.Message, Category.Error);
            }

            return orderCode;
        }

        /// <summary>
        /// Reads the version character from either layout by length: index 8 for ORDER_CODE_LENGTH,
        /// index 5 for OLD_ORDER_CODE_LENGTH. Any other length, null or empty gives an empty
        /// string, which never equals "A", so callers leave such codes unconverted.
        /// </summary>
        public static string GetVersion(string orderCode)
        {
            string version = string.Empty;

            try
            {
                if (!String.IsNullOrEmpty(orderCode))
                {
                    if (orderCode.Length == ORDER_CODE_LENGTH)
                        version = orderCode[8].ToString();
                    else if (orderCode.Length == OLD_ORDER_CODE_LENGTH)
                        version = orderCode[5].ToString();
                }
            }
            catch (System.Exception ex)
            {
                version = string.Empty;
                PCMToolMessage message = new PCMToolMessage("GetVersion: " + ex.Message, Category.Error);
            }

            return version;
        }


        /// <summary>
        /// Copies the object's OrderCode into CompositionCode after passing it through
        /// GetOrderCodeInNewFormat, so an old-layout "AA-"/"BA-" code is stored in the new layout
        /// and anything else is copied as read. Unlike most methods here, it logs and then
        /// rethrows.
        /// </summary>
        public static void SetComposeCodePropertyValue(IPCMNavigatorStructureObject nso)
        {

            string composeCode = string.Empty;

            try
            {
                // Both properties must exist; if either is missing, nothing is written and no
                // error is reported.
                if (nso != null && nso.Dso != null && (nso.Dso.HasProperty("CompositionCode") && nso.Dso.HasProperty("OrderCode")))
                {
                    composeCode = nso.Dso.GetPropertyValue("OrderCode").ToString();
                    composeCode = GetOrderCodeInNewFormat(composeCode);
                    nso.Dso.SetPropertyValue("CompositionCode", composeCode);
                }
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage("SetComposeCodePropertyValue: " + ex.Message, Category.Error);
                throw;
            }

            return;

        }


        /// <summary>
        /// Stores orderCode in the OrderCode property. Codes whose version character is 'A' are
        /// first turned into the old layout, which GetOrderCodePropertyValue reverses on read.
        /// Codes with other versions are stored as passed.
        /// </summary>
        public static void SetOrderCodePropertyValue(IPCMNavigatorStructureObject nso, string orderCode)
        {

            string version = string.Empty;

            try
            {
                if (nso != null && nso.Dso != null && nso.Dso.HasProperty("OrderCode"))
                {
                    //Assign in new Type Code Format for RI Behaviour
                    version = GetVersion(orderCode);
                    // GetVersion returns an empty string for null or odd-length input, so such
                    // values skip the conversion and are stored unchanged.
                    if (version.Equals("A", StringComparison.InvariantCultureIgnoreCase))
                       orderCode = GetOrderCodeInOldFormat(orderCode);
                    nso.Dso.SetPropertyValue("OrderCode", orderCode);
                }
            }  
            catch (System.Exception ex)
            {
                PCMToolMessage message  = new PCMToolMessage("SetOrderCodeProperty: " + ex.Message, Category.Error);
            }

            return;            
        
       }

        /// <summary>
        /// Reads OrderCode and returns it in the new layout when its version character is 'A',
        /// undoing the conversion in SetOrderCodePropertyValue. A missing object, Dso or property
        /// gives an empty string.
        /// </summary>
        public static string GetOrderCodePropertyValue(IPCMNavigatorStructureObject nso)
        {

            string orderCode = string.Empty;
            string version = string.Empty;

            try
            {
                if (nso != null && nso.Dso != null && nso.Dso.HasProperty("OrderCode"))
                {
                    // A null property value makes ToString throw; the catch turns that into an
                    // empty result.
                    orderCode = nso.Dso.GetPropertyValue("OrderCode").ToString();
                    version = GetVersion(orderCode);
                    if (version.Equals("A", StringComparison.InvariantCultureIgnoreCase))
                        orderCode = GetOrderCodeInNewFormat(orderCode);
                }
                else
                {
                    orderCode = string.Empty;
                }
            }

            catch (System.Exception ex)
            {
                orderCode = string.Empty;
                PCMToolMessage message = new PCMToolMessage("SetOrderCodeProperty: " + ex.Message, Category.Error);
            }

            return orderCode;

        }


        /// <summary>
        /// Maps characters 6 to 8 of a new-layout code to an IED version string, falling back to
        /// CONNPACK_CURRENT_INTERNAL_VERSION for an empty code, an unknown triple, or any
        /// exception. Null input throws on the Equals call and so also yields the fallback.
        /// </summary>
        public static string GetIEDVersion(string orderCode)
        {
            string version = string.Empty;
            string iedVersion = CONNPACK_CURRENT_INTERNAL_VERSION;

            try
            {
                if (!orderCode.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The triple ends at index 8, the version character GetVersion reads, so it
                    // combines the version letter with the two characters before it. A code
                    // shorter than nine characters throws here and gets the fallback.
                    version = orderCode.Substring(6, 3);

                    // Comparisons ignore case. For example a code whose characters 6 to 8 are
                    // "lad" returns "1.5", and "LAE" and "LBE" both return "1.6".
                    if (version.Equals("LAA", StringComparison.InvariantCultureIgnoreCase))
                        iedVersion = "1.0";
                    else if (version.Equals("LAB", StringComparison.InvariantCultureIgnoreCase))
                        iedVersion = "1.1";
                    else if (version.Equals("LAC", StringComparison.InvariantCultureIgnoreCase))
                        iedVersion = "1.2";
                    else if (version.Equals("LAD", StringComparison.InvariantCultureIgnoreCase))
                        iedVersion = "1.5";
                    else if (version.Equals("LAE", StringComparison.InvariantCultureIgnoreCase))
                        iedVersion = "1.6";
                    else if (version.Equals("LBE", StringComparison.InvariantCultureIgnoreCase))
                        iedVersion = "1.6";
                    else if (version.Equals("LAF", StringComparison.InvariantCultureIgnoreCase))
                        iedVersion = "1.7";
                    else if (version.Equals("LBF", StringComparison.InvariantCultureIgnoreCase))
                        iedVersion = "1.7";
                    else if (version.Equals("LAG", StringComparison.InvariantCultureIgnoreCase))
                        iedVersion = CONNPACK_CURRENT_INTERNAL_VERSION;
                    else if (version.Equals("LBG", StringComparison.InvariantCultureIgnoreCase))
                        iedVersion = CONNPACK_CURRENT_INTERNAL_VERSION;
                }
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage("GetIEDVersion: " + ex.Message, Category.Error);
            }

            return iedVersion;
        }


        /// <summary>
        /// Reads the stored order code through GetOrderCodePropertyValue, so a version 'A' code is
        /// mapped in the new layout. An object without an OrderCode gives an empty code, which the
        /// string overload turns into CONNPACK_CURRENT_INTERNAL_VERSION.
        /// </summary>
        public static string GetIEDVersion(IPCMNavigatorStructureObject nso)
        {
            string orderCode = string.Empty;
            string iedVersion = string.Empty;

            try
            {
                orderCode = GetOrderCodePropertyValue(nso);

                iedVersion = GetIEDVersion(orderCode);

            }
            catch (System.Exception ex)
            {
               PCMToolMessage message = new PCMToolMessage("GetIEDVersion: " + ex.Message, Category.Error);
            }

            return iedVersion;
        }

        /// <summary>
        /// Strips the instance number plus four more characters from the end of the block name. For
        /// example, if GetFbInstNo gives 12 for a ten-character name, the prefix is the first 10 -
        /// 4 - 2 = 4 characters. A name too short for that makes Substring throw, which is logged
        /// and rethrown.
        /// </summary>
        public static string GetPrefix(string HardwardBlockName)
        {

            string instanceNo = string.Empty;
            string prefix = string.Empty;

            try
            {
                instanceNo = GetFbInstNo(HardwardBlockName).ToString();
                prefix = HardwardBlockName.Substring(0, HardwardBlockName.Length - 4 - instanceNo.Length);
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage("GetPrefix: " + ex.Message, Category.Error);
                throw;
            }

            return prefix;
        }

        /// <summary>
        /// GetParentIEDNso runs outside the try, so its exceptions reach the caller. The property
        /// check is made on the parent IED, but the value is read from nso itself, and that read
        /// returns empty if nso lacks OrderCode.
        /// </summary>
        public static string GetOrderCode(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);
            string orderCode = string.Empty;
            string version = string.Empty;           

            try
            {
                if (ied.Dso.HasProperty("OrderCode"))
                {
                    orderCode = GetOrderCodePropertyValue(nso);
                }
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage("Getting orderCode for " + ied.Caption + " failed. Message : " + ex.Message, Category.Error);
            }

            return orderCode;
        }

        /// <summary>
        /// Returns the version character of the order code and caches it in the static
        /// OrderCodeVersion. When no code is found, the last cached character is returned instead,
        /// so the result can come from an earlier object.
        /// </summary>
        public static string GetOrderCodeVersion(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);

            string version = "";

            try
            {
                object dummy = null;
                if (ied.Dso.HasProperty("OrderCode"))
                {
                    
                    // The code comes back in the new layout, so index 8 holds the version
                    // character for codes of ORDER_CODE_LENGTH.
                    version = GetOrderCodePropertyValue(nso);
                    if (version.Length == ORDER_CODE_LENGTH)
                    {
                        version = version[8].ToString();
                        // Only a full-length code updates the cache; a non-empty code of another
                        // length is returned whole and leaves the cache as it was.
                        OrderCodeVersion = version;
                    }
                }
                // Reached with an empty value when the IED has no OrderCode or nso's own code is
                // empty.
                if (version == "")
                {
                    version = OrderCodeVersion;
                }
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage("Getting orderCode for " + ied.Caption + " failed. Message : " + ex.Message, Category.Error);
            }


               return version;

        }

        /// <summary>
        /// The same lookup as GetOrderCodeVersion without the static cache: missing codes give an
        /// empty string, and codes of another length are returned whole.
        /// </summary>
        public static string GetOrderCodeIED(IPCMNavigatorStructureObject nso)

        {
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);

            string version = "";

            try
            {
                if (ied.Dso.HasProperty("OrderCode"))
                {

                    version = GetOrderCodePropertyValue(nso);
                    if (version.Length == ORDER_CODE_LENGTH)
                    {
                        version = version[8].ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage("Getting orderCode for " + ied.Caption + " failed. Message : " + ex.Message, Category.Error);
            }


            return version;

        }


            /// <summary>
            /// Finds the cached revision entry whose OrderCode_Version equals t_orderCodeVersion by
            /// exact, case-sensitive comparison. Returns null if none matches or the table could
            /// not be built.
            /// </summary>
            public static OrderCodeVersionInfo GetOrderCodeVersionInfo(IPCMNavigatorStructureObject nso, string t_orderCodeVersion)
        {
            // The table is built once from the first nso seen and reused for every later call,
            // whatever object is passed. It is rebuilt only while it is null or empty.
            if (OrderCodeVersions == null || OrderCodeVersions.Count == 0)
            {
                OrderCodeVersions = GetOrderCodeVersionsInfoTable(nso);
            }

            if (OrderCodeVersions == null)
                return null;

            // A linear scan; with duplicate versions the first entry in revision-enum order wins.
            foreach (OrderCodeVersionInfo orderCodeVInfo in OrderCodeVersions)
            {
                if (orderCodeVInfo.OrderCode_Version == t_orderCodeVersion)
                    return orderCodeVInfo;
            }

            return null;
        }

        /// <summary>
        /// The same lookup as the overload above, with the version character taken from
        /// GetOrderCodeVersion(nso), which may be the cached character of an earlier object.
        /// </summary>
        public static OrderCodeVersionInfo GetOrderCodeVersionInfo(IPCMNavigatorStructureObject nso)
        {
           string iedVersion = GetOrderCodeVersion(nso);

            if (OrderCodeVersions == null || OrderCodeVersions.Count == 0)
            {
                OrderCodeVersions = GetOrderCodeVersionsInfoTable(nso);
            }

            if (OrderCodeVersions == null)
                return null;

            foreach (OrderCodeVersionInfo orderCodeVInfo in OrderCodeVersions)
            {
                if (orderCodeVInfo.OrderCode_Version == iedVersion)
                    return orderCodeVInfo;
            }

            return null;
        }

        /// <summary>
        /// Fills the static OrderCodeVersions with one entry per value of the IED type's revision
        /// enum, combining that revision's order-code version, IED version and connection-package
        /// version. Returns the list on success and null on any exception, and callers then store
        /// that null back into the static field.
        /// </summary>
        private static List<OrderCodeVersionInfo> GetOrderCodeVersionsInfoTable(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);
            object dummy = default(object);

            try
            {
                // The static list is filled in place, so a failure part way through leaves partial
                // entries until the caller overwrites the field with the returned null.
                if (OrderCodeVersions == null)
                    OrderCodeVersions = new List<OrderCodeVersionInfo>();

                // An IED without an IEDType property leaves the list empty; callers then find no
                // match and the next call tries again, since an empty table is rebuilt.
                if (OrderCodeVersions.Count == 0 && ied.Dso.HasProperty("IEDType"))
                {
                    //Get revision enum values
                    IPropertyDescriptorBroker broker = (IPropertyDescriptorBroker)ied.PCMObjectType;
                    // The cast above throws InvalidCastException if the object type does not
                    // implement the broker interface, so this check is only hit when PCMObjectType
                    // is null.
                    if (broker == null)
                    {
                        throw new System.ApplicationException(string.Format("{0}", Dyn_ConPackUtilities.MissingImplementation));
                    }
                    IPropertyDescriptor iedDescriptor = broker.GetDescriptor();
                    // Entries follow Enum.GetValues order, which is the order the lookups scan.
                    foreach (object revision in Enum.GetValues(iedDescriptor.GetRevisionEnum()))
                    {
                        OrderCodeVersions.Add(new OrderCodeVersionInfo(iedDescriptor.GetOrderCodeVersion(revision), iedDescriptor.GetIedVersion(revision), iedDescriptor.GetConnPackVersion(revision)));
                    }
                }

                // Set only after the loop completes, so any exception above leaves it null and the
                // method returns null.
                dummy = OrderCodeVersions;
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage("Getting OrderCodeVersionInfo for " + ied.Caption + " failed. " + ex.Message, Category.Error);
            }

            return (List<OrderCodeVersionInfo>)dummy;
        }

        /// <summary>
        /// For each ExtRef under LN0 Inputs of this IED whose intAddr has six comma-separated
        /// fields, finds the sending data set and inserts the 1-based position of the matching
        /// quality entry as a new fourth field, giving seven fields. ExtRefs with other field
        /// counts are skipped, which keeps the method from adding the field twice.
        /// RemoveQualityBitPosFrmInternalAddress drops that field again.
        /// </summary>
        public void AddQualityBitPosToInternalAddress(IPCMNavigatorStructureObject nso, string SourceFile)
        {
            string xPath = string.Empty;
            string iedName = string.Empty;
            string iedNameByPcm = string.Empty;
            string updIntAddr = string.Empty;
            string macAddress = string.Empty;
            string appId = string.Empty;
            string gseMacAddress = string.Empty;
            string gseAppId = string.Empty;
            string cbName = string.Empty;
            string[] intAddrSplit = null;
            int qualityBit = 1;
            bool bPcmRefExists = false;
            XmlNode gseControlNode = null;
            XmlNodeList gseControlNodes = null;
            string dataSetName = string.Empty;
            XmlNode dataSet = null;
            XmlNodeList dsAddressNodes = null;
            XmlNodeList dataSetEntries = null;
            XmlNodeList ddIedNameNodes = null;
            XmlDocument sclFile = null;
            try
            {
                sclFile = new XmlDocument();
                sclFile.Load(SourceFile);
                // Without SCLTechnicalKey the IED name stays empty and the XPath below matches
                // only an IED whose name attribute is empty.
                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                    iedNameByPcm = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

                xPath = "/SCL/IED[@name = '" + iedNameByPcm + "']/AccessPoint/Server/LDevice/LN0/Inputs/ExtRef";
                gseControlNodes = XMLHandler.GetXPathNodes(sclFile, xPath);
                foreach (XmlNode extRefNode in gseControlNodes)
                {
                    if (extRefNode.Attributes["intAddr"] != null)
                    {
                        intAddrSplit = extRefNode.Attributes["intAddr"].Value.Split(',');

                        // Only six-field addresses are edited; the per-ExtRef values below are
                        // reset so nothing found for one ExtRef carries into the next.
                        if (intAddrSplit.Length == 6)
                        {
                            iedName = extRefNode.Attributes["iedName"].Value;
                            cbName = string.Empty;
                            dataSetName = string.Empty;
                            dataSetEntries = null;
                            bPcmRefExists = false;

                            // The first two fields are taken as the sender's MAC address and APPID
                            // and compared with the GSE Address entries of the sending IED.
                            macAddress = intAddrSplit[0].ToString();
                            appId = intAddrSplit[1].ToString();

                            xPath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + iedName + "']/GSE/Address"; 
                            ddIedNameNodes = XMLHandler.GetXPathNodes(sclFile, xPath);
                            // Each Address element under a GSE of the sending IED is checked; the
                            // first whose MAC-Address and APPID texts both match, ignoring case,
                            // gives the control block name from the enclosing GSE's cbName.
                            foreach (XmlNode ddIedNameNode in ddIedNameNodes)
                            {
                                dsAddressNodes = ddIedNameNode.ChildNodes;

                                foreach (XmlNode childNode in dsAddressNodes)
                                {
                                    if (childNode.Attributes["type"].Value.Equals("MAC-Address", StringComparison.InvariantCultureIgnoreCase))
                                        gseMacAddress = childNode.InnerText;

                                    if (childNode.Attributes["type"].Value.Equals("APPID", StringComparison.InvariantCultureIgnoreCase))
                                        gseAppId = childNode.InnerText;                                    
                                }

                                // With no match cbName stays empty, so the GSEControl lookup below
                                // finds nothing and a warning is logged.
                                if (gseMacAddress.Equals(macAddress, StringComparison.InvariantCultureIgnoreCase) && gseAppId.Equals(appId, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    cbName = ddIedNameNode.ParentNode.Attributes["cbName"].Value;
                                    break;
                                }
                            }
                            
                            //Now find dataset name of the iedName and cbName
                            xPath = "/SCL/IED[@name = '" + iedName + "']/AccessPoint/Server/LDevice/LN0/GSEControl[@name='" + cbName + "']";
                            gseControlNode = XMLHandler.GetXPathNode(sclFile,xPath);
                            if (gseControlNode != null)
                                dataSetName = gseControlNode.Attributes["datSet"].Value;
                            else
                                new PCMToolMessage(string.Format(localizationResourceManager.GetString("unableToFindDataSetGCB"), iedName, cbName), Category.Warning);

                            // An empty dataSetName from a failed lookup makes this query miss as
                            // well, which logs the second warning and leaves the quality field at
                            // 0.
                            xPath = "/SCL/IED[@name = '" + iedName + "']/AccessPoint/Server/LDevice/LN0/DataSet[@name = '" + dataSetName +"']";
                            dataSet = XMLHandler.GetXPathNode(sclFile, xPath);

                            if (dataSet != null)
                                dataSetEntries = dataSet.ChildNodes;
                            else
                                new PCMToolMessage(string.Format(localizationResourceManager.GetString("unableToFindDataSetEntries"), iedName, macAddress, appId), Category.Warning);

                            // Counts entries that have a daName: every non-"q" entry and every "q"
                            // entry that doesn't match the ExtRef adds one, and entries without
                            // daName add nothing. For entries stVal then q of the same signal,
                            // stVal raises the count to 2, the q entry matches, and 2 is kept.
                            qualityBit = 1;
                            if (dataSetEntries != null)
                            {
                                foreach (XmlNode dataSetNode in dataSetEntries)
                                {
                                    if (dataSetNode.Attributes["daName"] != null)
                                    {
                                        // The match is a "q" entry that agrees with every
                                        // non-empty ExtRef attribute other than iedName, intAddr
                                        // and daName that the entry also carries; attributes the
                                        // entry lacks are not compared.
                                        if (string.Equals(dataSetNode.Attributes["daName"].Value, "q", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            bPcmRefExists = true;

                                            XmlAttributeCollection xAttributes = extRefNode.Attributes;
                                            if (xAttributes != null)
                                            {
                                                foreach (XmlAttribute itemAttribute in xAttributes)
                                                {
                                                    if (!itemAttribute.Name.Equals("iedName", StringComparison.InvariantCultureIgnoreCase) && !itemAttribute.Name.Equals("intAddr", StringComparison.InvariantCultureIgnoreCase) && !itemAttribute.Name.Equals("daName", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(itemAttribute.Value))
                                                    {
                                                        if (dataSetNode.Attributes[itemAttribute.Name] != null && !string.Equals(itemAttribute.Value, dataSetNode.Attributes[itemAttribute.Name].Value, StringComparison.InvariantCultureIgnoreCase))
                                                        {
                                                            bPcmRefExists = false;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            
                                            // The first matching quality entry stops the scan, so
                                            // later duplicates don't change the position.
                                            if (!bPcmRefExists)
                                                qualityBit++;
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            bPcmRefExists = false;
                                            qualityBit++;
                                        }
                                    }
                                    else
                                    {
                                        bPcmRefExists = false;
                                    }
                                }
                            }

                            // When no matching quality entry exists, the inserted field is 0
                            // rather than a position.
                            if (!bPcmRefExists)
                                qualityBit = 0;

                            updIntAddr = string.Empty;

                            // The quality value goes in before the original fourth field; with
                            // fields a,b,c,d,e,f and position 2 the result is a,b,c,2,d,e,f.
                            for (int i = 0; i < intAddrSplit.Length; i++)
                            {
                                if (i == 3)
                                {
                                    updIntAddr = updIntAddr + "," + qualityBit.ToString();
                                }

                                if (string.IsNullOrEmpty(updIntAddr))
                                {
                                    updIntAddr = intAddrSplit[i];
                                }
                                else
                                {
                                    updIntAddr = updIntAddr + "," + intAddrSplit[i];
                                }
                            }
                            extRefNode.Attributes["intAddr"].Value = updIntAddr;
                        }


                    }
                }
                // Saving at the end of the try means a failure on any ExtRef leaves the file on
                // disk untouched.
                sclFile.Save(SourceFile);
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage(localizationResourceManager.GetString("updIntAddrFailure1"), Category.Error);
                PCMToolMessage message1  = new PCMToolMessage("AddQualityBitPosToInternalAddress: " + ex.Message, Category.Error);
            }
            finally
            {
                // The file is written back only when every ExtRef was processed without error.
                sclFile = null;
            }
        }


        /// <summary>
        /// Undoes AddQualityBitPosToInternalAddress by dropping the fourth field of every
        /// seven-field intAddr. It covers ExtRefs under the Inputs of any logical node of every IED
        /// in the file, not just LN0 of one IED, and leaves addresses with other field counts as
        /// they are. The file is saved only if no exception occurred.
        /// </summary>
        public void RemoveQualityBitPosFrmInternalAddress(IPCMNavigatorStructureObject nso, string fileLocation)
        {
            string sclFilexPath = string.Empty;
            string updIntAddr = string.Empty;
            string fName = fileLocation;
            string[] intAddrSplit = null;

            try
            {
                //Suppose there may be multiple ExtRef's so first should search for all the InnerElements
                XmlDocument sclDocument = new XmlDocument();
                sclDocument.Load(fName);

                // The wildcard step matches LN0 and all other logical nodes, so Inputs of every
                // node are searched.
                sclFilexPath = @"/SCL/IED/AccessPoint/Server/LDevice/*/Inputs";
                XmlNodeList SclFileElements = XMLHandler.GetXPathNodes(sclDocument, sclFilexPath);

                foreach (XmlNode InputNodes in SclFileElements)
                {
                    foreach (XmlNode ExtRefNode in InputNodes.ChildNodes)
                    {
                        if (ExtRefNode.Attributes["intAddr"] != null)
                        {
                            intAddrSplit = ExtRefNode.Attributes["intAddr"].Value.Split(',');

                            if (intAddrSplit.Length == 7)
                            {
                                // Field 3 is skipped while the rest are rejoined; a,b,c,2,d,e,f
                                // becomes a,b,c,d,e,f.
                                for (int i = 0; i < intAddrSplit.Length; i++)
                                {
                                    if (i == 0)
                                    {
                                        updIntAddr = intAddrSplit[i];
                                    }
                                    else if (i != 3)
                                    {
                                        updIntAddr = updIntAddr + "," + intAddrSplit[i];
                                    }
                                }

                                ExtRefNode.Attributes["intAddr"].Value = updIntAddr;
                            }
                        }
                    }
                }
                
                // Reached only when every node was processed; an exception before this leaves the
                // file unchanged.
                sclDocument.Save(fName);
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage(localizationResourceManager.GetString("updIntAddrFailure") + ex.Message, Category.Error);
            }
        }

        /// <summary>
        /// Replaces the BinaryDS, HealthDS and AnalogDS data sets in LN0 with new ones that group
        /// entries by hardware block, moving each block's entries by matching lnInst to the block's
        /// instance number and prefix to GetPrefix. At most six new data sets are made across all
        /// three kinds together, counted in DsNumberTotal. Entries without a prefix go into a new
        /// data set only when it is created for a block with instance number 1. The file is saved
        /// only if nothing threw.
        /// </summary>
        public void SplitDSsByModules(IPCMNavigatorStructureObject nso, string fileLocation, List<string> blockNames)
        {
            XmlDocument doc = null;
            string sclFilexPath = string.Empty;
            int DsNumber = 0;
            int DsNumberAnalog = 0;
            int DsNumberTotal = 0;
            List<string> _newNamesBinDS = new List<string>();
            List<XmlNode> HwBlocks = new List<XmlNode>();
            List<string> _binaryBlocks = new List<string>();
            List<string> _healthBlocks = new List<string>();
            List<string> _analogBlocks = new List<string>();
            List<XmlNode> dataAttributes = null;
            List<XmlNode> temp1 = new List<XmlNode>();
            List<XmlNode> temp2 = new List<XmlNode>();

            try
            {
                //find blocks
                foreach (string bName in blockNames)
                {
                    // Each name needs at least one '.', since the second segment is classified; a
                    // name without one throws and aborts the whole split unsaved.
                    string[] aName = bName.Split('.');

                    // Checks are independent, so a segment containing more than one marker joins
                    // more than one list.
                    if (aName[1].Contains("DIM"))
                        _binaryBlocks.Add(aName[1].ToString());
                    if (aName[1].Contains("RTD"))
                        _analogBlocks.Add(aName[1].ToString());
                    if (aName[1].Contains("AOM") || aName[1].Contains("DOM"))
                        _healthBlocks.Add(aName[1].ToString());
                }

                doc = new XmlDocument();
                doc.Load(fileLocation);

                sclFilexPath = @"/SCL/IED/AccessPoint/Server/LDevice/LN0/DataSet";
                XmlNodeList DSItems = XMLHandler.GetXPathNodes(doc, sclFilexPath);

                foreach (XmlNode dataSetitem in DSItems)
                {
                    // Matching uses Contains, so any data set name that includes "BinaryDS" is
                    // handled here, provided there is at least one binary block.
                    if (dataSetitem.Attributes["name"].Value.Contains("BinaryDS")  && _binaryBlocks.Count > 0)
                    {
                        dataAttributes = new List<XmlNode>();
                        // Every entry must have a prefix attribute, since a missing one throws on
                        // Value.
                        foreach (XmlNode HwItems in dataSetitem.ChildNodes)
                        {
                            if (String.IsNullOrEmpty(HwItems.Attributes["prefix"].Value))
                            {
                                dataAttributes.Add(HwItems);
                            }
                        }
                        XmlElement CustomizedEntryElement = null;
                        string instanceNo = string.Empty;
                        string prefix = string.Empty;
                        foreach (string hwBlockName in _binaryBlocks)
                        {
                            instanceNo = GetFbInstNo(hwBlockName).ToString();
                            prefix = GetPrefix(hwBlockName);
                            // Blocks beyond the six-data-set limit are skipped, and their entries
                            // vanish with the original data set when it is removed below.
                            if (DsNumberTotal < 6)
                            {
                                DsNumberTotal++;
                                DsNumber++;

                                CustomizedEntryElement = doc.CreateElement("DataSet");
                                // The first binary set keeps the name BinaryDS and later ones are
                                // numbered from 1: BinaryDS, BinaryDS_1, BinaryDS_2.
                                if (DsNumber == 1)
                                    CustomizedEntryElement.SetAttribute("name", "BinaryDS");
                                else    
                                    CustomizedEntryElement.SetAttribute("name", "BinaryDS_"+(DsNumber-1));
                                // AppendChild moves a node out of its current parent, so the
                                // prefix-less entries leave the original set and land in only one
                                // new set.
                                if (String.Equals(instanceNo, "1"))
                                {
                                    foreach (XmlNode dataSetitemrecord in dataAttributes)
                                    {
                                        CustomizedEntryElement.AppendChild(dataSetitemrecord);
                                    }
                                }
                                // Matches are collected first and moved afterwards, because moving
                                // nodes while enumerating ChildNodes would change the list being
                                // walked.
                                temp2.Clear();
                                foreach (XmlNode Hwitem in dataSetitem.ChildNodes)
                                {
                                    if (Hwitem.Attributes["lnInst"] != null && String.Equals(Hwitem.Attributes["lnInst"].Value, instanceNo) &&  String.Equals(Hwitem.Attributes["prefix"].Value, prefix))
                                    {
                                        temp2.Add(Hwitem);
                                    }
                                }
                                foreach (XmlNode Hwitem in temp2)
                                {
                                    CustomizedEntryElement.AppendChild(Hwitem);
                                }
                                // The new data set is added to the end of the same LN0.
                                dataSetitem.ParentNode.AppendChild(CustomizedEntryElement);
                            }
                           
                        }
                    }
                    else if (dataSetitem.Attributes["name"].Value.Contains("HealthDS") && _healthBlocks.Count > 0)
                    {
                        dataAttributes = new List<XmlNode>();
                        foreach (XmlNode HwItems in dataSetitem.ChildNodes)
                        {
                            if (String.IsNullOrEmpty(HwItems.Attributes["prefix"].Value))
                            {
                                dataAttributes.Add(HwItems);
                            }
                        }
                        XmlElement CustomizedEntryElement = null;
                        string instanceNo = string.Empty;
                        string prefix = string.Empty;

                        // One HealthDS collects every health block; if the limit is already
                        // reached, none is made and the loop below stops at once.
                        if (DsNumberTotal < 6)
                        {
                            CustomizedEntryElement = doc.CreateElement("DataSet");
                            CustomizedEntryElement.SetAttribute("name", "HealthDS");
                            DsNumberTotal++;
                        }
                        foreach (string hwBlockName in _healthBlocks)
                        {
                            if (CustomizedEntryElement == null)
                                break;
                            instanceNo = GetFbInstNo(hwBlockName).ToString();
                            prefix = GetPrefix(hwBlockName);
                            
                            if (String.Equals(instanceNo, "1"))
                            {
                                foreach (XmlNode dataSetitemrecord in dataAttributes)
                                {
                                    CustomizedEntryElement.AppendChild(dataSetitemrecord);
                                }
                            }
                            temp2.Clear();
                            foreach (XmlNode Hwitem in dataSetitem.ChildNodes)
                            {
                                if (Hwitem.Attributes["lnInst"] != null && String.Equals(Hwitem.Attributes["lnInst"].Value, instanceNo) && String.Equals(Hwitem.Attributes["prefix"].Value, prefix))
                                {
                                    temp2.Add(Hwitem);
                                }
                            }
                            foreach (XmlNode Hwitem in temp2)
                            {
                                CustomizedEntryElement.AppendChild(Hwitem);
                            }
                            // Appending the same element on each pass only moves it to the end of
                            // LN0, so a single HealthDS remains.
                            dataSetitem.ParentNode.AppendChild(CustomizedEntryElement);

                        }
                    }
                    else if (dataSetitem.Attributes["name"].Value.Contains("AnalogDS") && _analogBlocks.Count > 0)
                    {
                        dataAttributes = new List<XmlNode>();
                        foreach (XmlNode HwItems in dataSetitem.ChildNodes)
                        {
                            if (String.IsNullOrEmpty(HwItems.Attributes["prefix"].Value))
                            {
                                dataAttributes.Add(HwItems);
                            }
                        }
                        XmlElement CustomizedEntryElement = null;
                        string instanceNo = string.Empty;
                        string prefix = string.Empty;
                        // Starting at 2 makes the first analog block open a new data set, and
                        // after that a new one opens every second block. Three analog blocks give
                        // AnalogDS for blocks one and two and AnalogDS_1 for block three.
                        int temp = 2;
                        foreach (string hwBlockName in _analogBlocks)
                        {
                            instanceNo = GetFbInstNo(hwBlockName).ToString();
                            prefix = GetPrefix(hwBlockName);

                            if (DsNumberTotal < 6)
                            {
                                //To split analog dataset in to two
                                if (temp == 2)
                                {
                                    DsNumberTotal++;
                                    DsNumberAnalog++;
                                    CustomizedEntryElement = doc.CreateElement("DataSet");
                                    if (DsNumberAnalog == 1)
                                        CustomizedEntryElement.SetAttribute("name", "AnalogDS");
                                    else    
                                        CustomizedEntryElement.SetAttribute("name", "AnalogDS_" + (DsNumberAnalog - 1));
                                
                                    temp = 0;

                                    // Prefix-less entries move only when the block that opens a
                                    // data set has instance number 1; a block with instance number
                                    // 1 that joins an already open set doesn't bring them.
                                    if (String.Equals(instanceNo, "1"))
                                    {
                                        foreach (XmlNode dataSetitemrecord in dataAttributes)
                                        {
                                            CustomizedEntryElement.AppendChild(dataSetitemrecord);
                                        }
                                    }
                                }
                                temp2.Clear();
                                foreach (XmlNode Hwitem in dataSetitem.ChildNodes)
                                {
                                    if (Hwitem.Attributes["lnInst"] != null && String.Equals(Hwitem.Attributes["lnInst"].Value, instanceNo) && String.Equals(Hwitem.Attributes["prefix"].Value, prefix))
                                    {
                                        temp2.Add(Hwitem);
                                    }
                                }
                                foreach (XmlNode Hwitem in temp2)
                                {
                                    CustomizedEntryElement.AppendChild(Hwitem);
                                }
                                dataSetitem.ParentNode.AppendChild(CustomizedEntryElement);
                                // After the block that opens a set, temp is 1; after the next
                                // block it is 2, which makes the following block open a new set.
                                temp++;
                            }
                           

                        }
                       

                    }
                    // A BinaryDS, HealthDS or AnalogDS is always removed, even when no matching
                    // blocks existed and its entries were not moved elsewhere. Other data sets stay.
                    if (dataSetitem.Attributes["name"].Value.Contains("BinaryDS") || dataSetitem.Attributes["name"].Value.Contains("HealthDS") || dataSetitem.Attributes["name"].Value.Contains("AnalogDS"))
                        dataSetitem.ParentNode.RemoveChild(dataSetitem); 
                }

                // The whole rewrite is saved in one step; an exception anywhere above leaves the
                // file as it was.
                doc.Save(fileLocation);

            }
            catch (System.Exception ex)
            {
                PCMToolMessage message1 = new PCMToolMessage(localizationResourceManager.GetString("splitDSFailure") + ex.Message, Category.Error);
            }
        }


    }
}
