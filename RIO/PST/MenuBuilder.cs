/*
 * Builds a parameter menu tree from an XML document that describes a function and its function
 * group. GetMenu scans commonSA:Object elements in document order. From a FUNCTION object it takes
 * the function name, a caption and, out of its commonSA:Menu, a functionNode and a menu name. From
 * a FUNCTIONGROUP object whose commonSA:Name equals that function name it takes the group name and
 * caption. It then creates a top ParameterMenu, lets MenuBuilderForSCL add functionNode's
 * descendants recursively, and wraps the result in a group menu when menuNameIsFunctionGroupName
 * is set. Captions are looked up in the ResourceManager by a descId or id attribute and fall back
 * to the attribute text itself.
 */
using System;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using System.Resources;

namespace PST
{
    /// <summary>
    /// Summary description for MenuBuilder.
    /// </summary>
    public class MenuBuilder
    {
        /// <summary>
        /// MenuBuilder has no fields, so an instance holds nothing between GetMenu calls.
        /// </summary>
        public MenuBuilder()
        {
        }
        /// <summary>
        /// GetMenu.
        /// </summary>
        /// <param name="xmlDocument">XmlDocument xmlDocument.</param>
        /// <param name="resourceManager">ResourceManager resourceManager.</param>
        /// <returns></returns>
        public IParameterMenu GetMenu(XmlDocument xmlDocument, ResourceManager resourceManager)
        {
            // Node whose children become the entries of the top menu; it is set by the
            // commonSA:Menu matching below.
            XmlNode functionNode = null;
            // Top menu name used when no menu entry matches.
            string iedMenuname = "unknown";
            // Function name from commonSA:Name, upper-cased; every later comparison with it
            // ignores case.
            string iedOldName = "";
            string iedNewName = "";
            string iedOldCaption = "";
            string iedNewCaption = "";
            // Stops FUNCTION processing once the matched entry came from a commonSA:Menu whose id
            // equals the function name.
            bool iedMenufound = false;
            // Stops FUNCTIONGROUP processing once a group node has been taken.
            bool iedNamefound = false;
            // Set when a match made with a matching id came from one of the two cases where the
            // commonSA:Menu element itself became functionNode. The top menu is then wrapped in
            // the group menu.
            bool menuNameIsFunctionGroupName = false;

            // A null document gives null rather than an empty menu.
            if (xmlDocument == null)
            {
                return null;
            }

            ///Looping thru all the commonSA:Object node.
            foreach (XmlNode xmlNode in xmlDocument.GetElementsByTagName("commonSA:Object"))
            {
                // Checked before each object, so the scan ends at the first object reached after
                // both parts were found.
                if (iedMenufound && iedNamefound)
                {
                    break;
                }
                // Every commonSA:Object must carry a type attribute; the read is unguarded, so a
                // missing one throws out of GetMenu. Until iedMenufound is set, each FUNCTION
                // object is read again and overwrites the name and the matched node.
                if (!iedMenufound && string.Compare(xmlNode.Attributes["type"].Value, "FUNCTION", System.StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    ///Looping thru child nodes of commonSA:Object.
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        if (childNode.NodeType != XmlNodeType.Comment)
                        {
                            if (childNode.Name.Equals("commonSA:Name"))
                            {
                                try
                                {
                                    // Upper-casing with the invariant culture gives the same
                                    // result under any machine locale.
                                    iedOldName = childNode.InnerText.ToUpperInvariant();

                                }
                                catch
                                {
                                }
                            }

                            // The top menu's caption comes from the function's commonSA:Node:
                            // descId first, then id.
                            if (childNode.Name.Equals("commonSA:Node"))
                            {
                                try
                                {
                                    if (childNode.Attributes["descId"] != null)
                                    {
                                        if (resourceManager != null && resourceManager.GetString(childNode.Attributes["descId"].Value) != null)
                                        {
                                            iedOldCaption = resourceManager.GetString(childNode.Attributes["descId"].Value);
                                        }
                                        else
                                        {
                                            iedOldCaption = childNode.Attributes["descId"].Value;
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                try
                                {
                                    // Fills the caption only while it is still empty, so a caption
                                    // from descId is never replaced by the id.
                                    if (iedOldCaption == null || iedOldCaption == "")
                                    {
                                        if (resourceManager != null && resourceManager.GetString(childNode.Attributes["id"].Value) != null)
                                        {
                                            iedOldCaption = resourceManager.GetString(childNode.Attributes["id"].Value);
                                        }
                                        else
                                        {
                                            iedOldCaption = childNode.Attributes["id"].Value;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                            // Looks for the menu entry that belongs to the function.
                            if (childNode.Name.Equals("commonSA:Menu"))
                            {
                                // Every branch below ends in break, so only the first non-comment
                                // child of commonSA:Menu is examined. It must carry a name
                                // attribute, or the unguarded read throws.
                                foreach (XmlNode xnode in childNode.ChildNodes)
                                {
                                    if (xnode.NodeType != XmlNodeType.Comment)
                                    {
                                        #region Matching the node beloging to commonSA:Menu, its name and the childNode name.
                                        // First case: the first entry is itself named after the
                                        // function and becomes functionNode, so its children
                                        // become the top menu's entries.
                                        if (String.Compare(xnode.Attributes["name"].Value, iedOldName, true) == 0)
                                        {
                                            functionNode = xnode;
                                            if (resourceManager != null && resourceManager.GetString(xnode.Attributes["id"].Value) != null)
                                            {
                                                iedMenuname = resourceManager.GetString(xnode.Attributes["id"].Value);
                                            }
                                            else
                                            {
                                                iedMenuname = xnode.Attributes["id"].Value;
                                            }

                                            // Either way the scan of this menu ends. The match
                                            // counts as final only when the commonSA:Menu id
                                            // equals the function name; otherwise later FUNCTION
                                            // objects may still replace it.
                                            if (String.Compare(iedOldName, childNode.Attributes["id"].Value, true) != 0)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                iedMenufound = true;
                                                break;
                                            }
                                        }
                                        #endregion
                                        // Second case: the entry has children, so its first
                                        // non-comment child is tested by name, as in the first
                                        // case.
                                        if (xnode.HasChildNodes)
                                        {
                                            XmlNode xnode2 = GetFirstNonCommentChildNode(xnode);

                                            if (xnode2 != null && xnode2.Attributes != null && xnode2.Attributes["name"] != null && String.Compare(xnode2.Attributes["name"].Value, iedOldName, true) == 0)
                                            {
                                                functionNode = xnode2;
                                                if (resourceManager != null && resourceManager.GetString(xnode2.Attributes["id"].Value) != null)
                                                {
                                                    iedMenuname = resourceManager.GetString(xnode2.Attributes["id"].Value);
                                                }
                                                else
                                                {
                                                    iedMenuname = xnode2.Attributes["id"].Value;
                                                }

                                                if (String.Compare(iedOldName, childNode.Attributes["id"].Value, true) != 0)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    iedMenufound = true;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // Third case: that child has children of its own. In
                                                // both branches below,
                                                // GetFirstNonCommentChildNode(childNode) returns
                                                // this same first entry, so the entry becomes
                                                // functionNode. Example: for Menu > A > B > C with
                                                // no name matching, A becomes functionNode and B is
                                                // its first item.
                                                if (xnode2 != null && xnode2.HasChildNodes)
                                                {
                                                    xnode2 = GetFirstNonCommentChildNode(xnode2);

                                                    if (xnode2.HasChildNodes)
                                                    {
                                                        functionNode = GetFirstNonCommentChildNode(childNode);
                                                        if (resourceManager != null && resourceManager.GetString(functionNode.Attributes["id"].Value) != null)
                                                        {
                                                            iedMenuname = resourceManager.GetString(functionNode.Attributes["id"].Value);
                                                        }
                                                        else
                                                        {
                                                            iedMenuname = functionNode.Attributes["id"].Value;
                                                        }

                                                        if (String.Compare(iedOldName, childNode.Attributes["id"].Value, true) != 0)
                                                        {
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            iedMenufound = true;
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        functionNode = GetFirstNonCommentChildNode(childNode);
                                                        if (resourceManager != null && resourceManager.GetString(functionNode.Attributes["id"].Value) != null)
                                                        {
                                                            iedMenuname = resourceManager.GetString(functionNode.Attributes["id"].Value);
                                                        }
                                                        else
                                                        {
                                                            iedMenuname = functionNode.Attributes["id"].Value;
                                                        }

                                                        if (String.Compare(iedOldName, childNode.Attributes["id"].Value, true) != 0)
                                                        {
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            iedMenufound = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Fourth case: the entry's first child is a leaf not
                                                    // named after the function, or the entry holds only
                                                    // comments. The commonSA:Menu element itself then
                                                    // becomes functionNode, and all of its entries form
                                                    // the menu.
                                                    functionNode = childNode;
                                                    if (resourceManager != null && resourceManager.GetString(functionNode.Attributes["id"].Value) != null)
                                                    {
                                                        iedMenuname = resourceManager.GetString(functionNode.Attributes["id"].Value);
                                                    }
                                                    else
                                                    {
                                                        iedMenuname = functionNode.Attributes["id"].Value;
                                                    }

                                                    if (String.Compare(iedOldName, childNode.Attributes["id"].Value, true) != 0)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        iedMenufound = true;
                                                        // A matching id here also asks for the group
                                                        // wrapper.
                                                        menuNameIsFunctionGroupName = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Fifth case: the first entry has no children, so
                                            // again the commonSA:Menu element itself becomes
                                            // functionNode. The name is looked up in the resources
                                            // by the id of the FUNCTION object's first non-comment
                                            // child, then falls back to the menu's id, then to its
                                            // name attribute.
                                            functionNode = childNode;
                                            if (resourceManager != null && GetFirstNonCommentChildNode(xmlNode).Attributes["id"] != null && resourceManager.GetString(GetFirstNonCommentChildNode(xmlNode).Attributes["id"].Value) != null)
                                            {
                                                iedMenuname = resourceManager.GetString(GetFirstNonCommentChildNode(xmlNode).Attributes["id"].Value);
                                            }
                                            else if (functionNode.Attributes["id"] != null)
                                                iedMenuname = functionNode.Attributes["id"].Value;
                                            else
                                                iedMenuname = functionNode.Attributes["name"].Value;

                                            if (String.Compare(iedOldName, childNode.Attributes["id"].Value, true) != 0)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                iedMenufound = true;
                                                menuNameIsFunctionGroupName = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The group is found by comparing its commonSA:Name with the function name read so
                // far, so it depends on a FUNCTION object having been read earlier in the
                // document.
                if (!iedNamefound && String.Compare(xmlNode.Attributes["type"].Value, "FUNCTIONGROUP", System.StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    ///Looping thru child nodes of commonSA:Object.
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        if (childNode.NodeType != XmlNodeType.Comment && childNode.Name.Equals("commonSA:Name"))
                        {
                            try
                            {
                                if (String.Compare(childNode.InnerText, iedOldName, true) == 0)
                                {
                                    // Takes the first commonSA:Node among the Name's siblings. Its
                                    // name attribute becomes the group name, and its caption comes
                                    // from descId, then from id.
                                    foreach (XmlNode xnode in childNode.ParentNode.ChildNodes)
                                    {
                                        if (xnode.Name.Equals("commonSA:Node"))
                                        {
                                            // A missing name attribute throws here; the outer
                                            // catch then skips the group without setting
                                            // iedNamefound.
                                            iedNewName = xnode.Attributes["name"].Value;
                                            try
                                            {
                                                if (xnode.Attributes["descId"] != null)
                                                {
                                                    if (resourceManager != null && resourceManager.GetString(xnode.Attributes["descId"].Value) != null)
                                                    {
                                                        iedNewCaption = resourceManager.GetString(xnode.Attributes["descId"].Value);
                                                    }
                                                    else
                                                    {
                                                        iedNewCaption = xnode.Attributes["descId"].Value;
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            try
                                            {
                                                if (iedNewCaption == null || iedNewCaption == "")
                                                {
                                                    if (resourceManager != null && resourceManager.GetString(xnode.Attributes["id"].Value) != null)
                                                    {
                                                        iedNewCaption = resourceManager.GetString(xnode.Attributes["id"].Value);
                                                    }
                                                    else
                                                    {
                                                        iedNewCaption = xnode.Attributes["id"].Value;
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            // The break ends only the scan of siblings. The loop
                                            // still visits the remaining children of this object,
                                            // and another matching commonSA:Name would overwrite
                                            // the group values.
                                            iedNamefound = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

            }

            IParameterMenu topMenu, icon;
            {
                // If no menu was matched, the top menu is named "unknown". Without a functionNode
                // the top menu is returned with no entries.
                topMenu = new ParameterMenu(iedMenuname);
                ((ParameterMenu)topMenu).Caption = iedOldCaption;
                if (functionNode != null)
                    MenuBuilderForSCL(functionNode, topMenu, resourceManager); //a recusive call to a function to add all the submenus to the topmenu.
                functionNode = null;
                {
                    if (menuNameIsFunctionGroupName)
                    {
                        // If no FUNCTIONGROUP matched, the wrapper's name and caption keep their
                        // initial values.
                        icon = new ParameterMenu(iedNewName);
                        ((ParameterMenu)icon).Caption = iedNewCaption;
                        ((ParameterMenu)icon).addMenu(topMenu);

                        return icon;
                        ///You have to return a function group name as the topmenu to display in the grid, because of grid's limitation. 
                    }
                    else
                    {
                        return topMenu;
                        ///Do not return any function group name as the topmenu to display in the grid. You need to return the topmenu which do not attached to any iconname.
                    }
                }
            }
        }

        /// <summary>
        ///Recursive build list by XmlNode.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="menu"></param>
        /// <param name="resourceManager"></param>
        private void MenuBuilderForSCL(XmlNode n, IParameterMenu menu, ResourceManager resourceManager)
        {
            // Adds one ParameterMenu per non-comment child of n, in document order, and attaches
            // each to menu before recursing into it, so the tree mirrors the XML.
            foreach (XmlNode node in n.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Comment)
                {
                    // menuType "menu_item_nolink" gives a separator entry, "menu_header" gives a
                    // header, and any other menuType gives a link. Without menuType, a node with
                    // no link attribute becomes a separator.
                    bool addSeparator = false;
                    bool isHeader = false;
                    bool isLink = true;//all the nodes are parameter links unless specified otherwise.
                    // A node with no attributes, such as text, throws inside this try and keeps
                    // the link defaults; the name read below then throws out of the method.
                    try
                    {
                        if (node.Attributes["menuType"] != null)
                        {
                            if (node.Attributes["menuType"].Value.Equals("menu_item_nolink"))
                            {
                                isHeader = false;
                                addSeparator = true;
                                isLink = false;
                            }
                            else if (node.Attributes["menuType"].Value.Equals("menu_header"))
                            {
                                isHeader = true;
                                addSeparator = false;
                                isLink = false;
                            }
                        }
                        else 
                        {
                            //No attribute "menuType"
                            if (node.Attributes["link"] == null)
                            {
                                isHeader = false;
                                addSeparator = true;
                                isLink = false;
                            }
                        }
                    }
                    catch
                    {
                    }

                    IParameterMenu iedMenu = null;
                    // The name attribute is required. The caption comes from the resources by id,
                    // or else from the id text.
                    iedMenu = new ParameterMenu(node.Attributes["name"].Value);
                    if (resourceManager != null && resourceManager.GetString(node.Attributes["id"].Value) != null)
                    {
                        ((ParameterMenu)iedMenu).Caption = resourceManager.GetString(node.Attributes["id"].Value);
                    }
                    else
                    {
                        ((ParameterMenu)iedMenu).Caption = node.Attributes["id"].Value;
                    }
                    // Falls back to the name if the caption ended up null.
                    if (((ParameterMenu)iedMenu).Caption == null)
                    {
                        ((ParameterMenu)iedMenu).Caption = node.Attributes["name"].Value;
                    }
                    ((ParameterMenu)iedMenu).Parent = menu;
                    // Separators and headers carry no linked parameter.
                    if (addSeparator || isHeader)
                    {
                        ((ParameterMenu)iedMenu).LinkedParameter = null;
                    }
                    // A link entry needs a link attribute, so an entry with an unknown menuType
                    // and no link throws here.
                    if (isLink)
                    {
                        ((ParameterMenu)iedMenu).LinkedParameter = node.Attributes["link"].Value;
                    }
                    ((ParameterMenu)menu).addMenu(iedMenu);

                    // Depth-first: a node's children are added under its own entry before its next
                    // sibling is handled.
                    if (node.HasChildNodes)
                    {
                        MenuBuilderForSCL(node, iedMenu, resourceManager);
                    }
                }
            }
        }

        /// <summary>
        /// Extracting the first childnode in a given node.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private XmlNode GetFirstNonCommentChildNode(XmlNode node)
        {
            // Returns the first child that is not a comment, which may be a text node. Returns
            // null when there is no child or only comments.
            foreach (XmlNode childNode in node)
            {
                if (childNode.NodeType != XmlNodeType.Comment)
                {
                    return childNode;
                }
            }
            return null;
        }
    }

}
