using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.SCLHandlerCommon;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Utility.Exceptions;
using System.Linq;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ICM
{
    /// <summary>
    /// One class implements both the V2 and the original migration interfaces. Instance state is
    /// the cached IED type, the resource manager and the failure list. Entries added to
    /// arFailedMigrations by the merge helpers build up across calls, because nothing in this class
    /// ever clears the list.
    /// </summary>
    public class ICMDispatcher : DRAVEVIO.PCM.Tools.ICMInterfaces.IIEDConfigurationMigration_V2, DRAVEVIO.PCM.Tools.ICMInterfaces.IIEDConfigurationMigration
    {
        /// <summary>
        /// Starts as an empty string. Each public version method overwrites it with the object's
        /// IEDType property whenever the object has that property.
        /// </summary>
        private string IED_Type = "";
        protected System.Resources.ResourceManager resourceManager;
        /// <summary>
        /// Collects what the XML merge helpers could not carry over. Entries come in two shapes:
        /// path failures are added as one-element string arrays holding an XPath, while sAddr and
        /// partial-attribute failures are added as the plain source string. Code that reads this
        /// list has to handle both shapes.
        /// </summary>
        private System.Collections.ArrayList arFailedMigrations;
        private String csKeyTab = @"    ";

        public ICMDispatcher()
        {
            // The base name must match the embedded resource of this assembly. Every user-facing
            // message and error prefix in this class is looked up through it by key.
            resourceManager = new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ICM.Dyn_ICMDispatcher",
              System.Reflection.Assembly.GetExecutingAssembly());

            arFailedMigrations = new ArrayList();
        }

        /// <summary>
        /// Returns a negative, zero or positive value, like String.Compare, for two dot-separated
        /// version strings.
        /// </summary>
        private static int CompareIedVersions(string v1, string v2)
        {
            string[] s = v1.Trim().Split(new char[] { '.' });
            string[] v = v2.Trim().Split(new char[] { '.' });
            int x = s.GetLength(0);
            int y = v.GetLength(0);

            // Only the segments both strings share are compared, one pair at a time, as
            // case-insensitive text under the invariant culture. Numbers are therefore compared by
            // their characters: for "1.10" against "1.9", the segments "10" and "9" differ at
            // their first character and the result is negative.
            for (int min = Math.Min(x, y), ix = 0; ix < min; ix++)
            {
                int comp = String.Compare(s[ix], v[ix], StringComparison.InvariantCultureIgnoreCase);
                if (comp != 0)
                    return comp;
            }
            // When all shared segments match, the string with more segments is greater, so "1.2"
            // against "1.2.0" returns -1. Surrounding whitespace is trimmed first, but spaces
            // inside a segment still take part in the comparison.
            if (x < y) return -1;
            if (x > y) return 1;
            return 0;
        }

        /// <summary>
        /// Streams the SCL file and returns the type attribute of the first IED element that has
        /// any attributes. The result is an empty string when no such element is read.
        /// </summary>
        private String Xml_GetIEDTypeFromSCL(string filePath)
        {
            XmlTextReader xtr = new XmlTextReader(filePath);
            // Clearing the resolver stops the reader from fetching external DTDs or entities that
            // the file refers to.
            xtr.XmlResolver = null;
            string iedType = "";

            try
            {
                while (xtr.Read())
                {
                    // LocalName ignores any namespace prefix, so an IED element matches with or
                    // without a prefix. End tags never carry attributes, so only a start tag can
                    // end the loop.
                    if (xtr.LocalName == "IED")
                    {
                        if (xtr.HasAttributes == true)
                        {
                            // GetAttribute gives null when the element has attributes but no type.
                            // The loop stops at the first attributed IED element either way, so
                            // later IED elements are never examined.
                            iedType = xtr.GetAttribute("type");
                            break;
                        }
                    }
                }
            }
            catch {}
            // Read and parse errors are swallowed, so a malformed file yields whatever type was
            // found before the error, usually the empty string. ImportFile treats the empty string
            // as a reason to cancel.
            xtr.Close();
            return iedType;
        }

        /// <summary>
        /// Walks GetParent upward, starting with the selected object itself, until it reaches an
        /// object of type ICMIED, and returns that object. A null parent or reaching the Project
        /// level ends the search with null, and any exception during the walk also becomes null, so
        /// callers only need a null check.
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject parentIEDNso = selectedNso;

            try
            {
                while (parentIEDNso.Dso.DataStructureObjectType != DataStructureObjectType.ICMIED)
                {
                    parentIEDNso = parentIEDNso.GetParent();
                    if (parentIEDNso == null || parentIEDNso.Dso.DataStructureObjectType == DataStructureObjectType.Project)
                    {
                        parentIEDNso = null;
                        break;
                    }
                }
            }
            catch { parentIEDNso = null; }
            return parentIEDNso;
        }

        /// <summary>
        /// Looks up the enclosing IED but returns 0 whatever is found, so the I5C loop in
        /// GetProtocolsAddrTags adds no tags.
        /// </summary>
        private int GetIec101_104MaxInstances(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
            return 0;
        }

        /// <summary>
        /// Derives the protocol tags whose fields in an sAddr value are to be migrated, based on
        /// the object's OrderCode property. Returns null when the property is missing, the code is
        /// too short, or no case matches.
        /// </summary>
        private string[] GetProtocolsAddrTags(IPCMNavigatorStructureObject nso)
        {
            if (nso.Dso.HasProperty("OrderCode"))
            {
                String orderCode = nso.Dso.GetPropertyValue("OrderCode").ToString();
                // Order codes with fewer than 18 characters fall through to null.
                // Xml_MergeSCL_Protocols reads null as "no protocols to migrate".
                if (orderCode.Length >= 18)
                {
                    // Index 1 is the second character of the order code. 'A' selects the fixed
                    // list MBS, DNP, I3C.
                    if (orderCode[1] == 'A')
                    {
                        List<string> rs = new List<string>(new string[] { "MBS", "DNP", "I3C" });
                        for (int i = 0; i < GetIec101_104MaxInstances(nso); i++)
                            rs.Add(String.Format("I5C{0:D2}", i));
                        return rs.ToArray();
                    }
                    else
                    {
                        // Builds an 18-character mask that keeps only the characters at indices 1,
                        // 2 and 10 of the order code. For example, characters "BF" at 1-2 and "E"
                        // at 10 give "#BF#######E#######", which selects DNP. Combinations not
                        // listed fall out of the switch and end with null.
                        string s = "#" + orderCode.Substring(1, 2) + "#######" + orderCode.Substring(10, 1) + "#######";
                        switch (s)
                        {
                            case "#BF#######B#######": return new string[] { "MBS" };
                            case "#BF#######C#######": return new string[] { "MBS" };
                            case "#BF#######D#######": return new string[] { "I3C" };
                            case "#BF#######E#######": return new string[] { "DNP" };

                            case "#BD#######B#######": return new string[] { "MBS" };
                            case "#BD#######C#######": return new string[] { "MBS" };
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a dotted reference such as "LD0.XCBR1.Pos.stVal" from the element's ancestors,
        /// followed by the element's own name attribute. Xml_MergeSCL_Protocols passes the result
        /// to Xml_Search_ChangeLog, which uses only the first three segments.
        /// </summary>
        private string Xml_GetLNPath(XmlNode xn)
        {
            string path = "";
            string doiName = "";

            // SelectNodes returns the ancestors in document order, outermost first, so the path
            // grows from the logical device downward.
            XmlNodeList ancestors = ((XmlElement)xn).SelectNodes("ancestor::*");
            foreach (XmlNode ancestor in ancestors)
            {
                // This is an assignment, not an append: the LDevice instance starts the path
                // afresh and drops anything collected from elements above it.
                if (ancestor.Name == "LDevice")
                {
                    if (ancestor.Attributes["inst"] != null)
                        path = ancestor.Attributes["inst"].Value.ToString() + ".";
                }
                else if (ancestor.Name == "LN0")
                {
                    // LN0 contributes lnClass and inst without a prefix. LN, below, puts its
                    // prefix in front: prefix "Q1", lnClass "XCBR" and inst "1" add "Q1XCBR1.".
                    if (ancestor.Attributes["lnClass"] != null)
                        path += ancestor.Attributes["lnClass"].Value.ToString();
                    if (ancestor.Attributes["inst"] != null)
                        path += ancestor.Attributes["inst"].Value.ToString();
                    path += ".";
                }
                else if (ancestor.Name == "LN")
                {
                    if (ancestor.Attributes["prefix"] != null)
                        path += ancestor.Attributes["prefix"].Value.ToString();
                    if (ancestor.Attributes["lnClass"] != null)
                        path += ancestor.Attributes["lnClass"].Value.ToString();
                    if (ancestor.Attributes["inst"] != null)
                        path += ancestor.Attributes["inst"].Value.ToString();
                    path += ".";
                }
                else if (ancestor.Name == "DOI" || ancestor.Name == "DAI" || ancestor.Name == "SDI")
                {
                    // Nested DOI, SDI and DAI elements each add their name. A DAI under SDI
                    // "origin" under DOI "Pos" therefore gets "Pos.origin." in front of its own
                    // name.
                    if (ancestor.Attributes["name"] != null)
                    {
                        path = path + ancestor.Attributes["name"].Value.ToString() + ".";
                        if (ancestor.Name == "DOI")
                            doiName = ancestor.Attributes["name"].Value.ToString();
                    }
                }
            }

            // The node itself must carry a name attribute. Without one, the indexer returns null
            // and this line throws.
            path += xn.Attributes["name"].Value.ToString();

            return path;
        }

        /// <summary>
        /// Copies the nodes matched by xPath into a new standalone document, wrapped in shells of
        /// their ancestor elements. An empty document is returned when nothing matches.
        /// </summary>
        private XmlDocument Xml_GetSclData(ref XmlDocument xdoc, string xPath)
        {
            XmlDocument rs = new XmlDocument();
            rs.PreserveWhitespace = true;

            XmlNodeList nodelist = XMLHandler.GetXPathNodes(xdoc, xPath);
            XmlNode rn = null;
            if (nodelist.Count > 0)
            {
                // Only the first match's ancestors are copied, so all matches are expected to
                // share that parent chain. Each ancestor is imported shallow, which keeps its
                // attributes but none of its children.
                XmlNodeList ancestors = ((XmlElement)nodelist[0]).SelectNodes("ancestor::*");
                XmlNode parent = null;
                foreach (XmlNode ancestor in ancestors)
                {
                    if (parent == null)
                    {
                        // The XML declaration is added once, just before the outermost ancestor
                        // becomes the document element.
                        rs.AppendChild(rs.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));
                        rs.AppendChild(rs.ImportNode(ancestor, false));
                        parent = rs.LastChild;
                        rn = parent;
                    }
                    else
                    {
                        parent.AppendChild(rs.ImportNode(ancestor, false));
                        // parent moves to the copy just appended. After the loop it is the
                        // innermost ancestor, for example Server in the DataSets query.
                        parent = parent.LastChild;
                    }
                }

                // Matches are imported deep, so the new document holds independent copies of their
                // subtrees. Later edits to xdoc do not reach it.
                foreach (XmlNode xn in nodelist)
                {
                    parent.AppendChild(rs.ImportNode(xn, true));
                }
            }
            return rs;
        }

        /// <summary>
        /// Selects how Xml_MergeSCL carries source data into the result document.
        /// </summary>
        enum MergeMode
        {
            /// <summary>
            /// Overwrites the values of attributes present on both matched nodes.
            /// </summary>
            Attributes = 0,
            /// <summary>
            /// Performs the same attribute copy, then replaces the result node's children with the
            /// source node's inner XML.
            /// </summary>
            DeepCopy = 1,
            /// <summary>
            /// Handled by Xml_MergeSCL_DataSets.
            /// </summary>
            DataSets = 2,
            /// <summary>
            /// Handled by Xml_MergeSCL_Protocols, which changes only protocol fields inside sAddr.
            /// </summary>
            Protocols = 3
        }

        private string Xml_MakeRootPath(XmlNode xn, string xPath)
        {
            XmlNodeList ancestors = ((XmlElement)xn).SelectNodes("ancestor-or-self::*");
            // These are the steps of the caller's xPath. A step is removed once it has been
            // matched, so repeated element names bind to successive steps.
            List<string> singleElements = new List<string>(xPath.Split(new char[] { '/' }));
            string rs = "";
            foreach (XmlNode xna in ancestors)
            {
                rs = rs + "/" + xna.Name;

                string[] attrNames = new string[] { "" };
                string[] attrNS = new string[] { };

                // FindIndex stops at the first step whose text before '[' equals the element name.
                // Because the lambda assigns attrNS on every test, attrNS holds that step's split
                // afterwards. With no match, attrNames stays a single empty string, which no
                // attribute name equals.
                int xpathIndex = singleElements.FindIndex((String s) =>
                {
                    attrNS = s.Split(new char[] { '[' });
                    return attrNS[0] == xna.Name;
                });

                if (xpathIndex >= 0)
                {
                    // Each piece after a '[' is one predicate. For example, step
                    // "LN[@lnClass][@inst]" splits into "LN", "@lnClass]" and "@inst]".
                    int nn = attrNS.GetLength(0) - 1;
                    if (nn > 0)
                    {
                        int i = 0;
                        attrNames = new string[nn];
                        for (int ix = 0; ix < nn; ix++)
                        {
                            // Plain predicates lose the leading '@' and the trailing ']', so
                            // "@inst]" becomes "inst" and "@inst='LD0']" becomes "inst='LD0'".
                            // Function predicates such as "contains(@name,'x')]" keep their text
                            // and lose only the ']'.
                            int d = 1;
                            int f = 2;
                            if (attrNS[ix + 1].Contains("("))
                            {
                                d = 0;
                                f = 1;
                            }
                            attrNames[i++] = attrNS[ix + 1].Substring(d, attrNS[ix + 1].Length - f);
                        }
                    }
                    singleElements.RemoveAt(xpathIndex);
                }

                // Predicates are emitted in the order of the element's own attributes. A predicate
                // that names an attribute the element lacks is left out of the result path.
                foreach (XmlAttribute xat in xna.Attributes)
                {
                    foreach (string sn in attrNames)
                    {
                        // For a function predicate, the attribute name is the token after the
                        // first '@'. "contains(@name,'x')" splits into "contains(", "name" and
                        // "'x')", and is copied unchanged when the element has a name attribute.
                        if (sn.Contains("("))
                        {
                            char[] delimiters = { '@', ',' };
                            attrNS = sn.Split(delimiters);
                            if (attrNS.GetLength(0) > 1 &&
                                attrNS[1] == xat.Name)
                                rs = rs + "[" + sn + "]";
                        }
                        else
                        {
                            attrNS = sn.Split(new char[] { '=' });
                            if (attrNS[0] == xat.Name)
                            {
                                // A bare name takes the element's actual value, so LDevice
                                // inst="LD0" gives [@inst='LD0']. A name=value predicate is copied
                                // exactly as written.
                                if (attrNS.GetLength(0) == 1)
                                    rs = rs + "[@" + sn + "='" + xat.Value.ToString() + "']";
                                else
                                    rs = rs + "[@" + sn + "]";
                            }
                        }
                    }
                }
            }
            return rs;
        }

        /// <summary>
        /// Re-creates xn inside xdoc under xn_parent without a namespace URI, copying its
        /// attributes and inner XML as text.
        /// </summary>
        private void Xml_AppendChild(ref XmlDocument xdoc, XmlNode xn_parent, XmlNode xn)
        {
            try
            {
                XmlNode nn = xdoc.CreateElement(xn.Prefix, xn.LocalName, null);
                XmlAttribute xa = null;
                foreach (XmlAttribute xat in xn.Attributes)
                {
                    // Only the attribute whose local name is xmlns is skipped. Prefixed
                    // declarations such as xmlns:foo have local name foo and are copied as
                    // ordinary attributes.
                    if (String.Compare(xat.LocalName, "xmlns", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // CreateAttribute with only the local name drops any attribute prefix and
                        // namespace.
                        xa = xdoc.CreateAttribute(xat.LocalName);
                        xa.Value = xat.Value;
                        if (xa != null)
                           nn.Attributes.Append(xa);
                    }
                }
                // Children are carried over as serialized text and parsed again in xdoc's context.
                nn.InnerXml = xn.InnerXml;

                // Appending through InnerXml parses the parent's whole content again, so every
                // existing child of xn_parent is replaced by a fresh copy. Child node references
                // taken before this call no longer belong to the document.
                xn_parent.InnerXml = xn_parent.InnerXml + nn.OuterXml;
            }
            catch (System.Exception e)
            {
                // Any failure, including text that does not parse in the parent's context, is
                // rethrown as a plain Exception whose message starts with the localized
                // FailedToAddXmlNode text. The DataSets merge catches it and records the FCDA
                // path.
                throw new System.Exception(String.Format("{0}: ", resourceManager.GetString("FailedToAddXmlNode")) + e.Message);
            }
        }

        /// <summary>
        /// Merges the nodes that each xPath selects in src_xdoc into their counterparts in
        /// res_xdoc. Protocols and DataSets go to dedicated methods; Attributes and DeepCopy share
        /// the default branch.
        /// </summary>
        private void Xml_MergeSCL(IPCMNavigatorStructureObject nso, string[] v_xPath, ref XmlDocument src_xdoc, ref XmlDocument res_xdoc, ref XmlDocument mig_xdoc, MergeMode mode)
        {
            switch (mode)
            {
                case MergeMode.Protocols:
                    Xml_MergeSCL_Protocols(nso, v_xPath, ref src_xdoc, ref res_xdoc, ref mig_xdoc);
                    break;

                case MergeMode.DataSets:
                    Xml_MergeSCL_DataSets(nso, v_xPath, ref src_xdoc, ref res_xdoc, ref mig_xdoc);
                    break;

                default:
                    foreach (string xPath_update in v_xPath)
                    {
                        XmlNodeList nodelist_src = XMLHandler.GetXPathNodes(src_xdoc, xPath_update);
                        foreach (XmlNode xn_src in nodelist_src)
                        {
                            // The source node's absolute path, with predicates taken from its own
                            // attribute values, is used to find its counterpart in the result
                            // document.
                            string xPath_res = Xml_MakeRootPath(xn_src, xPath_update);
                            XmlNodeList nodelist_res = XMLHandler.GetXPathNodes(res_xdoc, xPath_res);
                            // Exactly one counterpart is required. Attributes that exist only in
                            // the source are not added, and attributes that exist only in the
                            // result keep their values.
                            if (nodelist_res.Count == 1)
                            {
                                XmlNode xn_res = nodelist_res[0];
                                Dictionary<string, string> attr_src = new Dictionary<string, string>();

                                foreach (XmlAttribute xat in xn_src.Attributes)
                                {
                                    attr_src.Add(xat.Name, xat.Value);
                                }
                                foreach (XmlAttribute xat in xn_res.Attributes)
                                {
                                    if (attr_src.ContainsKey(xat.Name))
                                        xat.Value = attr_src[xat.Name];
                                }
                                attr_src = null;
                                if (mode == MergeMode.DeepCopy)
                                {
                                    xn_res.InnerXml = xn_src.InnerXml;
                                }
                            }
                            else
                            {
                                if (nodelist_res.Count == 0)
                                {
                                    // A missing counterpart is recorded and the loop continues.
                                    arFailedMigrations.Add(new string[] { xPath_res });
                                }
                                else
                                {
                                    // More than one counterpart throws. This abandons the
                                    // remaining nodes and paths, while updates already made to
                                    // res_xdoc stay in place.
                                    throw new System.Exception(String.Format("{0} xPath: ", resourceManager.GetString("Ambiguous")) + xPath_update);
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Merges sAddr protocol fields for each selected node. When the counterpart is missing,
        /// the node's reference is looked up in the migration change log and the lookup is retried
        /// with the renamed DOI.
        /// </summary>
        private void Xml_MergeSCL_Protocols(IPCMNavigatorStructureObject nso, string[] v_xPath, ref XmlDocument src_xdoc, ref XmlDocument res_xdoc, ref XmlDocument mig_xdoc)
        {
            // A null tag list means nothing is migrated and no failures are recorded.
            string[] protocolList = GetProtocolsAddrTags(nso);

            if (protocolList == null)
                return;

            foreach (string xPath_update in v_xPath)
            {
                XmlNodeList nodelist_src = XMLHandler.GetXPathNodes(src_xdoc, xPath_update);
                foreach (XmlNode sourceNode in nodelist_src)
                {
                    string xPath_res = Xml_MakeRootPath(sourceNode, xPath_update);
                    XmlNodeList nodelist_res = XMLHandler.GetXPathNodes(res_xdoc, xPath_res);

                    // A unique counterpart gets the listed protocol fields of the source's sAddr.
                    if (nodelist_res.Count == 1)
                    {
                        XmlNode destinationNode = nodelist_res[0];
                        CopyProtocolFiles(sourceNode, destinationNode, protocolList);
                    }
                    else
                    {
                        if (nodelist_res.Count == 0)
                        {
                            // does not exist in destination SCL
                            // search in migration SCL for new name
                            string old_LnPath = Xml_GetLNPath(sourceNode);
                            string new_doiName;
                            string old_DoiName;
                            // An empty result means the change log has no single entry for this
                            // logical node and DOI.
                            string newLnPath = Xml_Search_ChangeLog(ref mig_xdoc, old_LnPath, out new_doiName, out old_DoiName);

                            if (newLnPath != "")
                            {
                                try
                                {
                                    // Swaps only the DOI predicate. This relies on
                                    // Xml_MakeRootPath having written it exactly as
                                    // DOI[@name='...']. Example: old "Pos" and new "PosA" turn
                                    // DOI[@name='Pos'] into DOI[@name='PosA'].
                                    xPath_res = xPath_res.Replace("DOI[@name='" + old_DoiName + "']", "DOI[@name='" + new_doiName + "']");
                                    nodelist_res = XMLHandler.GetXPathNodes(res_xdoc, xPath_res);
                                    if (nodelist_res.Count == 1)
                                    {
                                        CopyProtocolFiles(sourceNode, nodelist_res[0], protocolList);
                                    }
                                    else
                                    {
                                        // A renamed path that still does not resolve to exactly
                                        // one node is recorded with the DOI already replaced.
                                        arFailedMigrations.Add(new string[] { xPath_res });
                                    }
                                }
                                catch
                                {
                                    arFailedMigrations.Add(new string[] { xPath_res });
                                }
                            }
                            else
                            {
                                // With no change-log entry, the unchanged path is recorded.
                                arFailedMigrations.Add(new string[] { xPath_res });
                            }
                        }
                        else
                        {
                            // More than one counterpart throws and stops the whole protocol merge.
                            throw new System.Exception(String.Format("{0} xPath: ", resourceManager.GetString("Ambiguous")) + xPath_update);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits both sAddr values on ';' and lets ReplaceFields carry the listed protocol fields
        /// across. The destination is rewritten only when every listed protocol is present on both
        /// sides or on neither; otherwise the source sAddr string is recorded. Nothing happens if
        /// either element lacks sAddr.
        /// </summary>
        private void CopyProtocolFiles(XmlNode sourceNode, XmlNode destinationNode, string[] protocolList)
        {
            XmlElement sourceElement = sourceNode as XmlElement;
            XmlElement destinationElement = destinationNode as XmlElement;
            System.Diagnostics.Debug.Assert(sourceNode != null && destinationNode != null,
                "Source and Destination are expected to be XmlElements");

            if (sourceElement.HasAttribute("sAddr") && destinationElement.HasAttribute("sAddr"))
            {
                string sourceAttribute = sourceElement.GetAttribute("sAddr");
                string[] destinationAddrFields = destinationElement.GetAttribute("sAddr").Split(';');
                string[] sourceAddrFields = sourceAttribute.Split(';');
                // Example: tags MBS and DNP, source "MBS:1;DNP:5", destination
                // "MBS:9;DNP:7;I3C:2". The result is "MBS:1;DNP:5;I3C:2", because fields for
                // unlisted tags are kept.
                if (ReplaceFields(sourceAddrFields, destinationAddrFields, protocolList))
                {
                    destinationElement.SetAttribute("sAddr", string.Join(";", destinationAddrFields));
                }
                else
                {
                    arFailedMigrations.Add(sourceAttribute);
                }
            }
        }

        /// <summary>
        /// Returns the index of the first field that starts with the protocol tag, or -1.
        /// StartsWith without a comparison argument is culture-sensitive. A tag also matches any
        /// longer field text that begins with it.
        /// </summary>
        private static int FindProtocolFieldIndex(string[] sAddrFields, string protocol)
        {
            for (int i = 0; i < sAddrFields.Length; i++)
            {
                if (sAddrFields[i].StartsWith(protocol))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Copies each listed protocol's field from source to destination in place. Returns false
        /// if any protocol appears on exactly one side.
        /// </summary>
        private static bool ReplaceFields(string[] sourceAddrFields, string[] destinationAddrFields, string[] protocolList)
        {
            bool equallyMatched = true;

            foreach (string protocol in protocolList)
            {
                int sourceProtocolFieldLocation = FindProtocolFieldIndex(sourceAddrFields, protocol);
                int destinationProtocolFieldLocation = FindProtocolFieldIndex(destinationAddrFields,
                    protocol);
                if (sourceProtocolFieldLocation != -1 &&
                    destinationProtocolFieldLocation != -1)
                {
                    // A protocol present on both sides is copied immediately, even if a later
                    // protocol makes the overall result false. In that case the caller discards
                    // the array.
                    destinationAddrFields[destinationProtocolFieldLocation] =
                        sourceAddrFields[sourceProtocolFieldLocation];
                }
                else if (sourceProtocolFieldLocation != -1 ||
                    destinationProtocolFieldLocation != -1)
                {
                    // A protocol on one side only is a mismatch, and one absent from both sides is
                    // ignored. Example: tags MBS, DNP, I3C with source "MBS:1;DNP:5" and
                    // destination "MBS:9;DNP:7;I3C:2" give false, because I3C exists only in the
                    // destination.
                    equallyMatched = false;
                }
            }

            return equallyMatched;
        }

        /// <summary>
        /// Names an attribute whose value is copied only in part. The pattern's '*' separates a
        /// start marker from an end marker, for example "DNP*;".
        /// </summary>
        class PartialAttribute
        {
            public string name;
            public string pattern;

            public PartialAttribute(string _name, string _pattern)
            {
                name = _name;
                pattern = _pattern;
            }
        }

        /// <summary>
        /// Copies the values of attributes shared with the source, as the Attributes merge mode
        /// does. The attribute named by partial_attribute is the exception: only the segment
        /// between the pattern's markers is replaced. partial_attribute is passed by reference but
        /// is only read here.
        /// </summary>
        private void Xml_MergeSCL_Protocols_DoCopy(string xPath_update, XmlNode xn_src, XmlNode xn_res, ref PartialAttribute partial_attribute)
        {
            Dictionary<string, string> attr_src = new Dictionary<string, string>();

            foreach (XmlAttribute xat in xn_src.Attributes)
            {
                attr_src.Add(xat.Name, xat.Value);
            }
            foreach (XmlAttribute xat in xn_res.Attributes)
            {
                if (attr_src.ContainsKey(xat.Name))
                {
                    // Only the partial attribute takes this path. All other shared attributes are
                    // overwritten whole.
                    if (partial_attribute != null && xat.Name == partial_attribute.name)
                    {
                        string s_dest = xat.Value;
                        string s_src = attr_src[xat.Name];
                        string[] sep = partial_attribute.pattern.Split(new char[] { '*' });
                        int l_dest = s_dest.Length;
                        // The segment starts at the first occurrence of the start marker. It ends
                        // at the next end marker found from that start, or at the end of the value
                        // when there is none.
                        int i1_dest = s_dest.IndexOf(sep[0], StringComparison.InvariantCulture);
                        if (i1_dest >= 0)
                        {
                            int i2_dest = i1_dest;
                            // Without a '*', the pattern has one piece and the end equals the
                            // start. Both segments are then empty and the value comes out
                            // unchanged.
                            if (sep.GetLength(0) > 1)
                                i2_dest = s_dest.IndexOf(sep[1], i1_dest, StringComparison.InvariantCulture);
                            if (i2_dest < 0)
                                i2_dest = s_dest.Length;

                            int i1_src = s_src.IndexOf(sep[0], StringComparison.InvariantCulture);
                            if (i1_src >= 0)
                            {
                                int i2_src = i1_src;
                                if (sep.GetLength(0) > 1)
                                    i2_src = s_src.IndexOf(sep[1], i1_src, StringComparison.InvariantCulture);
                                if (i2_src < 0)
                                    i2_src = s_src.Length;

                                // Example: pattern "DNP*;", destination "MBS:1;DNP:2;I3C:3",
                                // source "DNP:9;MBS:4". The destination segment spans 6 to 11 and
                                // the source segment spans 0 to 5, giving "MBS:1;DNP:9;I3C:3".
                                string n_val = s_dest.Substring(0, i1_dest) + s_src.Substring(i1_src, i2_src - i1_src) + s_dest.Substring(i2_dest, l_dest - i2_dest);
                                xat.Value = n_val;
                            }
                            else
                            {
                                // If the source lacks the start marker, or the destination lacks
                                // it (below), the destination value stays as it was and the source
                                // value is recorded.
                                arFailedMigrations.Add(s_src);
                            }
                        }
                        else
                        {
                            arFailedMigrations.Add(s_src);
                        }
                    }
                    else
                    {
                        xat.Value = attr_src[xat.Name];
                    }
                }
            }
            attr_src = null;
        }

        /// <summary>
        /// Rebuilds each matched data set in the result from the source's FCDA entries. Entries are
        /// renamed through the change log or kept when their logical node exists in the result.
        /// Requires the object's IEDType property.
        /// </summary>
        private void Xml_MergeSCL_DataSets(IPCMNavigatorStructureObject nso, string[] v_xPath, ref XmlDocument src_xdoc, ref XmlDocument res_xdoc, ref XmlDocument mig_xdoc)
        {
            XmlDocument instDoc = null;
            if (nso.Dso.HasProperty("IEDType"))
            {
                string IEDType = nso.Dso.GetPropertyValue("IEDType").ToString();
              
                // Snapshot of the result document's server content for this IED type. It is taken
                // before any data set is cleared, so the existence checks below see the original
                // logical nodes. The XPath needs an AccessPoint named LD0.
                instDoc = Xml_GetSclData(ref res_xdoc, "/SCL/IED[@type='" + IEDType + "']/AccessPoint[@name='LD0']/Server/*");
            }
            else
            {
                // Without an IEDType property the merge throws before either document is touched.
                throw new System.Exception(String.Format("{0}", resourceManager.GetString("PropertyMissingIedType")));
            }

            foreach (string xPath_update in v_xPath)
            {
                XmlNodeList nodelist_src = XMLHandler.GetXPathNodes(src_xdoc, xPath_update);
                foreach (XmlNode xn_src in nodelist_src)
                {
                    string xPath_res = Xml_MakeRootPath(xn_src, xPath_update);
                    XmlNodeList nodelist_res = XMLHandler.GetXPathNodes(res_xdoc, xPath_res);
                    if (nodelist_res.Count == 1)
                    {
                        // The result data set is emptied, then refilled only with source FCDA
                        // entries that can be placed.
                        nodelist_res[0].InnerXml = "";
                        // The same root path, extended to FCDA elements that carry doName, is
                        // evaluated against the source document to find the entries to copy.
                        xPath_res += "/FCDA[@doName]";
                        XmlNodeList nodelist_dsnode = XMLHandler.GetXPathNodes(src_xdoc, xPath_res);
                        foreach (XmlNode xn_add in nodelist_dsnode)
                        {
                            if (xn_add.NodeType == XmlNodeType.Comment)
                                continue;

                            // Builds a reference in the form Xml_Search_ChangeLog expects. For
                            // example, ldInst "LD0", lnClass "XCBR", lnInst "1" and doName "Pos"
                            // give "LD0.XCBR1.Pos".
                            string dsLnPath = "";

                            if (xn_add.Attributes["ldInst"] != null)
                                dsLnPath = xn_add.Attributes["ldInst"].Value + ".";
                            if (xn_add.Attributes["prefix"] != null)
                                dsLnPath = dsLnPath + xn_add.Attributes["prefix"].Value;
                            if (xn_add.Attributes["lnClass"] != null)
                                dsLnPath = dsLnPath + xn_add.Attributes["lnClass"].Value;
                            if (xn_add.Attributes["lnInst"] != null)
                                dsLnPath = dsLnPath + xn_add.Attributes["lnInst"].Value;
                            if (xn_add.Attributes["doName"] != null)
                                dsLnPath = dsLnPath + "." + xn_add.Attributes["doName"].Value;

                            string new_DoName;
                            string old_DoName;

                            // A change-log hit renames doName on the source FCDA itself, so the
                            // source document is modified too, before the copy is appended.
                            if (Xml_Search_ChangeLog(ref mig_xdoc, dsLnPath, out new_DoName, out old_DoName) != "")
                            {
                                try
                                {
                                    xn_add.Attributes["doName"].Value = new_DoName;
                                    Xml_AppendChild(ref res_xdoc, nodelist_res[0], xn_add);
                                }
                                catch { arFailedMigrations.Add(new string[] { Xml_MakeRootPath(xn_add, xPath_res) }); }
                            }
                            else if (Xml_ExistsInInstanceData(ref instDoc, xn_add))
                            {
                                // Without a rename, the entry is copied only if its logical node
                                // and DO exist in the snapshot.
                                try
                                {
                                    Xml_AppendChild(ref res_xdoc, nodelist_res[0], xn_add);
                                }
                                catch { arFailedMigrations.Add(new string[] { Xml_MakeRootPath(xn_add, xPath_res) }); }
                            }
                            else
                            {
                                // Entries that can be neither renamed nor found are left out of
                                // the data set and recorded.
                                arFailedMigrations.Add(new string[] { Xml_MakeRootPath(xn_add, xPath_res) });
                            }
                        }
                    }
                    else
                    {
                        if (nodelist_res.Count == 0)
                        {
                            arFailedMigrations.Add(new string[] { xPath_res });
                        }
                        else
                        {
                            throw new System.Exception(String.Format("{0} xPath: ", resourceManager.GetString("Ambiguous")) + xPath_update);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the LN and DO that an FCDA element refers to exist in xdoc.
        /// </summary>
        private bool Xml_ExistsInInstanceData(ref XmlDocument xdoc, XmlNode xnode)
        {
            string ldInst = "";
            string prefix = "";
            string lnClass = "";
            string inst = "";
            string doName = "";

            if (xnode.Attributes["ldInst"] != null)
                ldInst = xnode.Attributes["ldInst"].Value;
            if (xnode.Attributes["prefix"] != null)
                prefix = xnode.Attributes["prefix"].Value;
            if (xnode.Attributes["lnClass"] != null)
                lnClass = xnode.Attributes["lnClass"].Value;
            if (xnode.Attributes["lnInst"] != null)
                inst = xnode.Attributes["lnInst"].Value;
            if (xnode.Attributes["doName"] != null)
                doName = xnode.Attributes["doName"].Value;
            // Missing attributes become empty strings. prefix, lnClass and inst are compared as
            // one joined string, so prefix "Q1" with lnClass "XCBR" and inst "1" must equal
            // "Q1XCBR1".
            string xPath = "//LDevice[@inst='" + ldInst + "']/LN[concat(@prefix, @lnClass, @inst)='" + prefix + lnClass + inst + "']/DOI[@name='" + doName + "']";
            // For LLN0 only the LN0 element is checked; doName and the instance parts play no
            // part.
            if (lnClass == "LLN0")
                xPath = "//LDevice[@inst='" + ldInst + "']/LN0[@lnClass='" + lnClass + "']";

            XmlNodeList nl = XMLHandler.GetXPathNodes(xdoc, xPath);

            // Any number of matches counts as present.
            return (nl.Count > 0);
        }

        /// <summary>
        /// Looks up a renamed DO in the migration document. Returns the new full name, or an empty
        /// string, and sets the old and new DO names through the out parameters.
        /// </summary>
        private string Xml_Search_ChangeLog(ref XmlDocument mig_xdoc, string old_LnPath, out string new_DoiName, out string old_DoiName)
        {
            new_DoiName = old_DoiName = "";
            string ldLn = "";
            string[] s = old_LnPath.Split(new char[] { '.' });
            // Only the first three segments (LD, LN, DO) form the key; "LD0.XCBR1.Pos.stVal" gives
            // "LD0.XCBR1.Pos". A path with fewer than three segments leaves the key empty, and the
            // query then looks for oldName=''.
            if (s.GetLength(0) > 2)
            {
                ldLn = s[0] + "." + s[1] + "." + s[2];
            }
            // Any element under MIGRATION can hold the mapping, and its oldName must equal the key
            // exactly.
            string xPath = "//MIGRATION/*[@oldName='" + ldLn + "']"; 
            XmlNodeList nl = XMLHandler.GetXPathNodes(mig_xdoc, xPath);

            // Only a single match is accepted. No match, or several, give an empty result.
            if (nl.Count == 1)
            {
                try
                {
                    string new_LnPath = nl[0].Attributes["name"].Value;
                    string[] m = new_LnPath.Split(new char[] { '.' });
                    // The new DO name is the last segment of the name attribute and the old one is
                    // the key's third segment: name "LD0.XCBR1.PosA" gives "PosA" and "Pos". A
                    // missing name attribute throws here, and the catch turns that into an empty
                    // result.
                    new_DoiName = m[m.GetLength(0) - 1];
                    old_DoiName = ldLn.Split(new char[] { '.' })[2];  
                    return new_LnPath;
                }
                catch{}
            }
            return "";
        }

        /// <summary>
        /// Exports the object to an SCL file through the SCLHandler tool. It tries a reflection
        /// call with explicit export options first and falls back to the typed IPCMSCLHandler
        /// interface. Errors are shown in a message box and yield false.
        /// </summary>
        private bool ExportFile(IPCMNavigatorStructureObject nso, string sclFileName)
        {
            bool retVal = true;
            bool callViaReflection = false;

            // Only SCL structures are exported. For any other structure type the method returns
            // true without writing a file.
            if (nso.StructureType == DataStructureType.SCL)
            {
                try
                {
                    System.Object scl_ExportOptions = null;
                    System.Object lEnumCompareOption = null;
                    System.Object lInstanceSCLHandler = null;
                    // If the assembly, a type or the constructor cannot be found by name, the
                    // outer catch switches to the typed two-argument interface below.
                    System.Reflection.Assembly helperAssembly = System.Reflection.Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");
                    System.Type helperType = helperAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.SCLObjectNaming");
                    if (helperType.IsEnum)
                    {
                        // For a static field, GetValue ignores its argument. The value read is the
                        // PCMTechnicalKey enum member.
                        lEnumCompareOption = helperType.GetField("PCMTechnicalKey").GetValue("PCMTechnicalKey");
                    }

                    // The five arguments must fit an SCLExportOptions constructor; a mismatch
                    // throws and leads to the fallback path.
                    scl_ExportOptions = helperAssembly.CreateInstance("DRAVEVIO.PCM.SCLHandlerCommon.SCLExportOptions", true, System.Reflection.BindingFlags.Default, null, new object[] { lEnumCompareOption, true, true, false, true }, null, null);
                    lInstanceSCLHandler = nso.Kernel.GetToolDescriptorInstance("SCLHandler");

                    // A missing handler ends the export with a message. The fallback is not tried
                    // here, because it asks for the same tool.
                    if (lInstanceSCLHandler == null)
                    {
                        MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" + this.resourceManager.GetString("sclHandlerNotFound"), this.resourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                    try
                    {
                        // Sets the process-wide current directory to the application base
                        // directory before calling the handler. It is not set back afterwards.
                        System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                        lInstanceSCLHandler.GetType().InvokeMember("ExportSCL", BindingFlags.InvokeMethod, null, lInstanceSCLHandler, new object[] { nso, sclFileName, scl_ExportOptions });
                    }
                    catch (System.Exception pcmException)
                    {
                        MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(pcmException), this.resourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        retVal = false;
                        return false;		// if export fails, don't try with the older SCL handler interface
                    }
                    // Reached only when the reflective ExportSCL call returned normally.
                    callViaReflection = true;
                }
                catch
                {
                    callViaReflection = false;
                }

                if (!callViaReflection)
                {
                    // The direct cast throws if the tool does not implement IPCMSCLHandler, and
                    // that exception is not caught in this method.
                    IPCMSCLHandler scl_handler = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");

                    if (scl_handler == null)
                    {
                        MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" + this.resourceManager.GetString("sclHandlerNotFound"), this.resourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                    try
                    {
                        System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                        scl_handler.ExportSCL(nso, sclFileName);
                    }
                    catch (System.Exception pcmException)
                    {
                        MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(pcmException), this.resourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        retVal = false;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Imports an SCL file into the object, then looks the object up again by Guid and restores
        /// its IP address. Uses the SCLImport tool for local SCL libraries and the SCL handler for
        /// SCL structures, with the same reflection-then-typed fallback as ExportFile.
        /// </summary>
        private bool ImportFile(IPCMNavigatorStructureObject nso, string sclFileName)
        {
            bool retVal = true;
            bool callViaReflection = false;

            // The file's IED type is read before anything else. An empty type cancels the import
            // with a message.
            string SCLIedType = Xml_GetIEDTypeFromSCL(sclFileName);

            if (SCLIedType == "")
            {
                MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" + this.resourceManager.GetString("iedNameEmpty"), this.resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            string IP = "";

            try
            {
                // IEDType is written back with its own current value. The IP is saved so it can be
                // put back on the object found after the import. Failures here are only shown, and
                // the import continues.
                if (nso.Dso.HasProperty("IEDType")) nso.Dso.SetPropertyValue("IEDType", nso.Dso.GetPropertyValue("IEDType"));
                if (nso.Dso.HasProperty("IP")) IP = nso.Dso.GetPropertyValue("IP").ToString();
            }
            catch (System.Exception pcmException)
            {
                MessageBox.Show(Helper.GetInnerErrors(pcmException), this.resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            // keep the Id to find the object again after the import
            Guid Id = nso.GuidValue;
            // Kernel and structure type are kept alongside the Id so the object can be looked up
            // again once the import is done.
            IPCMKernel kernel = nso.Kernel;
            DataStructureType dataStructureType = nso.StructureType;

            // LocalSCLLibrary objects pass the file's IED type to the SCLImport tool. Any
            // structure type other than the two handled here imports nothing, yet still runs the
            // post-import lookup with retVal true.
            if (nso.StructureType == DataStructureType.LocalSCLLibrary)
            {
                ISCLImport sclImport = (ISCLImport)nso.Kernel.GetToolDescriptorInstance("SCLImport");

                if (sclImport == null)
                {
                    MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" +
                        this.resourceManager.GetString("sclImportToolNotFound"),
                        this.resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                try
                {
                    sclImport.Import(sclFileName, SCLIedType, nso);
                }
                catch (System.Exception pcmException)
                {
                    MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(pcmException), this.resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    retVal = false;
                }
            }
            else if (nso.StructureType == DataStructureType.SCL)
            {
                try
                {
                    System.Object scl_ImportOptions = null;
                    System.Object lEnumImportType = null;
                    System.Object lEnumObjectTypeHandling = null;
                    System.Object lEnumTechKeyDesignation = null;
                    System.Object lInstanceSCLHandler = null;
                    System.Reflection.Assembly helperAssembly = System.Reflection.Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");
                    System.Type helperType = helperAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumImportType");
                    System.Type helperType2 = helperAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumObjectTypeHandling");
                    System.Type helperType3 = helperAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumTechKeyDesignation");
                    if (helperType.IsEnum)
                    {
                        lEnumImportType = helperType.GetField("Update").GetValue("Update");
                    }
                    if (helperType2.IsEnum)
                    {
                        lEnumObjectTypeHandling = helperType2.GetField("DontImportUnknown").GetValue("DontImportUnknown");
                    }
                    if (helperType3.IsEnum)
                    {
                        lEnumTechKeyDesignation = helperType3.GetField("UseSCLNames").GetValue("UseSCLNames");
                    }
                    // Uses the same three enum choices as the options UpdateServicesAndImportSCL
                    // builds directly: Update, UseSCLNames, DontImportUnknown.
                    scl_ImportOptions = helperAssembly.CreateInstance("DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions", true, System.Reflection.BindingFlags.Default, null, new object[] { lEnumImportType, lEnumTechKeyDesignation, lEnumObjectTypeHandling, null, false, true }, null, null);
                    lInstanceSCLHandler = nso.Kernel.GetToolDescriptorInstance("SCLHandler");

                    if (lInstanceSCLHandler == null)
                    {
                        MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" + this.resourceManager.GetString("sclHandlerNotFound"), this.resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                    try
                    {
                        System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                        lInstanceSCLHandler.GetType().InvokeMember("ImportSCL", BindingFlags.InvokeMethod, null, lInstanceSCLHandler, new object[] { nso, sclFileName, scl_ImportOptions });
                    }
                    catch (System.Exception pcmException)
                    {
                        MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(pcmException), this.resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        retVal = false;
                        return false;		// if import fails, don't try with the older SCL handler interface
                    }
                    // Reached only when the reflective ImportSCL call returned normally.
                    callViaReflection = true;
                }
                catch
                {
                    callViaReflection = false;
                }

                if (!callViaReflection)
                {
                    // As in ExportFile, this cast lies outside any try, so a tool of another type
                    // throws to the caller.
                    IPCMSCLHandler scl_handler = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");

                    if (scl_handler == null)
                    {
                        MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" + this.resourceManager.GetString("sclHandlerNotFound"), this.resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                    try
                    {
                        System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                        scl_handler.ImportSCL(nso, sclFileName);
                    }
                    catch (System.Exception pcmException)
                    {
                        MessageBox.Show(this.resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(pcmException), this.resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        retVal = false;
                    }
                }
            }

            // After a successful import, the object is looked up again by Guid in the same
            // structure. If it is gone, or has no data object, the method returns false.
            if (retVal)
            {
                object iedType = null;
                IPCMNavigatorStructureObject rootIEDNSO = 
                    kernel.Navigator.GetStructure(dataStructureType).GetObject(Id);

                if (null == rootIEDNSO || null == rootIEDNSO.Dso)
                {
                    // The exception object is only created; it is not thrown or stored.
                    PCMToolException e = new PCMToolException(this.resourceManager.GetString("incompleteNso"), DRAVEVIO.PCM.Utility.Logging.Category.Warning);
                    return false;
                }
             
                // restore the IP
                if (rootIEDNSO != null)
                {
                    try
                    {
                        // The IP saved before the import is restored only when it was non-empty
                        // and the object has an IP property. Failures are ignored.
                        if (!string.IsNullOrEmpty(IP) && rootIEDNSO.Dso.HasProperty("IP"))
                            rootIEDNSO.Dso.SetPropertyValue("IP", IP);
                    }
                    catch{}
                }

                // The object's SCLIedType property is used when present; otherwise the file is
                // parsed again.
                if (null != rootIEDNSO.Dso && rootIEDNSO.Dso.HasProperty("SCLIedType"))
                {
                    iedType = rootIEDNSO.Dso.GetPropertyValue("SCLIedType");
                }
                else
                {
                    iedType = Xml_GetIEDTypeFromSCL(sclFileName);
                }

                bool converstionSuccess = false;

                try
                {
                    // converstionSuccess is never set to true, so this branch runs whenever it is
                    // reached. It creates an error exception object naming the IED type without
                    // throwing it. If iedType is null, ToString throws and the catch creates a
                    // trace-level object instead. Neither affects the return value.
                    if (!(null != rootIEDNSO.Dso && converstionSuccess))
                    {
                        PCMToolException e = new PCMToolException(this.resourceManager.GetString("sclIedTypeNotValid") + ": " + iedType.ToString(), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                    }
                }
                catch (System.Exception ex)
                {
                    PCMToolException e = new PCMToolException("Setting IEDType from sclIEDType failed. Stack: " + ex.StackTrace, DRAVEVIO.PCM.Utility.Logging.Category.Trace);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Rewrites the text 2006 to 2003 in the root element's attributes of an SCL file. Returns
        /// whether anything changed. Load errors propagate to the caller.
        /// </summary>
        private bool ChangeSCLVersion(string fileLocation)
        {
            XmlDocument sclDoc = new XmlDocument();
            XmlElement sclElement = null;

            string newVersion = "";
            XmlAttribute sclAttribute;

            bool returnValue = false;

            sclDoc.Load(fileLocation);
            // The root is cloned so its attributes can still be read after the originals are
            // removed and then added back one by one in their original order.
            sclElement = (XmlElement)sclDoc.DocumentElement.Clone();

            sclDoc.DocumentElement.RemoveAllAttributes();
            foreach (XmlAttribute attr in sclElement.Attributes)
            {
                // Every root attribute containing "2006" anywhere has it replaced, so
                // version="2006" becomes version="2003". Other attributes are copied unchanged.
                if (attr.Value.Contains("2006"))
                    {
                        sclAttribute = (XmlAttribute)attr.Clone();

                        newVersion = attr.Value;

                        sclAttribute.Value = newVersion.Replace("2006", "2003");

                        sclDoc.DocumentElement.Attributes.Append(sclAttribute);

                        returnValue = true;
                        new PCMToolMessage("Changed SCL version.", DRAVEVIO.PCM.Utility.Logging.Category.Trace);
                    }
                    else
                    {
                        sclAttribute = (XmlAttribute)attr.Clone();
                        sclDoc.DocumentElement.Attributes.Append(sclAttribute);
                    }
            }
            // The file is saved only when something was replaced. XmlDocument's PreserveWhitespace
            // defaults to false, so saving also drops insignificant whitespace from the file.
            if (returnValue) sclDoc.Save(fileLocation);
            return returnValue;
        }

        /// <summary>
        /// This function will return the Current IEDVersion
        /// </summary>
        public string GetCurrentIEDVersion(IPCMNavigatorStructureObject nso)
        {
            // The version comes from the order-code version info that ConPackUtilitiesRIO resolves
            // for nso, and is empty when none is found. nso is passed to that lookup before the
            // null check below.
            OrderCodeVersionInfo versionInfo = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso);

            if (null != nso && nso.Dso.HasProperty("IEDType"))
                IED_Type = nso.Dso.GetPropertyValue("IEDType").ToString();
            if (null == versionInfo)
                return String.Empty;
            return versionInfo.IED_Version;
        }

        /// <summary>
        /// This function will return the IEDVersions the IED can be migrated to
        /// </summary>
        public string[] GetSupportedIEDVersions(IPCMNavigatorStructureObject nso)
        {
            if (null != nso && nso.Dso.HasProperty("IEDType"))
                IED_Type = nso.Dso.GetPropertyValue("IEDType").ToString();

            List<string> versions = new List<string>();

            // System.Version compares numerically. Any version below 1.8, such as 1.5, gets "1.8"
            // as its only target; 1.8 or higher gets an empty array. Version.Parse throws if
            // GetIEDVersion returns an empty or malformed string.
            if (System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso)) < System.Version.Parse("1.8"))
            {
                versions.Add("1.8");
            }
            return versions.ToArray();

        }

        /// <summary>
        /// After the call of this function, ensure to call ICM process and remove references.
        /// </summary>
        public bool SetCurrentIEDVersion(IPCMNavigatorStructureObject nso, string iedVersion)
        {
            bool retVal = false;

            try
            {
                if (null != nso && nso.Dso.HasProperty("IEDType"))
                    IED_Type = nso.Dso.GetPropertyValue("IEDType").ToString();

                // ICMConPackVersion is created only when missing. It keeps the version from the
                // first call, and later calls do not overwrite it.
                if (null != nso && !nso.Dso.HasProperty("ICMConPackVersion"))
                {
                    nso.Dso.CreatePropertySpec(new PropertySpec("ICMConPackVersion", typeof(string)));
                    OrderCodeVersionInfo versionInfo = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso);
                    nso.Dso.SetPropertyValue("ICMConPackVersion", versionInfo.IED_Version);
                }

                // The requested version must equal an entry's IED_Version exactly as text. An
                // unknown version leaves everything but the step above unchanged and returns
                // false.
                foreach (OrderCodeVersionInfo versionInfo in ConPackUtilitiesRIO.OrderCodeVersions)
                {
                    if (iedVersion == versionInfo.IED_Version)
                    {
                        if (nso.Dso.HasProperty("OrderCode"))
                        {
                            string orderCode = nso.Dso.GetPropertyValue("OrderCode").ToString();
                            
                            if (orderCode.Length >= 18)
                            {

                                string migrationTable = "RIO_CONF";

                                // The RIO_CONF file location properties are deleted on every
                                // migration. Each delete is guarded because the table or the
                                // property may not exist.
                                if (nso.Dso.HasPropertyTable(migrationTable) && nso.Dso.HasProperty("ADFileLocation", migrationTable))
                                    nso.Dso.DeletePropertySpec("ADFileLocation", migrationTable);
                                if (nso.Dso.HasPropertyTable(migrationTable) && nso.Dso.HasProperty("ADModulesFileLocation", migrationTable))
                                    nso.Dso.DeletePropertySpec("ADModulesFileLocation", migrationTable);
                                if (nso.Dso.HasPropertyTable(migrationTable) && nso.Dso.HasProperty("DeviceFileLocation", migrationTable))
                                    nso.Dso.DeletePropertySpec("DeviceFileLocation", migrationTable);

                                string newOrderCode = string.Empty;

                                // Codes are converted to the new format unless the target
                                // order-code version is "A", compared case-insensitively.
                                if (!versionInfo.OrderCode_Version.Equals("A", StringComparison.InvariantCultureIgnoreCase))
                                    newOrderCode = ConPackUtilitiesRIO.GetOrderCodeInNewFormat(orderCode);
                                else
                                    newOrderCode = orderCode;

                                // Replaces the one character at index 8 with the whole
                                // OrderCode_Version string. With version "C", "ABCDEFGHXJ..."
                                // becomes "ABCDEFGHCJ...", and the rest of the code is kept.
                                newOrderCode = newOrderCode.Substring(0, 8) + versionInfo.OrderCode_Version + newOrderCode.Substring(9, newOrderCode.Length - 9);

                                // A fresh shared OrderNumber is built and initialized for this
                                // object, and its product type document is disposed before Set is
                                // called. UpdateServicesAndImportSCL later calls Init_ProductTypes
                                // on this same static instance.
                                ConPackUtilitiesRIO.OrderNumber = new OrderNumber();
                                ConPackUtilitiesRIO.OrderNumber.Init_ProductTypes(nso);
                                ConPackUtilitiesRIO.OrderNumber.Xml_LoadProductTypeCodesDoc(nso);
                                ConPackUtilitiesRIO.OrderNumber.InitOptions();
                                ConPackUtilitiesRIO.OrderNumber.Xml_Dispose(); // release memory ...

                                ConPackUtilitiesRIO.OrderNumber.Set(newOrderCode);
                                // OrderCodeVersion is static. The rebuild later writes it into the
                                // exported file as configVersion.
                                ConPackUtilitiesRIO.OrderCodeVersion = versionInfo.OrderCode_Version;

                                if (!nso.Dso.HasProperty("CompositionCode"))
                                    nso.Dso.CreatePropertySpec(new PropertySpec("CompositionCode", typeof(string)));

                                // CompositionCode, created if needed, takes the new order code,
                                // and so does OrderCode.
                                nso.Dso.SetPropertyValue("CompositionCode", newOrderCode);
                                if (nso.Dso.HasProperty("OrderCode"))
                                    nso.Dso.SetPropertyValue("OrderCode", newOrderCode);

                                if (nso.Dso.HasProperty("SCLConfigVersion"))
                                    nso.Dso.SetPropertyValue("SCLConfigVersion", versionInfo.OrderCode_Version);

                                bool isSclConfig2 = nso.IsSclEdition2(SclEdition.Of.Target);
                                // For versions above 1.5 on an edition-1 target, ConfigFileName is
                                // set to the complete edition-1 file. UpdateServicesAndImportSCL
                                // applies the same rule.
                                if (System.Version.Parse(iedVersion) > new Version(1, 5) && !isSclConfig2)
                                {
                                    nso.SetPropertyValue("ConfigFileName", typeof(string), "RIO01_complete_ed1.xml");
                                }

                                // ICMInProgress is raised only for the 1.8 target. The catch below
                                // clears it on any failure.
                                if (iedVersion.Equals("1.8"))
                                    ConPackUtilitiesRIO.ICMInProgress = true;

                                // retVal becomes true once a matching version with a long enough
                                // order code has been applied.
                                retVal = true;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors do not propagate. The message object is created and not kept, and the
                // in-progress flag is reset.
                new PCMToolMessage("SetCurrentIEDVersion: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                ConPackUtilitiesRIO.ICMInProgress = false;
            }

            return retVal;
        }

        /// <summary>
        /// Completes the configuration update after the IED version was changed.
        /// </summary>
        /// <param name="nso"></param>
        public bool CompleteConfigurationUpdate(IPCMNavigatorStructureObject nso)
        {
            // Runs after SetCurrentIEDVersion. It rebuilds the SCL, updates the hardware modules
            // and stores them, then updates functions with the lists from before the migration. It
            // also removes GOOSE connections and keeps them on the object, then marks the object
            // as migrated.
            try
            {
                bool retVal = false;

                // The SCL is rebuilt and re-imported first, so the hardware and function updates
                // below work on the re-imported configuration.
                UpdateServicesAndImportSCL(nso);

                ConPackUtilitiesRIO conPackUtilities = new ConPackUtilitiesRIO();
                List<string> lnsBeforeICM = new List<string>();
                List<string> fdsBeforeICM = new List<string>();
                // Returns the logical node and function lists from before the migration, which
                // UpdateFunctionsUsingCUT needs after the store.
                conPackUtilities.UpdateHWModulesAfterICM(nso, out lnsBeforeICM, out fdsBeforeICM);

                // Calling Store() to save changes made in UpdateHWModulesAfterICM().
                IPCMConfigurationDataServer cds = null;

                // A DummyICMTool instance is passed as the tool argument of Store. The as-cast
                // yields null if the service has a different type.
                cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
                cds.Store(nso, new DummyICMTool());


                conPackUtilities.UpdateFunctionsUsingCUT(nso, lnsBeforeICM, fdsBeforeICM);

                #region Remove the Goose connections

                // RemoveGooseDuringICM is a static flag raised only around this call. There is no
                // finally block, so an exception from RemoveGOOSEConnections leaves it set.
                ConPackUtilitiesRIO.RemoveGooseDuringICM = true;
                Dictionary<string, List<string>> savedConnections = conPackUtilities.RemoveGOOSEConnections(nso);
                ConPackUtilitiesRIO.RemoveGooseDuringICM = false;

                // The removed connections, as returned by RemoveGOOSEConnections, are kept on the
                // object under GooseConnectionBeforeICM.
                nso.SetPropertyValue("GooseConnectionBeforeICM", typeof(Dictionary<string, List<string>>), savedConnections);

                #endregion Remove the Goose connections

                // IsICMPerformed is stored as the string "true". The property is created first
                // when the default table lacks it.
                if (nso.Dso.HasProperty("IsICMPerformed", ""))
                {
                    nso.Dso.SetPropertyValue("IsICMPerformed", "true");
                }
                else
                {
                    PropertySpec icmPropSpec = new PropertySpec("IsICMPerformed", typeof(System.String));
                    nso.Dso.CreatePropertySpec(icmPropSpec);
                    nso.Dso.SetPropertyValue("IsICMPerformed", "true");
                }
                
                retVal = true;

                return retVal;
            }
            catch (Exception ex)
            {
                // throw ex rethrows the same exception object but restarts its stack trace at this
                // method.
                throw ex;
            }
        }
        
        /// <summary>
        /// Rebuilds the SCL for the new version. It creates the subtype configuration file, prunes
        /// it to the mandatory functions, and exports the object. For 1.2 and above it replaces the
        /// Services section. It stamps configVersion and then re-imports the file as an update.
        /// Errors are traced and then rethrown to the caller.
        /// </summary>
        void UpdateServicesAndImportSCL(IPCMNavigatorStructureObject nso)
        {
            String _ADFileLocation = string.Empty;
            String newDeviceFile = string.Empty;
            String _DeviceFileLocation = string.Empty;
            String exportedFileName = string.Empty;
            IPCMSCLDSExportImport lInstanceSCLDSExportImport;
            SCLExportOptions scl_ExportOptions;
            SCLImportOptions scl_ImportOptions;

            String _ADModulesFileLocation = string.Empty;
            String _PDS_TechnicalKey = string.Empty;
            String _CompositionCode = string.Empty;
            String _PDS_iedType = string.Empty;

            Version currentIedVersion = new Version(1, 0);
            bool atSubtypeFileWasCreated = false;

            try
            {
                #region Parameters
                List<Dictionary<string, string>> mainActiveFunctionParameters = null;
                List<Dictionary<string, string>> subActiveFunctionParameters = null;
                List<string> activeFunctionNames = null;
                List<string> unMatchedModules = null;
                List<string> mandatoryPDSFunctions = null;
                Dictionary<string, string> mandatoryFunctionLnMappings = null;
                List<Dictionary<string, string>> adFuncBlkGeneralParameters = null;
                List<Dictionary<string, string>> adFuncBlkSettingParameters = null;
                List<Dictionary<string, string>> adFuncBlkSAddrParameters = null;
                List<Dictionary<string, string>> adFuncBlkDataAttrRedParameters = null;
                #endregion

                // CompositionCode is the value SetCurrentIEDVersion wrote. SCLTechnicalKey later
                // selects the IED element in the exported file.
                _PDS_TechnicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                _CompositionCode = nso.Dso.GetPropertyValue("CompositionCode").ToString();
                _PDS_iedType = nso.Dso.GetPropertyValue("IEDType").ToString();
                // The IED version is read again here. Version.Parse throws on an empty or
                // malformed string, which is logged and rethrown.
                currentIedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
                bool isSclConfig2 = nso.IsSclEdition2(SclEdition.Of.Target);
                if (currentIedVersion > new Version(1, 5) && !isSclConfig2)
                {
                    nso.SetPropertyValue("ConfigFileName", typeof(string), "RIO01_complete_ed1.xml");
                }

                lInstanceSCLDSExportImport = (IPCMSCLDSExportImport)nso.Kernel.GetServiceTool("SCLDataServer");

                // A null service skips the whole rebuild without an error. A service of another
                // type fails the cast above and is rethrown.
                if (lInstanceSCLDSExportImport != null)
                {
                    _ADFileLocation = ConPackUtilitiesRIO.GetADFilePath(nso);
                    _ADModulesFileLocation = ConPackUtilitiesRIO.GetADModulesFilePath(nso);
                    _DeviceFileLocation = ConPackUtilitiesRIO.GetDeviceFilePath(nso);
                    string pruneFileLocation = System.IO.Path.GetDirectoryName(_DeviceFileLocation);

                    // This default name is replaced by the out argument of PruneADFile before the
                    // export uses it.
                    exportedFileName = pruneFileLocation + System.IO.Path.DirectorySeparatorChar + "ExportedSCD.cid";


                    #region Determine which active functions should be shown
                    ConPackUtilitiesRIO.OrderNumber.Init_ProductTypes(nso);
                    // Works out the function list from the modules file and the composition code.
                    // The mandatory functions and their LN mappings are stored on the object
                    // before the subtype file is created.
                    activeFunctionNames = ConPackUtilitiesRIO.OrderNumber.GetFunctionListFromModulesFile(nso, _ADModulesFileLocation, _CompositionCode,
                        out mainActiveFunctionParameters, out subActiveFunctionParameters, out unMatchedModules, out mandatoryPDSFunctions, out mandatoryFunctionLnMappings, false, true, out adFuncBlkGeneralParameters);

                    ConPackUtilitiesRIO.SaveMandatoryFunctionsToPDS(nso, mandatoryPDSFunctions);
                    ConPackUtilitiesRIO.SaveLNFDMappingsToPDS(nso, mandatoryFunctionLnMappings);
                    #endregion

                    // CreateSubTypeConfFile sets newDeviceFile through its ref argument. Only when
                    // it reports success is the file's version text changed and the AD file path
                    // switched to it.
                    atSubtypeFileWasCreated = ConPackUtilitiesRIO.OrderNumber.CreateSubTypeConfFile(nso, ref mainActiveFunctionParameters, ref subActiveFunctionParameters, ref unMatchedModules, _ADFileLocation, ref newDeviceFile, ref adFuncBlkSettingParameters, ref adFuncBlkSAddrParameters, ref adFuncBlkGeneralParameters);


                    if (atSubtypeFileWasCreated)
                    {
                        ChangeSCLVersion(newDeviceFile);
                        ConPackUtilitiesRIO.SetADFilePath(nso, newDeviceFile);
                    }

                    // Edition-2 targets export as SCL 2006; all others export as 2003.
                    if (isSclConfig2)
                        scl_ExportOptions = new SCLExportOptions(SCLObjectNaming.TechnicalKey, false, false, false, true, SCLVersion.v2006);
                    else
                        scl_ExportOptions = new SCLExportOptions(SCLObjectNaming.TechnicalKey, false, false, false, true, SCLVersion.v2003);

                    #region Prune the configuration based on activeFunctions
                    ConPackUtilitiesRIO conPackUtilities = new ConPackUtilitiesRIO();

                    // Here the file is pruned to the mandatory functions first, and the export
                    // then writes to the path PruneADFile returns. ExportImportSCL does the
                    // opposite: it exports first and prunes afterwards.
                    conPackUtilities.PruneADFile(nso, newDeviceFile, mandatoryPDSFunctions, out exportedFileName);

                    ConPackUtilitiesRIO.SetDeviceFilePath(nso, exportedFileName);

                    #endregion

                    lInstanceSCLDSExportImport.ExportSCL(nso, exportedFileName, scl_ExportOptions);

                    #region Modify the exported SCD Content

                    if (currentIedVersion >= new System.Version(1, 2))
                    {
                        // From 1.2 on, the Services section of the exported IED, found by its
                        // technical key, is replaced with the one from the AD file.
                        conPackUtilities.ExtractReplaceNodes(_PDS_iedType, _ADFileLocation, exportedFileName, "/SCL/IED/Services", "/SCL/IED[@name='" + _PDS_TechnicalKey + "']");
                    }

                    #region Update the properties to the IED Section
                    // configVersion of that IED is set to the static OrderCodeVersion chosen in
                    // SetCurrentIEDVersion.
                    conPackUtilities.SetAttributValue(exportedFileName, "//DefaultNS:SCL//DefaultNS:IED", "configVersion", ConPackUtilitiesRIO.OrderCodeVersion, _PDS_TechnicalKey);

                    #endregion Update the properties to the IED Section

                    #endregion Modify the exported SCD Content

                    scl_ImportOptions = new SCLImportOptions(enumImportType.Update, enumTechKeyDesignation.UseSCLNames, enumObjectTypeHandling.DontImportUnknown, string.Empty, false, false);
        
                    // Re-importing as an update applies the rebuilt file to the same object.
                    lInstanceSCLDSExportImport.ImportSCL(nso, exportedFileName, scl_ImportOptions);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Trace);
                // The bare throw keeps the original stack trace for CompleteConfigurationUpdate.
                throw;
            }
        }

        /// <summary>
        /// Renames each hardware module in a slot above 0 to its variant name plus "_" and the slot
        /// number; variant "BIO" in slot 3 becomes "BIO_3". Modules already named that way are left
        /// alone. Returns early when the IED, housing or module list is missing, and only logs
        /// exceptions.
        /// </summary>
        private void UpdateHWModuleNames(IPCMNavigatorStructureObject nso)
        {
            try
            {
                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");

                IIED instIED = cds.GetRootIEDObject(nso);

                if (null == instIED || null == instIED.Housing || null == instIED.Housing.HardwareModules) return;

                string moduleType = string.Empty;
                foreach (IHardwareModule hwModule in instIED.Housing.HardwareModules)
                {
                    if (null != hwModule.GetTypeDescriptor())
                    {
                        moduleType = ((ICDSTypeDescriptor)hwModule.GetTypeDescriptor()).InternalTypeName;

                        if (hwModule.SlotIdentifier > 0 && !((ICDSObject)hwModule).Name.Equals(hwModule.GetTypeDescriptor().VariantName + "_" + Convert.ToString(hwModule.SlotIdentifier)))
                            ((ICDSObject)hwModule).Name = hwModule.GetTypeDescriptor().VariantName + "_" + Convert.ToString(hwModule.SlotIdentifier);
                    }
                }

            }
            catch (Exception ex)
            {
                new PCMToolMessage("UpdateConnectivityData: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Trace);
            }
        }

        /// <summary>
        /// Appends hardware module objects to the caller's list, recursing depth first into every
        /// node that has nodes of its own. The list is never cleared, so the caller supplies an
        /// empty one. An exception is logged and ends the walk at that level, keeping whatever was
        /// collected so far.
        /// </summary>
        void GetHWModuleNsos(IPCMNavigatorStructureObject rootNso, ref List<IPCMNavigatorStructureObject> hwModuleNsosList)
        {
            try
            {
                foreach (IPCMNavigatorStructureObject nso in rootNso.GetAllNodesOnObject())
                {
                    if (nso.Dso.DataStructureObjectType == DataStructureObjectType.HardwareModule)
                    {
                        hwModuleNsosList.Add(nso);
                    }
                    if (nso.GetAllNodesOnObject().Length != 0)
                        GetHWModuleNsos(nso, ref hwModuleNsosList);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("GetHWModuleNsos: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Trace);
            }
        }

        /// <summary>
        /// Creates every fixed function block instance that the type system's creation rules demand
        /// but the root IED lacks. Returns true when at least one was created.
        /// </summary>
        private bool CreateFixedInstanceBlocks(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds)
        {
            IIED rootIED = null;
            bool isFixedInstanceBlockCreated = false;
            bool newInstanceCreated = false;
           
            rootIED = cds.GetRootIEDObject(nso);

            // An IED with no application gets one named "Application", so new blocks have
            // somewhere to go.
            if (rootIED.Applications.Length == 0)
            {
                rootIED.CreateApplication("Application");
            }

            IDictionary<int, IFunctionBlockType> funcBlkTypes = cds.GetCDSTypeSystem(nso).TypeData.FunctionBlockTypes;
            ICollection<IFunctionBlockType> fnBlockTypesCol = funcBlkTypes.Values;

            foreach (IFunctionBlockType currentFBType in fnBlockTypesCol)
            {
                IFBCreationRule[] creationRuleCollection = currentFBType.GetCreationRules();
                foreach (IFBCreationRule creationRule in creationRuleCollection)
                {
                    PIDFnInstance[] pidInstances = creationRule.GetPIDInstanceList();

                    foreach (PIDFnInstance pidInstance in pidInstances)
                    {
                        // Only PID instances marked as fixed are considered.
                        if (pidInstance.FixedInstance)
                        {
                            // Existing blocks of this type are looked up again for each fixed
                            // instance.
                            IFunctionBlock[] fnBlksOnInstObj = cds.LookupFunctionBlocksOfType(nso, currentFBType);

                            bool fixedInstanceNotExists = true;

                            if (null != fnBlksOnInstObj)
                            {
                                foreach (IFunctionBlock fnBlkOnInstObj in fnBlksOnInstObj)
                                {
                                    // A fixed instance counts as present when a block with the
                                    // same type name also has the same instance number and
                                    // execution order. Instance 1 with order 10 is not satisfied
                                    // by instance 1 with order 20.
                                    if (fnBlkOnInstObj.InstanceNumber == pidInstance.InstanceNumber &&
                                        ((ICDSTypeDescriptor)fnBlkOnInstObj.GetTypeDescriptor()).Name == ((ICDSTypeDescriptor)currentFBType).Name &&
                                        fnBlkOnInstObj.ExecutionOrder == pidInstance.ExecutionOrder)
                                    {
                                        fixedInstanceNotExists = false;
                                        break;
                                    }
                                }
                            }
                            if (fixedInstanceNotExists)
                            {
                                foreach (IApplication application in rootIED.Applications)
                                {
                                    // The block goes into the first application that accepts it.
                                    // The break keeps it from being created in later applications
                                    // as well.
                                    if (this.CreateNewFixedInstanceBlock(currentFBType, application, creationRule.CycleTimeMs, pidInstance.InstanceNumber, pidInstance.ExecutionOrder))
                                    {
                                        newInstanceCreated = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (newInstanceCreated)
            {
                // LastModification is set only when something was created, and that is also what
                // the method returns.
                rootIED.LastModification = DateTime.Now;
                isFixedInstanceBlockCreated = true;
            }

            return isFixedInstanceBlockCreated;
        }

        /// <summary>
        /// Places one new block of the given type in the Default POU of the task with the given
        /// cycle time, creating the task first if needed.
        /// </summary>
        private bool CreateNewFixedInstanceBlock(IFunctionBlockType fnBlockType, IApplication application, double cycleTime, int instanceNumber, int executionOrder)
        {
            ITask requiredTask = null;
            bool isNewInstanceCreated = false;

            foreach (ITask task in application.Tasks)
            {
                // Tasks are matched by exact equality of the double cycle time.
                if (task.CycleTimeMs.Equals(cycleTime))
                {
                    requiredTask = task;
                    break;
                }
            }

            if (null == requiredTask)
            {
                // A new task is named with the cycle time's ToString, which follows the current
                // culture, so 2.5 may become "2,5". The new task gets a POU named Default.
                requiredTask = application.CreateTask(cycleTime.ToString());
                requiredTask.CycleTimeMs = cycleTime;

                requiredTask.CreatePOU("Default");
            }

            // The block is created in the first POU named Default, ignoring case. If a matching
            // existing task has no such POU, nothing is created and false is returned.
            foreach (IProgramOrganizationalUnit programOrgUnit in requiredTask.POUs)
            {
                if (((ICDSObject)programOrgUnit).Name.Equals("Default", StringComparison.InvariantCultureIgnoreCase))
                {
                    IFunctionBlock fnBlkInst = programOrgUnit.CreateFunctionBlock(fnBlockType);
                    ((ICDSObject)fnBlkInst).Name = ((ICDSTypeDescriptor)fnBlockType).Name;
                    fnBlkInst.InstanceNumber = instanceNumber;
                    fnBlkInst.ExecutionOrder = executionOrder;

                    PCMDataVisibility visiInst = fnBlockType.Visibility;
                    // The instance inherits the type's visibility without VisibleForEngineer; a
                    // Forbidden type passes through unchanged. VisibleForEngineer combined with
                    // another flag keeps only the other flag.
                    if (fnBlockType.Visibility != PCMDataVisibility.Forbidden)
                    {
                        if ((fnBlockType.Visibility & PCMDataVisibility.VisibleForEngineer) == PCMDataVisibility.VisibleForEngineer)
                        {
                            visiInst = fnBlockType.Visibility & ~PCMDataVisibility.VisibleForEngineer;
                        }
                    }

                    fnBlkInst.Visibility = visiInst;

                    isNewInstanceCreated = true;
                    break;
                }
            }

            return isNewInstanceCreated;
        }

        /// <summary>
        /// Rebuilds the SCL in the same steps as UpdateServicesAndImportSCL, with differences. It
        /// exports before pruning, and from 1.2 on it also splits data sets by module. It does not
        /// set ConfigFileName, and it swallows errors after logging them.
        /// </summary>
        void ExportImportSCL(IPCMNavigatorStructureObject nso)
        {
            String _ADFileLocation = string.Empty;
            String newDeviceFile = string.Empty;
            String _DeviceFileLocation = string.Empty;
            String exportedFileName = string.Empty;
            IPCMSCLDSExportImport lInstanceSCLDSExportImport;
            SCLExportOptions scl_ExportOptions;
            SCLImportOptions scl_ImportOptions;

            String _ADModulesFileLocation = string.Empty;
            String _PDS_TechnicalKey = string.Empty;
            String _CompositionCode = string.Empty;
            String _PDS_iedType = string.Empty;

            Version currentIedVersion = new Version(1, 0);
            bool atSubtypeFileWasCreated = false;

            try
            {
                #region Parameters
                List<Dictionary<string, string>> mainActiveFunctionParameters = null;
                List<Dictionary<string, string>> subActiveFunctionParameters = null;
                List<string> activeFunctionNames = null;
                List<string> unMatchedModules = null;
                List<string> mandatoryPDSFunctions = null;
                Dictionary<string, string> mandatoryFunctionLnMappings = null;
                List<Dictionary<string, string>> adFuncBlkGeneralParameters = null;
                List<Dictionary<string, string>> adFuncBlkSettingParameters = null;
                List<Dictionary<string, string>> adFuncBlkSAddrParameters = null;
                List<Dictionary<string, string>> adFuncBlkDataAttrRedParameters = null;
                #endregion



                _PDS_TechnicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                _CompositionCode = nso.Dso.GetPropertyValue("CompositionCode").ToString();
                _PDS_iedType = nso.Dso.GetPropertyValue("IEDType").ToString();
                bool isSclConfig2 = nso.IsSclEdition2(SclEdition.Of.Target);

                // As in the other rebuild, a null service skips everything, and a wrong type
                // throws into the catch below.
                lInstanceSCLDSExportImport = (IPCMSCLDSExportImport)nso.Kernel.GetServiceTool("SCLDataServer");

                if (lInstanceSCLDSExportImport != null)
                {
                    _ADFileLocation = ConPackUtilitiesRIO.GetADFilePath(nso);
                    _ADModulesFileLocation = ConPackUtilitiesRIO.GetADModulesFilePath(nso);
                    _DeviceFileLocation = ConPackUtilitiesRIO.GetDeviceFilePath(nso);
                    string pruneFileLocation = System.IO.Path.GetDirectoryName(_DeviceFileLocation);

                    exportedFileName = pruneFileLocation + System.IO.Path.DirectorySeparatorChar + "ExportedSCD.cid";


                    #region Determine which active functions should be shown
                    ConPackUtilitiesRIO.OrderNumber.Init_ProductTypes(nso);
                    activeFunctionNames = ConPackUtilitiesRIO.OrderNumber.GetFunctionListFromModulesFile(nso, _ADModulesFileLocation, _CompositionCode,
                        out mainActiveFunctionParameters, out subActiveFunctionParameters, out unMatchedModules, out mandatoryPDSFunctions, out mandatoryFunctionLnMappings, false, true, out adFuncBlkGeneralParameters);
 
                    ConPackUtilitiesRIO.SaveMandatoryFunctionsToPDS(nso, mandatoryPDSFunctions);
                    ConPackUtilitiesRIO.SaveLNFDMappingsToPDS(nso, mandatoryFunctionLnMappings);
                    #endregion

                    atSubtypeFileWasCreated = ConPackUtilitiesRIO.OrderNumber.CreateSubTypeConfFile(nso, ref mainActiveFunctionParameters, ref subActiveFunctionParameters, ref unMatchedModules, _ADFileLocation, ref newDeviceFile, ref adFuncBlkSettingParameters, ref adFuncBlkSAddrParameters, ref adFuncBlkGeneralParameters);


                    if (atSubtypeFileWasCreated)
                    {
                        ChangeSCLVersion(newDeviceFile);
                        ConPackUtilitiesRIO.SetADFilePath(nso, newDeviceFile);
                    }
                    
                    if (isSclConfig2)
                        scl_ExportOptions = new SCLExportOptions(SCLObjectNaming.TechnicalKey, false, false, false, true, SCLVersion.v2006);
                    else
                        scl_ExportOptions = new SCLExportOptions(SCLObjectNaming.TechnicalKey, false, false, false, true, SCLVersion.v2003);
                    // In this variant the export writes to the default ExportedSCD.cid path.
                    // PruneADFile then replaces exportedFileName, so every later step works on the
                    // pruned file.
                    lInstanceSCLDSExportImport.ExportSCL(nso, exportedFileName, scl_ExportOptions);

                    #region Prune the configuration based on activeFunctions
                    ConPackUtilitiesRIO conPackUtilities = new ConPackUtilitiesRIO();

                    conPackUtilities.PruneADFile(nso, newDeviceFile, mandatoryPDSFunctions, out exportedFileName);

                    ConPackUtilitiesRIO.SetDeviceFilePath(nso, exportedFileName);

                    #endregion

                    // The IED version is read only here, after the export and the prune.
                    currentIedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
                    if (currentIedVersion >= new System.Version(1, 2))
                    {
                        #region Modify the exported SCD Content
                        //split datasets to their responsible modules
                        conPackUtilities.SplitDSsByModules(nso, exportedFileName, mandatoryPDSFunctions);

                        conPackUtilities.ExtractReplaceNodes(_PDS_iedType, _ADFileLocation, exportedFileName, "/SCL/IED/Services", "/SCL/IED[@name='" + _PDS_TechnicalKey + "']");
                        #endregion Modify the exported SCD Content
                    }

                    #region Modify the exported SCD Content
                    #region Update the properties to the IED Section
                    // configVersion is taken from the static OrderCodeVersion, as in
                    // UpdateServicesAndImportSCL.
                    conPackUtilities.SetAttributValue(exportedFileName, "//DefaultNS:SCL//DefaultNS:IED", "configVersion", ConPackUtilitiesRIO.OrderCodeVersion, _PDS_TechnicalKey);

                    #endregion Update the properties to the IED Section

                    #endregion Modify the exported SCD Content

                    scl_ImportOptions = new SCLImportOptions(enumImportType.Update, enumTechKeyDesignation.UseSCLNames, enumObjectTypeHandling.DontImportUnknown, string.Empty, false, false);
                    // The import uses the same update options as the other rebuild.
                    lInstanceSCLDSExportImport.ImportSCL(nso, exportedFileName, scl_ImportOptions);

                    IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                    IIED instIed = cds.GetRootIEDObject(nso);
                    conPackUtilities = null;
                    mandatoryPDSFunctions = null;
                }
            }
            catch (Exception ex)
            {
                // Unlike UpdateServicesAndImportSCL, errors are only logged and not rethrown, so
                // callers cannot tell that the rebuild failed.
                new PCMToolMessage(ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Trace);
            }
        }

        /// <summary>
        /// Minimal IPCMTool passed by CompleteConfigurationUpdate to the configuration data
        /// server's Store. Every member returns a constant or does nothing.
        /// </summary>
        class DummyICMTool : IPCMTool, IDisposable
        {
            #region IPCMTool Members

            public string Caption
            {
                get { return "Dummy ICM Tool"; }
            }

            public void Exit()
            {
            }

            public object GetToolProperties(IPCMNavigatorStructureObject selectedObject)
            {
                return null;
            }

            public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
            {
                return new PCMVerbCollection();
            }

            public void Initialize(IPCMNavigatorStructureObject selectedObject)
            {
            }

            public bool IsExclusive
            {
                // Reports itself as an exclusive tool.
                get { return true; }
            }

            public string Name
            {
                get { return "Dummy ICM Tool"; }
            }

            public DataStructureType[] ObjectToolStructures
            {
                // Declares the two structure types that the import and export paths of this class
                // handle.
                get { return new DataStructureType[] { DataStructureType.LocalSCLLibrary, DataStructureType.SCL}; }
            }

            public DataStructureObjectType[] ObjectTypeTypes
            {
                // Declares SCL subnetworks and ICM IEDs as the object types it applies to.
                get { return new DataStructureObjectType[] { DataStructureObjectType.SCLIEC61850SubNetwork, DataStructureObjectType.ICMIED }; }
            }

            public DRAVEVIO.PCM.PCMInterfaces.PCMToolType Type
            {
                get { return PCMToolType.Object; }
            }

            public PCMToolView View
            {
                // Command-only view with no user interface; GetVerbs likewise returns an empty
                // collection.
                get { return PCMToolView.CommandOnly; }
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Holds no resources, so there is nothing to release.
            /// </summary>
            public void Dispose()
            {
            }

            #endregion
        }
    }
}
