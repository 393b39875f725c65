/*
 * Static helpers for bringing SCL content into the tool. They create a per-IED temporary folder,
 * build a comma-separated internal signal address from GOOSE info, and copy the chain of element
 * ancestors of an XPath match into a second XmlDocument. They also pick an access point name from
 * the IED's SCL edition. Failures are logged as TRACE messages and reported by returning an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL.Utils
{
    internal class SCLTypeDataUtil
    {
        #region Internal methods
        /// <summary>
        /// The method creates a temp directory for FConPack
        /// </summary>
        /// <param name="iedNso"> nso for the extracted folder </param>
        /// <param name="sclDispTempFolders"> reference to the list of extracted folders </param>
        /// <returns> the directory created </returns>
        internal static string CreateTempDirectory(IPCMNavigatorStructureObject iedNso, ref List<string> sclDispTempFolders)
        {
            // The shared root is <PCMDataLocation>/FIConPackImportedCID/SclTemp, and each IED
            // later gets its own subfolder under it.
            string sclTempPath = Path.Combine(Path.Combine(iedNso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "SclTemp");
            if (!Directory.Exists(sclTempPath))
            {
                try
                {
                    Directory.CreateDirectory(sclTempPath);
                }
                catch (Exception ex)
                {
                    // Callers must treat an empty return as failure, since no exception escapes
                    // this method.
                    new PCMToolMessage("Could not create temp directory FIConPackImportedCID\\SclTemp" + ex.Message, Category.TRACE);
                    return string.Empty;
                }
            }
            // The subfolder is named by the IED's GUID. It is recorded in the caller's list before
            // the existence check, and a duplicate path is not added twice.
            sclTempPath = Path.Combine(sclTempPath, iedNso.GuidValue.ToString());
            if (!sclDispTempFolders.Contains(sclTempPath))
                sclDispTempFolders.Add(sclTempPath);

            if (!Directory.Exists(sclTempPath))
            {
                try
                {
                    Directory.CreateDirectory(sclTempPath);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Could not create temp directory FIConPackImportedCID\\SclTemp\\" + iedNso.GuidValue.ToString() + ". " + ex.Message, Category.TRACE);
                    return string.Empty;
                }
            }

            return sclTempPath;
        }

        /// <summary>
        /// For example, gooseInfo "A,B,C,D" with signalName "S" and no funcType gives
        /// "A,B,C,S,D,0,OR,Dynamic".
        /// </summary>
        internal static string FetchInternalAddress(string signalName, string gooseInfo, string funcType = "")
        {
            string g1, ld, ln, daName;
            string sclFc = "OR";

            string[] tmp = gooseInfo.Split(new char[] { ',' });

            // An upper bound of 3 means exactly four comma-separated parts, and any other count is
            // rejected with an empty result.
            if (tmp.GetUpperBound(0) == 3)
            {
                g1 = tmp[0];
                ld = tmp[1];
                ln = tmp[2];
                daName = tmp[3];
            }
            else
            {
                new PCMToolMessage("Invalid gooseInfo parameter to GetInternalAddress", Category.TRACE);
                return string.Empty;
            }

            // An empty funcType keeps the default functional constraint "OR".
            if (!funcType.Equals(String.Empty))
            {
                sclFc = funcType;
            }

            string intAddress = g1 + "," + ld + "," + ln + "," + signalName + "," + daName + ",0," + sclFc + ",Dynamic";

            return intAddress;
        }

        /// <summary>
        /// Only the first XPath match is used. The ancestor axis yields nodes from the root
        /// downward, so each imported node becomes the child of the one imported before it, giving
        /// a single shallow chain.
        /// </summary>
        internal static XmlNode ImportAncestorNodes(XmlDocument srcDoc, ref XmlDocument targetDoc, string xPath, ref XmlNode sclNode, string targetNodeName = "", bool includeSelf = false)
        {
            XmlNode parent = sclNode;
            XmlNode target = null;
            XmlNodeList nodeList = XMLHandler.GetXPathNodes(srcDoc, xPath);
            if (nodeList.Count > 0)
            {
                XmlElement xElm = (XmlElement)nodeList[0];
                if (includeSelf)
                    nodeList = xElm.SelectNodes("ancestor-or-self::*");        // all ancestors including self
                else
                    nodeList = xElm.SelectNodes("ancestor::*");
                if (nodeList != null && nodeList.Count > 0)
                {
                    foreach (XmlNode xN in nodeList)
                    {
                        // With no existing root, the target document is started with a declaration
                        // and a shallow copy of the top ancestor. That node is passed back through
                        // sclNode, so later calls append under the same root.
                        if (parent == null)
                        {
                            targetDoc.AppendChild(targetDoc.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));
                            targetDoc.AppendChild(targetDoc.ImportNode(xN, false));
                            parent = targetDoc.LastChild;
                            sclNode = parent;
                        }
                        else
                        {
                            // The SCL element is skipped here because sclNode already stands for
                            // it. Every other ancestor is appended as a new child on each call.
                            if (!xN.Name.Equals("SCL", StringComparison.InvariantCulture))
                            {
                                parent.AppendChild(targetDoc.ImportNode(xN, false));
                                parent = parent.LastChild;
                                if (parent.Name.Equals(targetNodeName, StringComparison.InvariantCulture))
                                {
                                    target = parent;
                                }
                            }
                        }
                    }
                }
            }
            // Without a target name, the deepest appended node (or sclNode if nothing was
            // appended) is returned. With one, the last appended node of that name is returned, or
            // null if none matched.
            return string.IsNullOrEmpty(targetNodeName) ? parent : target;
        }

        internal static string GetAccessPointName(IPCMNavigatorStructureObject iedNso)
        {
            // Edition 2 IEDs use "AP1", and other IEDs use "LD0".
            return iedNso.IsSclEdition2(SclEdition.Of.IED) ? "AP1" : "LD0";
        }
        #endregion
    }
}
