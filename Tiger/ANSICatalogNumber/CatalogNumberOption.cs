/*
 * Abstract base for one selectable position of a catalog number. It holds shared state: localized
 * messages, an optional background color and plus code identity. Most public properties hand off
 * to an abstract or virtual hook that a subclass implements. Construction reads localized texts
 * from the resource dictionary and reads the plus code category, family, option and revision from
 * the option's XML element. Setting SelectedOptionCode stores the code through the subclass and
 * then raises SelectedOptionChangedEvent, while subclasses raise OptionListChangedEvent through
 * InvokeOptionListChangedEvent. GetPlusCodes walks this option, its plus code items and then the
 * selected code, passing a growing parent list down the tree.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    internal abstract class CatalogNumberOption : IPlusCodeSource, IPlusCodeItem
    {
        public delegate void SelectedOptionChanged(CatalogNumberOption p_sender);
        public delegate void OptionListChanged(CatalogNumberOption p_sender);
        public event SelectedOptionChanged SelectedOptionChangedEvent;
        public event OptionListChanged OptionListChangedEvent;
        /// <summary>
        /// Null means no color has been chosen, and BackgroundColor then reports the system Window
        /// color instead.
        /// </summary>
        private Color? m_backgroundColor = null;
        private string m_sCategory = null;
        private string m_sFamily = null;
        private string m_sOption = null;
        private string m_sRevision = null;
        /// <summary>
        /// Plus code items read from the XML; GetPlusCodes builds one code per item, placed beneath
        /// this option in the parent list.
        /// </summary>
        private List<IPlusCodeItem> m_plusCodeItemList = null;

        #region Variables for local used text
        /// <summary>
        /// Resource dictionary keys; when a key is present, its value replaces the English default
        /// text that follows it.
        /// </summary>
        private const string INVALIDOPTION = "InvalidOption";
        private string m_sInvalidOptionMessage = "Invalid option";
        private const string OPTIONDISABLED = "OptionDisabled";
        private string m_sOptionDisabled = "Option not currently available";
        #endregion

        public CatalogNumberOption(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            LocalizeResources(p_resourceDictionary);
            SetPlusCodes(p_optionXmlElement);
        }
        #region PlusCode Handling

        private void SetPlusCodes(XmlElement p_optionXmlElement)
        {
            // The element is read as Root here, while CatalogNumberOptionCode reads its own
            // elements as Node.
            PlusCodeBuilder plusCodeBuilder = new PlusCodeBuilder(p_optionXmlElement, PlusCodeBuilder.PlusCodeType.Root);
            this.m_sCategory = plusCodeBuilder.Category;
            this.m_sFamily = plusCodeBuilder.Family;
            this.m_sOption = plusCodeBuilder.Option;
            this.m_sRevision = plusCodeBuilder.Revision;
            this.m_plusCodeItemList = plusCodeBuilder.PlusCodeItems;
        }
        #endregion

        private void LocalizeResources(Dictionary<string, object> p_resourceDictionary)
        {
            if (p_resourceDictionary != null)
            {
                if (p_resourceDictionary.ContainsKey(CatalogNumberOption.INVALIDOPTION))
                {
                    // ToString lets any resource object, not only a string, supply the message
                    // text.
                    this.m_sInvalidOptionMessage = p_resourceDictionary[CatalogNumberOption.INVALIDOPTION].ToString();
                }
                if (p_resourceDictionary.ContainsKey(CatalogNumberOption.OPTIONDISABLED))
                {
                    this.m_sOptionDisabled = p_resourceDictionary[CatalogNumberOption.OPTIONDISABLED].ToString();
                }
            }
        }
        public string ErrorText
        {
            get
            {
                return GetErrorText();
            }
        }
        public Color BackgroundColor
        {
            get
            {
                // Falls back to the system Window color when the hook returns null, so callers
                // always receive a usable Color.
                return GetBackGroundColor().GetValueOrDefault(Color.FromKnownColor(KnownColor.Window));
            }
            set
            {
                SetBackgroundColor(value);
            }
        }

        public void ResetBackgroundColor()
        {
            SetBackgroundColor(null);
        }

        public bool IsBackgrounColorSet
        {
            get
            {
                // Reads the field directly rather than the virtual GetBackGroundColor, so it
                // reflects only what the base SetBackgroundColor stored.
                return (m_backgroundColor.HasValue);
            }
        }

        #region Abstract methods
        public abstract List<CatalogNumberOptionCode> GetCatalogOptionCodes(bool p_bIncludeDisabled, bool p_bIncludeAlternateOptions);
        public abstract string GetSelectionFromCatalogNumber(StringBuilder p_workingCatalogNumber);
        public abstract ValidationState Validate(StringBuilder p_catalogNumber, CatalogNumberTextFormatter p_formatter);
        public abstract void Validate(CatalogNumberValidationContext p_validationContext);
        #endregion

        #region Abstract properties
        public List<CatalogNumberOptionCode> OptionCodes
        {
            get
            {
                return this.GetOptionCodes();
            }
        }
        protected abstract List<CatalogNumberOptionCode> GetOptionCodes();

        public CatalogNumberOptionCode SelectedOptionCode
        {
            get
            {
                return this.GetSelectedOptionCode();
            }
            set
            {
                // The subclass stores the new code first, so handlers see the updated selection.
                // The event fires on every set, even when the same code is assigned again, but
                // only when a handler is subscribed.
                SetSelectedOptionCode(value);
                if (SelectedOptionChangedEvent != null)
                {
                    SelectedOptionChangedEvent(this);
                }
            }
        }
        protected abstract CatalogNumberOptionCode GetSelectedOptionCode();
        protected abstract void SetSelectedOptionCode(CatalogNumberOptionCode p_code);

        public int Count 
        { 
            get 
            {
                // Reports the subclass's maximum number of option codes, which comes from its own
                // hook rather than from the OptionCodes list.
                return GetMaxCountOfOptionCodes();
            } 
        }
        protected abstract int GetMaxCountOfOptionCodes();

        public string ID
        {
            get
            {
                return GetID();
            }
        }
        protected abstract string GetID();
        public string Name
        {
            get
            {
                return GetName();
            }
        }
        protected abstract string GetName();
        public string Description
        {
            get
            {
                return GetDescription();
            }
        }
        protected abstract string GetDescription();
        protected abstract void SetOptionBasedOnCatalogNumber(StringBuilder p_catalogNumber, int p_pass);

        protected abstract string GetErrorText();


        public bool CanEdit
        {
            get
            {
                return GetCanEdit();
            }
        }
        protected abstract bool GetCanEdit();

        #endregion

        /// <summary>
        /// Empty by default; a subclass overrides it to resolve references against the full list of
        /// options.
        /// </summary>
        public virtual void ResolveConditionalReferense(List<CatalogNumberOption> p_lsOptions)
        {
        }

        public override string ToString()
        {
            return Description;
        }

        public void UpdateForNewCatalogNumber(StringBuilder p_catalogNumber, int pass)
        {
            // Passes the working catalog number and the pass number unchanged to the subclass
            // hook.
            SetOptionBasedOnCatalogNumber(p_catalogNumber,pass);
        }

        public virtual void AppendSelectedOptionCodeText(StringBuilder p_optionCodeText)
        {
            // Without a selection a single question mark is appended. For example, two options
            // appending in turn, one with code A selected and one with nothing selected, produce
            // "A?".
            if (SelectedOptionCode != null)
            {
                p_optionCodeText.Append(SelectedOptionCode.Name);
            }
            else
            {
                p_optionCodeText.Append("?");
            }
        }
        protected string InvalidOptionMessage
        {
            get
            {
                return m_sInvalidOptionMessage;
            }
        }
        protected string OptionDisabledMessage
        {
            get
            {
                return m_sOptionDisabled;
            }
        }

        protected void InvokeOptionListChangedEvent(CatalogNumberOption p_sender)
        {
            if (OptionListChangedEvent != null)
            {
                OptionListChangedEvent(p_sender);
            }
        }

        public virtual CatalogNumberOptionCode GetOptionCode(string p_sOptionCodeName)
        {
            CatalogNumberOptionCode result = null;
            // A null or empty name returns null without searching. Otherwise the first code whose
            // Name matches exactly (ordinal, case-sensitive) is returned, and no match also gives
            // null.
            if (!string.IsNullOrEmpty(p_sOptionCodeName))
            {
                foreach (CatalogNumberOptionCode code in GetOptionCodes())
                {
                    if (code.Name == p_sOptionCodeName)
                    {
                        result = code;
                        break;
                    }
                }
            }
            return result;
        }

        #region BackgroundColor
        protected virtual Color? GetBackGroundColor()
        {
            return this.m_backgroundColor;
        }

        protected virtual void SetBackgroundColor(Color? p_color)
        {
            this.m_backgroundColor = p_color;
        }
        #endregion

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
            // The copy leaves the caller's list unchanged and adds this option, so its items and
            // selected code are built beneath it.
            List<IPlusCodeItem> parentList = new List<IPlusCodeItem>(p_parentList);
            parentList.Add(this);
            List<string> returnList = new List<string>();
            // This option's own code is built against the caller's list, which does not contain
            // this option; a null result adds nothing.
            string plusCode = PlusCodeBuilder.Build(p_parentList, this);
            if (plusCode != null)
                returnList.Add(plusCode);
            foreach (PlusCodeItem plusCodeItem in this.m_plusCodeItemList)
            {
                string itemPlusCode = PlusCodeBuilder.Build(parentList, plusCodeItem);
                if (itemPlusCode != null)
                    returnList.Add(itemPlusCode);
            }
            // The selected code contributes its own codes after this option's items, and with no
            // selection nothing more is added. For example, an option with two items and no
            // selection yields at most three codes.
            if (SelectedOptionCode != null)
            {
                IPlusCodeSource source = SelectedOptionCode;            
                returnList.AddRange(source.GetPlusCodes(parentList));
            }
            return returnList;
        }
        #endregion
    }
}
