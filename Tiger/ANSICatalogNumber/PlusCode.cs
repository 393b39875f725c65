/*
 * Reads the PlusCode child elements of an XML element and sorts them into two kinds of data: one
 * merged "source" set of category, family, option and revision values kept on the builder, and a
 * list of per-element item sets. The constructor first handles elements whose role is marked by a
 * type or relay_type attribute, and only then applies the Root, Node or Leaf rule to the unmarked
 * rest, because the Node rule depends on whether a source was already found. The static Build
 * methods then combine a child item with one parent or a list of parents and concatenate the four
 * values into a single code string.
 */
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    internal class PlusCodeBuilder
    {
        /// <summary>
        /// Shared provider whose four values are all null; as a parent in Build it fills no gaps,
        /// and as a child it always yields a null code.
        /// </summary>
        private static EmptyPlusCodeProvider m_emptyProvider;
        private static List<IPlusCodeItem> m_emptyProviderList;

        /// <summary>
        /// Builds the one-element list once, so EmptyList can hand out copies of it.
        /// </summary>
        static PlusCodeBuilder()
        {
            m_emptyProvider = new EmptyPlusCodeProvider();
            m_emptyProviderList = new List<IPlusCodeItem>();
            m_emptyProviderList.Add(m_emptyProvider);
        }

        private class EmptyPlusCodeProvider : IPlusCodeItem
        {
            string IPlusCodeItem.Category { get { return null; } }
            string IPlusCodeItem.Family { get { return null; } }
            string IPlusCodeItem.Option { get { return null; } }
            string IPlusCodeItem.Revision { get {return null;}}
        }

        public enum PlusCodeType
        {
            Root, Node, Leaf
        }

        /// <summary>
        /// Merges several providers field by field: for each field the first non-null value passed
        /// to Add is kept, and later calls only fill fields that are still null.
        /// </summary>
        private class CompositePlusCodeProvider : IPlusCodeItem
        {
            public void Add(IPlusCodeItem p_provider)
            {
                if (m_sCategory == null)
                    m_sCategory = p_provider.Category;
                if (m_sFamily == null)
                    m_sFamily = p_provider.Family;
                if (m_sOption == null)
                    m_sOption = p_provider.Option;
                if (m_sRevision == null)
                    m_sRevision = p_provider.Revision;
            }

            string IPlusCodeItem.Category { get { return m_sCategory; } }
            string IPlusCodeItem.Family { get { return m_sFamily; } }
            string IPlusCodeItem.Option { get { return m_sOption; } }
            string IPlusCodeItem.Revision { get { return m_sRevision; } }

            private string m_sCategory = null;
            private string m_sFamily = null;
            private string m_sOption = null;
            private string m_sRevision = null;
        }

        // User defined attribute names for a plus code item are category, family, option and revision
        private string m_sRelayType = null;
        /// <summary>
        /// Source values are overwritten by each SetPlusCodeSource call whose element has that
        /// attribute, so a later source element overrides an earlier one only for the attributes it
        /// carries.
        /// </summary>
        private string m_sCategory = null;
        private string m_sFamily = null;
        private string m_sOption = null;
        private string m_sRevision = null;
        /// <summary>
        /// Set during the explicit pass in SetExplicitTypesAndReturnImplicitTypes and read by the
        /// Node rule, so that pass must run before any implicit rule.
        /// </summary>
        private bool m_bHasSource = false;
        private List<IPlusCodeItem> m_plusCodeList = new List<IPlusCodeItem>();

        /// <summary>
        /// An element with no child nodes leaves every value null and the item list empty; the type
        /// argument only decides how elements without an explicit role are treated.
        /// </summary>
        public PlusCodeBuilder(XmlElement p_xmlElement, PlusCodeType p_eType)
        {
            if (p_xmlElement.HasChildNodes)
            {
                List<XmlElement> implicitList = SetExplicitTypesAndReturnImplicitTypes(p_xmlElement);

                switch (p_eType)
                {
                    case PlusCodeType.Root:
                        SetRootImplicitPlusCodeList(implicitList);
                        break;
                    case PlusCodeType.Node:
                        SetNodeImplicitPlusCodeList(implicitList);
                        break;
                    case PlusCodeType.Leaf:
                        SetLeafImplicitPlusCodeList(implicitList);
                        break;
                    default:
                        Debug.Fail("Unrecognized PlusCodeType");
                        break;
                }
            }
        }

        /// <summary>
        /// Leaf rule: every unmarked element becomes a separate item.
        /// </summary>
        private void SetLeafImplicitPlusCodeList(List<XmlElement> p_implicitList)
        {
            foreach (XmlElement xmlElement in p_implicitList)
            {
                SetPlusCodeItem(xmlElement);
            }
        }

        /// <summary>
        /// Node rule: unmarked elements become items, except when no source was found and there is
        /// exactly one of them, in which case it is used as the source; with no source and no
        /// unmarked elements nothing is added.
        /// </summary>
        private void SetNodeImplicitPlusCodeList(List<XmlElement> p_implicitList)
        {
            if (m_bHasSource)
            {
                //node has source
                foreach (XmlElement xmlElement in p_implicitList)
                {
                    SetPlusCodeItem(xmlElement);
                }
            }
            else
            {
                //node has no source
                if (p_implicitList.Count > 1)
                {
                    //node has no source and more than one implicit item
                    foreach (XmlElement xmlElement in p_implicitList)
                    {
                        SetPlusCodeItem(xmlElement);
                    }
                }
                else if (p_implicitList.Count == 1)
                {
                    //node has no source and only one implicit item
                    SetPlusCodeSource(p_implicitList[0]);
                }
            }
        }

        /// <summary>
        /// Root rule: every unmarked element is merged into the source values in document order, so
        /// for example family "A" then family "B" leaves the family as "B".
        /// </summary>
        private void SetRootImplicitPlusCodeList(List<XmlElement> p_implicitList)
        {
            foreach (XmlElement xmlElement in p_implicitList)
            {
                SetPlusCodeSource(xmlElement);
            }
        } 

        /// <summary>
        /// Scans only direct children and skips text nodes and elements not named PlusCode.
        /// type="item" adds an item and type="source" merges into the source; any other type value
        /// counts as unmarked. Without a type attribute, relay_type makes the element a source and
        /// records its value, with the last such element winning; relay_type is not read when a
        /// type attribute is present.
        /// </summary>
        private List<XmlElement> SetExplicitTypesAndReturnImplicitTypes(XmlElement p_xmlElement)
        {
            List<XmlElement> implicitList = new List<XmlElement>();
            foreach (XmlNode xmlNode in p_xmlElement.ChildNodes)
            {
                if (xmlNode.Name == "PlusCode" && xmlNode is XmlElement)
                {
                    XmlElement xmlChildElement = xmlNode as XmlElement;
                    if (xmlChildElement.HasAttribute("type"))
                    {
                        if (xmlChildElement.Attributes["type"].Value == "item")
                        {
                            SetPlusCodeItem(xmlChildElement);
                        }
                        else if (xmlChildElement.Attributes["type"].Value == "source")
                        {
                            SetPlusCodeSource(xmlChildElement);
                            m_bHasSource = true;
                        }
                        else
                            implicitList.Add(xmlChildElement);
                    }
                    else
                    {
                        if (xmlChildElement.HasAttribute("relay_type"))
                        {
                            m_sRelayType = xmlChildElement.Attributes["relay_type"].Value;
                            SetPlusCodeSource(xmlChildElement);
                            m_bHasSource = true;
                        }
                        else
                        {
                            implicitList.Add(xmlChildElement);
                        }
                    }
                }
            }
            return implicitList;
        }

        private void SetPlusCodeItem(XmlElement p_plusCodeElement)
        {
            m_plusCodeList.Add(new PlusCodeItem(p_plusCodeElement));
        }

        /// <summary>
        /// Attributes missing from the element keep their earlier value, which is what lets several
        /// source elements merge.
        /// </summary>
        private void SetPlusCodeSource(XmlElement p_plusCodeXmlElement)
        {
            const string CATEGORY_STR = "category";
            if (p_plusCodeXmlElement.HasAttribute(CATEGORY_STR))
            {
                m_sCategory = p_plusCodeXmlElement.Attributes[CATEGORY_STR].Value;
            }
            const string FAMILY_STR = "family";
            if (p_plusCodeXmlElement.HasAttribute(FAMILY_STR))
            {
                m_sFamily = p_plusCodeXmlElement.Attributes[FAMILY_STR].Value;
            }
            const string OPTION_STR = "option";
            if (p_plusCodeXmlElement.HasAttribute(OPTION_STR))
            {
                m_sOption = p_plusCodeXmlElement.Attributes[OPTION_STR].Value;
            }
            const string REVISION_STR = "revision";
            if (p_plusCodeXmlElement.HasAttribute(REVISION_STR))
            {
                m_sRevision = p_plusCodeXmlElement.Attributes[REVISION_STR].Value;
            }
        }

        public string Category { get { return m_sCategory; } }
        public string Family { get { return m_sFamily; } }
        public string Option { get { return m_sOption; } }
        public string Revision { get { return m_sRevision; } }
        public string RelayType { get { return m_sRelayType; } }

        /// <summary>
        /// Returns the builder's own list rather than a copy, so changes made by the caller show up
        /// here.
        /// </summary>
        public List<IPlusCodeItem> PlusCodeItems
        {
            get { return m_plusCodeList; }
        }

        public static IPlusCodeItem Empty { get { return m_emptyProvider; } }
        /// <summary>
        /// Each call returns a new list holding the shared empty provider, so a caller may change
        /// it without affecting other callers.
        /// </summary>
        public static List<IPlusCodeItem> EmptyList { get { return new List<IPlusCodeItem>(m_emptyProviderList); } }

        /// <summary>
        /// The child's values take precedence, and the parent fills gaps only when the child has at
        /// least one non-null value. For example, a child with category "A" and a parent with
        /// "X","Y","Z","W" gives "AYZW", while an all-null child gives null even when the parent is
        /// complete. The result is null whenever any of the four values is still missing, and the
        /// parts are joined with no separator.
        /// </summary>
        public static string Build(IPlusCodeItem p_parent, IPlusCodeItem p_child)
        {
            string sCategory = p_child.Category;
            string sFamily = p_child.Family;
            string sOption = p_child.Option;
            string sRevision = p_child.Revision;

            if ((sCategory != null) || (sFamily != null) || (sOption != null) || (sRevision != null))
            {
                if (sCategory == null)
                    sCategory = p_parent.Category;
                if (sFamily == null)
                    sFamily = p_parent.Family;
                if (sOption == null)
                    sOption = p_parent.Option;
                if (sRevision == null)
                    sRevision = p_parent.Revision;
            }

            string sPlusCode = null;
            if (sCategory != null && sFamily != null && sOption != null && sRevision != null)
            {
                sPlusCode = sCategory + sFamily + sOption + sRevision;
            }

            return sPlusCode;
        }

        /// <summary>
        /// Parents are added from the last index down, so for each field the last list entry that
        /// has a value wins. For example, with parents [family "F0", family "F1"], index 1 is added
        /// first and the family becomes "F1".
        /// </summary>
        public static string Build(List<IPlusCodeItem> p_parentList, IPlusCodeItem p_child)
        {
            CompositePlusCodeProvider provider = new CompositePlusCodeProvider();
            for (int i = p_parentList.Count - 1; i >= 0; i--)
            {
                provider.Add(p_parentList[i]);
            }

            return Build(provider, p_child);
        }
        
        /// <summary>
        /// Children whose code comes out null are dropped, so the result keeps the children's order
        /// but can be shorter than the child list.
        /// </summary>
        public static List<string> BuildMultiple(IPlusCodeItem p_parent, List<IPlusCodeItem> p_childList)
        {
            List<string> pluscodeList = new List<string>();
            foreach (IPlusCodeItem child in p_childList)
            {
                string result = Build(p_parent, child);
                if (result != null)
                {
                    pluscodeList.Add(result);
                }
            }

            return pluscodeList;
        }

        /// <summary>
        /// Same filtering as the single-parent overload, with each child resolved against the
        /// merged parent list.
        /// </summary>
        public static List<string> BuildMultiple(List<IPlusCodeItem> p_parentList, List<IPlusCodeItem> p_childList)
        {
            List<string> pluscodeList = new List<string>();
            foreach (IPlusCodeItem child in p_childList)
            {
                string result = Build(p_parentList, child);
                if (result != null)
                {
                    pluscodeList.Add(result);
                }
            }

            return pluscodeList;
        }
    }

    /// <summary>
    /// Holds the four values read from one PlusCode element; attributes the element lacks stay
    /// null.
    /// </summary>
    internal class PlusCodeItem : IPlusCodeItem
    {
        private string m_sCategory = null;
        private string m_sFamily = null;
        private string m_sOption = null;
        private string m_sRevision = null;
        
        public PlusCodeItem(XmlElement p_plusCodeXmlElement)
        {
            SetPlusCode(p_plusCodeXmlElement);
        }

        private void SetPlusCode(XmlElement p_plusCodeXmlElement)
        {
            // An element marked type="source" gives an item with all four values null, which Build
            // always turns into a null code.
            bool bExecute = true;
            if (p_plusCodeXmlElement.HasAttribute("type") && p_plusCodeXmlElement.Attributes["type"].Value == "source")
            {
                bExecute = false;
            }

            if (bExecute)
            {
                const string CATEGORY_STR = "category";
                if (p_plusCodeXmlElement.HasAttribute(CATEGORY_STR))
                {
                    m_sCategory = p_plusCodeXmlElement.Attributes[CATEGORY_STR].Value;
                }
                const string FAMILY_STR = "family";
                if (p_plusCodeXmlElement.HasAttribute(FAMILY_STR))
                {
                    m_sFamily = p_plusCodeXmlElement.Attributes[FAMILY_STR].Value;
                }
                const string OPTION_STR = "option";
                if (p_plusCodeXmlElement.HasAttribute(OPTION_STR))
                {
                    m_sOption = p_plusCodeXmlElement.Attributes[OPTION_STR].Value;
                }
                const string REVISION_STR = "revision";
                if (p_plusCodeXmlElement.HasAttribute(REVISION_STR))
                {
                    m_sRevision = p_plusCodeXmlElement.Attributes[REVISION_STR].Value;
                }
            }
        }

        string IPlusCodeItem.Category { get { return m_sCategory; } }
        string IPlusCodeItem.Family { get { return m_sFamily; } }
        string IPlusCodeItem.Option { get { return m_sOption; } }
        string IPlusCodeItem.Revision { get { return m_sRevision; } }
    }
}
