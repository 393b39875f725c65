/*
 * Builds a catalog-number option from an "Option" XML element whose OptionCode children reduce to
 * one kept code. That code is always the selection, and the option reports itself as not editable.
 * The constructor reads the id, the name, the description (which a resource dictionary can
 * replace), the background color and the kept code, in a fixed order. It throws
 * ApplicationException with a localizable message when a required piece is missing. After that,
 * the parsing and validation methods each consume up to the code's length from the front of a
 * shared working catalog number, so successive options read consecutive segments. They record the
 * error text that GetErrorText returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    internal class CatalogNumberOptionFixed : CatalogNumberOption
    {
        /// <summary>
        /// The one code kept from the element's OptionCode children. It is non-null after a
        /// successful constructor, because SetOption throws otherwise, and every parsing and
        /// validation method dereferences it.
        /// </summary>
        private CatalogNumberOptionCode m_onlyCatalogNumberOptionCode = null;
        private string m_sID = null;
        private string m_sName = null;
        private string m_sDescription = null;
        /// <summary>
        /// Empty until a validation method records a message; a successful match and
        /// SetSelectedOptionCode clear it again.
        /// </summary>
        private string m_sErrorText = string.Empty;
        /// <summary>
        /// Message for every ApplicationException thrown during construction; LocalizeResources
        /// replaces it when the dictionary has an "InvalidElement" entry.
        /// </summary>
        private string m_sInvalidElementMessage = "Invalid element";

        public CatalogNumberOptionFixed(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
            : base(p_optionXmlElement, p_resourceDictionary)
        {
            Debug.Assert(p_optionXmlElement.Name == "Option", "Invalid element");
            Debug.Assert(p_optionXmlElement.HasChildNodes, "Invalid element");

            // LocalizeResources runs first so that later throws carry the localized message.
            // SetName must come before SetDescription because the description starts out as the
            // name.
            try
            {
                LocalizeResources(p_resourceDictionary);
                SetID(p_optionXmlElement);
                SetName(p_optionXmlElement);
                SetDescription(p_optionXmlElement, p_resourceDictionary);
                SetColor(p_optionXmlElement);
                SetOption(p_optionXmlElement, p_resourceDictionary);
            }
            catch
            {
                // The fields are cleared, then the original exception is rethrown unchanged.
                m_onlyCatalogNumberOptionCode = null;
                m_sID = null;
                m_sName = null;
                m_sDescription = null;

                throw;
            }
        }

        /// <summary>
        /// Color is taken from the XML only when the factory's mode is not Automatic and the
        /// element has a color attribute; otherwise BackgroundColor keeps whatever value the base
        /// class gave it.
        /// </summary>
        private void SetColor(XmlElement p_optionXmlElement)
        {
            ColorFactory colorFactory = ColorFactory.GetInstance();

            if (colorFactory.OptioinColorMode != ColorFactory.OptionColorModes.Automatic)
            {
                if (colorFactory.HasColorAttribute(p_optionXmlElement))
                {
                    this.BackgroundColor = colorFactory.CreateColorFromXml(p_optionXmlElement);
                }
            }
        }

        private void LocalizeResources(Dictionary<string, object> p_resourceDictionary)
        {
            const string invalidElementID = "InvalidElement";

            // A null dictionary or a missing key leaves the default message in place.
            if (p_resourceDictionary != null)
            {
                if (p_resourceDictionary.ContainsKey(invalidElementID))
                {
                    m_sInvalidElementMessage = p_resourceDictionary[invalidElementID].ToString();
                }
            }
        }

        /// <summary>
        /// Precedence from lowest to highest: the name already read, then the description attribute
        /// (or the name attribute if there is none), then the dictionary entry keyed by the resID
        /// attribute's value. For example, description="Blue" with resID="R1", where R1 maps to
        /// "Bleu", ends as "Bleu". A resID with no matching key leaves the attribute value.
        /// </summary>
        private void SetDescription(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            m_sDescription = m_sName;

            const string descriptionAttribute = "description";
            if (p_optionXmlElement.HasAttribute(descriptionAttribute))
            {
                m_sDescription = p_optionXmlElement.Attributes[descriptionAttribute].Value;
            }
            else
            {
                const string nameAttribute = "name";
                if (p_optionXmlElement.HasAttribute(nameAttribute))
                {
                    m_sDescription = p_optionXmlElement.Attributes[nameAttribute].Value;
                }
            }

            const string resourceIDAttribute = "resID";
            if (p_resourceDictionary != null)
            {
                if (p_optionXmlElement.HasAttribute(resourceIDAttribute))
                {
                    if (p_resourceDictionary.ContainsKey(p_optionXmlElement.Attributes[resourceIDAttribute].Value))
                    {
                        m_sDescription = p_resourceDictionary[p_optionXmlElement.Attributes[resourceIDAttribute].Value].ToString();
                    }
                }
            }

            // With a name already set, this throws only when a description attribute is present
            // but empty and no resource replaces it.
            if (string.IsNullOrEmpty(m_sDescription))
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// An absent id attribute and an empty one both throw.
        /// </summary>
        private void SetID(XmlElement p_optionXmlElement)
        {
            const string idAttribute = "id";
            if (p_optionXmlElement.HasAttribute(idAttribute))
            {
                m_sID = p_optionXmlElement.Attributes[idAttribute].Value;
            }

            if (string.IsNullOrEmpty(m_sID))
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// The description attribute is used only when the name attribute is absent; a name
        /// attribute that is present but empty still throws instead of falling back.
        /// </summary>
        private void SetName(XmlElement p_optionXmlElement)
        {
            const string nameAttribute = "name";
            if (p_optionXmlElement.HasAttribute(nameAttribute))
            {
                m_sName = p_optionXmlElement.Attributes[nameAttribute].Value;
            }
            else
            {
                const string descriptionAttribute = "description";
                if (p_optionXmlElement.HasAttribute(descriptionAttribute))
                {
                    m_sName = p_optionXmlElement.Attributes[descriptionAttribute].Value;
                }
            }

            if (string.IsNullOrEmpty(m_sName))
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// Among OptionCode children the last enabled code wins, and a disabled code is kept only
        /// while nothing has been kept yet. For example, the children disabled A, enabled B,
        /// enabled C keep C; if all are disabled, the first is kept. Other child elements and
        /// non-element nodes are skipped.
        /// </summary>
        private void SetOption(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            foreach (XmlNode xmlNode in p_optionXmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlAttribute = xmlNode as XmlElement;
                    if (xmlAttribute.Name == "OptionCode")
                    {
                        CatalogNumberOptionCode catalogNumberOptionCode = new CatalogNumberOptionCode(xmlAttribute, p_resourceDictionary);
                        if (catalogNumberOptionCode.Enabled)
                        {
                            m_onlyCatalogNumberOptionCode = catalogNumberOptionCode;
                        }
                        else
                        {
                            if (m_onlyCatalogNumberOptionCode == null)
                            {
                                m_onlyCatalogNumberOptionCode = catalogNumberOptionCode;
                            }
                        }
                    }
                }
            }

            // With no OptionCode child at all the field stays null and construction fails.
            if (m_onlyCatalogNumberOptionCode == null)
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// Both flags are ignored: the single code is returned even when it is disabled.
        /// </summary>
        public override List<CatalogNumberOptionCode> GetCatalogOptionCodes(bool p_bIncludeDisabled, bool p_bIncludeAlternateOptions)
        {
	        List<CatalogNumberOptionCode> returnList = new List<CatalogNumberOptionCode>();
	        returnList.Add(m_onlyCatalogNumberOptionCode);

	        return returnList;
        }

        /// <summary>
        /// Yields zero or one entries; after a successful constructor the code is present.
        /// </summary>
        protected override List<CatalogNumberOptionCode> GetOptionCodes()
        {
            List<CatalogNumberOptionCode> optionCodes = new List<CatalogNumberOptionCode>();
            if (m_onlyCatalogNumberOptionCode != null)
            {
                optionCodes.Add(m_onlyCatalogNumberOptionCode);
            }

            return optionCodes;
        }

        protected override CatalogNumberOptionCode GetSelectedOptionCode()
        {
            return m_onlyCatalogNumberOptionCode;
        }

        /// <summary>
        /// The argument is not stored because the selection is fixed; setting only clears the error
        /// text.
        /// </summary>
        protected override void SetSelectedOptionCode(CatalogNumberOptionCode p_code)
        {
            m_sErrorText = string.Empty;
        }

        protected override int GetMaxCountOfOptionCodes()
        {
            return 1;
        }

        protected override string GetID()
        {
            return m_sID;
        }

        protected override string GetName()
        {
            return m_sName;
        }

        protected override string GetDescription()
        {
            return m_sDescription;
        }

        protected override bool GetCanEdit()
        {
            return false;
        }

        protected override string GetErrorText()
        {
            return m_sErrorText;
        }

        /// <summary>
        /// The prefix is not compared with the code. Any input at least as long as the code's name
        /// loses that many characters, and the selection is set. Shorter input is left untouched,
        /// with the selection unchanged.
        /// </summary>
        protected override void SetOptionBasedOnCatalogNumber(StringBuilder p_catalogNumber, int p_pass)
        {
            if (p_catalogNumber.ToString().Length >= m_onlyCatalogNumberOptionCode.Name.Length)
            {
                p_catalogNumber.Remove(0, m_onlyCatalogNumberOptionCode.Name.Length);
                this.SelectedOptionCode = m_onlyCatalogNumberOptionCode;
            }
        }

        /// <summary>
        /// Works through the shared context: it sets State, appends the consumed text to the
        /// formatter and removes that text so the next option sees the rest. The comparison here is
        /// case-sensitive, unlike the StringBuilder overload.
        /// </summary>
        public override void Validate(CatalogNumberValidationContext p_validationContext)
        {
            string workingSelection = p_validationContext.WorkingCatalogNumber.ToString();
            if (workingSelection.Length > 0)
            {
                if (workingSelection.StartsWith(m_onlyCatalogNumberOptionCode.Name))
                {
                    p_validationContext.State = ValidationState.Valid;
                    m_sErrorText = string.Empty;
                    // Substring needs at least as many characters as the code; a shorter non-empty
                    // input that does not match reaches the error branch, which takes only what remains.
                    p_validationContext.TextFormatter.AppendText(workingSelection.Substring(0, m_onlyCatalogNumberOptionCode.Name.Length), 
                                                                 CatalogNumberTextFormatter.TextAppearanceType.Normal);
                }
                else
                {
                    p_validationContext.State = ValidationState.Error;
                    m_sErrorText = InvalidOptionMessage;
                    p_validationContext.TextFormatter.AppendText(workingSelection.Substring(0, Math.Min(workingSelection.Length, m_onlyCatalogNumberOptionCode.Name.Length)), 
                                                                 CatalogNumberTextFormatter.TextAppearanceType.Error);
                }
                // Up to code-length characters are consumed on both match and mismatch, so the next
                // option starts at the same position either way.
                p_validationContext.WorkingCatalogNumber.Remove(0, Math.Min(p_validationContext.WorkingCatalogNumber.Length, m_onlyCatalogNumberOptionCode.Name.Length));
            }
            else
            {
                // Empty input appends a "?" placeholder marked as an error and consumes nothing.
                p_validationContext.TextFormatter.AppendText("?", CatalogNumberTextFormatter.TextAppearanceType.Error);
                m_sErrorText = InvalidOptionMessage;

                p_validationContext.State = ValidationState.Error;
            }
        }

        /// <summary>
        /// Returns and removes the leading characters, one per character of the code's name,
        /// whether or not they equal the code. For code "X2" and input "Q7AB" it returns "Q7" and
        /// leaves "AB". When fewer characters remain, it returns an empty string and removes
        /// nothing.
        /// </summary>
        public override string GetSelectionFromCatalogNumber(StringBuilder p_workingCatalogNumber)
        {
            string option = string.Empty;

            if (m_onlyCatalogNumberOptionCode.Name.Length <= p_workingCatalogNumber.Length)
            {
                option = p_workingCatalogNumber.ToString().Substring(0, m_onlyCatalogNumberOptionCode.Name.Length);
                p_workingCatalogNumber.Remove(0, m_onlyCatalogNumberOptionCode.Name.Length);
            }

            return option;
        }

        public override ValidationState Validate(StringBuilder p_catalogNumber, CatalogNumberTextFormatter p_formatter)
        {
            // Matching uses an upper-cased copy, so input "x2ab" matches a code named "X2". The
            // prefix is removed from the caller's builder in its original case, while the
            // formatter receives the upper-cased text.
            string workingCatalogNumber = p_catalogNumber.ToString().ToUpper();

            ValidationState returnState = ValidationState.Valid;
            if (workingCatalogNumber.Length > 0)
            {
                if (workingCatalogNumber.StartsWith(m_onlyCatalogNumberOptionCode.Name))
                {
                    returnState = ValidationState.Valid;
                    m_sErrorText = string.Empty;
                }
                else
                {
                    returnState = ValidationState.Error;
                    m_sErrorText = InvalidOptionMessage;
                }

                // Consumes the code length even on mismatch, keeping later options aligned;
                // if fewer characters remained, only those are consumed and shown.
                p_catalogNumber.Remove(0, Math.Min(p_catalogNumber.Length, m_onlyCatalogNumberOptionCode.Name.Length));
                p_formatter.AppendText(workingCatalogNumber.Substring(0, Math.Min(workingCatalogNumber.Length, m_onlyCatalogNumberOptionCode.Name.Length)),
                                       returnState == ValidationState.Valid ?
                                           CatalogNumberTextFormatter.TextAppearanceType.Normal :
                                           CatalogNumberTextFormatter.TextAppearanceType.Error);
            }
            else
            {
                // Empty input yields Error with a "?" placeholder and leaves the builder
                // unchanged.
                p_formatter.AppendText("?", CatalogNumberTextFormatter.TextAppearanceType.Error);
                m_sErrorText = InvalidOptionMessage;
                returnState = ValidationState.Error;
            }

            return returnState;
        }
    }
}
