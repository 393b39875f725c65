/*
 * Handles several steps of the RIO configuration wizard: locking the order-number combo boxes,
 * recording an application design file location in the TIGER_CONF property table, rewriting SCL
 * version attributes in an XML file, and totalling points and channels for a slot composition. The
 * totals come from the product type code XML document held by ConPackUtilitiesRIO.OrderNumber.
 * Each dash-separated module token is looked up under the OrderCode whose Name pattern matches the
 * order code built from the fields, filtered by the static ConPackUtilitiesRIO.OrderCodeVersion.
 * SetOrderCodeProperty sets that version, so it has to run before a lookup for the lookup to use
 * the current order code's version. The edition page fills cmbEdition2 once and maps combo index
 * to edition enum as value minus one; the selection handler applies the inverse.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    using DRAVEVIO.PCM.Data;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
    using DRAVEVIO.PCM.PCMConfigurationWizard;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.SCLHandlerCommon;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using Crownwood.DotNetMagic.Controls;
    using Crownwood.DotNetMagic.Forms;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Resources;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;

    public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IDisposable, IProgressReportingDispatcher
    {
        // Methods
        private void DisableOrderNumberFields()
        {
            // Disables all 39 order-number combo boxes: power supply 2 and 1, the communication
            // module and positions 1 to 10, each with its HW and SW companion. It touches the
            // controls directly, so it has to be called on the UI thread; the overload below is
            // for other threads.
            this.cmbPowerSupply2.Enabled = false;
            this.cmbHWPowerSupply2.Enabled = false;
            this.cmbSWPowerSupply2.Enabled = false;
            this.cmbPowerSupply1.Enabled = false;
            this.cmbHWPowerSupply1.Enabled = false;
            this.cmbSWPowerSupply1.Enabled = false;
            this.cmbComMod.Enabled = false;
            this.cmbHWComMod.Enabled = false;
            this.cmbSWComMod.Enabled = false;
            this.cmbPosition1.Enabled = false;
            this.cmbHWPosition1.Enabled = false;
            this.cmbSWPosition1.Enabled = false;
            this.cmbPosition2.Enabled = false;
            this.cmbHWPosition2.Enabled = false;
            this.cmbSWPosition2.Enabled = false;
            this.cmbPosition3.Enabled = false;
            this.cmbHWPosition3.Enabled = false;
            this.cmbSWPosition3.Enabled = false;
            this.cmbPosition4.Enabled = false;
            this.cmbHWPosition4.Enabled = false;
            this.cmbSWPosition4.Enabled = false;
            this.cmbPosition5.Enabled = false;
            this.cmbHWPosition5.Enabled = false;
            this.cmbSWPosition5.Enabled = false;
            this.cmbPosition6.Enabled = false;
            this.cmbHWPosition6.Enabled = false;
            this.cmbSWPosition6.Enabled = false;
            this.cmbPosition7.Enabled = false;
            this.cmbHWPosition7.Enabled = false;
            this.cmbSWPosition7.Enabled = false;
            this.cmbPosition8.Enabled = false;
            this.cmbHWPosition8.Enabled = false;
            this.cmbSWPosition8.Enabled = false;
            this.cmbPosition9.Enabled = false;
            this.cmbHWPosition9.Enabled = false;
            this.cmbSWPosition9.Enabled = false;
            this.cmbPosition10.Enabled = false;
            this.cmbHWPosition10.Enabled = false;
            this.cmbSWPosition10.Enabled = false;
            // A second pass over the same 39 boxes paints them in the system control colour so
            // that the disabled fields look grey.
            this.cmbPowerSupply2.BackColor = SystemColors.Control;
            this.cmbHWPowerSupply2.BackColor = SystemColors.Control;
            this.cmbSWPowerSupply2.BackColor = SystemColors.Control;
            this.cmbPowerSupply1.BackColor = SystemColors.Control;
            this.cmbHWPowerSupply1.BackColor = SystemColors.Control;
            this.cmbSWPowerSupply1.BackColor = SystemColors.Control;
            this.cmbComMod.BackColor = SystemColors.Control;
            this.cmbHWComMod.BackColor = SystemColors.Control;
            this.cmbSWComMod.BackColor = SystemColors.Control;
            this.cmbPosition1.BackColor = SystemColors.Control;
            this.cmbHWPosition1.BackColor = SystemColors.Control;
            this.cmbSWPosition1.BackColor = SystemColors.Control;
            this.cmbPosition2.BackColor = SystemColors.Control;
            this.cmbHWPosition2.BackColor = SystemColors.Control;
            this.cmbSWPosition2.BackColor = SystemColors.Control;
            this.cmbPosition3.BackColor = SystemColors.Control;
            this.cmbHWPosition3.BackColor = SystemColors.Control;
            this.cmbSWPosition3.BackColor = SystemColors.Control;
            this.cmbPosition4.BackColor = SystemColors.Control;
            this.cmbHWPosition4.BackColor = SystemColors.Control;
            this.cmbSWPosition4.BackColor = SystemColors.Control;
            this.cmbPosition5.BackColor = SystemColors.Control;
            this.cmbHWPosition5.BackColor = SystemColors.Control;
            this.cmbSWPosition5.BackColor = SystemColors.Control;
            this.cmbPosition6.BackColor = SystemColors.Control;
            this.cmbHWPosition6.BackColor = SystemColors.Control;
            this.cmbSWPosition6.BackColor = SystemColors.Control;
            this.cmbPosition7.BackColor = SystemColors.Control;
            this.cmbHWPosition7.BackColor = SystemColors.Control;
            this.cmbSWPosition7.BackColor = SystemColors.Control;
            this.cmbPosition8.BackColor = SystemColors.Control;
            this.cmbHWPosition8.BackColor = SystemColors.Control;
            this.cmbSWPosition8.BackColor = SystemColors.Control;
            this.cmbPosition9.BackColor = SystemColors.Control;
            this.cmbHWPosition9.BackColor = SystemColors.Control;
            this.cmbSWPosition9.BackColor = SystemColors.Control;
            this.cmbPosition10.BackColor = SystemColors.Control;
            this.cmbHWPosition10.BackColor = SystemColors.Control;
            this.cmbSWPosition10.BackColor = SystemColors.Control;
        }

        /// <summary>
        /// Does the same as the parameterless overload, but through Send, which runs the delegate
        /// on the context's thread and blocks the caller until it finishes. uiThreadContext must be
        /// the UI thread's context, and a null context throws before any control is changed.
        /// </summary>
        private void DisableOrderNumberFields(SynchronizationContext uiThreadContext)
        {
            uiThreadContext.Send(delegate (object state)
            {
                this.cmbPowerSupply2.Enabled = false;
                this.cmbHWPowerSupply2.Enabled = false;
                this.cmbSWPowerSupply2.Enabled = false;
                this.cmbPowerSupply1.Enabled = false;
                this.cmbHWPowerSupply1.Enabled = false;
                this.cmbSWPowerSupply1.Enabled = false;
                this.cmbComMod.Enabled = false;
                this.cmbHWComMod.Enabled = false;
                this.cmbSWComMod.Enabled = false;
                this.cmbPosition1.Enabled = false;
                this.cmbHWPosition1.Enabled = false;
                this.cmbSWPosition1.Enabled = false;
                this.cmbPosition2.Enabled = false;
                this.cmbHWPosition2.Enabled = false;
                this.cmbSWPosition2.Enabled = false;
                this.cmbPosition3.Enabled = false;
                this.cmbHWPosition3.Enabled = false;
                this.cmbSWPosition3.Enabled = false;
                this.cmbPosition4.Enabled = false;
                this.cmbHWPosition4.Enabled = false;
                this.cmbSWPosition4.Enabled = false;
                this.cmbPosition5.Enabled = false;
                this.cmbHWPosition5.Enabled = false;
                this.cmbSWPosition5.Enabled = false;
                this.cmbPosition6.Enabled = false;
                this.cmbHWPosition6.Enabled = false;
                this.cmbSWPosition6.Enabled = false;
                this.cmbPosition7.Enabled = false;
                this.cmbHWPosition7.Enabled = false;
                this.cmbSWPosition7.Enabled = false;
                this.cmbPosition8.Enabled = false;
                this.cmbHWPosition8.Enabled = false;
                this.cmbSWPosition8.Enabled = false;
                this.cmbPosition9.Enabled = false;
                this.cmbHWPosition9.Enabled = false;
                this.cmbSWPosition9.Enabled = false;
                this.cmbPosition10.Enabled = false;
                this.cmbHWPosition10.Enabled = false;
                this.cmbSWPosition10.Enabled = false;
                this.cmbPowerSupply2.BackColor = SystemColors.Control;
                this.cmbHWPowerSupply2.BackColor = SystemColors.Control;
                this.cmbSWPowerSupply2.BackColor = SystemColors.Control;
                this.cmbPowerSupply1.BackColor = SystemColors.Control;
                this.cmbHWPowerSupply1.BackColor = SystemColors.Control;
                this.cmbSWPowerSupply1.BackColor = SystemColors.Control;
                this.cmbComMod.BackColor = SystemColors.Control;
                this.cmbHWComMod.BackColor = SystemColors.Control;
                this.cmbSWComMod.BackColor = SystemColors.Control;
                this.cmbPosition1.BackColor = SystemColors.Control;
                this.cmbHWPosition1.BackColor = SystemColors.Control;
                this.cmbSWPosition1.BackColor = SystemColors.Control;
                this.cmbPosition2.BackColor = SystemColors.Control;
                this.cmbHWPosition2.BackColor = SystemColors.Control;
                this.cmbSWPosition2.BackColor = SystemColors.Control;
                this.cmbPosition3.BackColor = SystemColors.Control;
                this.cmbHWPosition3.BackColor = SystemColors.Control;
                this.cmbSWPosition3.BackColor = SystemColors.Control;
                this.cmbPosition4.BackColor = SystemColors.Control;
                this.cmbHWPosition4.BackColor = SystemColors.Control;
                this.cmbSWPosition4.BackColor = SystemColors.Control;
                this.cmbPosition5.BackColor = SystemColors.Control;
                this.cmbHWPosition5.BackColor = SystemColors.Control;
                this.cmbSWPosition5.BackColor = SystemColors.Control;
                this.cmbPosition6.BackColor = SystemColors.Control;
                this.cmbHWPosition6.BackColor = SystemColors.Control;
                this.cmbSWPosition6.BackColor = SystemColors.Control;
                this.cmbPosition7.BackColor = SystemColors.Control;
                this.cmbHWPosition7.BackColor = SystemColors.Control;
                this.cmbSWPosition7.BackColor = SystemColors.Control;
                this.cmbPosition8.BackColor = SystemColors.Control;
                this.cmbHWPosition8.BackColor = SystemColors.Control;
                this.cmbSWPosition8.BackColor = SystemColors.Control;
                this.cmbPosition9.BackColor = SystemColors.Control;
                this.cmbHWPosition9.BackColor = SystemColors.Control;
                this.cmbSWPosition9.BackColor = SystemColors.Control;
                this.cmbPosition10.BackColor = SystemColors.Control;
                this.cmbHWPosition10.BackColor = SystemColors.Control;
                this.cmbSWPosition10.BackColor = SystemColors.Control;
            }, null);
        }

        /// <summary>
        /// CheckedChanged fires on both check and uncheck, and the handler acts only when
        /// radioButton1 becomes checked. It makes sure TIGER_CONF and its string ADFileLocation
        /// spec exist, then clears the stored location to null and empties the file name box.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked)
            {
                string propertyTableName = "TIGER_CONF";
                // The table and spec are created on demand so that SetPropertyValue below has a
                // target. On later calls they already exist and creation is skipped.
                if (!this.nso.Dso.HasPropertyTable(propertyTableName))
                {
                    this.nso.Dso.CreatePropertyTable(propertyTableName);
                }
                if (!this.nso.Dso.HasProperty("ADFileLocation", propertyTableName))
                {
                    PropertySpec spec = new PropertySpec("ADFileLocation", typeof(string));
                    this.nso.Dso.CreatePropertySpec(spec, propertyTableName);
                }
                this.nso.Dso.SetPropertyValue("ADFileLocation", propertyTableName, null);
                this.adFileNameTextBox.Text = "";
            }
        }

        /// <summary>
        /// When radioButton2 becomes checked, asks for an XML file. OK stores the chosen path in
        /// TIGER_CONF/ADFileLocation and shows it in the text box. Cancel stores null, creating the
        /// table and spec first if needed, exactly as the OK branch does.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton2.Checked)
            {
                string propertyTableName = "TIGER_CONF";
                // The filter string is the localized label followed by "(*.xml)|*.xml". This uses
                // the dialog's display|pattern format, so only .xml files are listed.
                this.adOpenFileDialog.Filter = resourceManager.GetString("ApplicationDesignFiles") + "(*.xml)|*.xml";
                if (this.adOpenFileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (!this.nso.Dso.HasPropertyTable(propertyTableName))
                    {
                        this.nso.Dso.CreatePropertyTable(propertyTableName);
                    }
                    if (!this.nso.Dso.HasProperty("ADFileLocation", propertyTableName))
                    {
                        PropertySpec spec = new PropertySpec("ADFileLocation", typeof(string));
                        this.nso.Dso.CreatePropertySpec(spec, propertyTableName);
                    }
                    this.nso.Dso.SetPropertyValue("ADFileLocation", propertyTableName, this.adOpenFileDialog.FileName);
                    this.adFileNameTextBox.Text = this.adOpenFileDialog.FileName;
                }
                else
                {
                    if (!this.nso.Dso.HasPropertyTable(propertyTableName))
                    {
                        this.nso.Dso.CreatePropertyTable(propertyTableName);
                    }
                    if (!this.nso.Dso.HasProperty("ADFileLocation", propertyTableName))
                    {
                        PropertySpec spec2 = new PropertySpec("ADFileLocation", typeof(string));
                        this.nso.Dso.CreatePropertySpec(spec2, propertyTableName);
                    }
                    this.nso.Dso.SetPropertyValue("ADFileLocation", propertyTableName, null);
                }
            }
        }

        /// <summary>
        /// Loads the XML file and rebuilds the root element's attribute list in the original order.
        /// Every attribute value containing "2006" has each occurrence replaced by "2003"; for
        /// example, "x2006y" becomes "x2003y". The file is saved back only when at least one value
        /// changed, and the return value reports that. Load or Save failures are not caught here
        /// and reach the caller.
        /// </summary>
        private bool ChangeSCLVersion(string fileLocation)
        {
            XmlDocument document = new XmlDocument();
            string str = "";
            bool flag = false;
            document.Load(fileLocation);
            // The root is cloned first because RemoveAllAttributes on the live element would empty
            // the collection the loop reads from.
            XmlElement documentElement = (XmlElement)document.DocumentElement.Clone();
            document.DocumentElement.RemoveAllAttributes();
            foreach (XmlAttribute attribute in documentElement.Attributes)
            {
                if (attribute.Value.Contains("2006"))
                {
                    XmlAttribute newAttr = (XmlAttribute)attribute.Clone();
                    str = attribute.Value;
                    newAttr.Value = str.Replace("2006", "2003");
                    document.DocumentElement.Attributes.Append(newAttr);
                    flag = true;
                    // An information message is created for each attribute changed, so two
                    // matching attributes produce two messages.
                    new PCMToolMessage("Changed SCL version.", Category.Information);
                    continue;
                }
                XmlAttribute node = (XmlAttribute)attribute.Clone();
                document.DocumentElement.Attributes.Append(node);
            }
            if (flag)
            {
                document.Save(fileLocation);
            }
            return flag;
        }

        private void ConfigurationWizardRIO_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles both check and uncheck of the offline radio button. offlinePathSelected mirrors
        /// its Checked state, while onlinePathSelected is read here but not set.
        /// </summary>
        private void OfflineRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (offlineRadioButton.Checked)
            {
                this.offlinePathSelected = true;
            }
            else
            {
                this.offlinePathSelected = false;
            }
            // Outside the composition update tool, OrderCode is written on every toggle: empty
            // when onlinePathSelected is true, otherwise the value held in _strOrderCodeTemp.
            // Inside the tool, only _IsOrderCodeGeneratedOnce is cleared.
            if (!IsFromCompositionUpdateTool())
            {
                if (this.nso.Dso.HasProperty("OrderCode"))
                {
                    if (onlinePathSelected)
                        ConPackUtilitiesRIO.SetOrderCodePropertyValue(this.nso, string.Empty);
                    else
                        ConPackUtilitiesRIO.SetOrderCodePropertyValue(this.nso, this._strOrderCodeTemp);
                }
                else
                {
                    // If the OrderCode property is missing, nothing is written and only an
                    // information message is created.
                    new PCMToolMessage(resourceManager.GetString("orderCodeDoesNotExist"), Category.Information);
                }
            }
            else
            {
                _IsOrderCodeGeneratedOnce = false;
            }
        }

        /// <summary>
        /// Sums the points of every dash-separated token. For example, "A-B-A" asks
        /// GetModuleSpecificPoints for A, B and A again, so duplicate modules are counted each
        /// time. Any exception, including a null slotComposition, makes the result 0 rather than a
        /// partial sum.
        /// </summary>
        private int GetTotalPoints(string slotComposition)
        {
            string[] strArray2;
            int totalOfPoints = 0;
            try
            {
                strArray2 = slotComposition.Split(new char[] { '-' });
                if (strArray2 != null)
                {
                    foreach (string str in strArray2)
                    {
                        totalOfPoints += this.GetModuleSpecificPoints(str);
                    }
                }
            }
            catch (Exception exception)
            {
                // The reset discards any points already added before the failure.
                totalOfPoints = 0;
                new PCMToolMessage("GetTotalPoints: " + exception.Message, Category.Information);
            }
            return totalOfPoints;
        }

        /// <summary>
        /// Does the same as GetTotalPoints but accumulates points and channels together, one lookup
        /// per token. Both outputs start at 0, so the caller always gets values even when the
        /// lookup fails.
        /// </summary>
        private void GetTotalPointsAndChannels(string slotComposition, out Int32 pointsCount, out Int32 channelsCount)
        {
            string[] strArray2;
            pointsCount = 0;
            channelsCount = 0;
            try
            {
                Int32 points;
                Int32 channels;
                strArray2 = slotComposition.Split(new char[] { '-' });
                if (strArray2 != null)
                {
                    foreach (string str in strArray2)
                    {
                        this.GetModuleSpecificPointsAndChannels(str, out points, out channels);
                        pointsCount += points;
                        channelsCount += channels;
                    }
                }
            }
            catch (Exception exception)
            {
                // Both totals are zeroed on failure, even if earlier tokens had already been
                // added.
                pointsCount = 0;
                channelsCount = 0;
                new PCMToolMessage("GetTotalPointsAndChannels: " + exception.Message, Category.Information);
            }
        }

        /// <summary>
        /// Finds the points value for one module token. First it picks the OrderCode entry, within
        /// the Configuration whose CommunicationModule equals OrderCodeVersion, whose Name pattern
        /// matches the order code from the fields. Then it walks to the next IOModules sibling and
        /// reads the "points" attribute of the child whose "name" equals ioString. It returns 0
        /// when nothing matches, and also when an exception occurs before a value is found.
        /// </summary>
        private int GetModuleSpecificPoints(string ioString)
        {
            int num = 0;
            try
            {
                XmlNodeList list;
                string orderCodeFromFields = GetOrderCodeFromFields();
                string str2 = "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='"
                    + ConPackUtilitiesRIO.OrderCodeVersion + "']/OrderCode";
                // The product type code document is loaded lazily on first use and then reused
                // through ConPackUtilitiesRIO.OrderNumber by later calls.
                if (ConPackUtilitiesRIO.OrderNumber.Get_ProductTypeCodePage_XmlDoc() == null)
                {
                    ConPackUtilitiesRIO.OrderNumber.Xml_LoadProductTypeCodesDoc(this.nso);
                }
                list = ConPackUtilitiesRIO.OrderNumber.Get_ProductTypeCodePage_XmlDoc().SelectNodes(str2);
                List<Regex> list2 = new List<Regex>();
                string pattern = "";
                foreach (XmlNode node in list)
                {
                    if (node.Attributes["Name"] != null)
                    {
                        string original = node.Attributes["Name"].Value.ToString();
                        // Turns each Name into an anchored regex in which '#' matches one optional
                        // character. For example, "AB#D" is escaped to "AB\#D" and becomes
                        // "^AB.?D$", which matches both "ABXD" and "ABD".
                        string str4 = ("^" + Regex.Escape(original).Replace(@"\#", ".?")) + "$";
                        list2.Add(new Regex(str4));
                    }
                }
                foreach (Regex regex2 in list2)
                {
                    // The order code is upper-cased before matching, so Names in lower case never
                    // match. The first matching Name in document order wins.
                    if (regex2.IsMatch(orderCodeFromFields.ToUpperInvariant()))
                    {
                        // Recovers the Name by stripping the anchors and turning ".?" back into
                        // '#'. This round trip gives back the original text only for Names whose
                        // characters Regex.Escape leaves unchanged, such as letters, digits and
                        // '#'.
                        pattern = regex2.ToString().Replace("^", "").Replace(".?", "#")
                            .Replace("$", "");
                        break;
                    }
                }
                list2 = null;
                // pattern starts as an empty string, so this branch is always taken. With no
                // match, the query looks for Name='' and normally finds nothing, which leaves 0.
                if (pattern != null)
                {
                    // xPath is a class field, not a local, so this call overwrites whatever value
                    // any other code last stored in it.
                    xPath = string.Concat(new object[] { 
                        "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='", ConPackUtilitiesRIO.OrderCodeVersion, "']/OrderCode[@Name='" + pattern + "']"
                    });
                    list = ConPackUtilitiesRIO.OrderNumber.Get_ProductTypeCodePage_XmlDoc().SelectNodes(xPath);
                    XmlNode nextSibling = null;
                    foreach (XmlNode node2 in list)
                    {
                        nextSibling = node2.NextSibling;
                        // Skips sibling nodes until an IOModules element is found. If there is
                        // none, nextSibling becomes null and the exception handler returns the
                        // value found so far.
                        while (!nextSibling.Name.Equals("IOModules"))
                        {
                            nextSibling = nextSibling.NextSibling;
                        }
                        if (nextSibling.Name.Equals("IOModules") && nextSibling.HasChildNodes)
                        {
                            foreach (XmlNode node3 in nextSibling.ChildNodes)
                            {
                                // The name comparison is exact and case-sensitive, and note the
                                // lower-case "name" here against "Name" on OrderCode. If several
                                // children match, the last one's points value is kept.
                                if (((node3 != null) && node3.Attributes["name"].Value.Equals(ioString))
                                    && (node3.Attributes["points"] != null))
                                {
                                    // A non-numeric points value makes int.Parse throw, which ends
                                    // the search with the value held so far.
                                    num = int.Parse(node3.Attributes["points"].Value.ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                new PCMToolMessage("GetModuleSpecificPoints: " + exception.Message, Category.Information);
            }
            return num;
        }

        /// <summary>
        /// Uses the same OrderCode resolution and IOModules walk as GetModuleSpecificPoints, but
        /// reads "points" and "channel" independently for the matching child. A missing attribute
        /// leaves its output at 0, and a later matching child overwrites earlier values.
        /// </summary>
        private void GetModuleSpecificPointsAndChannels(string ioString, out Int32 points, out Int32 channels)
        {
            points = 0;
            channels = 0;
            try
            {
                XmlNodeList list;
                string orderCodeFromFields = GetOrderCodeFromFields();
                string str2 = "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='"
                    + ConPackUtilitiesRIO.OrderCodeVersion + "']/OrderCode";
                if (ConPackUtilitiesRIO.OrderNumber.Get_ProductTypeCodePage_XmlDoc() == null)
                {
                    ConPackUtilitiesRIO.OrderNumber.Xml_LoadProductTypeCodesDoc(this.nso);
                }
                list = ConPackUtilitiesRIO.OrderNumber.Get_ProductTypeCodePage_XmlDoc().SelectNodes(str2);
                List<Regex> list2 = new List<Regex>();
                string pattern = "";
                foreach (XmlNode node in list)
                {
                    if (node.Attributes["Name"] != null)
                    {
                        string original = node.Attributes["Name"].Value.ToString();
                        string str4 = ("^" + Regex.Escape(original).Replace(@"\#", ".?")) + "$";
                        list2.Add(new Regex(str4));
                    }
                }
                foreach (Regex regex2 in list2)
                {
                    if (regex2.IsMatch(orderCodeFromFields.ToUpperInvariant()))
                    {
                        pattern = regex2.ToString().Replace("^", "").Replace(".?", "#")
                            .Replace("$", "");
                        break;
                    }
                }
                list2 = null;
                if (pattern != null)
                {
                    xPath = string.Concat(new object[] { 
                        "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='", ConPackUtilitiesRIO.OrderCodeVersion, "']/OrderCode[@Name='" + pattern + "']"
                    });
                    list = ConPackUtilitiesRIO.OrderNumber.Get_ProductTypeCodePage_XmlDoc().SelectNodes(xPath);
                    XmlNode nextSibling = null;
                    foreach (XmlNode node2 in list)
                    {
                        nextSibling = node2.NextSibling;
                        while (!nextSibling.Name.Equals("IOModules"))
                        {
                            nextSibling = nextSibling.NextSibling;
                        }
                        if (nextSibling.Name.Equals("IOModules") && nextSibling.HasChildNodes)
                        {
                            foreach (XmlNode node3 in nextSibling.ChildNodes)
                            {
                                if (((node3 != null) && node3.Attributes["name"].Value.Equals(ioString)))
                                {
                                    if (node3.Attributes["points"] != null)
                                    {
                                        points = int.Parse(node3.Attributes["points"].Value.ToString());
                                    }
                                    if (node3.Attributes["channel"] != null)
                                    {
                                        channels = int.Parse(node3.Attributes["channel"].Value.ToString());
                                    }
                                }

                            }
                        }
                    }

                }
            }
            catch (Exception exception)
            {
                // The log prefix is the same text that GetModuleSpecificPoints uses.
                new PCMToolMessage("GetModuleSpecificPoints: " + exception.Message, Category.Information);
            }
        }

        /// <summary>
        /// Exposes the progressBarController field as it is; no instance is created here.
        /// </summary>
        public ProgressBarController ProgressBarController
        {
            get
            {
                return this.progressBarController;
            }
        }

        public event EventHandler<ReportProgressEventArgs> ReportProgressEvent;

        /// <summary>
        /// totalStepsInOperation must be set to a non-zero value before progress is reported, or
        /// this throws with a localized message. The step is incremented before the event is
        /// raised, so with 5 total steps the first call reports 1 of 5. The counter advances even
        /// when nobody subscribes, and it is not capped at the total.
        /// </summary>
        protected virtual void OnReportProgressEvent()
        {
            if (this.totalStepsInOperation == 0)
            {
                throw new InvalidOperationException(resourceManager.GetString("TotalStepsInOperationFieldSetMsg"));
            }
            this.currentStepInOperation++;
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            EventHandler<ReportProgressEventArgs> reportProgressEvent = this.ReportProgressEvent;
            if (reportProgressEvent != null)
            {
                reportProgressEvent(this, new ReportProgressEventArgs(this.currentStepInOperation, this.totalStepsInOperation));
            }
        }

        /// <summary>
        /// On entering the edition page, hides Finish, enables Back, shows Next, sets the image,
        /// help and label texts, then fills the edition combo if it is still empty.
        /// </summary>
        private void EditionSelectionPage_Enter(object sender, EventArgs e)
        {
            this.parentWizard.ShowFinishButton = Status.No;
            this.parentWizard.EnableBackButton = Status.Yes;
            this.parentWizard.ShowNextButton = Status.Yes;
            SetWizardRelayImage();
            SetWizardControlHelp(this.helpProvider1.HelpNamespace, this.helpProvider1.GetHelpNavigator(this.EditionSelectionPage), this.helpProvider1.GetHelpKeyword(this.EditionSelectionPage));
            lblEdition2Note.Text = Dyn_WizardUITexts.lblEdition2Note_Text;
            lblEdition2.Text = Dyn_WizardUITexts.lblEdition2_Text;
            this.InitEdition2Control();
        }

        /// <summary>
        /// Runs only while cmbEdition2 has no items, so re-entering the page neither adds the items
        /// again nor overrides the user's choice. The edition defaults to Edition2. If the root
        /// SclVersion is empty on the online path, the edition is taken from the COM600 project
        /// model. A root value of "2003A" forces Edition1, and because this check comes last it
        /// overrides the others.
        /// </summary>
        private void InitEdition2Control()
        {
            if (cmbEdition2.Items == null || cmbEdition2.Items.Count < 1)
            {
                SclEdition.Scl61850Editions configLogicEdition = SclEdition.Scl61850Editions.Edition2;
                string rootPropertyValue = conpackUtilities.GetRootPropertyValue("SclVersion", nso);
                if (String.IsNullOrEmpty(rootPropertyValue) && onlinePathSelected)
                {
                    configLogicEdition = nso.GetSclEdition(SclEdition.Of.COM600ProjectModel);
                }

                AddRangeToComboBoxItems(cmbEdition2, new string[] { Dyn_WizardUITexts.Edition_1, Dyn_WizardUITexts.Edition_2 });

                if (rootPropertyValue == "2003A")
                    configLogicEdition = SclEdition.Scl61850Editions.Edition1;

                // The chosen edition is written as the transient configuration-tool edition only
                // when the parent IED has no RIO_CONF/PCM_61850_SCL_EDITION value yet.
                if (String.IsNullOrEmpty(GetProjectPropertyValue("RIO_CONF", "PCM_61850_SCL_EDITION")))
                {
                    nso.SetSclEdition(configLogicEdition, SclEdition.Of.TransientAtConfigurationTool);
                }

                // The combo index is the enum value minus one, matching the order Edition_1,
                // Edition_2 in which the items were added. cmbEdition2SelectedIndexChanged maps it
                // back with +1.
                SetComboBoxIndex(cmbEdition2, (((int)configLogicEdition) - 1));

                // Any non-empty root SclVersion fixes the edition, so the combo is locked.
                if (!String.IsNullOrEmpty(rootPropertyValue))
                    DisableComboBox(cmbEdition2);
            }
        }

        private void SetComboBoxIndex(ComboBox comboBox, int index)
        {
            comboBox.SelectedIndex = index;
        }

        /// <summary>
        /// Reads a property from the parent IED object rather than from nso. It returns an empty
        /// string when the table or property is missing, when the value is null, or when any
        /// exception occurs, including a null parent.
        /// </summary>
        private string GetProjectPropertyValue(string tableName, string propertyName)
        {
            var parentIedNso = GetParentIEDNso(nso);
            var propertyValue = string.Empty;

            try
            {
                if (parentIedNso.Dso.HasPropertyTable(tableName) &&
                    parentIedNso.Dso.HasProperty(propertyName, tableName) &&
                    parentIedNso.Dso.GetPropertyValue(propertyName, tableName) != null)
                    propertyValue = parentIedNso.Dso.GetPropertyValue(propertyName, tableName).ToString();
            }
            catch
            { }

            return propertyValue;
        }

        private void DisableComboBox(ComboBox comboBox)
        {
            comboBox.Enabled = false;
        }

        private void AddRangeToComboBoxItems(ComboBox comboBox, object[] items)
        {
            comboBox.Items.AddRange(items);
        }

        /// <summary>
        /// Walks GetParent until it returns null, so rootObj ends at the topmost ancestor of nso. A
        /// null property value makes ToString throw, and that failure, like any other, leaves the
        /// result empty.
        /// </summary>
        private string GetRootPropertyValue(string propertyName)
        {
            string propertyValue = String.Empty;
            try
            {
                IPCMNavigatorStructureObject rootObj = nso;
                IPCMNavigatorStructureObject parentObj = rootObj;
                while (parentObj != null)
                {
                    rootObj = parentObj;
                    parentObj = parentObj.GetParent();
                }
                propertyValue = (rootObj.Dso.GetPropertyValue(propertyName)).ToString();
            }
            catch { }
            return propertyValue;
        }

        /// <summary>
        /// Maps the combo index back to the edition enum as index + 1. It writes the edition to
        /// both the transient configuration-tool slot and the COM600 project model, so both always
        /// hold the same value.
        /// </summary>
        private void cmbEdition2SelectedIndexChanged(object sender, EventArgs e)
        {
            nso.SetSclEdition((SclEdition.Scl61850Editions)((ComboBox)sender).SelectedIndex + 1, SclEdition.Of.TransientAtConfigurationTool);
            nso.SetSclEdition((SclEdition.Scl61850Editions)((ComboBox)sender).SelectedIndex + 1, SclEdition.Of.COM600ProjectModel);
        }

        /// <summary>
        /// The typed character is upper-cased and compared with the whole text of each item. Only
        /// an item whose entire text is that one character gets selected. e.Handled is always set,
        /// so typing never changes the combo's text directly.
        /// </summary>
        private void cmbEdition2KeyPress(object sender, KeyPressEventArgs e)
        {
            int num = cmbEdition2.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (num >= 0)
            {
                cmbEdition2.SelectedIndex = num;
                cmbEdition2.SelectAll();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Splits the dash-joined module composition and requires an exact "SCM" token. For
        /// example, "AIM-SCM-DIM" returns true, while "SCM2" or "scm" do not count.
        /// </summary>
        private bool IsSCMModuleAvailable()
        {
            var configurationStr = GetModuleComposition("-");
            var subString = "SCM";
            var commaSeparatedString = configurationStr.Split(new char[]
                                                            {
                                                                '-'
                                                            }).ToList();
            return commaSeparatedString.Contains(subString);
        }

        /// <summary>
        /// Does nothing unless the order code from the fields has exactly ORDER_CODE_LENGTH
        /// characters. When it does, the code is stored on nso and in OrderNumber. The ninth
        /// character (index 8) becomes the static OrderCodeVersion that the point lookups filter
        /// on.
        /// </summary>
        private void SetOrderCodeProperty()
        {
            var orderCode = GetOrderCodeFromFields();
            if (orderCode.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
            {
                ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, orderCode);
                ConPackUtilitiesRIO.OrderNumber.Set(orderCode);
                var orderCodeVersion = orderCode[8].ToString();
                ConPackUtilitiesRIO.OrderCodeVersion = orderCodeVersion;
                var orderCodeVersionInfo = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso, orderCodeVersion);
                // IEDVersion is created if it is missing and then set from the version info. When
                // no info exists for that version, any earlier IEDVersion value is left as it is.
                if (orderCodeVersionInfo != null)
                {
                    if (!nso.Dso.HasProperty("IEDVersion"))
                    {
                        nso.Dso.CreatePropertySpec(new PropertySpec("IEDVersion", typeof(string)));
                    }
                    nso.Dso.SetPropertyValue("IEDVersion", orderCodeVersionInfo.IED_Version);
                }
            }
        }

        /// <summary>
        /// Uses Version ordering, so any version from 1.6 upward qualifies. For example, 1.5.9
        /// gives false, and 1.6.0 or 2.0 give true.
        /// </summary>
        private bool IsEdition2Supported(Version iedVersion)
        {
            return iedVersion >= new Version(1, 6);
        }

        /// <summary>
        /// Disables Next before doing any work, and this method does not enable it again. On the
        /// online path, a true result from WarnUserInCUTOperation returns false without generating
        /// anything; otherwise the default IED configuration is generated. Any other path calls
        /// OnlineOrderCodeRead. The result is whatever _isGenerateDefConfig holds afterwards. On an
        /// exception, a PCMToolException is constructed with the Error category and the method
        /// returns false.
        /// </summary>
        private bool GenerateOnConfigurationSelection(object sender, EventArgs e)
        {
            bool returnValue = false;

            parentWizard.EnableNextButton = Status.No;

            try
            {
                if (this.onlinePathSelected)
                {
                    if (WarnUserInCUTOperation())
                    {
                        return returnValue;
                    }
                    GenerateDefaultIEDConfig();
                }
                else
                {
                    this.OnlineOrderCodeRead(sender, e);
                }
                returnValue = _isGenerateDefConfig;
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.Error);
            }
            return returnValue;
        }
    }
}
