/*
 * Builds an editable catalog-number option from an "Option" XML element whose OptionCode children
 * must all have names of one length, so the option occupies a fixed-width segment of the catalog
 * number. The constructor reads the id, name, description, color and code list in order, and
 * throws with a localizable message when a required piece is missing.
 * SetOptionBasedOnCatalogNumber, GetSelectionFromCatalogNumber and both Validate overloads compare
 * the front of a shared working catalog number with the codes in list order, then remove what they
 * read so the next option sees the following characters. The Validate overloads treat an enabled
 * match as Valid, a disabled match as OptionNotAvailable and no match as Error, and keep matching
 * text for GetErrorText.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    internal class CatalogNumberOptionSimple : CatalogNumberOption
    {
        /// <summary>
        /// Attribute names and the resource key read by the constructor helpers.
        /// </summary>
        const string IDATTRIBUTE = "id";
        const string INVALIDELEMENTID = "InvalidElement";
        const string DESCRIPTIONATTRIBUTE = "description";
        const string RESOURCEIDATTRIBUTE = "resID";
        const string NAMEATTRIBUTE = "name";

        /// <summary>
        /// Null until SetSelectedOptionCode or SetOptionBasedOnCatalogNumber assigns it;
        /// construction chooses no default.
        /// </summary>
        private CatalogNumberOptionCode m_selectedOption;
        private List<CatalogNumberOptionCode> m_lsOptions = new List<CatalogNumberOptionCode>();
        private string m_sID = null;
        private string m_sName = null;
        private string m_sDescription = null;
        private string m_sErrorText = string.Empty;
        /// <summary>
        /// Holds -1 until the first OptionCode is read. After that, every code's name must have
        /// this length, and Validate, GetSelectionFromCatalogNumber and
        /// SetOptionBasedOnCatalogNumber use it as the segment width.
        /// </summary>
        private int m_nOptionLength = -1;
        private string m_sInvalidElementMessage = "Invalid element";

        public CatalogNumberOptionSimple(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary) :
            base(p_optionXmlElement, p_resourceDictionary)
        {
            Debug.Assert(p_optionXmlElement.Name == "Option", "Invalid element");
            Debug.Assert(p_optionXmlElement.HasChildNodes, "Invalid element");

            // LocalizeResources runs first so that later throws carry the localized message.
            // SetName must come before SetDescription, which starts from the name.
            try
            {
                LocalizeResources(p_resourceDictionary);
                SetID(p_optionXmlElement);
                SetName(p_optionXmlElement);
                SetDescription(p_optionXmlElement, p_resourceDictionary);
                SetColor(p_optionXmlElement);
                BuildOptionsList(p_optionXmlElement, p_resourceDictionary);
            }
            catch
            {
                // Clears what had been read so far, then rethrows the original exception.
                m_lsOptions.Clear();
                m_selectedOption = null;
                m_sID = null;
                m_sDescription = null;
                m_selectedOption = null;

                throw;
            }
        }

        /// <summary>
        /// The color is read from the XML only when the factory's mode is not Automatic and a color
        /// attribute exists; otherwise BackgroundColor keeps the base class value.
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
            if (p_resourceDictionary != null)
            {
                if (p_resourceDictionary.ContainsKey(INVALIDELEMENTID))
                {
                    m_sInvalidElementMessage = p_resourceDictionary[INVALIDELEMENTID].ToString();
                }
            }
        }

        /// <summary>
        /// Precedence from lowest to highest: the name, then the description attribute (or the name
        /// attribute if there is none), then the dictionary entry keyed by the resID value. An
        /// empty result throws.
        /// </summary>
        private void SetDescription(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            m_sDescription = m_sName;

            if (p_optionXmlElement.HasAttribute(DESCRIPTIONATTRIBUTE))
            {
                m_sDescription = p_optionXmlElement.Attributes[DESCRIPTIONATTRIBUTE].Value;
            }
            else
            {
                if (p_optionXmlElement.HasAttribute(NAMEATTRIBUTE))
                {
                    m_sDescription = p_optionXmlElement.Attributes[NAMEATTRIBUTE].Value;
                }
            }

            if (p_resourceDictionary != null)
            {
                // A null attribute from the indexer means resID is absent, so no lookup is made.
                if (p_optionXmlElement.Attributes[RESOURCEIDATTRIBUTE] != null)
                {
                    if (p_resourceDictionary.ContainsKey(p_optionXmlElement.Attributes[RESOURCEIDATTRIBUTE].Value))
                    {
                        m_sDescription = p_resourceDictionary[p_optionXmlElement.Attributes[RESOURCEIDATTRIBUTE].Value].ToString();
                    }
                }
            }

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
            if (p_optionXmlElement.HasAttribute(IDATTRIBUTE))
            {
                m_sID = p_optionXmlElement.Attributes[IDATTRIBUTE].Value;
            }

            if (string.IsNullOrEmpty(m_sID))
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// The description attribute is a fallback only when name is absent; an empty name
        /// attribute throws without falling back.
        /// </summary>
        private void SetName(XmlElement p_optionXmlElement)
        {
            if (p_optionXmlElement.HasAttribute(NAMEATTRIBUTE))
            {
                m_sName = p_optionXmlElement.Attributes[NAMEATTRIBUTE].Value;
            }
            else
            {
                if (p_optionXmlElement.HasAttribute(DESCRIPTIONATTRIBUTE))
                {
                    m_sName = p_optionXmlElement.Attributes[DESCRIPTIONATTRIBUTE].Value;
                }
            }

            if (string.IsNullOrEmpty(m_sName))
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// Every OptionCode child is parsed and kept, enabled or not, in document order, which
        /// later decides which code matches first. For example, codes "AB" then "C" throw
        /// ANSICatalogNumberException on the second code. Zero codes throw ApplicationException.
        /// </summary>
        private void BuildOptionsList(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            foreach (XmlNode xmlNode in p_optionXmlElement.ChildNodes)
            {
                if (xmlNode is XmlElement)
                {
                    XmlElement xmlAttribute = xmlNode as XmlElement;
                    if (xmlAttribute.Name == "OptionCode")
                    {
                        CatalogNumberOptionCode catalogNumberOptionCode = new CatalogNumberOptionCode(xmlAttribute, p_resourceDictionary);
                        if (m_nOptionLength == -1)
                        {
                            m_nOptionLength = catalogNumberOptionCode.Name.Length;
                        }
                        else
                        {
                            if (m_nOptionLength != catalogNumberOptionCode.Name.Length)
                            {
                                throw new ANSICatalogNumberException("Invalid file: option name lengths do not match");
                            }
                        }

                        m_lsOptions.Add(catalogNumberOptionCode);
                    }
                }
            }

            if (m_lsOptions.Count == 0)
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// Disabled codes are dropped unless p_bIncludeDisabled is true; p_bIncludeAlternateOptions
        /// does not affect the result.
        /// </summary>
        public override List<CatalogNumberOptionCode> GetCatalogOptionCodes(bool p_bIncludeDisabled, bool p_bIncludeAlternateOptions)
        {
            List<CatalogNumberOptionCode> returnList = new List<CatalogNumberOptionCode>();
            foreach (CatalogNumberOptionCode item in m_lsOptions)
            {
                if (p_bIncludeDisabled || item.Enabled)
                {
                    returnList.Add(item);
                }
            }

            return returnList;
        }

        protected override List<CatalogNumberOptionCode> GetOptionCodes()
        {
            // Returns a copy, so callers cannot add to or remove from the internal list.
            return new List<CatalogNumberOptionCode>(m_lsOptions);
        }

        protected override CatalogNumberOptionCode GetSelectedOptionCode()
        {
            return m_selectedOption;
        }

        protected override void SetSelectedOptionCode(CatalogNumberOptionCode p_code)
        {
            // Stores whatever code is given, including null, and clears the error text.
            m_selectedOption = p_code;
            m_sErrorText = string.Empty;
        }

        protected override int GetMaxCountOfOptionCodes()
        {
            return m_lsOptions.Count;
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
            return true;
        }

        protected override string GetErrorText()
        {
            return m_sErrorText;
        }

        /// <summary>
        /// Always consumes the shared code length (what is left, if shorter), even when no code
        /// matches and the selection is left unchanged; the first code in list order that matches wins.
        /// </summary>
        protected override void SetOptionBasedOnCatalogNumber(StringBuilder p_catalogNumberStringBuilder, int p_pass)
        {
            string workingSelection = p_catalogNumberStringBuilder.ToString();

            // Matching uses the snapshot taken before this removal, so codes are still compared
            // against the full original text.
            p_catalogNumberStringBuilder.Remove(0, Math.Min(m_nOptionLength, p_catalogNumberStringBuilder.Length));

            foreach (CatalogNumberOptionCode optionCode in m_lsOptions)
            {
                if (workingSelection.StartsWith(optionCode.Name))
                {
                    this.SelectedOptionCode = optionCode;
                    break;
                }
            }
        }

        /// <summary>
        /// Case-sensitive, and it needs a full segment: input shorter than the code length appends
        /// "?" as an error and consumes nothing. For example, with "AB" enabled and "CD" disabled,
        /// input "CDEF" gives OptionNotAvailable, removes "CD" and shows it as error text. Input
        /// "XYEF" gives Error with the invalid-option message and also removes two characters.
        /// </summary>
        public override void Validate(CatalogNumberValidationContext p_validationContext)
        {
            string workingSelection = p_validationContext.WorkingCatalogNumber.ToString();

            ValidationState validationState = ValidationState.Error;
            if (workingSelection.Length >= m_nOptionLength)
            {
                // Starts with the invalid-option message; only a match replaces it.
                m_sErrorText = InvalidOptionMessage;

                foreach (CatalogNumberOptionCode optionCode in m_lsOptions)
                {
                    CatalogNumberOptionCode currentOption = optionCode;
                    if (workingSelection.StartsWith(currentOption.Name))
                    {
                        if (currentOption.Enabled)
                        {
                            validationState = ValidationState.Valid;
                            m_sErrorText = string.Empty;
                        }
                        else
                        {
                            validationState = ValidationState.OptionNotAvailable;
                            m_sErrorText = OptionDisabledMessage;
                        }

                        break;
                    }
                }

                // The enclosing length check ensures Remove and Substring have m_nOptionLength
                // characters available.
                p_validationContext.WorkingCatalogNumber.Remove(0, m_nOptionLength);

                string workingCatalogNumber = workingSelection.Substring(0, m_nOptionLength);
                p_validationContext.TextFormatter.AppendText(workingCatalogNumber,
                                                   validationState == ValidationState.Valid ?
                                                       CatalogNumberTextFormatter.TextAppearanceType.Normal :
                                                       CatalogNumberTextFormatter.TextAppearanceType.Error);
            }
            else
            {
                p_validationContext.TextFormatter.AppendText("?", CatalogNumberTextFormatter.TextAppearanceType.Error);
                m_sErrorText = InvalidOptionMessage;
                validationState = ValidationState.Error;
            }

            p_validationContext.State = validationState;
        }

        /// <summary>
        /// Returns the first matching code's name, or a run of '?' as long as the codes when
        /// nothing matches or the input is empty. For two-character codes that run is "??". The
        /// segment is removed whenever the input is non-empty, even without a match.
        /// </summary>
        public override string GetSelectionFromCatalogNumber(StringBuilder p_workingCatalogNumber)
        {
            string workingSelection = p_workingCatalogNumber.ToString();
            StringBuilder defaultOption = new StringBuilder();
            defaultOption.Append('?', m_nOptionLength);
            string option = defaultOption.ToString();

            if (workingSelection.Length > 0)
            {
                foreach (CatalogNumberOptionCode optionCode in m_lsOptions)
                {
                    if (workingSelection.StartsWith(optionCode.Name))
                    {
                        option = optionCode.Name;
                        break;
                    }
                }
                p_workingCatalogNumber.Remove(0, Math.Min(m_nOptionLength, p_workingCatalogNumber.Length));
            }

            return option;
        }

        public override ValidationState Validate(StringBuilder p_catalogNumber, CatalogNumberTextFormatter p_formatter)
        {
            // Matching uses an upper-cased copy, and the loop does not stop at the first match, so
            // if two codes share a name the last one decides the state. For example, input "cdx"
            // with codes "AB" and "CD" gives Valid, removes two characters from the caller's
            // builder and appends "CD" to the formatter.
            string workingCatalogNumber = p_catalogNumber.ToString().ToUpper();

            // How many characters this option consumes; 1 is the fallback width.
            int nextPassStartIndex = 1;
            ValidationState returnState = ValidationState.Error;
            if (workingCatalogNumber.Length > 0)
            {
                m_sErrorText = InvalidOptionMessage;

                foreach (CatalogNumberOptionCode optionCode in m_lsOptions)
                {
                    CatalogNumberOptionCode currentOption = optionCode;
                    if (workingCatalogNumber.StartsWith(currentOption.Name))
                    {
                        if (currentOption.Enabled)
                        {
                            returnState = ValidationState.Valid;
                            m_sErrorText = string.Empty;
                        }
                        else
                        {
                            returnState = ValidationState.OptionNotAvailable;
                            m_sErrorText = OptionDisabledMessage;
                        }
                        nextPassStartIndex = currentOption.Name.Length;
                    }
                }

                // If the invalid-option message is still set, no code matched. The consumed width
                // then becomes the common code length, or 1 if the lengths differ. Because
                // BuildOptionsList enforces one length, this picks the shared length.
                if (m_sErrorText == InvalidOptionMessage)
                {
                    int? optionLength = null;
                    foreach (CatalogNumberOptionCode optionCode in m_lsOptions)
                    {
                        CatalogNumberOptionCode currentOption = optionCode;

                        if (optionLength != null)
                        {
                            if (optionLength != currentOption.Name.Length)
                            {
                                optionLength = 1;
                                break;
                            }
                        }
                        else
                        {
                            optionLength = currentOption.Name.Length;
                        }
                    }

                    nextPassStartIndex = optionLength ?? 1;
                }

                // Clamps the width to what remains, so a one-character input "Z" against
                // two-character codes consumes just "Z" and shows it as an error.
                if (nextPassStartIndex > workingCatalogNumber.Length)
                {
                    nextPassStartIndex = workingCatalogNumber.Length;
                }

                p_catalogNumber.Remove(0, nextPassStartIndex);

                p_formatter.AppendText(workingCatalogNumber.Substring(0, nextPassStartIndex), 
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
