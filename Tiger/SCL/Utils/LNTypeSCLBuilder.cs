/*
 * Copies from an SCL document the LNodeType with a given id plus every DOType, DAType and EnumType
 * reachable from it through type attributes, placing them under a DataTypeTemplates node in a new
 * document. Build creates that document and its ancestor nodes, then GetLNodeType copies the
 * LNodeType and passes its children to GetDOs, which copies each referenced DOType and descends
 * through GetDAs; GetDAs handles attributes and nested data objects, and GetBDAs follows DAType
 * members. Three id lists, created per Build call and shared by reference, keep a type from being
 * appended again once its id is recorded.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL.Utils
{
    class LNTypeSCLBuilder
    {
        /// <summary>
        /// Returns the new document, or null after reporting an error when
        /// SCLTypeDataUtil.ImportAncestorNodes yields no node to append the copied templates to.
        /// </summary>
        internal XmlDocument Build(XmlDocument adTypeDataDoc, string lnTypeId)
        {
            //create xmldocument
            XmlDocument resTypeDataDoc = new XmlDocument { PreserveWhitespace = true };
            //import root template node
            string adTypeDataRootNodePath = "/SCL/DataTypeTemplates/LNodeType[@id='" + lnTypeId + "']";
            XmlNode adTypeDataRootNode = null;
            XmlNode resTypeRootNode = SCLTypeDataUtil.ImportAncestorNodes(adTypeDataDoc,
                                                                           ref resTypeDataDoc,
                                                                           adTypeDataRootNodePath,
                                                                           ref adTypeDataRootNode, "DataTypeTemplates", false);
            if (resTypeRootNode == null)
            {
                // Only a message object is created and null returned; no exception is thrown, so
                // callers must check the result for null.
                new PCMToolMessage("DataTypeTemplates missing in SCL file", Category.Error);
                return null;
            }

            // Fresh lists per call mean duplicates are suppressed within one extraction only.
            List<string> doTypes, daTypes, enumTypes;
            doTypes = new List<string>();
            daTypes = new List<string>();
            enumTypes = new List<string>();

            GetLNodeType(lnTypeId, "/SCL/DataTypeTemplates", ref adTypeDataDoc, ref resTypeDataDoc, ref resTypeRootNode, ref doTypes, ref daTypes, ref enumTypes);

            return resTypeDataDoc;
        }

        private void GetLNodeType(string lnTypeId, string xPathRoot, ref XmlDocument adDoc, ref XmlDocument resDoc,
            ref XmlNode dataTypeTemplatesNode, ref List<string> doTypes, ref List<string> daTypes, ref List<string> enumTypes)
        {
            // Every matching LNodeType is copied without consulting a list, since one id is
            // requested per Build.
            string xPath = xPathRoot + "/LNodeType[@id='" + lnTypeId + "']";

            //add templated node
            XmlNodeList nodes = XMLHandler.GetXPathNodes(adDoc, xPath);
            foreach (XmlNode iDON in nodes)
            {
                dataTypeTemplatesNode.AppendChild(resDoc.ImportNode(iDON, true));
            }

            //recursive call functions
            xPath = xPathRoot + "/LNodeType[@id='" + lnTypeId + "']/*";
            GetDOs(ref adDoc, xPathRoot, xPath, ref resDoc, ref dataTypeTemplatesNode, ref doTypes, ref daTypes, ref enumTypes);
        }

        /// <summary>
        /// For each child with a type attribute, copies the DOType of that id unless already
        /// recorded and then walks its children through GetDAs; children without type are skipped.
        /// The walk happens even when the DOType was copied before, so two DO entries of type X
        /// copy X once but visit its children twice.
        /// </summary>
        private void GetDOs(ref XmlDocument adDoc, string xPathRoot, string xPath, ref XmlDocument resDoc, ref XmlNode dataTypeTemplatesNode, ref List<string> doTypes, ref List<string> daTypes, ref List<string> enumTypes)
        {
            //get nodes from XPath
            XmlNodeList nodes = XMLHandler.GetXPathNodes(adDoc, xPath);
            foreach (XmlNode iDON in nodes)
            {
                if (iDON.Attributes["type"] != null)
                {
                    string typeID = iDON.Attributes["type"].Value;
                    //add templated node
                    xPath = xPathRoot + "/DOType[@id='" + typeID + "']";
                    XmlNodeList subNodes = XMLHandler.GetXPathNodes(adDoc, xPath);
                    foreach (XmlNode iSubNode in subNodes)
                    {
                        if (!doTypes.Contains(typeID))  // Not already added
                        {
                            dataTypeTemplatesNode.AppendChild(resDoc.ImportNode(iSubNode, true));
                        }
                    }
                    // The id is recorded even when no matching DOType exists; a repeated entry in
                    // the list does no harm because the list is only queried with Contains.
                    doTypes.Add(typeID);

                    //recursive call functions
                    xPath = xPathRoot + "/DOType[@id='" + typeID + "']/*";
                    GetDAs(ref adDoc, xPathRoot, ref resDoc, ref dataTypeTemplatesNode, xPath, ref doTypes, ref daTypes, ref enumTypes);
                }
            }
        }

        /// <summary>
        /// Walks the children of one DOType. A child with both bType and type is an attribute whose
        /// EnumType or DAType is copied once per id; a child with only type is a nested data object
        /// whose DOType is copied and walked by calling this method again.
        /// </summary>
        private void GetDAs(ref XmlDocument adDoc, string xPathRoot, ref XmlDocument resDoc, ref XmlNode dataTypeTemplatesNode,
            string xPath, ref List<string> doTypes, ref List<string> daTypes, ref List<string> enumTypes)
        {
            XmlNodeList nodes = XMLHandler.GetXPathNodes(adDoc, xPath);
            foreach (XmlNode iDON in nodes)
            {
                if (iDON.Attributes["bType"] != null && iDON.Attributes["type"] != null)
                {
                    string bType = iDON.Attributes["bType"].Value;
                    string typeID = iDON.Attributes["type"].Value;
                    // The comparison is case-sensitive, so a bType of 'enum' is looked up as a
                    // DAType.
                    if (bType.Equals("Enum", StringComparison.InvariantCulture))
                    {
                        xPath = xPathRoot + "/EnumType[@id='" + typeID + "']";
                    }
                    else
                    {
                        xPath = xPathRoot + "/DAType[@id='" + typeID + "']";
                    }

                    //add templated node
                    XmlNodeList subNodes = XMLHandler.GetXPathNodes(adDoc, xPath);
                    foreach (XmlNode iSubNode in subNodes)
                    {
                        if ((bType.Equals("Enum", StringComparison.InvariantCulture) && !enumTypes.Contains(typeID)) ||
                            (!bType.Equals("Enum", StringComparison.InvariantCulture) && !daTypes.Contains(typeID))) // Not already added
                            dataTypeTemplatesNode.AppendChild(resDoc.ImportNode(iSubNode, true));
                    }
                    // After the copy the id is recorded in the list for its kind; GetBDAs then
                    // runs for either kind, and for an Enum it searches DAType by the same id,
                    // finding members only if a DAType shares that id.
                    if (bType.Equals("Enum", StringComparison.InvariantCulture))
                    {
                        if (!enumTypes.Contains(typeID))
                        {
                            enumTypes.Add(typeID);
                        }
                    }
                    else
                    {
                        if (!daTypes.Contains(typeID))
                        {
                            daTypes.Add(typeID);
                        }
                    }

                    //recursive call functions
                    GetBDAs(ref adDoc, xPathRoot, ref resDoc, ref dataTypeTemplatesNode, typeID, ref daTypes, ref enumTypes);
                }
                else if (iDON.Attributes["type"] != null)
                {
                    string typeID = iDON.Attributes["type"].Value;
                    //add templated node
                    xPath = xPathRoot + "/DOType[@id='" + typeID + "']";
                    XmlNodeList subNodes = XMLHandler.GetXPathNodes(adDoc, xPath);
                    foreach (XmlNode iSubNode in subNodes)
                    {
                        if (!doTypes.Contains(typeID)) // Not already added
                        {
                            dataTypeTemplatesNode.AppendChild(resDoc.ImportNode(iSubNode, true));
                            // Unlike GetDOs, the id is recorded only when a node is actually
                            // copied, so an id with no matching DOType stays off the list.
                            doTypes.Add(typeID);
                        }
                    }

                    //recursive call functions
                    xPath = xPathRoot + "/DOType[@id='" + typeID + "']/*";
                    // This recursion runs whether or not the DOType was copied earlier.
                    GetDAs(ref adDoc, xPathRoot, ref resDoc, ref dataTypeTemplatesNode, xPath, ref doTypes, ref daTypes, ref enumTypes);
                }
            }
        }

        /// <summary>
        /// Walks the members of DAType daTypeId, copying each referenced EnumType or DAType once.
        /// Only newly recorded DATypes are descended into, which ends the recursion when types
        /// refer back: if DAType A has a member of DAType B and B one of A, A is already in daTypes
        /// when B's members are read, so nothing more is visited.
        /// </summary>
        private void GetBDAs(ref XmlDocument adDoc, string xPathRoot, ref XmlDocument resDoc, ref XmlNode dataTypeTemplatesNode, string daTypeId, ref List<string> daTypes, ref List<string> enumTypes)
        {
            //get nodes from XPath
            string xPath = xPathRoot + "/DAType[@id='" + daTypeId + "']/*";
            XmlNodeList nodes = XMLHandler.GetXPathNodes(adDoc, xPath);
            foreach (XmlNode iDON in nodes)
            {
                if (iDON.Attributes["bType"] != null && iDON.Attributes["type"] != null)
                {
                    string bType = iDON.Attributes["bType"].Value;
                    // daTypeId is overwritten with the member's type; the parent id is no longer
                    // needed since nodes was fetched from it before the loop.
                    daTypeId = iDON.Attributes["type"].Value;
                    if (bType.Equals("Enum", StringComparison.InvariantCulture))
                    {
                        xPath = xPathRoot + "/EnumType[@id='" + daTypeId + "']";
                    }
                    else
                    {
                        xPath = xPathRoot + "/DAType[@id='" + daTypeId + "']";
                    }

                    //add templated node
                    XmlNodeList subNodes = XMLHandler.GetXPathNodes(adDoc, xPath);
                    foreach (XmlNode iSubNode in subNodes)
                    {
                        if ((bType.Equals("Enum", StringComparison.InvariantCulture) && !enumTypes.Contains(daTypeId)) ||
                            (!bType.Equals("Enum", StringComparison.InvariantCulture) && !daTypes.Contains(daTypeId))) // Not already added
                            dataTypeTemplatesNode.AppendChild(resDoc.ImportNode(iSubNode, true));
                    }
                    // EnumTypes are recorded but not descended into.
                    if (bType.Equals("Enum", StringComparison.InvariantCulture))
                    {
                        if (!enumTypes.Contains(daTypeId))
                        {
                            enumTypes.Add(daTypeId);
                        }
                    }
                    else
                    {
                        if (!daTypes.Contains(daTypeId))
                        {
                            daTypes.Add(daTypeId);
                            //recursive call function
                            GetBDAs(ref adDoc, xPathRoot, ref resDoc, ref dataTypeTemplatesNode, daTypeId, ref daTypes, ref enumTypes);
                        }
                    }
                }
            }
        }
    }
}
