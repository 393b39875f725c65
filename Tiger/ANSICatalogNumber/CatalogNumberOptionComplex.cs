/*
 * Models a catalog number option whose selectable option codes depend on the code currently
 * selected in another option. The constructor reads an Option XML element. It places each
 * OptionCode child into one OptionGroup for every comma-separated id in that child's active
 * attribute, and it records the id of the option this one depends on. Once every option is built,
 * ResolveConditionalReferense must be called to link that dependee, subscribe to its selection
 * changes and assign colors. After that, each change in the dependee switches the selected group
 * to the one whose activation id equals the dependee's selected code ID. Parsing and validation
 * consume this option's code from the front of a shared working catalog number, so later options
 * see only their own part.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Diagnostics;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// Option that can be selected by a user. Has a number of
    /// OptionCodes, any one of which can be part of a catalog number to
    /// indicate the option.
    /// </summary>
    internal class CatalogNumberOptionComplex : CatalogNumberOption
    {
        //List of OptionGroups that belong to this complex option
        private List<OptionGroup> m_lsOptionGroups = new List<OptionGroup>();
        //Currently selected group of option codes
        private OptionGroup m_selectedOptionGroup = null;
        
        //option that this option is dependent on. This option's selected
        //option codes depend on selected option code of the dependee
        private CatalogNumberOption m_catalogNumberOptionDependentOn = null;
        /// <summary>
        /// Raw ID from the dependency attribute. ResolveConditionalReferense matches it against
        /// other options' IDs to fill the dependee reference above, which stays null until then.
        /// </summary>
        private string m_sOptionDependentOnID = null;
        
        /// <summary>
        /// Comes from the required id attribute. SetID throws when it is missing or empty, and the
        /// constructor asserts that it differs from the dependency id.
        /// </summary>
        private string m_sID = null;
        private string m_sName = null;
        private string m_sDescription = null;
        /// <summary>
        /// Message for the last failed validation, returned by GetErrorText. It is empty after a
        /// passing check or after a code is selected.
        /// </summary>
        private string m_sErrorText = String.Empty;
        /// <summary>
        /// Character count shared by every option code, taken from the first code by
        /// FindOptionLength. Validation and catalog number parsing use it to know how much text
        /// this option consumes when no code matches.
        /// </summary>
        private int m_nOptionLength = 1;

        //Localized default error messages
        private string m_sInvalidElementMessage = "Invalid element";
        /// <summary>
        /// These English defaults, together with the one above, are replaced by LocalizeResources
        /// when the resource dictionary has matching keys. The exceptions thrown during
        /// construction use them.
        /// </summary>
        private string m_sInvalidOptionMessage = "Invalid option";
        private string m_sInvalidCombinationMessage = "Invalid combination";
        private string m_sUnresolvedReferenceMessage = "Unresolved reference";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p_optionXmlElement">XML element that defines option of this type</param>
        /// <param name="p_resourceDictionary">Localized strings used for option</param>
        public CatalogNumberOptionComplex(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
            : base(p_optionXmlElement, p_resourceDictionary)
        {
            // Debug.Assert only runs in debug builds; in release, a malformed element is caught
            // only by the later steps that throw.
            Debug.Assert(p_optionXmlElement.Name == "Option", m_sInvalidElementMessage);
            Debug.Assert(p_optionXmlElement.HasChildNodes, m_sInvalidElementMessage);

            // The order matters. Messages are localized first so every later exception uses them.
            // SetDescription falls back to the name set by SetName. The code length can only be
            // found once BuildOptionsList has created the codes.
            try
            {
                LocalizeResources(p_resourceDictionary);
                SetID(p_optionXmlElement);
                SetName(p_optionXmlElement);
                SetManualColor(p_optionXmlElement);
                SetDescription(p_optionXmlElement, p_resourceDictionary);
                BuildOptionsList(p_optionXmlElement, p_resourceDictionary);
                SetDependency(p_optionXmlElement);
                // An option depending on itself would subscribe to its own selection events in
                // ResolveConditionalReferense, and GetUpdatePassNumber would follow the chain back
                // to itself without end.
                Trace.Assert(m_sID != m_sOptionDependentOnID);
                FindOptionLength();
            }
            catch
            {
                // Clears everything gathered so far, then the bare throw rethrows the original
                // exception with its stack trace intact.
                m_lsOptionGroups.Clear();
                m_selectedOptionGroup = null;
                m_catalogNumberOptionDependentOn = null;
                m_sOptionDependentOnID = null;
                m_sID = null;
                m_sDescription = null;

                throw;
            }
        }

        //Find the length (in characters) of option code. All option codes for a given
        //option should have the same length.
        private void FindOptionLength()
        {
            // Takes the codes of all groups, disabled ones included. The all-groups path also
            // avoids the default group selection that the selected-group path performs.
            List<CatalogNumberOptionCode> optionCodes = GetCatalogOptionCodes(true, true);
            if (optionCodes.Count > 0)
            {
                // The first code fixes the length. For example, codes "AB" and "CD" give 2, while
                // a further code "E" would fail the assertion below.
                m_nOptionLength = optionCodes[0].Name.Length;
                foreach (CatalogNumberOptionCode code in optionCodes)
                {
                    Trace.Assert(code.Name.Length == m_nOptionLength,
                        "Invalid option code- length is wrong");
                }
            }
        }

        /// <summary>
        /// Set manually defined color
        /// </summary>
        /// <param name="p_optionXmlElement"></param>
        private void SetManualColor(XmlElement p_optionXmlElement)
        {
            ColorFactory colorFactory = ColorFactory.GetInstance();
            // Colors from the XML apply in every mode except Automatic. Automatic colors are
            // assigned later by SetAutomaticColor, once the dependee is known.
            if (colorFactory.OptioinColorMode != ColorFactory.OptionColorModes.Automatic)
            {
                if (colorFactory.HasColorAttribute(p_optionXmlElement))
                {
                    BackgroundColor = colorFactory.CreateColorFromXml(p_optionXmlElement);
                }
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        /// <param name="p_optionXmlElement">XML element</param>
        /// <param name="p_resourceDictionary">Localized strings</param>
        private void SetDescription(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            // Precedence from lowest to highest is: the name already set by SetName, the name
            // attribute, the description attribute, and a resource string found by the resID
            // attribute. A resID that is not in the dictionary leaves the attribute-based text in
            // place.
            m_sDescription = m_sName;
            string descriptionKey = "description";
            if (p_optionXmlElement.HasAttribute(descriptionKey))
            {
                m_sDescription = p_optionXmlElement.Attributes[descriptionKey].Value;
            }
            else
            {
                string nameKey = "name";
                if (p_optionXmlElement.HasAttribute(nameKey))
                {
                    m_sDescription = p_optionXmlElement.Attributes[nameKey].Value;
                }
            }
            if (p_resourceDictionary != null)
            {
                string resIDKey = "resID";
                if (p_optionXmlElement.HasAttribute(resIDKey))
                {
                    if (p_resourceDictionary.ContainsKey(p_optionXmlElement.Attributes[resIDKey].Value))
                    {
                        m_sDescription = p_resourceDictionary[p_optionXmlElement.Attributes[resIDKey].Value].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Localize resources.
        /// </summary>
        /// <param name="p_resourceDictionary">Localized resources</param>
        private void LocalizeResources(Dictionary<string, object> p_resourceDictionary)
        {
            string invalidElementKey = "InvalidElement";
            string invalidOptionCombinationKey = "InvalidOptionCombination";
            string invalidOptionKey = "InvalidOption";
            string unresolvedReferenceKey = "UnresolvedReference";
            // A null dictionary or a missing key keeps the English default; found values are
            // converted to text with ToString.
            if (p_resourceDictionary != null)
            {
                if (p_resourceDictionary.ContainsKey(invalidElementKey))
                {
                    m_sInvalidElementMessage = p_resourceDictionary[invalidElementKey].ToString();
                }
                if (p_resourceDictionary.ContainsKey(invalidOptionCombinationKey))
                {
                    m_sInvalidCombinationMessage = p_resourceDictionary[invalidOptionCombinationKey].ToString();
                }
                if (p_resourceDictionary.ContainsKey(invalidOptionKey))
                {
                    m_sInvalidOptionMessage = p_resourceDictionary[invalidOptionKey].ToString();
                }
                if (p_resourceDictionary.ContainsKey(unresolvedReferenceKey))
                {
                    m_sUnresolvedReferenceMessage = p_resourceDictionary[unresolvedReferenceKey].ToString();
                }
            }
        }

        /// <summary>
        /// Set ID
        /// </summary>
        /// <param name="p_optionXmlElement">XML element</param>
        private void SetID(XmlElement p_optionXmlElement)
        {
            string idKey = "id";
            if (p_optionXmlElement.HasAttribute(idKey))
            {
                m_sID = p_optionXmlElement.Attributes[idKey].Value;
            }
            // Rejects both a missing attribute and an empty id with the invalid element message.
            if (String.IsNullOrEmpty(m_sID))
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// Set name
        /// </summary>
        /// <param name="p_optionXmlElement">XML element</param>
        private void SetName(XmlElement p_optionXmlElement)
        {
            string nameKey = "name";
            // Prefers name over description, the reverse of the order SetDescription uses.
            if (p_optionXmlElement.HasAttribute(nameKey))
            {
                m_sName = p_optionXmlElement.Attributes[nameKey].Value;
            }
            else
            {
                string descriptionKey = "description";
                if (p_optionXmlElement.HasAttribute(descriptionKey))
                {
                    m_sName = p_optionXmlElement.Attributes[descriptionKey].Value;
                }
            }
            if (String.IsNullOrEmpty(m_sName))
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// Create list of option codes that can be selected when the referenced option has
        /// specific selected OptionCode.
        /// </summary>
        /// <param name="p_optionXmlElement">XML element</param>
        /// <param name="p_resourceDictionary">Localized strings</param>
        private void BuildOptionsList(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            // Only child elements named OptionCode are used; text, comments and other elements are
            // skipped.
            foreach (XmlNode node in p_optionXmlElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    XmlElement codeElement = node as XmlElement;
                    if (codeElement.Name == "OptionCode")
                    {
                        CreateOptionCodeAndGroup(codeElement, p_resourceDictionary);
                    }
                }
            }
            // No group means no OptionCode child was found, because groups are only created while
            // a code is being added.
            if (m_lsOptionGroups.Count == 0)
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        //Create option code and add it to applicable OptionGroups
        private void CreateOptionCodeAndGroup(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            // Groups are resolved before the code object is built, so an OptionCode without an
            // active attribute is rejected first. One code instance is shared by every group it
            // joins; for example, active="g1,g2" puts the same object into both groups.
            List<OptionGroup> myGroups = FindOrCreateOptionsGroups(p_optionXmlElement);
            CatalogNumberOptionCode code = new CatalogNumberOptionCode(p_optionXmlElement, p_resourceDictionary);
            foreach (OptionGroup group in myGroups)
            {
                group.Options.Add(code);
            }
        }

        //Option code can belong to multiple groups
        private List<OptionGroup> FindOrCreateOptionsGroups(XmlElement p_optionXmlElement)
        {
            string activeGuidKey = "active";
            List<OptionGroup> myGroups = new List<OptionGroup>();
            if (p_optionXmlElement.HasAttribute(activeGuidKey))
            {
                // Ids are split on commas without trimming, so "g1, g2" yields "g1" and " g2".
                // Each id must equal a dependee option code ID exactly to ever be activated.
                string[] guids = p_optionXmlElement.Attributes[activeGuidKey].Value.Split(',');
                foreach (string guid in guids)
                {
                    bool createGroup = true;
                    // Groups stay unique by ActivationId, because a new group is created only when
                    // no existing group matched.
                    foreach (OptionGroup group in m_lsOptionGroups)
                    {
                        if (group.ActivationId == guid)
                        {
                            myGroups.Add(group);
                            createGroup = false;
                        }
                    }
                    if (createGroup)
                    {
                        OptionGroup newGroup = new OptionGroup(guid);
                        m_lsOptionGroups.Add(newGroup);
                        myGroups.Add(newGroup);
                    }
                }
            }
            else
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
            return myGroups;
        }

        //Dependent on is the option to look at for selected option code
        private void SetDependency(XmlElement p_optionXmlElement)
        {
            string dependencyKey = "dependency";
            if (p_optionXmlElement.HasAttribute(dependencyKey))
            {
                m_sOptionDependentOnID = p_optionXmlElement.Attributes[dependencyKey].Value;
            }
            // Rejects both a missing and an empty dependency attribute.
            if(String.IsNullOrEmpty(m_sOptionDependentOnID))
            {
                throw new ApplicationException(m_sInvalidElementMessage);
            }
        }

        /// <summary>
        /// Needs a resolved dependee, which is why it is only called from
        /// ResolveConditionalReferense. When this option has no color yet, it copies the dependee's
        /// color if the dependee has one. Otherwise it takes the next color from the factory and
        /// gives it to both options, so the pair share one color. Manual mode changes nothing here.
        /// </summary>
        private void SetAutomaticColor()
        {
            ColorFactory colorFactory = ColorFactory.GetInstance();
            if (colorFactory.OptioinColorMode != ColorFactory.OptionColorModes.Manual)
            {
                if (!IsBackgrounColorSet)
                {
                    if (m_catalogNumberOptionDependentOn.IsBackgrounColorSet)
                    {
                        BackgroundColor = m_catalogNumberOptionDependentOn.BackgroundColor;
                    }
                    else
                    {
                        System.Drawing.Color itsColor = colorFactory.GetNextColor();
                        BackgroundColor = itsColor;
                        m_catalogNumberOptionDependentOn.BackgroundColor = BackgroundColor;
                    }
                }
            }
        }
        #region OptionCodes

        /// <summary>
        /// With p_bIncludeAlternateOptions set, returns the union of all groups' codes in group
        /// order, listing each code once; otherwise returns only the selected group's codes. In
        /// both cases, disabled codes are left out unless p_bIncludeDisabled is true.
        /// </summary>
        public override List<CatalogNumberOptionCode> GetCatalogOptionCodes(bool p_bIncludeDisabled, bool p_bIncludeAlternateOptions)
        {
            List<CatalogNumberOptionCode> optionCodes = new List<CatalogNumberOptionCode>();
            if (p_bIncludeAlternateOptions)
            {
                foreach (OptionGroup group in m_lsOptionGroups)
                {
                    foreach (CatalogNumberOptionCode code in group.Options)
                    {
                        if (!optionCodes.Contains(code))
                        {
                            if (p_bIncludeDisabled || code.Enabled)
                            {
                                optionCodes.Add(code);
                            }
                        }
                    }
                }
            }
            else
            {
                // Until the dependee reports a selection, the first group defined in the XML
                // becomes the selected group, and it stays selected from then on.
                if ((m_selectedOptionGroup == null) && (m_lsOptionGroups.Count > 0))
                {
                    m_selectedOptionGroup = m_lsOptionGroups[0];
                }
                
                if(m_selectedOptionGroup != null)
                {
                    foreach (CatalogNumberOptionCode code in m_selectedOptionGroup.Options)
                    {
                        if (p_bIncludeDisabled || code.Enabled)
                        {
                            optionCodes.Add(code);
                        }
                    }
                }
            }
            return optionCodes;
        }

        /// <summary>
        /// Must run after every option is built and must receive the full option list. It links the
        /// option whose ID equals the dependency id and subscribes to its selection changes so this
        /// option's group follows them. It throws the unresolved reference message when no option
        /// has that ID.
        /// </summary>
        public override void ResolveConditionalReferense(List<CatalogNumberOption> p_lsOptions)
        {
            foreach (CatalogNumberOption option in p_lsOptions)
            {
                if (option.ID == m_sOptionDependentOnID)
                {
                    m_catalogNumberOptionDependentOn = option;
                    option.SelectedOptionChangedEvent += new SelectedOptionChanged(OptionDependentOnSelectedOptionChangedEventHandler);
                }
            }
            if (m_catalogNumberOptionDependentOn == null)
            {
                throw new ApplicationException(m_sUnresolvedReferenceMessage);
            }

            // Color is assigned here rather than in the constructor because it may copy the
            // dependee's color.
            SetAutomaticColor();
        }

        /// <summary>
        /// Get the list of catalog numbers that can be selected for
        /// this option.
        /// </summary>
        /// <returns>Enumerator of CatalogNumberOptionCode objects</returns>
        protected override List<CatalogNumberOptionCode> GetOptionCodes()
        {
            // Uses only the selected group and includes disabled codes; the first group is
            // selected if none has been selected yet.
            return GetCatalogOptionCodes(true, false);
        }
        #endregion

        /// <summary>
        /// Return selected option code for this option
        /// </summary>
        /// <returns>Currently selected option code.</returns>
        protected override CatalogNumberOptionCode GetSelectedOptionCode()
        {
            // Each group keeps its own selection, so this reports the code chosen while the
            // current group was active, or null if none was.
            return (m_selectedOptionGroup != null) ? m_selectedOptionGroup.SelectedOption : null;
        }

        /// <summary>
        /// Set option code to be part of catalog number
        /// </summary>
        /// <param name="p_code"></param>
        protected override void SetSelectedOptionCode(CatalogNumberOptionCode p_code)
        {
            // Requires a selected group. The group setter throws ANSICatalogNumberException for a
            // code that is not one of that group's codes.
            m_sErrorText = String.Empty;
            m_selectedOptionGroup.SelectedOption = p_code;
        }

        /// <summary>
        /// Return number of option code items that can be used for this
        /// option. Used to determine size of dropdown box.
        /// </summary>
        /// <returns>Maximum number of option codes</returns>
        protected override int GetMaxCountOfOptionCodes()
        {
            // Returns the size of the largest group, not of the union of codes; for example,
            // groups of 3 and 5 codes give 5 even if they share codes.
            int maxCountOfOptionCodes = 0;
            foreach (OptionGroup group in m_lsOptionGroups)
            {
                if (group.Options.Count > maxCountOfOptionCodes)
                {
                    maxCountOfOptionCodes = group.Options.Count;
                }
            }
            return maxCountOfOptionCodes;
        }

        /// <summary>
        /// Get ID of this option
        /// </summary>
        /// <returns>ID of this option</returns>
        protected override string GetID()
        {
            return m_sID;
        }

        /// <summary>
        /// Get name of this option
        /// </summary>
        /// <returns>Name of this option</returns>
        protected override string GetName()
        {
            return m_sName;
        }

        /// <summary>
        /// Get description of this option.
        /// </summary>
        /// <returns>Description of this option</returns>
        protected override string GetDescription()
        {
            return m_sDescription;
        }

        /// <summary>
        /// Test if this option can be edited
        /// </summary>
        /// <returns>True, if this option can be edited</returns>
        protected override bool GetCanEdit()
        {
            // Complex options are always editable.
            return true;
        }

        /// <summary>
        /// Test if any option in group is selected from catalog number
        /// and update internal state.
        /// </summary>
        /// <param name="p_catalogNumber"></param>
        /// <param name="p_pass">Read in pass: 1- first pass all options that
        /// have no dependency. In any pass, store options whose dependent option
        /// hasn't been set. Pass 2 - set selection based on catalog number</param>
        protected override void SetOptionBasedOnCatalogNumber(StringBuilder p_catalogNumber, int p_pass)
        {
            // A group must already be selected, either through GetCatalogOptionCodes or through
            // the dependee's change event.
            Debug.Assert(m_selectedOptionGroup != null);
            string text = p_catalogNumber.ToString();
            // The option is only set once the pass reaches its depth in the dependency chain,
            // after its dependee has picked this option's group. The first code of that group that
            // prefixes the text is selected.
            if (p_pass >= GetUpdatePassNumber())
            {
                foreach (CatalogNumberOptionCode optionCode in m_selectedOptionGroup.Options)
                {
                    if (text.StartsWith(optionCode.Name))
                    {
                        SelectedOptionCode = optionCode;
                        break;
                    }
                }
            }

            // The option's characters are removed in every pass, matched or not, so later options
            // find their part at the front. For example, with a length of 2, "ABX" loses "AB",
            // while a lone "A" loses just "A".
            p_catalogNumber.Remove(0, Math.Min(m_nOptionLength, p_catalogNumber.Length));

        }

        /// <summary>
        /// Get the pass number when this option should be set from
        /// catalog number.
        /// </summary>
        /// <returns>The pass number of the read in algorithm when this
        /// option should be set</returns>
        private int GetUpdatePassNumber()
        {
            // Counts complex options along the dependency chain. If A is simple, complex B depends
            // on A and complex C depends on B, then B gets pass 1 and C gets pass 2. An option
            // whose dependee is not resolved yet gets 1.
            int passNumber = 1;
            CatalogNumberOption dependentOnOption = m_catalogNumberOptionDependentOn;
            while (dependentOnOption is CatalogNumberOptionComplex)
            {
                passNumber++;
                CatalogNumberOptionComplex cnoc = dependentOnOption as CatalogNumberOptionComplex;
                dependentOnOption = cnoc.OptionDependentOn;
            }
            return passNumber;
        }

        #region Validate

        /// <summary>
        /// Validate the text (callee should remove validated text).
        /// </summary>
        /// <param name="p_validationContext"></param>
        public override void Validate(CatalogNumberValidationContext p_validationContext)
        {
            //Validate current option in the catalog number.
            ValidationState validationState = ValidationState.Valid;
            // Starts as an error; each branch below sets the format, message and state together.
            CatalogNumberTextFormatter.TextAppearanceType catalogNumberTextFormat = CatalogNumberTextFormatter.TextAppearanceType.Error;
            // The unread remainder, which starts at this option's code because earlier options
            // have already removed theirs.
            string workingCatalogNumberText = p_validationContext.WorkingCatalogNumber.ToString();
            string selectedOptionID = "?";
            if (!String.IsNullOrEmpty(workingCatalogNumberText))
            {
                // When the text is shorter than the code length, only the remaining text is taken.
                string optionCodeName = workingCatalogNumberText.Substring(0, Math.Min(m_nOptionLength, workingCatalogNumberText.Length));
                m_sErrorText = m_sInvalidOptionMessage;
                validationState = ValidationState.Error;


                OptionGroup group;
                // Checks the group whose activation id the context records for the dependee, not
                // the group currently selected on this object.
                if (IsOptionContainedInSelectedGroup(p_validationContext, workingCatalogNumberText, out group))
                {
                    // Replaces the fixed-length slice with the matching code's own name, so
                    // exactly that code is consumed.
                    optionCodeName = GetOptionCodeName(group, workingCatalogNumberText);
                    // IsOptionDisabled looks the name up in the currently selected group; a name
                    // that is not found there counts as enabled.
                    if (IsOptionDisabled(optionCodeName))
                    {
                        catalogNumberTextFormat = CatalogNumberTextFormatter.TextAppearanceType.Error;
                        m_sErrorText = OptionDisabledMessage;
                        validationState = ValidationState.OptionNotAvailable;
                    }
                    else
                    {
                        catalogNumberTextFormat = CatalogNumberTextFormatter.TextAppearanceType.Normal;
                        m_sErrorText = String.Empty;
                        validationState = ValidationState.Valid;
                    }
                    foreach (CatalogNumberOptionCode code in m_selectedOptionGroup.Options)
                    {
                        if (code.Name == optionCodeName)
                        {
                            selectedOptionID = code.ID;
                            break;
                        }
                    }
                }
                else
                {
                    // The code exists, but only in a group other than the one the dependee's
                    // choice activates, so it is shown as a conflict rather than as unknown text.
                    if (IsOptionCodeContainedInAnyGroup(workingCatalogNumberText))
                    {
                        catalogNumberTextFormat = CatalogNumberTextFormatter.TextAppearanceType.Conflict;
                        m_sErrorText = m_sInvalidCombinationMessage;
                        validationState = ValidationState.InvalidCombination;

                        foreach (CatalogNumberOptionCode code in GetCatalogOptionCodes(true, true))
                        {
                            if (code.Name == optionCodeName)
                            {
                                selectedOptionID = code.ID;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Unknown text: the slice of up to m_nOptionLength characters is still
                        // consumed and marked as an error, so the next option starts after it.
                        catalogNumberTextFormat = CatalogNumberTextFormatter.TextAppearanceType.Error;
                        m_sErrorText = m_sInvalidOptionMessage;
                        validationState = ValidationState.Error;
                    }
                }


                // Removes exactly the text appended to the formatter, keeping the formatted output
                // aligned with the consumed input.
                p_validationContext.WorkingCatalogNumber.Remove(0, optionCodeName.Length);
                p_validationContext.TextFormatter.AppendText(optionCodeName, catalogNumberTextFormat);
            }
            else
            {
                // Nothing is left for this option, so a "?" placeholder marks the missing code and
                // nothing is removed.
                p_validationContext.TextFormatter.AppendText("?", CatalogNumberTextFormatter.TextAppearanceType.Error);
                m_sErrorText = m_sInvalidOptionMessage;
                validationState = ValidationState.Error;
            }

            //Update state
            p_validationContext.State = validationState;
        }

        /// <summary>
        /// Get the text for option that is selected from the catalog number. This
        /// is used to filter options in the dropdown list.
        /// </summary>
        /// <remarks>Callee removes the option text from the catalog number.</remarks>
        /// <param name="p_workingCatalogNumber"></param>
        /// <returns></returns>
        public override string GetSelectionFromCatalogNumber(StringBuilder p_workingCatalogNumber)
        {
            // Returns the first code name, across all groups, that prefixes the text, or an empty
            // string when none does. Text is consumed even when nothing matches.
            string workingCatalogNumberString = p_workingCatalogNumber.ToString();
            string sCatalogNumberGroupCode = String.Empty;
            //If there's nothing left, just return
            int lengthOfceleted = OptionCodes[0].Name.Length;
            // Empty input returns an empty string and removes nothing.
            if (workingCatalogNumberString.Length > 0)
            {
                // Names are collected group by group without duplicates, so a code shared by
                // several groups is tested once.
                List<string> optionCodes = new List<string>();
                //Get a list of all option codes
                foreach (OptionGroup check in m_lsOptionGroups)
                {
                    foreach (CatalogNumberOptionCode code in check.Options)
                    {
                        if (! optionCodes.Contains(code.Name))
                        {
                            optionCodes.Add(code.Name);
                        }
                    }
                }
                //Validate against each one from the catalog number
                foreach (string optionCode in optionCodes)
                {
                    // The first prefix match wins. When all codes have the same length, as
                    // FindOptionLength asserts, at most one distinct name can match.
                    if (workingCatalogNumberString.StartsWith(optionCode))
                    {
                        lengthOfceleted = optionCode.Length;
                        sCatalogNumberGroupCode = optionCode;
                        break;
                    }
                }
                // When nothing matched, the length of the first code in OptionCodes is removed
                // instead, capped at the remaining text; for example, a length of 2 removes "XY"
                // from "XYZ" but only "X" from "X".
                if (lengthOfceleted > workingCatalogNumberString.Length)
                {
                    lengthOfceleted = workingCatalogNumberString.Length;
                }
                p_workingCatalogNumber.Remove(0, lengthOfceleted);
            }

            return sCatalogNumberGroupCode;
        }

        /// <summary>
        /// Validate the section of catalog number and update formatter.
        /// </summary>
        /// <param name="p_catalogNumber">Catalog number being parsed- we trim the 
        /// characters that are used to indicate this option from it.</param>
        /// <param name="p_formatter">Instance of formatter that is building the output</param>
        /// <returns>State of the validation</returns>
        public override ValidationState Validate(StringBuilder p_catalogNumber, CatalogNumberTextFormatter p_formatter)
        {
            // Validates against this object's selected group without a validation context, and
            // returns the state instead of storing it.
            ValidationState state = ValidationState.Valid;

            CatalogNumberTextFormatter.TextAppearanceType format =
                CatalogNumberTextFormatter.TextAppearanceType.Error;
            // The upper-cased copy is only used for matching. The builder keeps its original case,
            // and removal below goes by length, so the case of the input does not change how much
            // is consumed.
            string text = p_catalogNumber.ToString().ToUpper();
            if (!String.IsNullOrEmpty(text))
            {
                // Without a match only one character is consumed, whatever m_nOptionLength is; for
                // example, with a code length of 2, the unknown text "QZ1" loses only "Q".
                string optionCodeName = text.Substring(0, 1);
                m_sErrorText = m_sInvalidOptionMessage;
                state = ValidationState.Error;
                if (IsOptionContainedInSelectedGroup(text))
                {
                    optionCodeName = GetOptionCodeName(m_selectedOptionGroup, text);
                    if (IsOptionDisabled(optionCodeName))
                    {
                        format = CatalogNumberTextFormatter.TextAppearanceType.Error;
                        m_sErrorText = OptionDisabledMessage;
                        state = ValidationState.OptionNotAvailable;
                    }
                    else
                    {
                        format = CatalogNumberTextFormatter.TextAppearanceType.Normal;
                        m_sErrorText = String.Empty;
                        state = ValidationState.Valid;
                    }
                }
                else
                {
                    // The text matches a code of some other group, so it is reported as an invalid
                    // combination rather than an unknown code.
                    if (IsOptionCodeContainedInAnyGroup(text))
                    {
                        format = CatalogNumberTextFormatter.TextAppearanceType.Conflict;
                        m_sErrorText = m_sInvalidCombinationMessage;
                        state = ValidationState.InvalidCombination;
                    }
                    else
                    {
                        format = CatalogNumberTextFormatter.TextAppearanceType.Error;
                        m_sErrorText = m_sInvalidOptionMessage;
                        state = ValidationState.Error;
                    }
                }
                p_catalogNumber.Remove(0, optionCodeName.Length);


                p_formatter.AppendText(optionCodeName, format);
            }
            else
            {
                p_formatter.AppendText("?", CatalogNumberTextFormatter.TextAppearanceType.Error);
                m_sErrorText = m_sInvalidOptionMessage;
                state = ValidationState.Error;
            }

            return state;
        }

        /// <summary>
        /// Get message that describes that last error we have.
        /// </summary>
        /// <returns>Error message</returns>
        protected override string GetErrorText()
        {
            return m_sErrorText;
        }

        /// <summary>
        /// Returns the name of the last code in the group that prefixes the text, or null when none
        /// does. Callers use it only after a containment check has found a match.
        /// </summary>
        private string GetOptionCodeName(OptionGroup p_group, string p_sCatalogNumberText)
        {
            string sOptionCodeName = null;
            foreach (CatalogNumberOptionCode code in p_group.Options)
            {
                if (p_sCatalogNumberText.StartsWith(code.Name))
                {
                    sOptionCodeName = code.Name;
                }
            }
            return sOptionCodeName;
        }

        /// <summary>
        /// True as soon as any group has a code that prefixes the text.
        /// </summary>
        private bool IsOptionCodeContainedInAnyGroup(string p_sCatalogNumberText)
        {
            bool bContainedInSelectedGroup = false;
            foreach (OptionGroup group in m_lsOptionGroups)
            {
                if (IsOptionContainedInGroup(group, p_sCatalogNumberText))
                {
                    bContainedInSelectedGroup = true;
                    break;
                }
            }
            return bContainedInSelectedGroup;
        }

        private bool IsOptionContainedInSelectedGroup(string p_sCatalogNumberText)
        {
            bool bContainedInSelectedGroup = false;
            if (m_selectedOptionGroup != null)
            {
                bContainedInSelectedGroup = IsOptionContainedInGroup(m_selectedOptionGroup, p_sCatalogNumberText); 
            }
            return bContainedInSelectedGroup;
        }


        /// <summary>
        /// Looks up the activation id that the context records for the dependee and checks the
        /// group with that id. That group is returned through p_optionGroup even when the text does
        /// not match. It stays null when the dependee has no entry or no group carries the id.
        /// </summary>
        private bool IsOptionContainedInSelectedGroup(CatalogNumberValidationContext p_validationContext, string p_sCatalogNumberText, out OptionGroup p_optionGroup)
        {
            p_optionGroup = null;
            bool bContainedInSelectedGroup = false;
            if (p_validationContext.SelectedOptions.ContainsKey(m_catalogNumberOptionDependentOn))
            {
                string myActivationID = p_validationContext.SelectedOptions[m_catalogNumberOptionDependentOn];
                foreach (OptionGroup group in m_lsOptionGroups)
                {
                    if (group.ActivationId == myActivationID)
                    {
                        bContainedInSelectedGroup = IsOptionContainedInGroup(group, p_sCatalogNumberText);
                        p_optionGroup = group;
                        break;
                    }
                    
                }
            }
            return bContainedInSelectedGroup;
        }

        /// <summary>
        /// Matches by prefix: the text must begin with a code's name; for example, "AB12" contains
        /// the code "AB".
        /// </summary>
        private bool IsOptionContainedInGroup(OptionGroup p_group, string p_sCatalogNumberText)
        {
            bool bContainedInSelectedGroup = false;
            foreach (CatalogNumberOptionCode code in p_group.Options)
            {
                if (p_sCatalogNumberText.StartsWith(code.Name))
                {
                    bContainedInSelectedGroup = true;
                    break;
                }
            }
            return bContainedInSelectedGroup;
        }


        /// <summary>
        /// Exposes the resolved dependee so GetUpdatePassNumber of another complex option can walk
        /// the chain; it is null before ResolveConditionalReferense runs.
        /// </summary>
        public CatalogNumberOption OptionDependentOn
        {
            get { return m_catalogNumberOptionDependentOn;}
        }

        /// <summary>
        /// Returns a copy of the codes of the group activated by the given id, so the caller can
        /// change the list without altering the group. Returns null when no group has that id.
        /// </summary>
        public List<CatalogNumberOptionCode> GetOptionCodeListForSelection(string p_sSelectedId)
        {
            List<CatalogNumberOptionCode> tempOptionsList = null;
            foreach (OptionGroup group in m_lsOptionGroups)
            {
                if (group.ActivationId == p_sSelectedId)
                {
                    tempOptionsList = new List<CatalogNumberOptionCode>(group.Options);
                    break;
                }
            }
            return tempOptionsList;
        }

        #endregion

        /// <summary>
        /// The local variable actually holds the matching code's Enabled value. The method returns
        /// true only when a code with exactly this name in the selected group is not enabled. No
        /// selected group, or no matching name, gives false.
        /// </summary>
        private bool IsOptionDisabled(string p_sOptionText)
        {
            bool bIsDisabled = true; ;
            if(m_selectedOptionGroup != null)
            {
                foreach (CatalogNumberOptionCode code in m_selectedOptionGroup.Options)
                {
                    if (code.Name == p_sOptionText)
                    {
                        bIsDisabled = code.Enabled;
                        break;
                    }
                }
            }
            return !bIsDisabled;
        }

        /// <summary>
        /// Runs each time the dependee changes its selected code, through the subscription made in
        /// ResolveConditionalReferense.
        /// </summary>
        private void OptionDependentOnSelectedOptionChangedEventHandler(CatalogNumberOption p_sender)
        {
            SelectOptionGroupForCurrentSelection(p_sender);
        }

        /// <summary>
        /// The dependee's selected code, which must not be null, picks the group whose activation
        /// id equals that code's ID. If that group is already selected, nothing happens. A
        /// selection that activates none of the groups throws the unresolved reference message.
        /// </summary>
        private void SelectOptionGroupForCurrentSelection(CatalogNumberOption p_senderCatalogNumberOption)
        {
            bool bFoundActivationId = false;
            foreach (OptionGroup group in m_lsOptionGroups)
            {
                if (group.ActivationId == p_senderCatalogNumberOption.SelectedOptionCode.ID)
                {
                    bFoundActivationId = true;
                    if (!Object.ReferenceEquals(m_selectedOptionGroup, group))
                    {
                        m_selectedOptionGroup = group;
                        // The list-changed event fires before a default code is picked, so on a
                        // group's first activation, handlers can see no selected code.
                        InvokeOptionListChangedEvent(this);
                        if (group.SelectedOption == null && group.Options.Count > 0)
                        {
                            // Groups remember their own selection, so switching away and back
                            // restores the earlier code instead of falling back to the first.
                            group.SelectedOption = group.Options[0];
                        }
                        if (group.SelectedOption != null)
                        {
                            SelectedOptionCode = group.SelectedOption;
                        }
                    }
                    //else it's already selected
                }
            }
            if(!bFoundActivationId)
            {
                throw new ApplicationException(m_sUnresolvedReferenceMessage);
            }
        }


        /// <summary>
        /// Holds the codes offered for one activation id of the dependee, plus the code last chosen
        /// while this group was active.
        /// </summary>
        class OptionGroup
        {
            private List<CatalogNumberOptionCode> m_options = new List<CatalogNumberOptionCode>();
            private string m_sOptionActivationId = null;
            private CatalogNumberOptionCode m_selectedOption = null;

            public OptionGroup(string p_sOptionActivationId)
            {
                m_sOptionActivationId = p_sOptionActivationId;
            }

            public List<CatalogNumberOptionCode> Options
            {
                get { return m_options; }
            }

            public string ActivationId
            {
                get { return m_sOptionActivationId; }
            }

            public CatalogNumberOptionCode SelectedOption
            {
                get { return m_selectedOption; }
                // Null clears the selection; any other value must be one of this group's codes, or
                // ANSICatalogNumberException is thrown.
                set
                {
                    if(value != null)
                    {
                        if(! m_options.Contains(value))
                        {
                            throw new ANSICatalogNumberException("Option code is not part of OptionGroup");
                        }
                    }
                    m_selectedOption = value;
                }
            }
        }
    }
}
