/*
 * Drives a catalog-number selection page through four Windows Forms controls that the caller
 * passes in: a combo box of relay types, a grid with one option-code drop-down per option, an
 * optional description label, and a rich text box that holds the catalog number. The constructor
 * reads a configuration file, which may be deflate-compressed, and builds RelayType objects keyed
 * by name from it. It then fills the controls and wires their events. Choosing a relay type,
 * picking an option code and typing a number all lead to validation by the selected relay type,
 * which colours the text through a shared formatter and raises CatalogNumberValidatedEvent. On an
 * invalid number the page either plays a sound or, in message-box mode, shows a message and has a
 * timer put back the last valid number.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.IO.Compression;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// An instance owns none of its controls. It keeps state that its event handlers share: the
    /// last valid number, the previous validation state and cached drop-down widths.
    /// </summary>
    public class CatalogNumberSelectionManager
    {
        #region Data Members
        /// <summary>
        /// The parsed document's root element must have this name, which is checked with
        /// Trace.Assert. It is also the first step of the "Items/Options/Option" path that
        /// ConfigureOptions reads.
        /// </summary>
        private const string CONFIGURATIONFILEROOTELEMENT = "Items";
        /// <summary>
        /// The loading loop turns each direct child of the root with this name into one RelayType
        /// and ignores every other child.
        /// </summary>
        private const string CONFIGURATIONFILEPRODUCTELEMENT = "Relay";
        private const string ANSICATALOGNUMBERCONFIGURATIONFILENAME = "ANSIOrderNumberConfiguration";
        /// <summary>
        /// The compressed form of the configuration is looked for before the XML form in each
        /// folder. Any file whose extension is not .xml is inflated with DeflateStream.
        /// </summary>
        private const string ANSICATALOGNUMBERCONFIGURATIONBINFILENAME = "ANSIOrderNumberConfiguration.dat";
        private const string ANSICATALOGNUMBERCONFIGURATIONXMLFILENAME = "ANSIOrderNumberConfiguration.xml";
        /// <summary>
        /// This is the lower bound, in pixels, for an option drop-down's width; a narrower measured
        /// width is raised to it.
        /// </summary>
        private const int MINDROPDOWNCOLUMNWIDTH = 128;
        /// <summary>
        /// When the resource dictionary has this key, its text replaces the default message of the
        /// exception that is thrown when loading fails.
        /// </summary>
        private const string FAILEDTOLOADCONFIGURATIONFILE = "FailedToLoadConfigurationFile";
        /// <summary>
        /// Example: a compressed file of 2,000 bytes is inflated through a 20,000-byte buffer, one
        /// chunk per Read call.
        /// </summary>
        private const int MAXCOMPRESSIONRATIO = 10;
        /// <summary>
        /// This sequence joins an option code's name to its description in drop-down text.
        /// GetOptionCodeNameFromText splits the text at the first occurrence of the sequence to get
        /// the name back.
        /// </summary>
        private const string ITEMSEPERATOR = "      -    ";

        //Events
        public delegate void CatalogNumberValidatedHandler(bool p_bValid);

        /// <summary>
        /// Relay types are keyed by RelayType.Name and filled once during loading. A duplicate name
        /// makes Add throw, which stops loading. The combo box lists the values in the order the
        /// dictionary enumerates them.
        /// </summary>
        private Dictionary<string, RelayType> m_relayDictionary = new System.Collections.Generic.Dictionary<string, RelayType>();
        /// <summary>
        /// The field is static, so a folder set through AssemblyPath applies to every instance that
        /// loads after it. Null or empty means the folder of the executing assembly is used.
        /// </summary>
        private static string m_sAssemblyPath = null;

        /// <summary>
        /// Sets how option-code cells show their drop-down arrow: always, never, or only for
        /// options whose CanEdit is true. The configuration entry named OptionCodeComboBoxStyle
        /// chooses the value.
        /// </summary>
        private enum OptionCodeComboBoxStyle
        {
            ComboBox, Nothing, ComboBoxIfEdit
        }

        //Controls
        private ComboBox m_basicTypeComboBox = null;
        /// <summary>
        /// This label may be null; every write to it is preceded by a null check.
        /// </summary>
        private Label m_functionDescriptionLabel = null;
        /// <summary>
        /// Cells are addressed by index. Column 0 holds the CatalogNumberOption object. Column 1 is
        /// the option-code combo cell, whose Tag is the same option. Column 2 exists only when the
        /// grid has more than two columns and shows the selected code's description.
        /// </summary>
        private DataGridView m_optionsDataGridView = null;
        /// <summary>
        /// Text shown here is produced as RTF by m_formatter, so it keeps the colours set by the
        /// last validation.
        /// </summary>
        private RichTextBox m_catalogNumberRichTextBox = null;

        //Attributes
        private CatalogNumberTextFormatter m_formatter = new CatalogNumberTextFormatter();
        /// <summary>
        /// Built from the configuration root while loading and also assigned to the static
        /// CatalogNumberOptionFactory.FunctionFactory, so option creation uses the same factory.
        /// </summary>
        private ANSIFunctionFactory m_ANSIFunctionFactory = null;
        /// <summary>
        /// This default holds unless the configuration has an OptionCodeComboBoxStyle entry whose
        /// text exactly matches one of the enum names.
        /// </summary>
        private OptionCodeComboBoxStyle m_eOptionCodeComboBoxStyle = OptionCodeComboBoxStyle.ComboBoxIfEdit;
        /// <summary>
        /// This is the baseline for Dirty, and only the Dirty setter changes it.
        /// </summary>
        private string m_sLastGeneratedCatalogNumber = String.Empty;
        /// <summary>
        /// Kept so that, outside message-box mode, the exclamation sound plays only when the
        /// validation state changes from one check to the next.
        /// </summary>
        private ValidationState m_ePreviousValidState = ValidationState.Valid;
        /// <summary>
        /// This stays true unless a DisplayPlusCode entry exists; that entry gives true only for
        /// the text TRUE, in any letter case.
        /// </summary>
        private bool m_bDisplayPlusCode = true;
        /// <summary>
        /// False by default. A LoadAllLogicalNodes entry with any text other than FALSE, in any
        /// case, makes it true.
        /// </summary>
        private bool m_bLoadAllLogicalNodes = false;
        /// <summary>
        /// An SCLFile entry with any text other than MULTIPLE makes this false. While it is false,
        /// SelectedConfigurationFile returns null.
        /// </summary>
        private bool m_bMultipleSCLFiles = true;
        /// <summary>
        /// Chooses between two reactions to an invalid number: a message box plus timed restore, or
        /// a system sound. Any configured text other than FALSE turns the message box on.
        /// </summary>
        private bool m_bDisplayUnavailableOptionsInMessageBox = false;
        /// <summary>
        /// The restore timer puts this number back. It is seeded from the initially selected relay
        /// type and replaced after every successful validation.
        /// </summary>
        private string m_sLastValidCatalogNumber = String.Empty;
        /// <summary>
        /// Used as a one-shot timer: it is started after an error message box and stopped in its
        /// first tick.
        /// </summary>
        private Timer m_restoreCatalogNumberTimer = new Timer();
        /// <summary>
        /// Caches each option's drop-down width after it is measured once, so rebuilding the rows
        /// does not measure again.
        /// </summary>
        private Dictionary<CatalogNumberOption, int> m_optionWidthDictionary = new Dictionary<CatalogNumberOption, int>();

        //Localized text
        private string m_sInternalErrorMessage = "Internal error";
        /// <summary>
        /// These English texts are defaults. LocalizeText replaces each one whose key is present in
        /// the resource dictionary.
        /// </summary>
        private string m_sUnableToUpdateForSelectionMessage = "Unable to update for selection";
        private string m_sRetryConfigurationWizardMessage = "Retry configuration wizard";
        private string m_sOptionNotAvailableMessage = "Option is not currently available.\nPlease contact DRAVEVIO for availability.";
        private string m_sInvalidCombinationMessage = "Combination of options is not allowed\nPlease select a different configuration";
        private string m_sInvalidConfigurationMessage = "Invalid Configuration";
        private string m_sErrorMessageTitleMessage = "Order Code Error";
        #endregion

        #region Constructors
        /// <summary>
        /// Stores the controls first, then sets up the timer, resets the colour index, localizes
        /// the texts and loads the configuration into m_relayDictionary. Only after that are the
        /// controls filled from the dictionary. If the configuration cannot be found, read or
        /// parsed, the constructor throws ANSICatalogNumberException before any control is
        /// populated or wired.
        /// </summary>
        public CatalogNumberSelectionManager(RichTextBox p_catalogNumberRichTextBox, ComboBox p_basicTypeComboBox,
            DataGridView p_optionsDataGridView, Label p_functionDescriptionLabel, Dictionary<string, Object> p_resourceDictionary)
        {
            m_catalogNumberRichTextBox = p_catalogNumberRichTextBox;
            m_basicTypeComboBox = p_basicTypeComboBox;
            m_optionsDataGridView = p_optionsDataGridView;
            m_functionDescriptionLabel = p_functionDescriptionLabel;

            // The tick is handled through the message loop, so the restore runs only after the
            // handler that started the timer has returned and the modal message box has closed.
            m_restoreCatalogNumberTimer.Interval = 100;
            m_restoreCatalogNumberTimer.Tick += new EventHandler(RestoreCatalogNumberTimerTickEventHandler);

            // Resets the colour index before the configuration is loaded, so colours handed out
            // while building this instance start again from the beginning of the sequence.
            ColorFactory.GetInstance().ResetColorIndex();
            LocalizeText(p_resourceDictionary);
            // Must run before InitializeControls, because the combo box and grid are filled from
            // m_relayDictionary, which this call populates.
            LoadConfigurationXmlFile(p_resourceDictionary);
            InitializeControls();
        }

        /// <summary>
        /// Looks up seven fixed keys and converts each value found with ToString. A null
        /// dictionary, or a missing key, leaves the matching default text in place.
        /// </summary>
        private void LocalizeText(Dictionary<string, Object> p_resourceDictionary)
        {
            if (p_resourceDictionary != null)
            {
                const string INTERNALERRORTEXT = "InternalError";
                if (p_resourceDictionary.ContainsKey(INTERNALERRORTEXT))
                {
                    m_sInternalErrorMessage = p_resourceDictionary[INTERNALERRORTEXT].ToString();
                }

                const string UNABLETOUPDATETEXT = "UnableToUpdateForSelection";
                if (p_resourceDictionary.ContainsKey(UNABLETOUPDATETEXT))
                {
                    m_sUnableToUpdateForSelectionMessage = p_resourceDictionary[UNABLETOUPDATETEXT].ToString();
                }

                const string RETRYCONFIGURATIONWIZARDTEXT = "RetryConfigurationWizard";
                if (p_resourceDictionary.ContainsKey(RETRYCONFIGURATIONWIZARDTEXT))
                {
                    m_sRetryConfigurationWizardMessage = p_resourceDictionary[RETRYCONFIGURATIONWIZARDTEXT].ToString();
                }

                const string OPTIONNOTAVAILABLETEXT = "OptionNotAvailable";
                if (p_resourceDictionary.ContainsKey(OPTIONNOTAVAILABLETEXT))
                {
                    m_sOptionNotAvailableMessage = p_resourceDictionary[OPTIONNOTAVAILABLETEXT].ToString();
                }

                const string INVALIDCOMBINATIONTEXT = "InvalidCombination";
                if (p_resourceDictionary.ContainsKey(INVALIDCOMBINATIONTEXT))
                {
                    m_sInvalidCombinationMessage = p_resourceDictionary[INVALIDCOMBINATIONTEXT].ToString();
                }

                const string INVALIDCONFIGURATIONTEXT = "InvalidConfiguration";
                if (p_resourceDictionary.ContainsKey(INVALIDCONFIGURATIONTEXT))
                {
                    m_sInvalidConfigurationMessage = p_resourceDictionary[INVALIDCONFIGURATIONTEXT].ToString();
                }

                const string ORDERCODEERRORTEXT = "OrderCodeErrorTitle";
                if (p_resourceDictionary.ContainsKey(ORDERCODEERRORTEXT))
                {
                    m_sErrorMessageTitleMessage = p_resourceDictionary[ORDERCODEERRORTEXT].ToString();
                }
            }
        }
        #endregion

        #region Public Event method
        public event CatalogNumberValidatedHandler CatalogNumberValidatedEvent;
        #endregion

        #region Event Callbacks
        /// <summary>
        /// Stops the timer first so it fires only once. It then writes the last valid number back
        /// in normal appearance, re-syncs the relay selection and grid cells with that text, and
        /// refreshes error marks and descriptions.
        /// </summary>
        private void RestoreCatalogNumberTimerTickEventHandler(Object sender, EventArgs e)
        {
            m_restoreCatalogNumberTimer.Stop();

            m_formatter.ClearText();
            m_formatter.AppendText(m_sLastValidCatalogNumber, CatalogNumberTextFormatter.TextAppearanceType.Normal);
            m_catalogNumberRichTextBox.Rtf = m_formatter.RTF;
            UpdateControlsBasedOnCatalogNumber();
            DisplayOptionCodeErrorsAndDescriptions();
        }

        /// <summary>
        /// Column 1 displays only the option code's name: the item text name + ITEMSEPERATOR +
        /// description is shown as the name alone. Empty values, and cells in other columns, are
        /// reported as unformatted, so the grid's own formatting applies.
        /// </summary>
        private void OptionsDataGridViewCellFormattingEventHandler(Object p_sender, DataGridViewCellFormattingEventArgs p_eventArgs)
        {
            bool bFormatApplied = false;
            if (p_eventArgs.ColumnIndex == 1)
            {
                String sOption = p_eventArgs.Value.ToString();
                if (sOption.Length > 0)
                {
                    p_eventArgs.Value = GetOptionCodeNameFromText(sOption);
                    bFormatApplied = true;
                }
            }
            p_eventArgs.FormattingApplied = bFormatApplied;
        }

        /// <summary>
        /// Runs when the text box is validated, for example when focus leaves it. It first syncs
        /// the relay selection and grid from the typed text, then removes spaces and validates,
        /// which recolours the text and raises the event.
        /// </summary>
        private void ValidatingCatalogNumberRichEditTextBoxEventHandler(Object p_sender, System.ComponentModel.CancelEventArgs p_Args)
        {
            UpdateControlsBasedOnCatalogNumber();
            m_catalogNumberRichTextBox.Text = m_catalogNumberRichTextBox.Text.Replace(" ", String.Empty);
            ValidateCatalogNumberText(m_catalogNumberRichTextBox.Text);
        }

        /// <summary>
        /// Drops the list open as soon as the editing combo box gets focus, so a single click both
        /// starts the edit and shows the codes.
        /// </summary>
        private void OptionCodeComboBoxEnterEventHandler(Object p_senderObject, EventArgs p_eventArgs)
        {
            ComboBox optionCodeComboBox = (ComboBox)p_senderObject;
            optionCodeComboBox.DroppedDown = true;
        }

        /// <summary>
        /// Owner-draws the relay type list. A relay type whose Enabled is false is drawn with gray
        /// text, and with hatched sky blue when highlighted. The edit portion (ComboBoxEdit) keeps
        /// the window background and draws text at y=2; list items use their own bounds and the
        /// relay type's BackgroundColor if one is set. A disabled combo box draws every item in
        /// ControlLight and GrayText.
        /// </summary>
        private void BasicTypeComboBoxDrawItemEventHandler(Object p_senderObject, DrawItemEventArgs p_drawItemEventArgs)
        {
            ComboBox senderComboBox = (ComboBox)p_senderObject;
            Brush backgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
            Brush textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));
            float fTextLocationY = 2f;
            bool bBasicTypeEnabled = true;
            Color basicTypeBackgroundColor = Color.FromKnownColor(KnownColor.Window);

            if (senderComboBox.Enabled)
            {
                RelayType selectedRelayDataSource = (RelayType)senderComboBox.Items[p_drawItemEventArgs.Index];
                bBasicTypeEnabled = selectedRelayDataSource.Enabled;
                if (selectedRelayDataSource.BackgroundColor.HasValue)
                {
                    basicTypeBackgroundColor = selectedRelayDataSource.BackgroundColor.Value;
                }
                if ((p_drawItemEventArgs.State & DrawItemState.ComboBoxEdit) == 0)
                {
                    fTextLocationY = p_drawItemEventArgs.Bounds.Location.Y;
                    if ((p_drawItemEventArgs.State & DrawItemState.Selected) != 0)
                    {
                        backgroundBrush = Brushes.SkyBlue;
                        if (!bBasicTypeEnabled)
                        {
                            backgroundBrush = new HatchBrush(HatchStyle.Percent60, Color.SkyBlue, Color.White);
                        }
                    }
                    else
                    {
                        backgroundBrush = new SolidBrush(basicTypeBackgroundColor);
                    }
                }
                if (!bBasicTypeEnabled)
                {
                    textBrush = Brushes.Gray;
                }
            }
            else
            {
                backgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.ControlLight));
                textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));
            }
            p_drawItemEventArgs.Graphics.FillRectangle(backgroundBrush, p_drawItemEventArgs.Bounds);
            p_drawItemEventArgs.Graphics.DrawString(senderComboBox.Items[p_drawItemEventArgs.Index].ToString(),
                    p_drawItemEventArgs.Font, textBrush, 2f, fTextLocationY);
        }

        /// <summary>
        /// Owner-draws the option codes in the editing combo box. The enabled flag and colour come
        /// from the current row's option, using the draw index to pick from its OptionCodes. That
        /// match works because InitializeOptionCodeComboBoxCell adds items in OptionCodes order.
        /// Unlike the relay type list, gray text is applied only to list items and not to the edit
        /// portion. A read-only grid draws everything in ControlLight and GrayText.
        /// </summary>
        private void OptionCodeComboBoxDrawItemEventHandler(Object p_senderObject, DrawItemEventArgs p_drawItemEventArgs)
        {
            ComboBox senderComboBox = (ComboBox)p_senderObject;
            Brush backgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
            Brush textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));
            float fTextLocationY = 2f;
            bool bOptionCodeEnabled = true;
            Color optionCodeBackgroundColor = Color.FromKnownColor(KnownColor.Window);

            if (!m_optionsDataGridView.ReadOnly)
            {
                if (m_optionsDataGridView.CurrentRow.Cells[1].Tag != null)
                {
                    if (m_optionsDataGridView.CurrentRow.Cells[1].Tag is CatalogNumberOption)
                    {
                        CatalogNumberOption optionCodeSource = (CatalogNumberOption)m_optionsDataGridView.CurrentRow.Cells[1].Tag;
                        List<CatalogNumberOptionCode> allOptionCodes = optionCodeSource.OptionCodes;
                        CatalogNumberOptionCode selectedCode = allOptionCodes[p_drawItemEventArgs.Index];
                        bOptionCodeEnabled = selectedCode.Enabled;
                        if (selectedCode.BackgroundColor.HasValue)
                        {
                            optionCodeBackgroundColor = selectedCode.BackgroundColor.Value;
                        }
                    }
                }
                if ((p_drawItemEventArgs.State & DrawItemState.ComboBoxEdit) == 0)
                {
                    fTextLocationY = p_drawItemEventArgs.Bounds.Location.Y;
                    if ((p_drawItemEventArgs.State & DrawItemState.Selected) != 0)
                    {
                        backgroundBrush = Brushes.SkyBlue;
                        if (!bOptionCodeEnabled)
                        {
                            backgroundBrush = new HatchBrush(HatchStyle.Percent60, Color.SkyBlue, Color.White);
                        }
                    }
                    else
                    {
                        backgroundBrush = new SolidBrush(optionCodeBackgroundColor);
                    }
                    if (!bOptionCodeEnabled)
                    {
                        textBrush = Brushes.Gray;
                    }
                }
            }
            else
            {
                backgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.ControlLight));
                textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));
            }
            p_drawItemEventArgs.Graphics.FillRectangle(backgroundBrush, p_drawItemEventArgs.Bounds);
            p_drawItemEventArgs.Graphics.DrawString(senderComboBox.Items[p_drawItemEventArgs.Index].ToString(),
                    p_drawItemEventArgs.Font, textBrush, 2f, fTextLocationY);

            // After drawing, copies the description of the option's currently selected code into
            // column 2 of the selected row, so the description follows the selection while the
            // list is open.
            DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)m_optionsDataGridView.SelectedRows[0].Cells[1];
            if (cell.Tag != null)
            {
                if (cell.Tag is CatalogNumberOption)
                {
                    CatalogNumberOption optionCodeSource = cell.Tag as CatalogNumberOption;
                    m_optionsDataGridView.SelectedRows[0].Cells[2].Value = optionCodeSource.SelectedOptionCode.Description;
                }
            }
        }

        /// <summary>
        /// Each time the grid shows its editing control, the control is passed on to be configured;
        /// the `as` cast yields null when the control is not a ComboBox.
        /// </summary>
        private void OptionsDataGridViewEditingControlShowingEventHandler(Object p_sender, DataGridViewEditingControlShowingEventArgs p_Args)
        {
            ConfigureComboBoxForEditing(p_Args.Control as ComboBox);
        }

        /// <summary>
        /// Runs on every selection in the open drop-down. It stores the chosen code in the row's
        /// option and refills the text box from the selected relay type's CatalogNumber. The box's
        /// plain text is then written back to that relay type and validated. If validation fails in
        /// message-box mode, the combo text is reset to column 1's committed value.
        /// </summary>
        private void OptionCodeComboBoxSelectedIndexChangedEventHandler(Object p_senderObject, EventArgs p_eventArgs)
        {
            UpdateSelectedOptionCodeFromEditingControl();
            UpdateCatalogNumberTextField();
            RelayType relayType = m_basicTypeComboBox.SelectedItem as RelayType;
            relayType.CatalogNumber = m_catalogNumberRichTextBox.Text;

            if (!ValidateAndDisplayCatalogNumber(relayType.CatalogNumber, relayType))
            {
                if (m_bDisplayUnavailableOptionsInMessageBox)
                {
                    ComboBox senderComboBox = (ComboBox)p_senderObject;
                    senderComboBox.Text = m_optionsDataGridView.SelectedRows[0].Cells[1].Value.ToString();
                }
            }
            DisplayOptionCodeErrorsAndDescriptions();
            DisplayFunctionInformationFromEditingControl();
        }

        /// <summary>
        /// When editing of a cell ends, the row's edited value is committed to its option.
        /// </summary>
        private void DataGridViewCellEndEditHandler(Object p_sender, DataGridViewCellEventArgs p_Args)
        {
            CleanupAfterEditingRow(m_optionsDataGridView.Rows[p_Args.RowIndex]);
        }

        private void BasicTypeComboBoxSelectedIndexChangedEventHandler(Object p_sender, EventArgs p_Args)
        {
            UpdateControlsForNewBasicType();
        }

        /// <summary>
        /// A click in column 1 may start editing; every click refreshes the description for the
        /// current row.
        /// </summary>
        private void DataGridViewCellClickEventHandler(Object p_sender, DataGridViewCellEventArgs p_Args)
        {
            if (p_Args.ColumnIndex == 1)
            {
                HandleUserRequestOfOptionChange();
            }
            DisplayFunctionInformationForCurrentSelectionInCurrentCell();
        }

        /// <summary>
        /// Handles grid data errors, such as a cell value missing from its item list, without
        /// throwing or showing the grid's default dialog, and cancels the operation that caused the
        /// error.
        /// </summary>
        private void DataGridViewCellDataErrorEventHandler(Object p_sender, DataGridViewDataErrorEventArgs p_Args)
        {
            p_Args.ThrowException = false;
            p_Args.Cancel = true;
        }

        /// <summary>
        /// An option raises this when its list of codes changes; the handler then refills that
        /// option's combo cell.
        /// </summary>
        private void OptionListChangedEventHandler(CatalogNumberOption p_sender)
        {
            UpdateOptionListComboBox(p_sender);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Method that should be called when the option wizard page first activated.
        /// </summary>
        public void WizardPageEntered()
        {
            // Rows are rebuilt every time the page is entered, so the grid reflects the currently
            // selected relay type. The text box background then shows ReadOnly as ControlLight and
            // editable as the window colour.
            ReinitializeOptions();
            String sCatalogNumber = m_catalogNumberRichTextBox.Text;
            if (m_catalogNumberRichTextBox.ReadOnly)
            {
                m_catalogNumberRichTextBox.BackColor = Color.FromKnownColor(KnownColor.ControlLight);
            }
            else
            {
                m_catalogNumberRichTextBox.BackColor = Color.FromKnownColor(KnownColor.Window);
            }
        }
        /// <summary>
        /// Method that should be called when the option wizard page is exited
        /// </summary>
        public void WizardPageExited()
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Property that returns the catalog number of the selected relay type.  It is null if
        /// no relay type is selected.
        /// </summary>
        public string CatalogNumber
        {
            // Returns null when no relay type is selected, because SelectedRelay comes from an
            // `as` cast of the combo box's SelectedItem.
            get
            {
                string catalogNumber = null;
                if (SelectedRelay != null)
                {
                    catalogNumber = SelectedRelay.CatalogNumber;
                }
                return catalogNumber;
            }
            set
            {
                // Only a number that matches some relay type is accepted. The first match in
                // dictionary order receives the value; a number that matches none is dropped
                // without an error. The grid and text are then rebuilt and validated for whichever
                // relay type the combo box has selected.
                RelayType relayType = FindMatchForCatalogNumber(value);
                if (relayType != null)
                {
                    relayType.CatalogNumber = value;
                    UpdateControlsForNewBasicType();
                }
            }
        }
        /// <summary>
        /// Property that can retrieve/set the folder that holds the configuration file
        /// </summary>
        static public string AssemblyPath
        {
            // Falls back to the executing assembly's folder when the stored value is null or
            // empty, so assigning an empty string restores that default.
            get
            {
                string sPath = m_sAssemblyPath;
                if (String.IsNullOrEmpty(sPath))
                {
                    sPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                return sPath;
            }
            set
            {
                m_sAssemblyPath = value;
            }
        }
        /// <summary>
        /// Property that describes whether or not the control has new settings on it.
        /// </summary>
        public bool Dirty
        {
            // True when the text box now differs from the text recorded at the last assignment.
            // Assigning either true or false records the current text, which makes Dirty false
            // until the text changes again.
            get
            {
                return (m_sLastGeneratedCatalogNumber != m_catalogNumberRichTextBox.Text);
            }
            set
            {
                m_sLastGeneratedCatalogNumber = m_catalogNumberRichTextBox.Text;
            }
        }
        public RelayType SelectedRelay
        {
            get { return m_basicTypeComboBox.SelectedItem as RelayType; }
        }
        public bool DisplayPlusCode
        {
            get { return m_bDisplayPlusCode; }
        }
        public bool LoadAllLogicalNodes
        {
            get { return m_bLoadAllLogicalNodes; }
        }
        public string SelectedConfigurationFile
        {
            // Example: if the used functions list files f1, f2 and f3 between them, all three
            // become candidates. A file is then dropped if IsFoundInFile is false for any used
            // function. If two files remain, both are listed in a message box and the first is
            // returned. The result is null in single-file mode, with no relay selected, or when no
            // file remains.
            get
            {
                string sSelectedConfigurationFile = null;
                if (m_bMultipleSCLFiles)
                {
                    List<string> possibleSelectionList = CreateListOfFilesForAllSelectedFunctions();
                    if (possibleSelectionList.Count > 0)
                    {
                        RemoveUnusedFiles(possibleSelectionList);
                        if (possibleSelectionList.Count > 1)
                        {
                            StringBuilder solutionMessage = new StringBuilder();
                            foreach (String sFileName in possibleSelectionList)
                            {
                                solutionMessage.AppendLine(sFileName);
                            }
                            MessageBox.Show(solutionMessage.ToString(), "Multiple File Matches");
                        }
                        if (possibleSelectionList.Count > 0)
                        {
                            sSelectedConfigurationFile = possibleSelectionList[0];
                        }
                    }
                }
                return sSelectedConfigurationFile;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Filters the candidates in place, keeping only files for which every used function of the
        /// selected relay type passes IsFoundInFile. Removals are collected first, because removing
        /// from a list while enumerating it throws InvalidOperationException.
        /// </summary>
        private void RemoveUnusedFiles(List<string> p_possibleFileList)
        {
            RelayType selectedRelay = SelectedRelay;
            if (selectedRelay != null)
            {
                List<ANSIFunction> functionList = selectedRelay.CompleteFunctionList;
                List<string> filesToRemove = new List<string>();
                foreach (ANSIFunction function in functionList)
                {
                    foreach (string sFileName in p_possibleFileList)
                    {
                        if (function.Used && !function.IsFoundInFile(sFileName) && !filesToRemove.Contains(sFileName))
                        {
                            filesToRemove.Add(sFileName);
                        }
                    }
                }
                foreach (string sFileName in filesToRemove)
                {
                    p_possibleFileList.Remove(sFileName);
                }
            }
        }

        /// <summary>
        /// Builds the union of FileNames over every used function of the selected relay type, with
        /// no duplicates and in first-seen order. The list is empty when no relay type is selected.
        /// </summary>
        private List<string> CreateListOfFilesForAllSelectedFunctions()
        {
            List<string> fileList = new List<string>();
            RelayType selectedRelay = SelectedRelay;
            if (selectedRelay != null)
            {
                List<ANSIFunction> functionList = selectedRelay.CompleteFunctionList;
                foreach (ANSIFunction function in functionList)
                {
                    if (function.Used)
                    {
                        foreach (string sFileName in function.FileNames)
                        {
                            if (!fileList.Contains(sFileName))
                            {
                                fileList.Add(sFileName);
                            }
                        }
                    }
                }
            }
            return fileList;
        }

        /// <summary>
        /// The order matters. Relay types must be listed and index 0 selected before the options
        /// and the text box read SelectedItem. SelectedIndexChanged is hooked after that first
        /// selection, so the initial choice does not trigger a rebuild.
        /// </summary>
        private void InitializeControls()
        {
            IntializeBasicRelayType();
            InitializeOptions();
            InitializeGridViewHandlers();
            InitializeComboBoxHandlers();
            InitializeRichTextBox();

        }

        /// <summary>
        /// Gives the formatter the text box's font, then shows the selected relay type's number and
        /// records it as the last valid number. It hooks Validating last, so typed edits are
        /// checked when focus leaves the box.
        /// </summary>
        private void InitializeRichTextBox()
        {
            m_formatter.DefaultFont = m_catalogNumberRichTextBox.Font;
            if (m_basicTypeComboBox.SelectedIndex != -1)
            {
                RelayType basicType = m_basicTypeComboBox.SelectedItem as RelayType;
                if (m_relayDictionary.ContainsKey(basicType.Name))
                {
                    RelayType selectedRelay = m_relayDictionary[basicType.Name];
                    m_formatter.ClearText();
                    m_formatter.AppendText(selectedRelay.CatalogNumber, CatalogNumberTextFormatter.TextAppearanceType.Normal);
                    m_catalogNumberRichTextBox.Rtf = m_formatter.RTF;
                    m_sLastValidCatalogNumber = selectedRelay.CatalogNumber;
                }
            }

            m_catalogNumberRichTextBox.Validating += new System.ComponentModel.CancelEventHandler(ValidatingCatalogNumberRichEditTextBoxEventHandler);
        }

        private void InitializeGridViewHandlers()
        {
            m_optionsDataGridView.CellClick += new DataGridViewCellEventHandler(DataGridViewCellClickEventHandler);
            m_optionsDataGridView.DataError += new DataGridViewDataErrorEventHandler(DataGridViewCellDataErrorEventHandler);
            m_optionsDataGridView.CellEndEdit += new DataGridViewCellEventHandler(DataGridViewCellEndEditHandler);
            m_optionsDataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(OptionsDataGridViewEditingControlShowingEventHandler);
        }

        private void InitializeComboBoxHandlers()
        {
            m_basicTypeComboBox.SelectedIndexChanged += new EventHandler(BasicTypeComboBoxSelectedIndexChangedEventHandler);
        }

        /// <summary>
        /// Adds the relay types in dictionary enumeration order and selects the first one if any
        /// exist. OwnerDrawFixed is required, or the DrawItem handler would never be called.
        /// </summary>
        private void IntializeBasicRelayType()
        {
            foreach (RelayType basicRelayType in m_relayDictionary.Values)
            {
                m_basicTypeComboBox.Items.Add(basicRelayType);
            }
			if ( m_basicTypeComboBox.Items.Count > 0 )
			{
				m_basicTypeComboBox.SelectedIndex = 0;
			}
			m_basicTypeComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            m_basicTypeComboBox.DrawItem += new DrawItemEventHandler(BasicTypeComboBoxDrawItemEventHandler);
        }

        /// <summary>
        /// Refills one combo cell from its option. Items are the name-separator-description texts
        /// in OptionCodes order, and MaxDropDownItems equals the code count with a minimum of 1.
        /// Tag keeps the option for later lookups. If the option has codes but no selected code,
        /// the first item is chosen and written back, so the option always ends up with a
        /// selection.
        /// </summary>
        private void InitializeOptionCodeComboBoxCell(DataGridViewComboBoxCell p_cell, CatalogNumberOption p_option)
        {
            p_cell.Items.Clear();
            p_cell.MaxDropDownItems = p_option.OptionCodes.Count > 0 ? p_option.OptionCodes.Count : 1;
            p_cell.Tag = p_option;

            foreach (CatalogNumberOptionCode optionCode in p_option.OptionCodes)
            {
                p_cell.Items.Add( GetTextToBeDisplayedInDropDownList(optionCode));
            }

            if (p_cell.Items.Count > 0)
            {
                if (p_option.SelectedOptionCode != null)
                {
                    p_cell.Value = GetTextToBeDisplayedInDropDownList(p_option.SelectedOptionCode);
                }
                else
                {
                    p_cell.Value = p_cell.Items[0];
                    p_option.SelectedOptionCode = p_option.GetOptionCode(GetOptionCodeNameFromText(p_cell.Value.ToString()));
                }
            }

            // Set to false so the chosen display style applies to the cell in every row, not only
            // while it is the current cell.
            p_cell.DisplayStyleForCurrentCellOnly = false;
            switch (m_eOptionCodeComboBoxStyle)
            {
                case OptionCodeComboBoxStyle.ComboBoxIfEdit:
                    p_cell.DisplayStyle = (p_option.CanEdit ? DataGridViewComboBoxDisplayStyle.ComboBox : DataGridViewComboBoxDisplayStyle.Nothing);
                    break;
                case OptionCodeComboBoxStyle.ComboBox:
                    p_cell.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
                    break;
                case OptionCodeComboBoxStyle.Nothing:
                    p_cell.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                    break;
                default:
                    System.Diagnostics.Trace.Fail("Unrecognized OptionCodeComboBoxStyle");
                    break;
            }
        }
        
        /// <summary>
        /// Adds one row per option of the selected relay type; no rows are added when no index is
        /// selected. A read-only grid paints every cell ControlLight with GrayText; otherwise each
        /// row uses its option's BackgroundColor. Each option's OptionListChangedEvent is
        /// subscribed so that a changed code list refills its cell.
        /// </summary>
        private void InitializeOptions()
        {
            m_optionsDataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(OptionsDataGridViewCellFormattingEventHandler);

            if ((m_basicTypeComboBox.SelectedIndex >= 0) && (m_basicTypeComboBox.SelectedIndex < m_basicTypeComboBox.Items.Count))
            {
                RelayType basicType = m_basicTypeComboBox.SelectedItem as RelayType;
                foreach (CatalogNumberOption option in m_relayDictionary[basicType.Name].Options)
                {
                    DataGridViewRow row = new DataGridViewRow();

                    Color backgroundColor = m_optionsDataGridView.ReadOnly ? Color.FromKnownColor(KnownColor.ControlLight) : option.BackgroundColor;

                    DataGridViewTextBoxCell textCell = new DataGridViewTextBoxCell();
                    Color foreColor = m_optionsDataGridView.ReadOnly ? Color.FromKnownColor(KnownColor.GrayText) : textCell.Style.ForeColor;
                    // The cell holds the option object itself. The grid shows its ToString text,
                    // and the handlers cast Value back to CatalogNumberOption.
                    textCell.Value = option;
                    row.Cells.Add(textCell);
                    textCell.Style.BackColor = backgroundColor;
                    textCell.Style.ForeColor = foreColor;

                    DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                    option.OptionListChangedEvent += new CatalogNumberOption.OptionListChanged(OptionListChangedEventHandler);
                    InitializeOptionCodeComboBoxCell(cell, option);

                    cell.Style.BackColor = backgroundColor;
                    cell.Style.ForeColor = foreColor;
                    cell.DropDownWidth = GetDataGridViewOptionCodeComboBoxDropDownWidth(option);
                    row.Cells.Add(cell);

                    if (m_optionsDataGridView.ColumnCount > 2)
                    {
                        DataGridViewTextBoxCell functionDescriptionCell = new DataGridViewTextBoxCell();
                        // The description cell starts from the first code, if the option has one.
                        CatalogNumberOptionCode initialCode = option.OptionCodes.Count > 0 ? option.OptionCodes[0] : null;
                        if (option.SelectedOptionCode != null)
                        {
                            initialCode = option.SelectedOptionCode;
                        }
                        functionDescriptionCell.Value = initialCode != null ? initialCode.Description : String.Empty;
                        functionDescriptionCell.Style.BackColor = backgroundColor;
                        functionDescriptionCell.Style.ForeColor = foreColor;
                        row.Cells.Add(functionDescriptionCell);
                    }
                    m_optionsDataGridView.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Called when the page is entered and whenever the relay type changes. It clears and
        /// re-adds every row and empties the description label.
        /// </summary>
        private void ReinitializeOptions()
        {
            m_optionsDataGridView.Rows.Clear();
            InitializeOptions();
            ClearFunctionDescription();
        }

        private void ClearFunctionDescription()
        {
            if (m_functionDescriptionLabel != null)
            {
                m_functionDescriptionLabel.Text = String.Empty;
            }
        }

        /// <summary>
        /// Parses the configuration and builds the relay types. Options are read first, so the
        /// colour mode is set before the colour table loads. The function factory is created before
        /// the relay types that take it. Any failure, such as a missing file, bad XML or a
        /// duplicate relay name, is rethrown as ANSICatalogNumberException with a localized message
        /// and the original message in parentheses.
        /// </summary>
        private void LoadConfigurationXmlFile(Dictionary<string, object> p_resourceDictionary)
        {
            XmlDocument xDoc = null;
            try
            {
                xDoc = new XmlDocument();
                // With no resolver, external DTDs or entities that the document references are not
                // fetched while it is parsed.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(GetConfigurationFileXmlText(p_resourceDictionary));
                // Trace.Assert reports a root element with the wrong name but does not stop
                // loading.
                System.Diagnostics.Trace.Assert(xDoc.DocumentElement.Name == CONFIGURATIONFILEROOTELEMENT);
                ConfigureOptions(xDoc);
                ColorFactory.GetInstance().LoadColorTable(xDoc);
                m_formatter.LoadUserDefinedAppearances();
                m_ANSIFunctionFactory = new ANSIFunctionFactory(xDoc.DocumentElement, p_resourceDictionary);
                CatalogNumberOptionFactory.FunctionFactory = m_ANSIFunctionFactory;
                foreach (XmlNode xNode in xDoc.DocumentElement.ChildNodes)
                {
                    if (xNode is XmlElement)
                    {
                        XmlElement element = xNode as XmlElement;
                        if (element.Name == CONFIGURATIONFILEPRODUCTELEMENT)
                        {
                            RelayType productData = new RelayType(element, m_ANSIFunctionFactory, p_resourceDictionary);
                            m_relayDictionary.Add(productData.Name, productData);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                String sExceptionMessage = "An exception occured when loading the ANSI catalog number wizard page";
                if (p_resourceDictionary != null)
                {
                    if (p_resourceDictionary.ContainsKey(FAILEDTOLOADCONFIGURATIONFILE))
                    {
                        sExceptionMessage = p_resourceDictionary[FAILEDTOLOADCONFIGURATIONFILE].ToString();
                    }
                }
                throw new ANSICatalogNumberException(sExceptionMessage + " (" + exp.Message + ")");
            }
        }

        /// <summary>
        /// Reads the Items/Options/Option elements by their name attribute. Enum entries need an
        /// exact, case-sensitive name match; otherwise the current value stays. Boolean texts are
        /// compared in upper case: DisplayPlusCode "true" gives true and "yes" gives false, while
        /// LoadAllLogicalNodes "yes" gives true. Entries with unknown names are ignored.
        /// </summary>
        private void ConfigureOptions(XmlDocument p_xmlDocument)
        {
            XmlNodeList optionNodes = p_xmlDocument.SelectNodes("Items/Options/Option");
            foreach (XmlElement optionNode in optionNodes)
            {
                switch (optionNode.GetAttribute("name"))
                {
                    case "OptionCodeComboBoxStyle":
                        String[] availableOptions = Enum.GetNames(typeof(OptionCodeComboBoxStyle));
                        String sSelectedOption = optionNode.InnerText;
                        foreach (String sAvailableOption in availableOptions)
                        {
                            if (sAvailableOption == sSelectedOption)
                            {
                                m_eOptionCodeComboBoxStyle = (OptionCodeComboBoxStyle)Enum.Parse(typeof(OptionCodeComboBoxStyle), sSelectedOption);
                            }
                        }
                        break;
                    case "OptionColorMode":
                        String[] availableColorOptions = Enum.GetNames(typeof(ColorFactory.OptionColorModes));
                        String sSelectedColorOption = optionNode.InnerText;
                        foreach (String sAvailableOption in availableColorOptions)
                        {
                            if (sAvailableOption == sSelectedColorOption)
                            {
                                ColorFactory colorFactory = ColorFactory.GetInstance();
                                colorFactory.OptioinColorMode = (ColorFactory.OptionColorModes)Enum.Parse(typeof(ColorFactory.OptionColorModes), sSelectedColorOption);
                            }
                        }
                        break;
                    case "DisplayPlusCode":
                        this.m_bDisplayPlusCode = (optionNode.InnerText.ToUpper() == "TRUE") ? true : false;
                        break;
                    case "LoadAllLogicalNodes":
                        this.m_bLoadAllLogicalNodes = (optionNode.InnerText.ToUpper() == "FALSE") ? false : true;
                        break;
                    case "SCLFile":
                        this.m_bMultipleSCLFiles = (optionNode.InnerText.ToUpper() == "MULTIPLE") ? true : false;
                        break;
                    case "DisplayUnavailableOptionsInMessageBox":
                        this.m_bDisplayUnavailableOptionsInMessageBox = (optionNode.InnerText.ToUpper() == "FALSE") ? false : true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the whole configuration as text. A file ending in .xml, in any case, is read
        /// directly. Any other extension, such as .dat, is treated as raw deflate data and inflated
        /// in memory first.
        /// </summary>
        private string GetConfigurationFileXmlText(Dictionary<string, object> p_resourceDictionary)
        {
            String sFullPath = GetFullNameOfConfigurationXmlFile(p_resourceDictionary);
            FileStream stream = null;
            DeflateStream zipStream = null;
            String sFileAsText = String.Empty;
            try
            {
                stream = new FileStream(sFullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                if (Path.GetExtension(sFullPath).ToUpper() != ".XML")
                {
                    // The whole compressed file is read in one call. A short read throws
                    // ApplicationException, using the UnableToReadConfigurationFile text when the
                    // dictionary has that key.
                    byte[] inputBuffer = new byte[stream.Length];
                    if (stream.Read(inputBuffer, 0, inputBuffer.Length) != inputBuffer.Length)
                    {
                        String sExceptionMessage = "Unable to read configuration file";
                        if (p_resourceDictionary != null)
                        {
                            const string UNABLETOREADTEXT = "UnableToReadConfigurationFile";
                            if (p_resourceDictionary.ContainsKey(UNABLETOREADTEXT))
                            {
                                sExceptionMessage = p_resourceDictionary[UNABLETOREADTEXT].ToString();
                            }
                        }
                        throw new ApplicationException(sExceptionMessage);
                    }
                    MemoryStream memoryStream = new MemoryStream(inputBuffer);
                    zipStream = new DeflateStream(memoryStream, CompressionMode.Decompress);
                    // The decompressed text is read in chunks of ten times the compressed size
                    // until the stream ends, and only the bytes read are handed to the reader.
                    byte[] outputBuffer = new byte[inputBuffer.Length * MAXCOMPRESSIONRATIO];
                    MemoryStream tokenStream = new MemoryStream();
                    int cbRead;
                    while ((cbRead = zipStream.Read(outputBuffer, 0, outputBuffer.Length)) > 0)
                    {
                        tokenStream.Write(outputBuffer, 0, cbRead);
                    }
                    // Rewinds the collected output so that the reader starts at the first
                    // decompressed byte rather than at the end.
                    tokenStream.Position = 0;
                    StreamReader streamReader = new StreamReader(tokenStream);
                    sFileAsText = streamReader.ReadToEnd();
                }
                else
                {
                    StreamReader streamReader = new StreamReader(stream);
                    sFileAsText = streamReader.ReadToEnd();
                }
            }
            finally
            {
                // Closing here in finally releases the file handle even when reading or
                // decompression throws.
                if (stream != null)
                {
                    stream.Close();
                }
                if (zipStream != null)
                {
                    zipStream.Close();
                }
            }
            return sFileAsText;
        }

        /// <summary>
        /// Returns the first file that exists from the four candidates. If none exists it throws
        /// ApplicationException, with the ConfigurationFileNotFound text when the dictionary has
        /// that key.
        /// </summary>
        private string GetFullNameOfConfigurationXmlFile(Dictionary<string, object> p_resourceDictionary)
        {
            //look in the root of drive C first
            string fullPath = @"C:\" + ANSICATALOGNUMBERCONFIGURATIONBINFILENAME;
            if (!File.Exists(fullPath))
            {
                fullPath = @"C:\" + ANSICATALOGNUMBERCONFIGURATIONXMLFILENAME;
                //If it is not there, then look in the folder given by AssemblyPath
                if (!File.Exists(fullPath))
                {
                    // Checked third, after both names in the root of drive C; the .xml name in
                    // this folder is the last file tried.
                    fullPath = Path.Combine(AssemblyPath, ANSICATALOGNUMBERCONFIGURATIONBINFILENAME);
                    if (!File.Exists(fullPath))
                    {
                        fullPath = Path.Combine(AssemblyPath, ANSICATALOGNUMBERCONFIGURATIONXMLFILENAME);
                        if (!File.Exists(fullPath))
                        {
                            String sExceptionMessage = "ANSI catalog number configuration file not found!";
                            if (p_resourceDictionary != null)
                            {
                                const string CONFIGFILENOTFOUND = "ConfigurationFileNotFound";
                                if (p_resourceDictionary.ContainsKey(CONFIGFILENOTFOUND))
                                {
                                    sExceptionMessage = p_resourceDictionary[CONFIGFILENOTFOUND].ToString();
                                }
                            }
                            throw new ApplicationException(sExceptionMessage);
                        }
                    }
                }
            }
            return fullPath;
        }

        /// <summary>
        /// Overwrites the box with the selected relay type's CatalogNumber in normal appearance,
        /// discarding the previous colouring.
        /// </summary>
        private void UpdateCatalogNumberTextField()
        {
            m_formatter.ClearText();
            RelayType basicType = m_basicTypeComboBox.SelectedItem as RelayType;
            m_formatter.AppendText(basicType.CatalogNumber, CatalogNumberTextFormatter.TextAppearanceType.Normal);
            m_catalogNumberRichTextBox.Rtf = m_formatter.RTF;
        }

        /// <summary>
        /// Editing starts only for editable options, or for every option when the style is
        /// ComboBox. BeginEdit(true) selects the cell's contents and raises EditingControlShowing,
        /// which configures the combo box.
        /// </summary>
        private void HandleUserRequestOfOptionChange()
        {
            CatalogNumberOption selectedOption = (CatalogNumberOption)m_optionsDataGridView.SelectedRows[0].Cells[0].Value;
            if ((selectedOption.CanEdit) || m_eOptionCodeComboBoxStyle == OptionCodeComboBoxStyle.ComboBox)
            {
                m_optionsDataGridView.BeginEdit(true);
            }
        }


        /// <summary>
        /// Accepts either full drop-down text or a bare name and reduces it to the code name. When
        /// no matching code is found, the description is empty, and that empty text is still
        /// written to the label and to column 2.
        /// </summary>
        private void DisplayFunctionInformationForRow(DataGridViewRow p_row, string p_sOptionText)
        {
            String sSelectedOptionDescription = String.Empty;
            String sSelectedOptionCode = GetOptionCodeNameFromText(p_sOptionText);
            CatalogNumberOption option = p_row.Cells[0].Value as CatalogNumberOption;
            CatalogNumberOptionCode optionCode = option.GetOptionCode(sSelectedOptionCode);
            if (optionCode != null)
            {
                sSelectedOptionDescription = optionCode.Description;
            }
            if (m_functionDescriptionLabel != null)
            {
                m_functionDescriptionLabel.Text = sSelectedOptionDescription;
            }
            if (p_row.Cells.Count > 2)
            {
                p_row.Cells[2].Value = sSelectedOptionDescription;
            }
        }
        /// <summary>
        /// Any exception is caught and ignored, so a click with no current row, or a cell value
        /// that is not a string, leaves the description as it was.
        /// </summary>
        private void DisplayFunctionInformationForCurrentSelectionInCurrentCell()
        {
            try
            {
                DataGridViewRow row = m_optionsDataGridView.CurrentRow;
                DisplayFunctionInformationForRow(row, row.Cells[1].Value as string);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses the editing combo box's live text rather than the committed cell value, so the
        /// description follows the selection before the edit ends.
        /// </summary>
        private void DisplayFunctionInformationFromEditingControl()
        {
            Control c = m_optionsDataGridView.EditingControl;
            if (c != null)
            {
                if (c is ComboBox)
                {
                    ComboBox comboBox = c as ComboBox;
                    DisplayFunctionInformationForRow(m_optionsDataGridView.CurrentRow, comboBox.Text);
                }
            }
        }

        /// <summary>
        /// Assigns whatever GetOptionCode returns for the editing combo box's text. Unlike
        /// CleanupAfterEditingRow, there is no null check before the assignment.
        /// </summary>
        private void UpdateSelectedOptionCodeFromEditingControl()
        {
            Control c = m_optionsDataGridView.EditingControl;
            if (c != null)
            {
                if (c is ComboBox)
                {
                    ComboBox comboBox = c as ComboBox;
                    string sSelectedOptionCodeName = GetOptionCodeNameFromText(comboBox.Text);
                    CatalogNumberOption option = m_optionsDataGridView.CurrentRow.Cells[0].Value as CatalogNumberOption;
                    CatalogNumberOptionCode optionCode = option.GetOptionCode(sSelectedOptionCodeName);
                    option.SelectedOptionCode = optionCode;
                }
            }
        }

        /// <summary>
        /// The grid can hand back the same editing ComboBox for later edits, so each handler is
        /// removed before it is added, keeping one subscription per event. The text starts from
        /// column 1's committed value.
        /// </summary>
        private void ConfigureComboBoxForEditing(ComboBox p_comboBox)
        {
            p_comboBox.Text = m_optionsDataGridView.SelectedRows[0].Cells[1].Value.ToString();
            p_comboBox.SelectedIndexChanged -= new EventHandler(OptionCodeComboBoxSelectedIndexChangedEventHandler);
            p_comboBox.SelectedIndexChanged += new EventHandler(OptionCodeComboBoxSelectedIndexChangedEventHandler);
            p_comboBox.Enter -= new EventHandler(OptionCodeComboBoxEnterEventHandler);
            p_comboBox.Enter += new EventHandler(OptionCodeComboBoxEnterEventHandler);
            p_comboBox.DrawMode = DrawMode.OwnerDrawFixed;
            p_comboBox.DrawItem -= new DrawItemEventHandler(OptionCodeComboBoxDrawItemEventHandler);
            p_comboBox.DrawItem += new DrawItemEventHandler(OptionCodeComboBoxDrawItemEventHandler);
        }

        /// <summary>
        /// Commits column 1's edited formatted value as the option's selection; text that matches
        /// no code leaves the current selection. Any exception is rethrown as a Warning
        /// ANSICatalogNumberException whose message is the three localized texts joined directly.
        /// </summary>
        private void CleanupAfterEditingRow(DataGridViewRow p_row)
        {
            try
            {
                CatalogNumberOption option = (CatalogNumberOption)p_row.Cells[0].Value;
                CatalogNumberOptionCode optionCode = option.GetOptionCode(p_row.Cells[1].EditedFormattedValue.ToString());
                if (optionCode != null)
                {
                    option.SelectedOptionCode = optionCode;
                }
            }
            catch (Exception e)
            {
                throw new ANSICatalogNumberException(this.m_sInternalErrorMessage + m_sUnableToUpdateForSelectionMessage + m_sRetryConfigurationWizardMessage, e, ANSICatalogNumberExceptionCategory.Warning);
            }
        }

        /// <summary>
        /// If the box text matches a relay type, that type stores the text upper-cased and without
        /// spaces and becomes selected; a changed selection fires SelectedIndexChanged, which
        /// rebuilds the rows. Each combo cell is then set to its option's selected code, or to the
        /// first item with that selection written back, and column 2 gets the description.
        /// </summary>
        private void UpdateControlsBasedOnCatalogNumber()
        {
            RelayType relayType = FindMatchForCatalogNumber(m_catalogNumberRichTextBox.Text);
            if (relayType != null)
            {
                relayType.CatalogNumber = m_catalogNumberRichTextBox.Text.ToUpper().Replace(" ", String.Empty);
                m_basicTypeComboBox.SelectedItem = relayType;
                foreach (DataGridViewRow row in m_optionsDataGridView.Rows)
                {
                    if (row.Cells[1] is DataGridViewComboBoxCell)
                    {
                        DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)row.Cells[1];
                        if (cell.Tag != null)
                        {
                            if (cell.Tag is CatalogNumberOption)
                            {
                                CatalogNumberOption option = cell.Tag as CatalogNumberOption;
                                if (option.SelectedOptionCode != null)
                                {
                                    cell.Value = GetTextToBeDisplayedInDropDownList(option.SelectedOptionCode);
                                }
                                else
                                {
                                    cell.Value = cell.Items[0];
                                    option.SelectedOptionCode = option.GetOptionCode(GetOptionCodeNameFromText(cell.Value.ToString()));
                                }
                                if (row.Cells.Count > 2)
                                {
                                    row.Cells[2].Value = option.SelectedOptionCode.Description;
                                }
                            }
                        }
                    }
                }
            }
            DisplayFunctionInformationForCurrentSelectionInCurrentCell();
        }

        /// <summary>
        /// Copies each option's ErrorText to column 0, where the grid shows an error icon; empty
        /// text clears the icon. Descriptions are then refreshed from the committed cell values.
        /// </summary>
        private void DisplayOptionCodeErrorsAndDescriptions()
        {
            foreach (DataGridViewRow row in m_optionsDataGridView.Rows)
            {
                if (row.Cells[1].Tag != null)
                {
                    if (row.Cells[1].Tag is CatalogNumberOption)
                    {
                        CatalogNumberOption option = (CatalogNumberOption)row.Cells[1].Tag;
                        row.Cells[0].ErrorText = option.ErrorText;
                        DisplayFunctionInformationForRow(row, row.Cells[1].Value.ToString());
                    }
                }
            }
        }

        private void ValidateCatalogNumberText(string p_sCatalogNumber)
        {
            RelayType relayType = FindMatchForCatalogNumber(p_sCatalogNumber);
            ValidateAndDisplayCatalogNumber(p_sCatalogNumber, relayType);
            DisplayOptionCodeErrorsAndDescriptions();
        }

        /// <summary>
        /// Returns the first relay type, in dictionary order, whose IsMatchOfBasicRelayType accepts
        /// the number, or null when none does.
        /// </summary>
        private RelayType FindMatchForCatalogNumber(string p_sCatalogNumber)
        {
            RelayType relayType = null;
            foreach (RelayType basicRelayType in m_relayDictionary.Values)
            {
                if (basicRelayType.IsMatchOfBasicRelayType(p_sCatalogNumber))
                {
                    relayType = basicRelayType;
                    break;
                }
            }
            return relayType;
        }

        /// <summary>
        /// With no relay type, the whole upper-cased text is shown in error appearance and the
        /// state is Error. Otherwise the relay type validates the number and writes coloured text
        /// into the formatter. A Valid result is kept as the last valid number. The event is raised
        /// either way, and the method returns true only for Valid.
        /// </summary>
        private Boolean ValidateAndDisplayCatalogNumber(String p_sCatalogNumber, RelayType p_relayType)
        {
            ValidationState VState = ValidationState.Error;
            String text = p_sCatalogNumber.ToUpper();
            m_formatter.ClearText();
            if (p_relayType != null)
            {
                VState = p_relayType.ValidateCatalogNumber(p_sCatalogNumber, m_formatter);
            }
            else
            {
                m_formatter.AppendText(text, CatalogNumberTextFormatter.TextAppearanceType.Error);
            }
            m_catalogNumberRichTextBox.Rtf = m_formatter.RTF;
            DisplayValidationError(VState);
            if (VState == ValidationState.Valid)
            {
                m_sLastValidCatalogNumber = p_sCatalogNumber;
                InvokeCatalogNumberValidatedEvent(true);
            }
            else
            {
                InvokeCatalogNumberValidatedEvent(false);
            }
            return (VState == ValidationState.Valid);
        }

        private void InvokeCatalogNumberValidatedEvent(Boolean p_bValid)
        {
            // The event is raised only when at least one handler is attached.
            if (CatalogNumberValidatedEvent != null)
            {
                CatalogNumberValidatedEvent.Invoke(p_bValid);
            }
        }

        /// <summary>
        /// In message-box mode, shows the message for the state and starts the timer that restores
        /// the last valid number. Otherwise it plays the exclamation sound only when the state
        /// differs from the previous one: Valid to InvalidCombination sounds, a repeated
        /// InvalidCombination is silent, and a following Error sounds again. The previous state is
        /// always updated, including to Valid.
        /// </summary>
        private void DisplayValidationError(ValidationState p_eValidationState)
        {
            if (p_eValidationState != ValidationState.Valid)
            {
                if (m_bDisplayUnavailableOptionsInMessageBox)
                {
                    String sMessage = null;
                    switch (p_eValidationState)
                    {
                        case ValidationState.Error:
                            sMessage = m_sInvalidConfigurationMessage;
                            break;
                        case ValidationState.InvalidCombination:
                            sMessage = m_sInvalidCombinationMessage;
                            break;
                        case ValidationState.OptionNotAvailable:
                            sMessage = m_sOptionNotAvailableMessage;
                            break;
                        default:
                            System.Diagnostics.Trace.Fail("Unrecognized validation state");
                            break;
                    }
                    System.Windows.Forms.MessageBox.Show(sMessage, this.m_sErrorMessageTitleMessage);
                    m_restoreCatalogNumberTimer.Start();
                }
                else
                {
                    if (p_eValidationState != m_ePreviousValidState)
                    {
                        System.Media.SystemSounds.Exclamation.Play();
                    }
                }
            }
            m_ePreviousValidState = p_eValidationState;
        }

        /// <summary>
        /// Runs in order: rebuild the rows, show the relay type's number, validate it (which
        /// recolours the text and raises the event), then mark option errors.
        /// </summary>
        private void UpdateControlsForNewBasicType()
        {
            ReinitializeOptions();
            UpdateCatalogNumberTextField();
            ValidateAndDisplayCatalogNumber(m_catalogNumberRichTextBox.Text, m_basicTypeComboBox.SelectedItem as RelayType);
            DisplayOptionCodeErrorsAndDescriptions();
        }

        /// <summary>
        /// Options are matched by reference, and only the matching row's combo cell is refilled.
        /// </summary>
        private void UpdateOptionListComboBox(CatalogNumberOption p_updatedOption)
        {
            foreach (DataGridViewRow row in m_optionsDataGridView.Rows)
            {
                CatalogNumberOption option = row.Cells[0].Value as CatalogNumberOption;
                if (option == p_updatedOption)
                {
                    if (row.Cells[1] is DataGridViewComboBoxCell)
                    {
                        InitializeOptionCodeComboBoxCell(row.Cells[1] as DataGridViewComboBoxCell, option);
                    }
                }
            }
        }

        private String GetTextToBeDisplayedInDropDownList(CatalogNumberOptionCode p_optionCode)
        {
            // Example: a name of "A1" and a description of "Basic" give "A1" followed by the
            // separator and then "Basic".
            return p_optionCode.Name + ITEMSEPERATOR + p_optionCode.Description;
        }

        /// <summary>
        /// Does the reverse of GetTextToBeDisplayedInDropDownList: it keeps the text up to the
        /// first separator, so "A1" + separator + "Basic" yields "A1". Text without a separator is
        /// returned unchanged, so bare names pass through.
        /// </summary>
        private String GetOptionCodeNameFromText(String p_sOptionCodeText)
        {
            int iSeparatorPos = p_sOptionCodeText.IndexOf(ITEMSEPERATOR);
            String sOptionCodeName = p_sOptionCodeText;
            if (iSeparatorPos != -1)
            {
                sOptionCodeName = p_sOptionCodeText.Substring(0, iSeparatorPos);
            }
            return sOptionCodeName;
        }

        /// <summary>
        /// Measures the widest drop-down text among GetCatalogOptionCodes(true, true) in the grid's
        /// font, truncates it and adds 5. A measured 97.6 becomes 102, which is raised to 128;
        /// 200.4 becomes 205. The result is cached per option.
        /// </summary>
        private int GetDataGridViewOptionCodeComboBoxDropDownWidth(CatalogNumberOption p_option)
        {
            if (!m_optionWidthDictionary.ContainsKey(p_option))
            {
                Graphics g = m_optionsDataGridView.CreateGraphics();
                float fMeasuredWidth = 0;
                foreach (CatalogNumberOptionCode optionCode in p_option.GetCatalogOptionCodes(true, true))
                {
                    float fWidth = g.MeasureString(GetTextToBeDisplayedInDropDownList(optionCode), m_optionsDataGridView.Font).Width;
                    if (fWidth > fMeasuredWidth)
                    {
                        fMeasuredWidth = fWidth;
                    }
                }
                g.Dispose();
                int iWidth = (int)(fMeasuredWidth) + 5;
                if (iWidth < MINDROPDOWNCOLUMNWIDTH)
                {
                    iWidth = MINDROPDOWNCOLUMNWIDTH;
                }
                m_optionWidthDictionary[p_option] = iWidth;
            }
            return m_optionWidthDictionary[p_option];
        }
        #endregion
    }
}
