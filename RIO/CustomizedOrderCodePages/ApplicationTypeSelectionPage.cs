/*
 * Shows a one-page wizard in which the user picks an application type for each SCM slot of the
 * current order number, and stores the picks in the "ApplicationTypes" dictionary property of the
 * page's navigator object. The constructor builds the designer UI and finds the owning IED object.
 * Each time OrderCodePage is entered, it reads or creates the stored dictionary and calls
 * LoadDataGridView. LoadDataGridView uses GetAvailableSCMModules and PrepareSCMData to add one
 * grid row per SCM slot and then preselects each slot's combo cell. Later edits flow through
 * CellValueChanged back into the property, and EnableDisableNextButton turns the parent wizard's
 * Next button on only when no slot is left at NOT_CONFIG_CHAR. All order data comes from the
 * static ConPackUtilitiesRIO.OrderNumber, which is shared with the rest of the wizard.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using System.Xml;
using System.Reflection;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Xml.Linq;
using System.Linq;
#endregion Using Directives


namespace DRAVEVIO.PCM.RIO.CustomizedOrderCodePages
{
    /// <summary>
    /// Wizard dialog whose only page is OrderCodePage. That page holds a grid with three read-only
    /// text columns and one combo column per SCM slot.
    /// </summary>
    public class ApplicationTypeSelectionPage : WizardDialog
    {

        # region Private member variables
        
        /// <summary>
        /// Static and shared by every instance. It supplies the help keyword string that both the
        /// constructor and InitializeComponent register for OrderCodePage.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DRAVEVIO.PCM.RIO.CustomizedOrderCodePages.Dyn_WizardUITextsCustOrderCodePages", System.Reflection.Assembly.GetExecutingAssembly());
        private const string REMOTE_FILE_PATH = "C:\\IOParams_Backup.xml";
        private HelpProvider helpProvider1;
        /// <summary>
        /// Compared against the combo box's display text in
        /// ApplicationTypeSelectionPage_SelectedIndexChanged to disable Next as soon as a
        /// not-configured entry is picked.
        /// </summary>
        private const string NOT_CONFIG_STR = "Not configured";
        private const string NOT_APP_STR = "Not applicable";
        /// <summary>
        /// Placeholder value stored in the dictionary and in combo cells for a slot with no chosen
        /// type. EnableDisableNextButton treats it the same as a null cell.
        /// </summary>
        private const string NOT_CONFIG_CHAR = "-";
        private System.Windows.Forms.ToolTip toolTip1;
        private Crownwood.DotNetMagic.Controls.WizardPage OrderCodePage;
        private System.Windows.Forms.DataGridView dataGridApplicationType;
        private System.Windows.Forms.GroupBox grpApplicationTypeSelection;
        private System.ComponentModel.IContainer components = null;

        #endregion Private member variables

        #region Public variables

        /// <summary>
        /// When true, the next OrderCodePage_Enter clears it and returns before rebuilding the
        /// grid. ApplicationTypeSelectionPage_Leave also resets it to false.
        /// </summary>
        private bool isConfigSelecPageEnter = false;
        /// <summary>
        /// Nearest ancestor of the page's object whose type is IED, as found by GetParentIEDNso. It
        /// is null when the walk reaches the project or fails.
        /// </summary>
        private IPCMNavigatorStructureObject iedNso = null;
        /// <summary>
        /// Object whose order-code property is read on entry and whose "ApplicationTypes" property
        /// is read and rewritten by the grid handlers.
        /// </summary>
        private IPCMNavigatorStructureObject nso = null;
        /// <summary>
        /// Must be assigned before the page is entered, because OrderCodePage_Enter and the
        /// selection handlers set its EnableNextButton without a null check.
        /// </summary>
        private IPCMConfigurationWizardControl parentWizard = null;
        private string ftpUserName = ConPackUtilitiesRIO.FTP_USER_NAME;
        private string ftpPassword = ConPackUtilitiesRIO.FTP_PASSWORD;
        private List<int> scmSlotArray = new List<int>();
        private ConPackUtilitiesRIO conpackUtilities = null;

        #endregion public variables

        #region Public Properties

        public IPCMNavigatorStructureObject NSO
        {
            get
            {
                return nso;
            }
            set
            {
                nso = value;
            }
        }
        public IPCMConfigurationWizardControl ParentWizard
        {
            get
            {
                return parentWizard;
            }
            set
            {
                parentWizard = value;
            }
        }

        #endregion Public Properties

        #region Constructor
        /// <summary>
        /// Any exception is passed to a new PCMToolException with Category.Exception instead of
        /// being rethrown, so the caller still gets a page object.
        /// </summary>
        public ApplicationTypeSelectionPage(IPCMNavigatorStructureObject nsoObject,HelpProvider m_helpProvider)
        {
            try
            {
                conpackUtilities = new ConPackUtilitiesRIO();
                // Assigned before InitializeComponent because the designer code calls
                // SetHelpKeyword and SetHelpNavigator on helpProvider1.
                helpProvider1 = m_helpProvider;
                InitializeComponent();
                NSO = nsoObject;
                // Looks up the IED ancestor once at construction. Later changes to NSO do not
                // refresh iedNso.
                iedNso = GetParentIEDNso(nsoObject);                
                m_helpProvider.SetHelpKeyword(OrderCodePage, resourceManager.GetString("RIO_AppTypeSelection_Help"));
                m_helpProvider.SetHelpNavigator(OrderCodePage, HelpNavigator.Topic);
                m_helpProvider.SetShowHelp(this.OrderCodePage, true);
                helpProvider1 = m_helpProvider;
                // WizardPages holds only OrderCodePage, so index 0 is that page.
                WizardControl.WizardPages[0].Show();
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.Exception);
            }
        }
        #endregion Constructor

        private void InitializeComponent_resources()
        {
            try
            {
                return;
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.Exception);
            }
        }

        /// <summary>
        /// Runs on every entry to the page. It rebuilds the grid from the stored dictionary and
        /// leaves the parent's Next button disabled until a selection check enables it.
        /// </summary>
        private void OrderCodePage_Enter(object sender, EventArgs e)
        {
            conpackUtilities = new ConPackUtilitiesRIO(); //DEV-49319 to fix automatic application type selection
			
            string sOrderCode = string.Empty;
            // Back stays available, and both Next buttons start disabled. A later selection check
            // can re-enable the parent's Next button.
            wizardControl.EnableBackButton = Status.Yes;
            wizardControl.EnableNextButton = Status.No;
            parentWizard.EnableNextButton = Status.No;
            // Copies this provider's namespace, navigator and keyword for OrderCodePage into the
            // wizard control through reflection.
            SetWizardControlHelp(
                                (helpProvider1.HelpNamespace),
                                    helpProvider1.GetHelpNavigator(OrderCodePage), helpProvider1.GetHelpKeyword(OrderCodePage));


            String _orderCodeDevice = "";
            bool _resetApplicationTypeSelectionPage = true;



            try
            {
                if (isConfigSelecPageEnter)
                {
                    isConfigSelecPageEnter = false;
                    return;
                }

                // A non-empty order code enables only this dialog's own Next button. The parent
                // wizard's button is left to EnableDisableNextButton.
                _orderCodeDevice = ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso);
                sOrderCode = _orderCodeDevice;

                if (!string.IsNullOrEmpty(_orderCodeDevice))
                {
                    string _sOrderCodeIED = _orderCodeDevice.Trim();

                    _resetApplicationTypeSelectionPage = false;

                    wizardControl.EnableNextButton = Status.Yes;
                }

                // TryGetPropertyValue replaces value through ref when the property exists. When it
                // does not, the empty dictionary is stored first, so the grid and later edits
                // share one instance.
                object value = new Dictionary<string, string>();
                if (!nso.TryGetPropertyValue("ApplicationTypes", ref value))
                {
                    nso.SetPropertyValue("ApplicationTypes", typeof(Dictionary<string, string>), value);
                }
                // The cast expects the stored property to be a Dictionary<string, string>. Any
                // exception inside the try block is caught and ignored, and the page stays as it
                // was.
                LoadDataGridView((Dictionary<string, string>)value);
            }
            catch
            { }


        }
        /// <summary>
        /// Rebuilds the grid from scratch: it sets the three text columns, adds the
        /// application-type combo column, fills rows through PrepareSCMData, and preselects each
        /// combo cell from applicationTypes.
        /// </summary>
        private void LoadDataGridView(Dictionary<string, string> applicationTypes)
        {

            dataGridApplicationType.Rows.Clear();
            // Setting ColumnCount to 3 removes columns from the end, which drops a combo column
            // added on an earlier entry before a new one is added.
            dataGridApplicationType.ColumnCount = 3;

            dataGridApplicationType.Columns[0].Name = Dyn_WizardUITextsCustOrderCodePages.TxtPosition;
            dataGridApplicationType.Columns[1].Name = Dyn_WizardUITextsCustOrderCodePages.TxtModType;
            dataGridApplicationType.Columns[2].Name = Dyn_WizardUITextsCustOrderCodePages.TxtHwType;
            string sPositionName = string.Empty;

            // When there is no order number or no application-type list, the grid keeps its header
            // columns and has no rows.
            if (ConPackUtilitiesRIO.OrderNumber == null)
                return;
            if (ConPackUtilitiesRIO.OrderNumber.asApplicationTypes == null)
                return;
            // Keys are the option values and values are the display names. Each combo cell
            // therefore stores a key, and the page writes that key into the dictionary.
            Dictionary<string, string> availableApplicationTypes = GetAvailableApplicationTypes();

            DataGridViewComboBoxColumn combobox = new DataGridViewComboBoxColumn();
            combobox.HeaderText = Dyn_WizardUITextsCustOrderCodePages.TxtApplicationType;
            combobox.Name = "cmb";
            combobox.FlatStyle = FlatStyle.Flat;

            combobox.DataSource = availableApplicationTypes.ToList();
            combobox.DisplayMember = "Value";
            combobox.ValueMember = "Key";
            dataGridApplicationType.Columns.Add(combobox);

            // Subscribed before the preselection loop below. Setting each cell's Value
            // programmatically raises CellValueChanged, so the loop also writes values back to nso
            // and re-evaluates Next.
            dataGridApplicationType.CellValueChanged += dataGridApplicationType_CellValueChanged;
            dataGridApplicationType.EditingControlShowing += dataGridApplicationType_EditingControlShowing;
            // Must run before the preselection loop, because it adds the rows the loop walks and
            // seeds missing slots with NOT_CONFIG_CHAR.
            PrepareSCMData(applicationTypes);

            // Only the combo column stays editable.
            dataGridApplicationType.Columns[0].ReadOnly = true;
            dataGridApplicationType.Columns[1].ReadOnly = true;
            dataGridApplicationType.Columns[2].ReadOnly = true;
            dataGridApplicationType.AllowUserToResizeRows = false; //Not editable resize in Application Type Selection page
            // Each row's column-0 text is a slot number that GetPositionName turns into the
            // dictionary key. For example, "3" resolves to the name of the position entry named
            // "3". The cell is then set to that key's stored value, or to NOT_CONFIG_CHAR.
            foreach (DataGridViewRow row in dataGridApplicationType.Rows)
            {
                foreach (var Item in row.Cells)
                {
                    if (Item is DataGridViewComboBoxCell)
                    {
                        sPositionName = GetPositionName(Convert.ToInt32(row.Cells[0].Value));
                        if (!string.IsNullOrEmpty(sPositionName))
                        {
                            //DEV-49319 to fix automatic application type selection to show previously selected app IOs or each IO
                            if (applicationTypes.ContainsKey(sPositionName))
                                (Item as DataGridViewComboBoxCell).Value = applicationTypes[sPositionName];
                            else (Item as DataGridViewComboBoxCell).Value = NOT_CONFIG_CHAR;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Event to check the combobox open place
        /// </summary>        
        void dataGridApplicationType_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Editing controls that are not combo boxes need no handler.
            if (e.Control == null)
                return;

            // The grid reuses one editing control across cells. Removing the handler before adding
            // it keeps a single subscription no matter how many times a combo cell is opened.
            if (e.Control is ComboBox)
            {
                (e.Control as ComboBox).SelectedIndexChanged -= new EventHandler(ApplicationTypeSelectionPage_SelectedIndexChanged);
                (e.Control as ComboBox).SelectedIndexChanged += new EventHandler(ApplicationTypeSelectionPage_SelectedIndexChanged);
            }
        }
        /// <summary>
        /// Fires while the user is still choosing, before the new value reaches the cell. The cast
        /// below assumes the sender is the grid's combo editing control.
        /// </summary>
        private void ApplicationTypeSelectionPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender is ComboBox)
            {
                // Text is the display text of the highlighted entry. Any other choice triggers a
                // check of every other row, skipping the row being edited because its cell still
                // holds the old value.
                if ((sender as ComboBox).Text.Contains(NOT_CONFIG_STR))
                    parentWizard.EnableNextButton = Status.No;
                else
                    EnableDisableNextButton(((DataGridViewComboBoxEditingControl)sender).EditingControlRowIndex);
            }
        }

        /// <summary>
        /// Runs after a cell value is committed, including programmatic sets. Only combo cells
        /// update the stored dictionary.
        /// </summary>
        void dataGridApplicationType_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (dataGridApplicationType[e.ColumnIndex, e.RowIndex] is DataGridViewComboBoxCell)
            {
                object value = new Dictionary<string, string>();
                // Reads the stored dictionary again so the update below changes the same instance
                // that nso holds.
                if (!nso.TryGetPropertyValue("ApplicationTypes", ref value))
                {
                    nso.SetPropertyValue("ApplicationTypes", typeof(Dictionary<string, string>), value);                    
                }

                // Only positions already in the dictionary are updated. PrepareSCMData seeds every
                // SCM slot shown in the grid, so a row whose position is unknown changes nothing.
                string _position = GetPositionName(Convert.ToInt32(dataGridApplicationType[0, e.RowIndex].Value));
                if (!string.IsNullOrEmpty(_position))
                {                   
                    if ((((Dictionary<string, string>)value).ContainsKey(_position)))
                    {
                        ((Dictionary<string, string>)value)[_position] = dataGridApplicationType[e.ColumnIndex, e.RowIndex].Value.ToString();
                        // -1 means every row is checked, since the edited cell now holds its
                        // committed value.
                        EnableDisableNextButton(-1);
                    }                        
                }
                // Written back whether or not a key changed.
                nso.SetPropertyValue("ApplicationTypes", typeof(Dictionary<string, string>), value);
            }
        }

        

        /// <summary>
        /// Sets the parent's Next button to No if any combo cell, apart from the row
        /// rowIndexToExcludeCheck, is null or equals NOT_CONFIG_CHAR, and to Yes otherwise. For
        /// example, with values "A", "-" and "B", it stops at "-" and sets No. An empty grid gives
        /// Yes.
        /// </summary>
        void EnableDisableNextButton(int rowIndexToExcludeCheck /*rowIndex of datagridview*/)
        {
            bool _isNotConfigExist = false;
            foreach (DataGridViewRow row in dataGridApplicationType.Rows)
            {
                foreach (var Item in row.Cells)
                {
                    if (Item is DataGridViewComboBoxCell)
                    {
                        //don't consider that cell item which is already set
                        if (rowIndexToExcludeCheck != -1 && (Item as DataGridViewComboBoxCell).RowIndex.Equals(rowIndexToExcludeCheck))
                        {
                            continue;
                        }

                        if ((Item as DataGridViewComboBoxCell).Value == null)
                        {
                            _isNotConfigExist = true;
                            break;
                        }

                        if ((Item as DataGridViewComboBoxCell).Value != null)
                        {
                            // Resetting to false for a configured cell cannot hide an earlier
                            // unconfigured one, because a true value breaks out of both loops
                            // immediately.
                            _isNotConfigExist = ((Item as DataGridViewComboBoxCell).Value.ToString().Equals(NOT_CONFIG_CHAR));

                            if (_isNotConfigExist)
                            {
                                break;
                            }
                        }
                    }
                }

                if (_isNotConfigExist)
                {
                    break;
                }
            }


            //still one application type is not selected
            parentWizard.EnableNextButton = _isNotConfigExist ? Status.No : Status.Yes;

        }

        /// <summary>
        /// Builds the combo's data source from the order's application-type list. A repeated Value
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, string> GetAvailableApplicationTypes()
        {
            Dictionary<string, string> availableApplicationTypes = new Dictionary<string, string>();

            foreach (var applicationType in ConPackUtilitiesRIO.OrderNumber.asApplicationTypes)
            {
                availableApplicationTypes.Add((applicationType as OrderDisplayValuePair).Value,(applicationType as OrderDisplayValuePair).Name);
            }

            return availableApplicationTypes;
        }

        /// <summary>
        /// Makes the dictionary match the SCM slots of the order. Stored positions that are no
        /// longer SCM slots are removed, one grid row is added per slot, and a missing slot is
        /// stored as NOT_CONFIG_CHAR. For example, stored {P1:"a", P5:"b"} with SCM slots P1 and P3
        /// becomes {P1:"a", P3:"-"}, with rows for P1 and P3.
        /// </summary>
        private void PrepareSCMData(Dictionary<string, string> applicationTypes)
        {
            Dictionary<string, string> scmModules = GetAvailableSCMModules();
            string[] _data = null;
            string _hwTypeData = string.Empty;

            //remove the positions that are not in scmModule list
            Dictionary<string, string> copy = new Dictionary<string, string>(applicationTypes);
            // The set difference is computed over a copy because Except is lazy. Removing keys
            // from applicationTypes while enumerating its own Keys would throw
            // InvalidOperationException.
            var result = copy.Keys.Intersect(scmModules.Keys);
            var unionResult = copy.Keys.Except(result);
            foreach (var item in unionResult)
            {
                applicationTypes.Remove(item);
            }

            //updates scm slot in grid
            foreach (KeyValuePair<string, string> _properties_Pair in scmModules)
            {
                // GetPositionFromName returns -1 for an unknown name, and "-1" is not empty, so
                // such a module still gets a row numbered -1.
                _hwTypeData = GetPositionFromName(_properties_Pair.Key).ToString();
                if (!string.IsNullOrEmpty(_hwTypeData))
                {
                    // Row layout: slot number, the fixed module type "SCM", and the hardware type
                    // name.
                    _data = new string[] { _hwTypeData, "SCM", _properties_Pair.Value };
                    dataGridApplicationType.Rows.Add(_data);

                    if (!applicationTypes.ContainsKey(_properties_Pair.Key))
                        applicationTypes.Add(_properties_Pair.Key, NOT_CONFIG_CHAR);
                }
            }

            // Stores the pruned and seeded dictionary, which the preselection loop in
            // LoadDataGridView then reads.
            nso.SetPropertyValue("ApplicationTypes", typeof(Dictionary<string, string>), applicationTypes);
        }

        /// <summary>
        /// Maps a slot number to its position name by matching the number's string form against
        /// each entry's Name. It returns an empty string when the list is null or has no match.
        /// </summary>
        private string GetPositionName(int position)
        {
            string retValue = string.Empty;

            if (ConPackUtilitiesRIO.OrderNumber.asApplicationTypePositions == null)
                return retValue;

            foreach (var applicationTypePosition in ConPackUtilitiesRIO.OrderNumber.asApplicationTypePositions)
            {
                if ((applicationTypePosition as OrderDisplayValuePair).Name.Equals(position.ToString()))
                {                    
                    retValue = (applicationTypePosition as OrderDisplayValuePair).Value;
                    break;
                }
            }


            return retValue;
        }

        /// <summary>
        /// Returns the Value of the first manage-type entry whose Name equals manageType, or an
        /// empty string when there is none.
        /// </summary>
        private string GetManageTypeIDValue(string manageType)
        {
            string retValue = string.Empty;

            if (ConPackUtilitiesRIO.OrderNumber.asManageTypes == null)
                return retValue;
            foreach (var hwType in ConPackUtilitiesRIO.OrderNumber.asManageTypes)
            {
                if ((hwType as OrderDisplayValuePair).Name.Equals(manageType))
                {
                    retValue = (hwType as OrderDisplayValuePair).Value;
                    break;
                }
            }

            return retValue;
        }



        /// <summary>
        /// Inverse of GetPositionName: it matches on Value and parses the entry's Name as an
        /// integer. It returns -1 when there is no match or no list, and Convert.ToInt32 throws on
        /// a non-numeric Name.
        /// </summary>
        private int GetPositionFromName(string positionName)
        {
            int retValue = -1;
            if (ConPackUtilitiesRIO.OrderNumber.asApplicationTypePositions == null)
                return retValue;
            foreach (var applicationTypePosition in ConPackUtilitiesRIO.OrderNumber.asApplicationTypePositions)
            {
                if ((applicationTypePosition as OrderDisplayValuePair).Value.Equals(positionName))
                {                    
                    retValue = Convert.ToInt32((applicationTypePosition as OrderDisplayValuePair).Name);
                    break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Method to check in the order code and get list of available SCMM modules
        /// </summary>        
        /// <returns>List of SCM Modules</returns>
        private Dictionary<string, string> GetAvailableSCMModules()
        {
            // Returns position name mapped to hardware type name for each of the ten order
            // positions whose selected option name contains "SCM". If any of the ten option arrays
            // is null or any selected index is negative, it returns an empty dictionary.
            Dictionary<string, string> scmModules = new Dictionary<string, string>();

            string searchPattern = "SCM";
            string hwTypeData = string.Empty;


            if (ConPackUtilitiesRIO.OrderNumber == null)
                return scmModules;

            if ((ConPackUtilitiesRIO.OrderNumber.asPosition1 == null) ||
                (ConPackUtilitiesRIO.OrderNumber.asPosition2 == null) ||
                (ConPackUtilitiesRIO.OrderNumber.asPosition3 == null) ||
                (ConPackUtilitiesRIO.OrderNumber.asPosition4 == null) ||
                (ConPackUtilitiesRIO.OrderNumber.asPosition5 == null) ||
                (ConPackUtilitiesRIO.OrderNumber.asPosition6 == null) ||
                (ConPackUtilitiesRIO.OrderNumber.asPosition7 == null) ||
                (ConPackUtilitiesRIO.OrderNumber.asPosition8 == null) ||
                (ConPackUtilitiesRIO.OrderNumber.asPosition9 == null) ||
                (ConPackUtilitiesRIO.OrderNumber.asPosition10 == null))
                return scmModules;

            if ((ConPackUtilitiesRIO.OrderNumber.Position1 < 0) ||
                (ConPackUtilitiesRIO.OrderNumber.Position2 < 0) ||
                (ConPackUtilitiesRIO.OrderNumber.Position3 < 0) ||
                (ConPackUtilitiesRIO.OrderNumber.Position4 < 0) ||
                (ConPackUtilitiesRIO.OrderNumber.Position5 < 0) ||
                (ConPackUtilitiesRIO.OrderNumber.Position6 < 0) ||
                (ConPackUtilitiesRIO.OrderNumber.Position7 < 0) ||
                (ConPackUtilitiesRIO.OrderNumber.Position8 < 0) ||
                (ConPackUtilitiesRIO.OrderNumber.Position9 < 0) ||
                (ConPackUtilitiesRIO.OrderNumber.Position10 < 0))
                return scmModules;

            // Order position k maps to GetPositionName(k), so position 1 through position 10 use
            // slot numbers 1 through 10.
            int slotPosition = 1;
            try
            {
                // Each block reads the selected option at PositionN. When it contains "SCM", it
                // takes the hardware name selected at HWPositionN. The HWPosition indexes are not
                // range-checked above, so a bad index throws and is caught below.
                if ((ConPackUtilitiesRIO.OrderNumber.asPosition1[ConPackUtilitiesRIO.OrderNumber.Position1] as OrderDisplayValuePair).Name.Contains(searchPattern))
                {
                    hwTypeData = (ConPackUtilitiesRIO.OrderNumber.asHWPosition1[ConPackUtilitiesRIO.OrderNumber.HWPosition1] as OrderDisplayValuePair).Name;
                    scmModules.Add(GetPositionName(slotPosition), hwTypeData);
                }
                if ((ConPackUtilitiesRIO.OrderNumber.asPosition2[ConPackUtilitiesRIO.OrderNumber.Position2] as OrderDisplayValuePair).Name.Contains(searchPattern))
                {
                    hwTypeData = (ConPackUtilitiesRIO.OrderNumber.asHWPosition2[ConPackUtilitiesRIO.OrderNumber.HWPosition2] as OrderDisplayValuePair).Name;
                    scmModules.Add(GetPositionName(slotPosition + 1), hwTypeData);
                }
                if ((ConPackUtilitiesRIO.OrderNumber.asPosition3[ConPackUtilitiesRIO.OrderNumber.Position3] as OrderDisplayValuePair).Name.Contains(searchPattern))
                {
                    hwTypeData = (ConPackUtilitiesRIO.OrderNumber.asHWPosition3[ConPackUtilitiesRIO.OrderNumber.HWPosition3] as OrderDisplayValuePair).Name;
                    scmModules.Add(GetPositionName(slotPosition + 2), hwTypeData);
                }
                if ((ConPackUtilitiesRIO.OrderNumber.asPosition4[ConPackUtilitiesRIO.OrderNumber.Position4] as OrderDisplayValuePair).Name.Contains(searchPattern))
                {
                    hwTypeData = (ConPackUtilitiesRIO.OrderNumber.asHWPosition4[ConPackUtilitiesRIO.OrderNumber.HWPosition4] as OrderDisplayValuePair).Name;
                    scmModules.Add(GetPositionName(slotPosition + 3), hwTypeData);
                }
                if ((ConPackUtilitiesRIO.OrderNumber.asPosition5[ConPackUtilitiesRIO.OrderNumber.Position5] as OrderDisplayValuePair).Name.Contains(searchPattern))
                {
                    hwTypeData = (ConPackUtilitiesRIO.OrderNumber.asHWPosition5[ConPackUtilitiesRIO.OrderNumber.HWPosition5] as OrderDisplayValuePair).Name;
                    scmModules.Add(GetPositionName(slotPosition + 4), hwTypeData);
                }
                if ((ConPackUtilitiesRIO.OrderNumber.asPosition6[ConPackUtilitiesRIO.OrderNumber.Position6] as OrderDisplayValuePair).Name.Contains(searchPattern))
                {
                    hwTypeData = (ConPackUtilitiesRIO.OrderNumber.asHWPosition6[ConPackUtilitiesRIO.OrderNumber.HWPosition6] as OrderDisplayValuePair).Name;
                    scmModules.Add(GetPositionName(slotPosition + 5), hwTypeData);
                }
                if ((ConPackUtilitiesRIO.OrderNumber.asPosition7[ConPackUtilitiesRIO.OrderNumber.Position7] as OrderDisplayValuePair).Name.Contains(searchPattern))
                {
                    hwTypeData = (ConPackUtilitiesRIO.OrderNumber.asHWPosition7[ConPackUtilitiesRIO.OrderNumber.HWPosition7] as OrderDisplayValuePair).Name;
                    scmModules.Add(GetPositionName(slotPosition + 6), hwTypeData);
                }
                if ((ConPackUtilitiesRIO.OrderNumber.asPosition8[ConPackUtilitiesRIO.OrderNumber.Position8] as OrderDisplayValuePair).Name.Contains(searchPattern))
                {
                    hwTypeData = (ConPackUtilitiesRIO.OrderNumber.asHWPosition8[ConPackUtilitiesRIO.OrderNumber.HWPosition8] as OrderDisplayValuePair).Name;
                    scmModules.Add(GetPositionName(slotPosition + 7), hwTypeData);
                }
                if ((ConPackUtilitiesRIO.OrderNumber.asPosition9[ConPackUtilitiesRIO.OrderNumber.Position9] as OrderDisplayValuePair).Name.Contains(searchPattern))
                {
                    hwTypeData = (ConPackUtilitiesRIO.OrderNumber.asHWPosition9[ConPackUtilitiesRIO.OrderNumber.HWPosition9] as OrderDisplayValuePair).Name;
                    scmModules.Add(GetPositionName(slotPosition + 8), hwTypeData);
                }
                if ((ConPackUtilitiesRIO.OrderNumber.asPosition10[ConPackUtilitiesRIO.OrderNumber.Position10] as OrderDisplayValuePair).Name.Contains(searchPattern))
                {
                    hwTypeData = (ConPackUtilitiesRIO.OrderNumber.asHWPosition10[ConPackUtilitiesRIO.OrderNumber.HWPosition10] as OrderDisplayValuePair).Name;
                    scmModules.Add(GetPositionName(slotPosition + 9), hwTypeData);
                }
            }
            catch (Exception ex)
            {
                // Entries added before the failure are kept. A second slot whose position name
                // resolves to the same key, such as an empty string, also ends up here through
                // Dictionary.Add.
                new PCMToolMessage("Preparing SCM Module Data Failed." + ex.Message, Category.Warning);
            }

            return scmModules;
        }

        /// <summary>
        /// Rewrites the root element of an XML file, replacing "2006" with "2003" in every root
        /// attribute value that contains it. It saves the file only if at least one attribute
        /// changed and returns whether one did. Load and save exceptions propagate to the caller.
        /// </summary>
        private bool ChangeSCLVersion(string fileLocation)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement e = null;
            string _sType = "";
            XmlAttribute createdAttribute;
            bool _isSucceeded = false;
            doc.Load(fileLocation);
            // The clone holds the original attributes for the loop, because the live attribute
            // collection is cleared and refilled while the loop runs.
            e = (XmlElement)doc.DocumentElement.Clone();

            // All attributes are removed and appended again in their original order, so replaced
            // and unchanged attributes keep their sequence.
            doc.DocumentElement.RemoveAllAttributes();

            //Get all Attributes, wanted to do a replace on the SCL attribute
            foreach (XmlAttribute attr in e.Attributes)
            {
                //Got it set to the Attr I wanted to replace....Replace the value and add to the Dom
                if (attr.Value.Contains("2006"))
                {
                    createdAttribute = (XmlAttribute)attr.Clone();
                    _sType = attr.Value;
                    createdAttribute.Value = _sType.Replace("2006", "2003");
                    doc.DocumentElement.Attributes.Append(createdAttribute);   //Save the new value in the old Dom

                    _isSucceeded = true;
                    new PCMToolMessage("Changed SCL version.", Category.Info);
                }
                else
                {
                    //Couldn't find a match on the att name, so just save it into the DOM
                    createdAttribute = (XmlAttribute)attr.Clone();
                    doc.DocumentElement.Attributes.Append(createdAttribute);
                }
            }

            if (_isSucceeded)
                doc.Save(fileLocation);
            return _isSucceeded;
        }

        /// <summary>
        /// Walks up from selectedNso until it finds an IED object and returns selectedNso itself
        /// when it already is one. It returns null when a parent is null or is the Project, or when
        /// any step throws, for example on a null Dso.
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject parentNso = selectedNso;
            try
            {
                while (parentNso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
                {
                    parentNso = parentNso.GetParent();
                    if (parentNso == null || parentNso.Dso.DataStructureObjectType == DataStructureObjectType.Project)
                    {
                        parentNso = null;
                        break;
                    }
                }
            }
            catch
            {
                parentNso = null;
            }
            return parentNso;
        }

        /// <summary>
        /// Clears the skip flag so that the next entry always rebuilds the grid.
        /// </summary>
        private void ApplicationTypeSelectionPage_Leave(object sender, EventArgs e)
        {
            try
            {
                isConfigSelecPageEnter = false;
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.Warning);
            }
        }
		
        /// <summary>
        /// Type.GetMethod(string) finds only public methods, and an overloaded name would throw
        /// AmbiguousMatchException. When both methods exist, the existing help is unset before the
        /// new file, navigator and keyword are set. DeclaredOnly limits InvokeMember to members
        /// declared on the runtime type of wizardControl.
        /// </summary>
        private void SetWizardControlHelp(string helpFile, HelpNavigator helpNavigator, string helpKeyword)
        {
            Type type = wizardControl.GetType();
            if ((null != type.GetMethod("UnsetWizardControlHelp")) &&
                (null != type.GetMethod("SetWizardControlHelp")))
            {
                BindingFlags bindingFlags = BindingFlags.DeclaredOnly | BindingFlags.Instance |
                                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod;
                object[] args = { helpFile, helpNavigator, helpKeyword };
                type.InvokeMember("UnsetWizardControlHelp", bindingFlags, null, wizardControl, null);
                type.InvokeMember("SetWizardControlHelp", bindingFlags, null, wizardControl, args);
            }
        }

        /// <summary>
        /// Prepares the shared order-number data in a fixed order: product types, the product-type
        /// code document, version data, the static OrderCodeVersion, then options,
        /// hardware/software options and plus codes. A null defaultOrderCode throws at Length.
        /// </summary>
        private void ProcessXML(string defaultOrderCode)
        {
            string _sIedType = ConPackUtilitiesRIO.OrderNumber.Init_ProductTypes(nso);

            ConPackUtilitiesRIO.OrderNumber.Xml_LoadProductTypeCodesDoc(nso);
            ConPackUtilitiesRIO.OrderNumber.Xml_ReadOrderCode_Versions();
            string _orderCodeVersion = string.Empty;

            // With at least 39 characters, the version is the character at index 8 of the given
            // code. Otherwise it is taken from the default order code read from XML, which must
            // then have at least 9 characters.
            if (defaultOrderCode.Length >= 39)
            {
                _orderCodeVersion = defaultOrderCode[8].ToString();
            }
            else
            {
                string _defaultOrderCode = ConPackUtilitiesRIO.OrderNumber.Xml_ReadDefault_OrderCode();
                _orderCodeVersion = _defaultOrderCode[8].ToString();
            }
            ConPackUtilitiesRIO.OrderCodeVersion = _orderCodeVersion;

            //For RIO600, load DBExpansion cards too
            if (_sIedType == "RIO600")
                ConPackUtilitiesRIO.OrderNumber.Xml_ReadProductTypeCodes(nso, false);
            ConPackUtilitiesRIO.OrderNumber.InitOptions();
            // Passed by ref, so the options initialisation can replace the caller's code string.
            ConPackUtilitiesRIO.OrderNumber.InitHardwareSoftwareOption(ref defaultOrderCode);
            ConPackUtilitiesRIO.OrderNumber.InitPlusCodes();
        }

        /// <summary>
        /// Generic method to check if the IED has any SCM409 module's configuration
        /// </summary>
        /// <returns>true/false</returns>
        private bool CheckSMCModuleAvailabilityInIED(string hwComposFilePath)
        {
            // Returns true when any "Position" element in the file, in no namespace, has text
            // starting with "G" or "g". A load or parse error returns false and posts an Info
            // message instead of throwing.
            bool hasSCM409 = false;
            try
            {
                XDocument HWDocument = XDocument.Load(hwComposFilePath);
                var scmDataInIED = from node in HWDocument.Descendants("Position")
                                   where node.Value.StartsWith("G", StringComparison.InvariantCultureIgnoreCase)
                                   select node;

                if (scmDataInIED.Count() > 0) hasSCM409 = true;

            }
            catch (Exception ex)
            {
                hasSCM409 = false;
                new PCMToolMessage("CheckSMCModuleAvailabilityInIED: " + ex.Message, Category.Info);
            }

            return hasSCM409;
        }

        /// <summary>
        /// Disposes the designer container, which owns toolTip1, before the base dialog disposes
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. It reads most sizes and positions from the form's resources, adds
        /// OrderCodePage as the wizard's only page, wires the Enter and Leave handlers, and needs
        /// helpProvider1 to be assigned before it is called.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationTypeSelectionPage));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.OrderCodePage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.grpApplicationTypeSelection = new System.Windows.Forms.GroupBox();
            this.dataGridApplicationType = new System.Windows.Forms.DataGridView();
            this.OrderCodePage.SuspendLayout();
            this.grpApplicationTypeSelection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridApplicationType)).BeginInit();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.wizardControl.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.HeaderPanel.Dock")));
            this.wizardControl.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.HeaderPanel.Location")));
            this.wizardControl.HeaderPanel.Name = "_panelTop";
            this.wizardControl.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.HeaderPanel.Size")));
            this.wizardControl.HeaderPanel.TabIndex = ((int)(resources.GetObject("wizardControl.HeaderPanel.TabIndex")));
            this.wizardControl.SelectedIndex = 0;
            this.wizardControl.ShowFinishButton = Status.No;
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.TrailerPanel.Dock")));
            this.wizardControl.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.TrailerPanel.Location")));
            this.wizardControl.TrailerPanel.Name = "_panelBottom";
            this.wizardControl.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.TrailerPanel.Size")));
            this.wizardControl.TrailerPanel.TabIndex = ((int)(resources.GetObject("wizardControl.TrailerPanel.TabIndex")));
            this.wizardControl.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this.OrderCodePage});
            // 
            // OrderCodePage
            // 
            resources.ApplyResources(this.OrderCodePage, "OrderCodePage");
            this.OrderCodePage.Controls.Add(this.grpApplicationTypeSelection);
            this.OrderCodePage.FullPage = false;
            this.OrderCodePage.InactiveBackColor = System.Drawing.Color.Empty;
            this.OrderCodePage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.OrderCodePage.InactiveTextColor = System.Drawing.Color.Empty;
            this.OrderCodePage.Name = "OrderCodePage";
            this.OrderCodePage.SelectBackColor = System.Drawing.Color.Empty;
            this.OrderCodePage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.OrderCodePage.SelectTextColor = System.Drawing.Color.Empty;
            this.OrderCodePage.Enter += new System.EventHandler(this.OrderCodePage_Enter);
            this.helpProvider1.SetHelpKeyword(this.OrderCodePage, resourceManager.GetString("RIO_AppTypeSelection_Help"));
            this.helpProvider1.SetHelpNavigator(this.OrderCodePage, System.Windows.Forms.HelpNavigator.Topic);
            // 
            // grpApplicationTypeSelection
            // 
            this.grpApplicationTypeSelection.Controls.Add(this.dataGridApplicationType);
            resources.ApplyResources(this.grpApplicationTypeSelection, "grpApplicationTypeSelection");
            this.grpApplicationTypeSelection.Name = "grpApplicationTypeSelection";
            this.grpApplicationTypeSelection.TabStop = false;
            // 
            // dataGridApplicationType
            // 
            this.dataGridApplicationType.AllowUserToAddRows = false;
            this.dataGridApplicationType.AllowUserToDeleteRows = false;
            this.dataGridApplicationType.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridApplicationType.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridApplicationType.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridApplicationType, "dataGridApplicationType");
            this.dataGridApplicationType.Name = "dataGridApplicationType";
            this.dataGridApplicationType.RowHeadersVisible = false;
            this.helpProvider1.SetHelpKeyword(this.dataGridApplicationType, resourceManager.GetString("RIO_AppTypeSelection_Help"));
            this.helpProvider1.SetHelpNavigator(this.dataGridApplicationType, System.Windows.Forms.HelpNavigator.Topic);
            // 
            // ApplicationTypeSelectionPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApplicationTypeSelectionPage";
            this.Leave += new System.EventHandler(this.ApplicationTypeSelectionPage_Leave);
            this.OrderCodePage.ResumeLayout(false);
            this.grpApplicationTypeSelection.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridApplicationType)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
