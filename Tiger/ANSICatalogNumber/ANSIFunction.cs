using System.Collections.Generic;
using System.Xml;
namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// This class represents the Function element
    /// in ANSICatalogNumberDefinition.xls.
    /// </summary>
    class ANSIFunction : IPlusCodeSource, IPlusCodeItem
    {
        /// <summary>
        /// The identity of the function.
        /// </summary>
        private string m_sID;

        /// <summary>
        /// The name of the function.
        /// </summary>
        private string m_sName;

        /// <summary>
        /// The description of the function.
        /// </summary>
        private string m_sDescription;

        /// <summary>
        /// This list containts the logical node names associated
        /// with this function.
        /// </summary>
        private List<string> m_logicalNodeNameList = new List<string>();

        /// <summary>
        /// This list contains the compatible files that can
        /// include this function.
        /// </summary>
        private List<string> m_fileNameList = new List<string>();

        /// <summary>
        /// This flag tells if this function is being used.
        /// </summary>
        private bool m_bUsed = true;

        /// <summary>
        /// The category of the function.
        /// </summary>
        private string m_sCategory = null;

        /// <summary>
        /// The family of the function.
        /// </summary>
        private string m_sFamily = null;

        /// <summary>
        /// The option of the function.
        /// </summary>
        private string m_sOption = null;

        /// <summary>
        /// The revision of the function.
        /// </summary>
        private string m_sRevision = null;

        /// <summary>
        /// The list of plus code items. This list contains both nodes and leaves.
        /// </summary>
        private List<IPlusCodeItem> m_plusCodeItemList = new List<IPlusCodeItem>();

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="p_resourceDictionary">Contains localized text strings.</param>
        /// <param name="p_functionXmlElement">This element represents the function.</param>
        public ANSIFunction(XmlElement p_functionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            // If any step throws, the function stays registered but with null ID, name and
            // description and no logical nodes, so a malformed Function element never aborts
            // loading the whole catalog.
            try
            {
                // The ID is read first and without a presence check, so a missing "id" attribute
                // throws here and leaves the object in the reset state described above.
                SetID(p_functionXmlElement);
                SetName(p_functionXmlElement);
                // The name must be set before the description, because the description falls back
                // to the name when no description attribute exists.
                SetDesciption(p_functionXmlElement, p_resourceDictionary);
                // The plus code must be built before the logical node list, because
                // BuildLogicalNodeList appends leaf items to the list assigned here and would
                // otherwise have them overwritten.
                SetPlusCode(p_functionXmlElement);
                SetFileNames(p_functionXmlElement);
                BuildLogicalNodeList(p_functionXmlElement);
            }
            catch
            {
                m_sID = null;
                m_sName = null;
                m_sDescription = null;
                m_logicalNodeNameList.Clear();
            }
        }

        /// <summary>
        /// This function builds a function's list of compatible files that
        /// include the function. If the function is found in all files,
        /// the "File" element is null, and the list of file names remains empty.
        /// When the list is empty, the function is compatible with all files.
        /// </summary>
        private void SetFileNames(XmlElement p_functionXmlElement)
        {
            // Each File element adds one entry. No File elements leave the list empty, which
            // IsFoundInFile treats as compatible with every file.
            XmlNodeList xmlNodeList = p_functionXmlElement.SelectNodes("File");

            string sFileName;
            foreach (XmlElement xmlElem in xmlNodeList)
            {
                sFileName = xmlElem.InnerText;
                // An empty File element marks the function as unused. The loop still continues,
                // and the list is discarded after it.
                if (string.IsNullOrEmpty(sFileName))
                {
                    m_bUsed = false;
                }

                // "ALL FILES" is not stored, so a function listed only with that value ends up
                // with an empty list and is treated as present in every file.
                if (sFileName != "ALL FILES")
                {
                    // Names are stored upper-cased, and IsFoundInFile compares them exactly, so
                    // callers must pass upper-case file names to get a match.
                    m_fileNameList.Add(sFileName.ToUpper());
                }
            }                     

            if (!m_bUsed)
            {
                // A null list (as opposed to an empty one) is what makes IsFoundInFile return
                // false for every file.
                m_fileNameList = null;
            }
        }
        
        /// <summary>
        /// This method appends the node items from the Plus Code element to the list of plus code items.
        /// </summary>
        /// <param name="p_functionXmlElement"></param>
        private void SetPlusCode(XmlElement p_functionXmlElement)
        {
            PlusCodeBuilder builder = new PlusCodeBuilder(p_functionXmlElement, PlusCodeBuilder.PlusCodeType.Node);
            m_sCategory = builder.Category;
            m_sFamily = builder.Family;
            m_sOption = builder.Option;
            m_sRevision = builder.Revision;
            // The builder's list replaces the field. BuildLogicalNodeList later adds to this same
            // list, so the builder's collection receives the leaf items too.
            m_plusCodeItemList = builder.PlusCodeItems;
        }

        /// <summary>
        /// This method builds the list of logical node names. When a SW function includes hardware
        /// dependent on a certain IED, LN elements are added under the Function element.
        /// </summary>
        private void BuildLogicalNodeList(XmlElement p_functionXmlElement)
        {
            // Check if there is a hardware module specific to the IED
            if (p_functionXmlElement.HasChildNodes)
            {
                foreach (XmlNode node in p_functionXmlElement.ChildNodes)
                {
                    // Only direct LN children are considered; LN elements nested deeper are
                    // ignored.
                    if ((node is XmlElement) && (node.Name == "LN"))
                    {
                        XmlElement moduleElement = node as XmlElement;
                        string sTypeAttribute = "Type";
                        // An LN element without a Type attribute contributes neither a logical
                        // node name nor plus code leaves.
                        if (moduleElement.HasAttribute(sTypeAttribute))
                        {
                            m_logicalNodeNameList.Add(moduleElement.Attributes[sTypeAttribute].Value);
                        
                            // Append the plus code items from the LN element
                            PlusCodeBuilder builder = new PlusCodeBuilder(moduleElement, PlusCodeBuilder.PlusCodeType.Leaf);
                            // Leaves are appended after the nodes from SetPlusCode, so the plus
                            // code list always holds the function's own nodes first, followed by
                            // the leaves of each LN element in document order.
                            m_plusCodeItemList.AddRange(builder.PlusCodeItems);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method sets the ID of the function. An exception is thrown
        /// if the ID is missing.
        /// </summary>
        /// <param name="p_functionXmlElement">This element contained the ID.</param>
        private void SetID(XmlElement p_functionXmlElement)
        {
            // Throws if the attribute is missing, which triggers the reset in the constructor's
            // catch block.
            m_sID = p_functionXmlElement.Attributes["id"].Value;                  
        }

        /// <summary>
        /// This method sets the name of the function.
        /// </summary>
        /// <param name="p_functionXmlElement">This element contains the name.</param>
        private void SetName(XmlElement p_functionXmlElement)
        {
            string sNameAttribute = "name";
            if (p_functionXmlElement.HasAttribute(sNameAttribute))
            {
                m_sName = p_functionXmlElement.Attributes[sNameAttribute].Value;
            }                  
        }

        /// <summary>
        /// This method sets the description of the function. If the description
        /// is missing the name is used instead.
        /// </summary>
        /// <param name="p_functionXmlElement">This element contains the description.</param>
        private void SetDesciption(XmlElement p_functionXmlElement, Dictionary<string,object> p_resourceDictionary)
        {            
            // The name may still be null here, so a function with neither a name nor a description
            // has a null description.
            m_sDescription = m_sName;

            string sDescriptionAttribute = "description";
            if (p_functionXmlElement.HasAttribute(sDescriptionAttribute))
            {
                m_sDescription = p_functionXmlElement.Attributes[sDescriptionAttribute].Value;
            }

            // Check if there is a localized string
            string sResIDAttribute = "resID";
            if (p_functionXmlElement.HasAttribute(sResIDAttribute))
            {
                if (p_resourceDictionary != null)
                {
                    // A resID that is not in the dictionary silently keeps the description or name
                    // fallback instead of failing.
                    if (p_resourceDictionary.ContainsKey(p_functionXmlElement.Attributes[sResIDAttribute].Value))
                    {
                        m_sDescription = p_resourceDictionary[p_functionXmlElement.Attributes[sResIDAttribute].Value].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// This property returns the list of logical node names.
        /// </summary>
        /// <value>The list of logical node names.</value>
        public List<string> LogicalNodeNameList
        {
            get 
            {
                return m_logicalNodeNameList;
            }
        }

        /// <summary>
        /// This method returns a copy of the function
        /// object.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public ANSIFunction Clone()
        {
            // MemberwiseClone copies the field references, so until CopyTo runs, the clone shares
            // every list with the original.
            ANSIFunction clone = (ANSIFunction)this.MemberwiseClone();
            // CopyTo replaces the lists on this instance, not on the clone. The clone keeps the
            // original list objects, while this object receives fresh copies. The plus code item
            // list is never renewed and stays shared.
            this.CopyTo(clone);
            return clone;
        }

        /// <summary>
        /// The identity of the function.
        /// </summary>
        /// <value>The identity of the function</value>
        public string ID
        {
            get 
            {
                return m_sID;
            }
        }
        
        /// <summary>
        /// The description of the function.
        /// </summary>
        /// <value>The description of the function.</value>
        public string Description
        {
            get
            {
                return m_sDescription;
            }
        }

        /// <summary>
        /// The name of the function.
        /// </summary>
        /// <value>The name of the function</value>
        public string Name
        {
           get
            {
                return m_sName;
            }
        }

        /// <summary>
        /// A property for checking if the function is used or not.
        /// </summary>
        /// <value>True, if the function is being used.</value>
        public bool Used
        {
            get
            {
                return m_bUsed;
            }
        }

        /// <summary>
        /// A property for retrieving the collection of file names of the compatible files containing the function type.
        /// </summary>
        /// <value>The collection of file names</value>
        public List<string> FileNames
        {
            get 
            {
                return m_fileNameList;
            }
        }

        /// <summary>
        /// This method checks if the function is compatible with the given file type.
        /// </summary>
        /// <param name="p_sFileName">The file type.</param>
        /// <returns>True, if the function compatible with the given file type.</returns>
        public bool IsFoundInFile(string p_sFileName)
        {
            // Three outcomes. A null list (the function is unused) never matches. An empty list
            // (all files) always matches. Otherwise the name must be contained exactly, case
            // included.
            bool bIsFoundInFile = false;
            if (m_fileNameList != null)
            {
                if (m_fileNameList.Count > 0)
                {
                    bIsFoundInFile = m_fileNameList.Contains(p_sFileName);
                }
                else
                {
                    bIsFoundInFile = true;
                }
            }            
            return bIsFoundInFile;
        }

        /// <summary>
        /// This method renews the lists so that the object and its clone do not share them.
        /// </summary>
        /// <param name="p_ANSIFunctionClone">The clone.</param>
        protected virtual void CopyTo(ANSIFunction p_ANSIFunctionClone)
        {
            if (m_logicalNodeNameList != null)
            {
                m_logicalNodeNameList = new List<string>(m_logicalNodeNameList);
            }

            if (m_fileNameList != null)
            {
                m_fileNameList = new List<string>(m_fileNameList);
            }            
        }

        #region IPlusCodeItem members

        string IPlusCodeItem.Category
        {
            get
            {
                return m_sCategory;
            }
        }

        string IPlusCodeItem.Family
        {
            get
            {
                return m_sFamily;
            }
        }

        string IPlusCodeItem.Option
        {
            get
            {
                return m_sOption;
            }
        }

        string IPlusCodeItem.Revision
        {
            get
            {
                return m_sRevision;
            }
        }
        #endregion

        /*
         * 
         * IPlusCodeSource implementation
         * 
         */
        /// <summary>
        /// <see cref="IPlusCodeSource.GetPlusCodes"/>.
        /// </summary>
        /// <param name="p_parentList"><see cref="IPlusCodeSource.GetPlusCodes"/>.</param>
        /// <returns><see cref="IPlusCodeSource.GetPlusCodes"/>.</returns>
        List<string> IPlusCodeSource.GetPlusCodes(List<IPlusCodeItem> p_parentList)
        {
            // The list is copied so that adding this function does not alter the caller's parent
            // chain.
            List<IPlusCodeItem> tempList = new List<IPlusCodeItem>(p_parentList);
            tempList.Add(this);
            // First build this function's own plus code
            List<string> resultList = PlusCodeBuilder.BuildMultiple(tempList, m_plusCodeItemList);
            // Then the parent items
            string parentPlusCode = PlusCodeBuilder.Build(p_parentList, this);
            if (parentPlusCode != null)
            {
                // The parent code is placed first, so the result order is the parent code, then
                // this function's own codes.
                resultList.Insert(0, parentPlusCode);
            }
            return resultList;
        }
    }
}
