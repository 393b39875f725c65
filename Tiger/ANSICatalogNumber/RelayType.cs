using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Text;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// This class represents the RelayType-element in the ANSICatalogNumberDefinition.xls-file.
    /// </summary>
    public class RelayType : IPlusCodeItem
    {
        /// <summary>
        /// This is an event that is called when the catalog number of this object
        /// has changed.
        /// </summary>
        public event CatalogNumberChangedHandler CatalogNumberChangedEvent;

        /// <summary>
        /// This is a delegate for this object's CatalogNumberChanged-event.
        /// </summary>
        /// <param name="p_sender">The object raising the event.</param>
        public delegate void CatalogNumberChangedHandler(RelayType p_sender);
        
        /// <summary>
        /// This text is displayed when one tries to enter unexpected element to
        /// definition file.
        /// </summary>
        private const string INVALIDELEMENT                 = "InvalidElement";

        /// <summary>
        /// This text is available none selectable options.
        /// </summary>
        private const string OPTIONDISABLED                 = "OptionDisabled";

        /// <summary>
        /// The name of the relay type.
        /// </summary>
        private string m_sRelayTypeName                     = null;

        /// <summary>
        /// The identity of the relay type.
        /// </summary>
        private string m_sRelayID                           = null;

        /// <summary>
        /// The description of the relay type.
        /// </summary>
        private string m_sRelayDescription                  = null; 
       
        /// <summary>
        /// The list of this relay type`s catalog number options.
        /// </summary>
        private List<CatalogNumberOption> m_optionsList     = new List<CatalogNumberOption>();

        /// <summary>
        /// The flag telling if the relay type is enabled or not.
        /// </summary>
        private bool m_bEnabled                             = true;

        /// <summary>
        /// The background color of the relay type.
        /// </summary>
        private Nullable<Color> m_backgroundColor           = null;

       /// <summary>
       /// The list of relay type fields.
       /// </summary>
        private List<RelayTypeField> m_relayTypeFieldList   = new List<RelayTypeField>();

        /// <summary>
        /// The base plus code name.
        /// </summary>
        private string m_sPlusCodeBaseName                  = string.Empty;

        /// <summary>
        /// The category of this object.
        /// </summary>
        private string m_sCategory                          = null;

        /// <summary>
        /// The family of this object.
        /// </summary>
        private string m_sFamily                            = null;

        /// <summary>
        /// The option of this object.
        /// </summary>
        private string m_sOption                            = null;

        /// <summary>
        /// The revision of this object.
        /// </summary>
        private string m_sRevision                          = null;

        /// <summary>
        /// The list of plus code items.
        /// </summary>
        private List<IPlusCodeItem> m_plusCodeItemList      = new List<IPlusCodeItem>();

        /// <summary>
        /// This message is displayed when an invalid element is parsed from XML.
        /// </summary>
        private string m_sInvalidElementMessage             = "Invalid element";

        /// <summary>
        /// This message is displayed when a catalog number option is not available.
        /// </summary>
        private string m_sOptionDisabledMessage             = "Option not currently available";

        /// <summary>
        /// The list of base functions.
        /// </summary>
        private List<ANSIFunction>  m_baseFunctionList      = new List<ANSIFunction>();

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="p_relayXmlElement">This element represents a RelayType-element in the .xml-file.</param>
        /// <param name="p_ANSIFunctionFactory">By default functions are found under the Document`s Root element.</param>
        /// <param name="p_resourceDictionary">A global dictionary containing texts that may have been localized.</param>
        internal RelayType(XmlElement p_relayXmlElement, ANSIFunctionFactory p_ANSIFunctionFactory, Dictionary<string,object> p_resourceDictionary)
        {
            // Unlike ANSIFunction, failures here are rethrown after clearing state, so a malformed
            // RelayType element aborts whoever is loading it.
            try
            {
                // Reset the option color index
                ColorFactory.GetInstance().ResetColorIndex();

                // Messages must be localized first, because SetName and SetID throw with
                // m_sInvalidElementMessage.
                LocalizeErrorMessages(p_resourceDictionary);
                // The name must come before the description, which falls back to it. It is also
                // required later for the length of the catalog-number prefix.
                SetName(p_relayXmlElement);
                SetID(p_relayXmlElement);
                SetDescription(p_relayXmlElement, p_resourceDictionary);
                SetEnabledFlag(p_relayXmlElement);
                SetBackgroundColor(p_relayXmlElement);
                SetPlusCode(p_relayXmlElement);

                //Create a list of functions that needs to be included to the RelayType generated.
                BuildBaseFunctionList(p_relayXmlElement, p_ANSIFunctionFactory);

                // All options must exist before condition references are resolved, since each
                // option looks up the others in the full list.
                BuildOptionList(p_relayXmlElement, p_resourceDictionary);
                ResolveConditionReferenses();
                // Fields are built last, because RelayTypeFieldFactory receives this partly built
                // object.
                BuildRelayTypeFieldList(p_relayXmlElement, p_resourceDictionary);
            }
            catch
            {
                m_sRelayTypeName = null;
                m_optionsList.Clear();                
                m_relayTypeFieldList.Clear();
                throw;
            }
        }

        private void BuildRelayTypeFieldList(XmlElement p_relayXmlElement, Dictionary<string, object> p_resourceDictionary)
        {           
            XmlNodeList xmlNodeList = p_relayXmlElement.SelectNodes("OrderingCode/Field");
            foreach (XmlElement xmlElement in xmlNodeList)
            {
                if (xmlElement.NodeType == XmlNodeType.Element)
                {
                    // Fields keep document order, and CatalogNumber concatenates their values in
                    // this same order.
                    m_relayTypeFieldList.Add(RelayTypeFieldFactory.Create(this, xmlElement));
                }
            }            
        }

        /// <summary>
        /// This method appends the plus code items from the Plus Code element to the list of plus code items.
        /// </summary>
        /// <param name="p_relayXmlElement"></param>
        private void SetPlusCode(XmlElement p_relayXmlElement)
        {
            PlusCodeBuilder builder = new PlusCodeBuilder(p_relayXmlElement, PlusCodeBuilder.PlusCodeType.Node);
            m_sCategory = builder.Category;
            m_sFamily = builder.Family;
            m_sOption = builder.Option;
            m_sRevision = builder.Revision;

            // The base name stays the empty string unless the PlusCode element supplies a relay
            // type.
            if (builder.RelayType != null)
            {
                m_sPlusCodeBaseName = builder.RelayType;
            }

            m_plusCodeItemList = builder.PlusCodeItems;            
        }

        /// <summary>
        /// This method sets the background color.
        /// </summary>
        /// <param name="p_relayXmlElement">This element is the RelayType element.</param>
        private void SetBackgroundColor(XmlElement p_relayXmlElement)
        {
            ColorFactory colorFactory = ColorFactory.GetInstance();
            if (colorFactory.HasColorAttribute(p_relayXmlElement))
            {
                m_backgroundColor = colorFactory.CreateColorFromXml(p_relayXmlElement);
            }
        }

        /// <summary>
        /// This method sets the Enabled flag. If the attribute is missing
        /// the default value is True.
        /// </summary>
        /// <param name="p_relayXmlElement">This element is the RelayType element.</param>
        private void SetEnabledFlag(XmlElement p_relayXmlElement)
        {
            m_bEnabled = true;
            string sEnabledAttribute = "enabled";
            if (p_relayXmlElement.HasAttribute(sEnabledAttribute))
            {
                // The comparison ignores case, so "true" and "True" enable the type. Any other
                // value, including an empty one, disables it.
                m_bEnabled = (p_relayXmlElement.Attributes[sEnabledAttribute].Value.ToUpper() == "TRUE");
            }
        }

        /// <summary>
        /// This method sets the description. If the Description attribute is missing
        /// the value of the Name attribute is used instead.
        /// </summary>
        /// <param name="p_relayXmlElement">This element is the RelayType element.</param>
        /// <param name="p_resourceDictionary">A global dictionary contains some resources</param>
        private void SetDescription(XmlElement p_relayXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            // Default value
            m_sRelayDescription = m_sRelayTypeName;
            
            // Check if there is an actual value
            string sDescriptionAttribute = "description";
            if (p_relayXmlElement.HasAttribute(sDescriptionAttribute))
            {
                m_sRelayDescription = p_relayXmlElement.Attributes[sDescriptionAttribute].Value;
            }

            // Check if there is a localized string
            string sResIDAttribute = "resID";
            if (p_relayXmlElement.HasAttribute(sResIDAttribute))
            {
                if (p_resourceDictionary != null)
                {
                    if (p_resourceDictionary.ContainsKey(p_relayXmlElement.Attributes[sResIDAttribute].Value))
                    {
                        m_sRelayDescription = p_resourceDictionary[p_relayXmlElement.Attributes[sResIDAttribute].Value].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// This method sets the ID of the relay type. Every RelayType element
        /// is required to have an ID attribute.
        /// </summary>
        /// <param name="p_relayXmlElement">The XmlElement containing the ID attribute.</param>
        private void SetID(XmlElement p_relayXmlElement)
        {
            string sIDAttribute = "id";
            if (p_relayXmlElement.HasAttribute(sIDAttribute))
            {
                m_sRelayID = p_relayXmlElement.Attributes[sIDAttribute].Value;
            }

            // A present but empty id is rejected the same way as a missing one.
            if (string.IsNullOrEmpty(m_sRelayID))
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// This method builds the list of base function objects this
        /// relay type contains.
        /// </summary>
        /// <param name="p_relayXmlElement">The XmlElement containing the functions in an XmlElement called Functions.</param>
        /// <param name="p_ANSIFunctionFactory">The factory for getting the right ANSIFunction objects.</param>
        private void BuildBaseFunctionList(XmlElement p_relayXmlElement, ANSIFunctionFactory p_ANSIFunctionFactory)
        {
            List<XmlElement> elementList = this.GetAllFunctionLists(p_relayXmlElement);
            foreach (XmlElement xmlFunctionsElement in elementList)
            {
                // Go through all function elements that are included to the base (no options selected)  
                foreach (XmlNode xmlNode in xmlFunctionsElement.ChildNodes)
                {
                    if (xmlNode is XmlElement)
                    {
                        XmlElement xmlFunctionElement = xmlNode as XmlElement;

                        string sINCLUDE_ATTRIBUTE = "include";

                        // Add the function only if the node (child of Functions)
                        // is actually a function and includes a relation to a function.
                        if (xmlFunctionElement.Name == "Function" && xmlFunctionElement.HasAttribute(sINCLUDE_ATTRIBUTE))
                        {
                            string sFunctionID = xmlFunctionElement.Attributes[sINCLUDE_ATTRIBUTE].Value;

                            // Get a clone instance of the function and add it to the RelayType's list. This object is required for cataloning.
                            m_baseFunctionList.Add(p_ANSIFunctionFactory.CreateFunction(sFunctionID));
                        }                        
                    }
                }
            }
        }

        private List<XmlElement> GetAllFunctionLists(XmlElement p_relayXmlElement)
        {
            List<XmlElement> retList = new List<XmlElement>();

            if (p_relayXmlElement.HasChildNodes)
            {
                foreach (XmlNode node in p_relayXmlElement.ChildNodes)
                {
                    if (node is XmlElement)
                    {
                        XmlElement functionsElement = node as XmlElement;
                        if (functionsElement.Name == "Functions")
                        {
                            // Empty Functions elements are skipped. Several non-empty Functions
                            // elements are all collected, in document order.
                            if (functionsElement.HasChildNodes)
                            {
                                retList.Add(functionsElement);
                            }
                        }
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// This method`s purpose is to localize the error text displayed in the GUI.
        /// </summary>
        /// <param name="p_resourceDictionary">The Dictionary containing these text resources.</param>
        private void LocalizeErrorMessages(Dictionary<string, object> p_resourceDictionary)
        {
            if (p_resourceDictionary != null)
            {
                if (p_resourceDictionary.ContainsKey(INVALIDELEMENT))
                {
                    m_sInvalidElementMessage = p_resourceDictionary[INVALIDELEMENT].ToString();
                }

                if (p_resourceDictionary.ContainsKey(OPTIONDISABLED))
                {
                    m_sOptionDisabledMessage = p_resourceDictionary[OPTIONDISABLED].ToString();
                }
            }
        }

        /// <summary>
        /// This method sets the relay type names. The XmlElement must contain an attribute called Name.
        /// </summary>
        /// <param name="p_relayXmlElement">The element containing the name attribute.</param>
        private void SetName(XmlElement p_relayXmlElement)
        {
            string sNameAttribute = "name";
            if (p_relayXmlElement.HasAttribute(sNameAttribute))
            {
                m_sRelayTypeName = p_relayXmlElement.Attributes[sNameAttribute].Value;
            }

            if (string.IsNullOrEmpty(m_sRelayTypeName))
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// This method builds the list of options for this relay type.
        /// </summary>
        /// <param name="p_relayXmlElement">The element containing all the options as child elements.</param>
        /// <param name="p_resourceDictionary">The dictionary containing localized text resources.</param>
        private void BuildOptionList(XmlElement p_relayXmlElement, Dictionary<string,object> p_resourceDictionary)
        {
            CatalogNumberOptionFactory factory = CatalogNumberOptionFactory.GetInstance();
            foreach (XmlNode xmlNode in p_relayXmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlOptionElement = xmlNode as XmlElement;
                    if (xmlOptionElement.Name == "Option")
                    {
                        // Options keep document order, which sets both the order of the catalog
                        // number segments and the order of the plus codes.
                        m_optionsList.Add(factory.CreateOption(xmlOptionElement, p_resourceDictionary));
                    }
                }
            }
        }

        private void ResolveConditionReferenses()
        {
            foreach (CatalogNumberOption option in m_optionsList)
            {
                option.ResolveConditionalReferense(m_optionsList);
            }
        }

        /// <summary>
        /// This property returns the collection of RelayTypeField-objects.
        /// </summary>
        /// <value>The collection of RelayTypeField-objects</value>
        public List<RelayTypeField> RelayTypeFields
        {
            get 
            {
                return m_relayTypeFieldList;
            }
        }

        /// <summary>
        /// A property for returning a plus code string containing all items that on their own
        /// or directly belong to this object. The plus codes will appear in the same order
        /// as they were written in the source file.
        /// </summary>
        /// <value>The plus code string</value>
        public string PlusCode
        {
            get
            {
                List<IPlusCodeItem> parentList = new List<IPlusCodeItem>();
                parentList.Add(this);
                List<string> plusCodeList = new List<string>();
                string sPlusCode;
                // The relay type's own items come first, followed by each option's codes in option
                // order.
                foreach (IPlusCodeItem item in m_plusCodeItemList)
                {
                    sPlusCode = PlusCodeBuilder.Build(this, item);
                    if (sPlusCode != null)
                    {
                        plusCodeList.Add(sPlusCode);
                    }
                }

                IPlusCodeSource source;
                foreach (CatalogNumberOption option in m_optionsList)
                {
                    source = option;
                    plusCodeList.AddRange(source.GetPlusCodes(parentList));
                }

                StringBuilder builder = new StringBuilder();
                if (plusCodeList.Count > 0)
                {
                    builder.Append(plusCodeList[0]);
                    for (int i = 1; i < plusCodeList.Count; i++)
                    {
                        // Codes are joined with '+'. For example, ["A", "B", "C"] becomes "A+B+C",
                        // and an empty list gives an empty string.
                        builder.Append("+" + plusCodeList[i]);
                    }
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// A property for returning the background color.
        /// </summary>
        /// <value>The background color.</value>
        public Nullable<Color> BackgroundColor
        {
            get 
            {
                return m_backgroundColor;
            }
        }

        /// <summary>
        /// A property for returning the enabled flag.
        /// </summary>
        /// <value>The enabled flag.</value>
        public bool Enabled
        {
            get 
            {
                return m_bEnabled;
            }
        }

        /// <summary>
        /// A property for returning the housing type.
        /// </summary>
        public string HousingType
        {
            get
            {
                return "REF615";
            }
        }

        /// <summary>
        /// A property for returning the name of the relay type.
        /// </summary>
        /// <value>The name</value>
        public string Name
        {
            get 
            {
                return m_sRelayTypeName;
            }
        }

        /// <summary>
        /// A property for returning the description of the relay type.
        /// </summary>
        /// <value>The description</value>
        public string Description
        {
            get 
            {
                return m_sRelayDescription;
            }
        }

        /// <summary>
        /// A property for returning the ID.
        /// </summary>
        /// <value>The ID</value>
        public string ID
        {
            get
            {
                return m_sRelayID;
            }
        }

        /// <summary>
        /// A property for returning a cloned collection of options owned by the relay type.
        /// </summary>
        /// <value>The cloned collection of options.</value>
        internal List<CatalogNumberOption> Options
        {
            get 
            {
                // A shallow copy. Callers can reorder the list, but they share the option objects.
                return new List<CatalogNumberOption>(m_optionsList);
            }
        }

        /// <summary>
        /// A property for returning the complete list of functions that 
        /// this relay type includes.
        /// </summary>
        /// <value>The complete list of function objects.</value>
        internal List<ANSIFunction> CompleteFunctionList
        {
            get 
            {
                // The list is copied so that appending the selected options' functions never grows
                // the base list.
                List<ANSIFunction> tempList = new List<ANSIFunction>(m_baseFunctionList);

                foreach (CatalogNumberOption option in m_optionsList)
                {
                    if (option.SelectedOptionCode != null)
                    {
                        if (option.SelectedOptionCode.FunctionList != null)
                        {
                            tempList.AddRange(option.SelectedOptionCode.FunctionList);
                        }
                    }
                }

                return tempList;
            }
        }

        /// <summary>
        /// A property for returning the list of logical node names of the complete function list.
        /// </summary>
        /// <value>List of logical node names</value>
        public List<string> CompleteLogicalNodeNameList
        {
            get
            {
                List<string> tempList = new List<string>();
                List<ANSIFunction> completeFunctionList = this.CompleteFunctionList;
                foreach (ANSIFunction functionObject in completeFunctionList)
                {
                    tempList.AddRange(functionObject.LogicalNodeNameList);
                }

                return tempList;
            }
        }

        /// <summary>
        /// A property for returning a catalog number text according to this
        /// relay type`s selected options.
        /// </summary>
        /// <value>The catalog number text</value>
        public string CatalogNumber
        {
            get 
            {
                StringBuilder builder = new StringBuilder();

                foreach (RelayTypeField @field in m_relayTypeFieldList)
                {
                    builder.Append(@field.Value);
                }

                foreach (CatalogNumberOption option in m_optionsList)
                {                    
                    option.AppendSelectedOptionCodeText(builder);                    
                }

                return builder.ToString();
            }
            set 
            {
                // The whole parse runs once per option, passing the pass index i. Each pass starts
                // again from the full value.
                for (int i = 0; i < m_optionsList.Count; i++)
                {                    
                    StringBuilder builder = new StringBuilder(value);                    

                    foreach (RelayTypeField @field in m_relayTypeFieldList)
                    {
                        // Field values are read from the full, unstripped catalog number, so
                        // GetValue is expected to locate its own position in it.
                        @field.SetValue(@field.GetValue(value));
                    }

                    // Strips a prefix as long as the relay type name. The value must therefore
                    // start with at least that many characters, or Remove throws.
                    builder.Remove(0, m_sRelayTypeName.Length);

                    foreach (CatalogNumberOption option in m_optionsList)
                    {
                        option.UpdateForNewCatalogNumber(builder, i);
                    }                    
                }
            }
        }

        /// <summary>
        /// This method validates the catalog number against the basic relay type,
        /// Ie. it checks the catalog number against the possible values of the relay type fields.
        /// </summary>
        /// <param name="p_sCatalogNumber">The catalog number to be validated.</param>
        /// <returns>True, if the catalog number shared the relay type.</returns>
        public bool IsMatchOfBasicRelayType(string p_sCatalogNumber)
        {
            bool result = true;

            foreach (RelayTypeField relayTypeField in m_relayTypeFieldList)
            {
                // The check does not stop at the first failure. Every field is examined, and one
                // mismatch makes the result false.
                if (!(relayTypeField.PossibleValues.Contains(relayTypeField.GetValue(p_sCatalogNumber))))
                {
                    result = false;
                }
            }

            return result;
        }

        internal ValidationState ValidateCatalogNumber(string p_sCatalogNumber, CatalogNumberTextFormatter p_formatter)
        {
            CatalogNumberValidationContext validationContext = new CatalogNumberValidationContext(p_sCatalogNumber, p_formatter, this);
            this.ValidateRelayType(validationContext);
            this.ValidateOptions(validationContext);            
            return validationContext.State;
        }

        /// <summary>
        /// Overridden to return the Description-property of this object.
        /// </summary>
        /// <returns>The Description-property of this object.</returns>
        public override string ToString()
        {
            return this.Description;
        }

        #region "Validation methods"
        
        /// <summary>
        /// This method validates the basic relay type, Ie. it checks the first part of
        /// the catalog number against the relay type fields.
        /// </summary>        
        private void ValidateRelayType(CatalogNumberValidationContext p_validationContext)
        {
            if (this.IsMatchOfBasicRelayType(p_validationContext.CatalogNumber))
            {                
                p_validationContext.State = ValidationState.Valid;
            }
            else
            {
                p_validationContext.State = ValidationState.InvalidCatalogNumber;
            }

            if (p_validationContext.State == ValidationState.Valid)
            {
                // The prefix length comes from the name, not the ID. For example, a name of length
                // 6 consumes the first 6 characters, and a shorter catalog number makes Substring
                // throw.
                string sSubstring = p_validationContext.CatalogNumber.Substring(0, m_sRelayTypeName.Length);
                // Consuming the prefix leaves the working copy starting at the first option
                // segment for ValidateOptions.
                p_validationContext.WorkingCatalogNumber.Remove(0, m_sRelayTypeName.Length);

                if (m_bEnabled)
                {
                    p_validationContext.TextFormatter.AppendText(sSubstring, CatalogNumberTextFormatter.TextAppearanceType.Normal);
                }
                else
                {
                    p_validationContext.TextFormatter.AppendText(sSubstring, CatalogNumberTextFormatter.TextAppearanceType.Error);
                    // A disabled type still renders its prefix, but in error appearance, and it
                    // changes the state so a formatted number can be returned as not available.
                    p_validationContext.State = ValidationState.OptionNotAvailable;
                }
            }
            else
            {
                // On a mismatch, the prefix length comes from the ID rather than the name, so the
                // amount consumed differs from the valid path.
                int length = this.m_sRelayID.Length;
                if (length > 0)
                {
                    length = Math.Min(length, p_validationContext.CatalogNumber.Length);
                    p_validationContext.WorkingCatalogNumber.Remove(0, length);
                    p_validationContext.TextFormatter.AppendText(p_validationContext.CatalogNumber.Substring(0, length), CatalogNumberTextFormatter.TextAppearanceType.Error);
                }
                else
                {
                    // Because SetID rejects empty IDs, this branch is reached only if m_sRelayID
                    // is emptied after construction.
                    string sSubstring = new string(' ', m_sRelayTypeName.Length);
                    p_validationContext.TextFormatter.AppendText(sSubstring, CatalogNumberTextFormatter.TextAppearanceType.Error);
                }
            }
        }

        /// <summary>
        /// This method validates all options of this relay type. 
        /// </summary>
        private void ValidateOptions(CatalogNumberValidationContext p_validationContext)
        {
            foreach (CatalogNumberOption option in m_optionsList)
            {
                option.Validate(p_validationContext);
            }
        }

        /// <summary>
        /// This method calls the CatalogNumberChangedEvent.
        /// </summary>
        protected void InvokeCatalogNumberChangedEvent()
        {
            if (CatalogNumberChangedEvent != null)
            {
                CatalogNumberChangedEvent(this);
            }
        }

        #endregion

        #region IPlusCodeItem members

        string IPlusCodeItem.Category
        {
            get
            {
                // Category and Option are deliberately null at the relay level. Only Family and
                // Revision are passed to plus code building.
                return null;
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
                return null;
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
    }
}
