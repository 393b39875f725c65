/*
 * Represents one choice within a catalog number option, built from its XML element. The
 * constructor reads localized messages first, then the name, id, description, background color,
 * plus code identity, functions and enabled flag. If any step throws, the name, id, description
 * and functions are cleared and the exception is rethrown. Codes compare and print by their
 * description. GetPlusCodes returns this code's own plus code first, then codes for its plus code
 * items, then those of each function, building children under a parent list that includes this
 * code.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    internal class CatalogNumberOptionCode : IComparable, IPlusCodeSource, IPlusCodeItem
    {
        private string m_sName = null;
        private string m_sDescription = null;
        private string m_sID = null;
        /// <summary>
        /// Stays true unless the element's enabled attribute holds something other than true.
        /// </summary>
        private bool m_bEnabled = true;
        private List<ANSIFunction> m_functionList = new List<ANSIFunction>();
        private Color? m_backgroundColor = null;
        private string m_sCategory = null;
        private string m_sFamily = null;
        private string m_sOption = null;
        private string m_sRevision = null;
        private List<IPlusCodeItem> m_plusCodeItemList = null;

        #region Variables for local used text
        private const string INVALIDELEMENT = "InvalidElement";
        private string m_sInvalidElementMessage = "Invalid element";
        private const string INVALIDCOMPARISON = "InvalidComparison";
        private string m_sInvalidComparisonMessage = "Incompatible objects for comparision";
        #endregion

        public CatalogNumberOptionCode(XmlElement p_optionXmlElement, Dictionary<string,object> p_resourceDictionary)
        {
            try
            {
                // Messages are localized before the Set steps so that validation errors from
                // SetName, SetID and SetDescription carry the localized text. SetName must run
                // before SetDescription, which falls back to the name.
                LocalizeResources(p_resourceDictionary);
                SetName(p_optionXmlElement);
                SetID(p_optionXmlElement);
                SetDescription(p_optionXmlElement,p_resourceDictionary);
                SetBackgroundColor(p_optionXmlElement);
                SetPlusCode(p_optionXmlElement);
                PopulateFunctionList(p_optionXmlElement);
                SetEnabledStatus(p_optionXmlElement);
            }
            catch
            {
                this.m_sDescription = null;
                this.m_sName = null;
                this.m_sID = null;
                this.m_functionList.Clear();
                // The bare throw rethrows the original exception with its stack trace, so
                // construction fails and the caller never receives the object.
                throw;
            }
        }

        #region PlusCode Handling
        private void SetPlusCode(XmlElement p_optionXmlElement)
        {
            PlusCodeBuilder plusCodeBuilder = new PlusCodeBuilder(p_optionXmlElement, PlusCodeBuilder.PlusCodeType.Node);
            this.m_sCategory = plusCodeBuilder.Category;
            this.m_sFamily = plusCodeBuilder.Family;
            this.m_sOption = plusCodeBuilder.Option;
            this.m_sRevision = plusCodeBuilder.Revision;
            this.m_plusCodeItemList = plusCodeBuilder.PlusCodeItems;
        }
        #endregion

        private void SetBackgroundColor(XmlElement p_optionXmlElement)
        {
            ColorFactory colorFactory = ColorFactory.GetInstance();
            // Without a color attribute the field stays null, so BackgroundColor returns null for
            // this code.
            if (colorFactory.HasColorAttribute(p_optionXmlElement))
            {
                this.m_backgroundColor = colorFactory.CreateColorFromXml(p_optionXmlElement);
            }
        }

        private void SetEnabledStatus(XmlElement p_optionXmlElement)
        {
            this.m_bEnabled = true; //Default is always enabled
            string enabledAttribute = "enabled";
            if (p_optionXmlElement.HasAttribute(enabledAttribute))
            {
                // The comparison ignores case, so "True" or "TRUE" enables the code; any other
                // value, such as "yes" or "1", disables it.
                m_bEnabled = (p_optionXmlElement.Attributes[enabledAttribute].Value.ToUpper() == "TRUE");
            }
        }

        private void PopulateFunctionList(XmlElement p_optionXmlElement)
        {
            if (p_optionXmlElement.HasChildNodes)
            {
                // Only direct child elements named Function that carry an include attribute create
                // functions, added in document order; other children are ignored.
                foreach (XmlNode childNode in p_optionXmlElement.ChildNodes)
                {
                    if (childNode is XmlElement && childNode.Name == "Function")
                    {
                        XmlElement functionElement = childNode as XmlElement;
                        string includeAttribute = "include";
                        if (functionElement.Name == "Function" && functionElement.HasAttribute(includeAttribute))
                        {
                            string functionName = functionElement.Attributes[includeAttribute].Value;
                            m_functionList.Add(CatalogNumberOptionFactory.FunctionFactory.CreateFunction(functionName));
                        }
                    }
                }
            }
        }

        private void LocalizeResources(Dictionary<string, object> p_resourceDictionary)
        {
            if (p_resourceDictionary != null)
            {
                if (p_resourceDictionary.ContainsKey(CatalogNumberOptionCode.INVALIDELEMENT))
                {
                    this.m_sInvalidElementMessage = p_resourceDictionary[CatalogNumberOptionCode.INVALIDELEMENT].ToString();
                }
                if (p_resourceDictionary.ContainsKey(CatalogNumberOptionCode.INVALIDCOMPARISON))
                {
                    this.m_sInvalidComparisonMessage = p_resourceDictionary[CatalogNumberOptionCode.INVALIDCOMPARISON].ToString();
                }
            }
        }

        private void SetName(XmlElement p_optionXmlElement)
        {
            string nameAttribute = "name";
            if (p_optionXmlElement.HasAttribute(nameAttribute))
            {
                m_sName = p_optionXmlElement.Attributes[nameAttribute].Value;
            }
            // Throws when the attribute is missing or empty, so every constructed code has a
            // non-empty name.
            if (string.IsNullOrEmpty(m_sName))
            {
                throw new ApplicationException(this.m_sInvalidElementMessage);
            }
        }

        private void SetID(XmlElement p_optionXmlElement)
        {
            string idAttribute = "id";
            if (p_optionXmlElement.HasAttribute(idAttribute))
            {
                m_sID = p_optionXmlElement.Attributes[idAttribute].Value;
            }
            // Same rule as for the name: a missing or empty id fails construction.
            if (string.IsNullOrEmpty(m_sID))
            {
                throw new ApplicationException(this.m_sInvalidElementMessage);
            }
        }

        private void SetDescription(XmlElement p_optionXmlElement, Dictionary<string,object> p_resourceDictionary)
        {
            // Description precedence, from lowest to highest, is the name, then the description
            // attribute, then the resource entry keyed by resID. For example, name "A",
            // description "Alpha" and resID "R1" mapped to "Alfa" give "Alfa"; if R1 is absent
            // from the dictionary, the description stays "Alpha".
            m_sDescription = this.m_sName;
            string descriptionAttribute = "description";
            if (p_optionXmlElement.HasAttribute(descriptionAttribute))
            {
                m_sDescription= p_optionXmlElement.Attributes[descriptionAttribute].Value;
            }
            string resIDAttribute = "resID";
            if (p_resourceDictionary != null)
            {
                if (p_optionXmlElement.HasAttribute(resIDAttribute))
                {
                    if (p_resourceDictionary.ContainsKey(p_optionXmlElement.Attributes[resIDAttribute].Value)) 
                    {
                        m_sDescription = p_resourceDictionary[p_optionXmlElement.Attributes[resIDAttribute].Value].ToString();
                    }
                }
            }
            // An empty description attribute with no matching resID leaves the text empty and
            // fails construction, even though the name is set.
            if (string.IsNullOrEmpty(m_sDescription))
            {
                throw new ApplicationException(this.m_sInvalidElementMessage);
            }
        }

        public Color? BackgroundColor
        {
            get
            {
                return this.m_backgroundColor;
            }
        }

        public string Name
        {
            get
            {
                return this.m_sName;
            }
        }
        public string ID
        {
            get
            {
                return this.m_sID;
            }
        }

        public string Description
        {
            get
            {
                return this.m_sDescription;
            }
        }

        public List<ANSIFunction> FunctionList
        {
            get
            {
                // Returns a new list on each call, so callers can add or remove entries without
                // touching this code's list; the function objects themselves are shared.
                return new List<ANSIFunction>(m_functionList);
            }
        }
        #region IComparable Members

        public bool Enabled
        {
            get { return this.m_bEnabled; }
        }

        /// <summary>
        /// Both branches compare descriptions with string.CompareTo, which is culture-sensitive.
        /// Null or any other type throws InvalidOperationException carrying the localized message.
        /// </summary>
        public int CompareTo(object p_object)
        {
            if (p_object is string)
            {
                return this.ToString().CompareTo((string)p_object);
            }
            else if (p_object is CatalogNumberOptionCode)
            {
                return this.ToString().CompareTo((p_object.ToString()));
            }
            else
                throw new InvalidOperationException(this.m_sInvalidComparisonMessage);

        }
        #endregion

        public override string ToString()
        {
            return this.m_sDescription;
        }
        #region IPlusCodeItem members
        string IPlusCodeItem.Category
        {
            get { return this.m_sCategory; }
        }

        string IPlusCodeItem.Family
        {
            get { return this.m_sFamily; }
        }

        string IPlusCodeItem.Option
        {
            get { return this.m_sOption; }
        }

        string IPlusCodeItem.Revision
        {
            get { return this.m_sRevision; }
        }
        #endregion
        #region IPlusCodeSource Members

        List<string> IPlusCodeSource.GetPlusCodes(List<IPlusCodeItem> p_parentList)
        {
            List<IPlusCodeItem> parentList = new List<IPlusCodeItem>(p_parentList);
            parentList.Add(this);
            List<string> returnList = new List<string>();
            // parentList contains this code, so item and function codes are built beneath it,
            // while the copy leaves the caller's list unchanged.
            foreach (PlusCodeItem plusCodeItem in this.m_plusCodeItemList)
            {
                string plusCode = PlusCodeBuilder.Build(parentList, plusCodeItem);
                if (plusCode != null)
                    returnList.Add(plusCode);
            }
            // Each function returns its own codes for the same parent list, appended after the
            // item codes.
            foreach (ANSIFunction function in this.m_functionList)
            {
                IPlusCodeSource source = function;
                returnList.AddRange(source.GetPlusCodes(parentList));
            }
            // Built last but inserted at index 0, so this code's own plus code leads the result.
            // It is built against the caller's list, which excludes this code, and a null result
            // adds nothing.
            string codePlusCode = PlusCodeBuilder.Build(p_parentList, this);
            if (codePlusCode != null)
                returnList.Insert(0,codePlusCode);
            return returnList;
        }
        #endregion
    }
}
