/*
 * Compares the subscription ExtRef elements of one IED in two SCL XML files, the PCM file and the
 * IED file, and lets the user bring the PCM file in line. Reading HasDifferences fills the two
 * connection lists. The Load handler then copies them into per-kind lists, enables the matching
 * checkboxes and, in debug mode, appends the raw XML of both sides. On OK, each kind whose
 * checkbox is cleared has its PCM ExtRefs replaced by imported copies of the IED ones, and the PCM
 * file is saved back to its original path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms
{
    public class ConfigurationMismatchDialog : Form
    {
        /// <summary>
        /// Its SCLTechnicalKey property names the IED element searched for in both documents.
        /// </summary>
        private readonly IPCMNavigatorStructureObject iedNso;

        private readonly XmlDocument pcmConfDoc;
        private readonly XmlDocument iedConfDoc;

        /// <summary>
        /// Filled by HasDifferences and null when ReadConnections failed; also null if
        /// HasDifferences was never read before the form loads.
        /// </summary>
        private List<XmlNode> pcmConnections;
        /// <summary>
        /// GetDifferences copies every ExtRef read into the GOOSE lists and creates the SMV lists
        /// empty.
        /// </summary>
        private List<XmlNode> pcmGOOSEConnections;
        private List<XmlNode> pcmSMVConnections;
        private List<XmlNode> unConnectedPCMSubscriptions;

        private List<XmlNode> iedConnections;
        private List<XmlNode> iedGOOSEConnections;
        private List<XmlNode> iedSMVConnections;
        private List<XmlNode> unConnectedIEDSubscriptions;

        /// <summary>
        /// The PCM file path, which btnOk_Click overwrites with pcmConfDoc.
        /// </summary>
        private readonly string saveFileLocation;

        /// <summary>
        /// Replaces the designer captions with localized texts; the public constructor chains here,
        /// so InitializeComponent runs before the documents load.
        /// </summary>
        private ConfigurationMismatchDialog()
        {
            InitializeComponent();
            Text = Dyn_ConPackUtilities.configurationMismatchTitle;
            lblMsg.Text = Dyn_ConPackUtilities.Comm_Mismatch;
            lblAddInfo.Text = Dyn_ConPackUtilities.Comm_Mismatch_AdditionalMsg;
            chkGOOSE.Text = Dyn_ConPackUtilities.ConfMismatch_Goose_ChkBx;
            chkSMV.Text = Dyn_ConPackUtilities.ConfMismatch_SMV_ChkBx;
            btnOk.Text = Dyn_ConPackUtilities.ConfMismatch_Ok;
            btnCancel.Text = Dyn_ConPackUtilities.ConfMismatch_Cancel;
        }

        /// <summary>
        /// Both files are parsed at once, so a missing or malformed file makes XmlDocument.Load
        /// throw out of the constructor.
        /// </summary>
        public ConfigurationMismatchDialog(IPCMNavigatorStructureObject nso, string pcmDocFilePath, string iedDocFilePath) : this()
        {
            iedNso = nso;
            pcmConfDoc = new XmlDocument();
            pcmConfDoc.Load(pcmDocFilePath);
            iedConfDoc = new XmlDocument();
            iedConfDoc.Load(iedDocFilePath);
            saveFileLocation = pcmDocFilePath;
        }

        /// <summary>
        /// Must be read before the dialog is shown, because it fills the connection lists that the
        /// Load handler uses. A failed read yields null, which AreExtRefsEqual treats as unequal,
        /// so the result is true. An exception is reported and yields false.
        /// </summary>
        public bool HasDifferences
        {
            get
            {
                try
                {
                    pcmConnections = ReadConnections(iedNso, pcmConfDoc);
                    iedConnections = ReadConnections(iedNso, iedConfDoc);
                    return (!AreExtRefsEqual(pcmConnections, iedConnections));
                }
                catch (Exception)
                {
                    new PCMToolMessage("Could not check for differences in Horizontal and Process Bus communication configurations", Category.Error);
                }
                return false;
            }
        }

        /// <summary>
        /// GetDifferences runs first because DisplayPanels and GetDetailedDifferences both take the
        /// flags it returns.
        /// </summary>
        private void ConfigurationMismatchDialog_Load(object sender, EventArgs e)
        {
            bool debugModeEnabled = iedNso.Kernel.DebugModeEnabled;

            GetDifferences(out bool gooseDiff, out bool smvDiff);

            DisplayPanels(gooseDiff, smvDiff);

            // Debug mode enlarges the form to 600 by 250, turns on the control box with maximize,
            // and appends the XML listing to the message text.
            if (debugModeEnabled)
            {
                Size = new Size(600, 250);
                ControlBox = true;
                MaximizeBox = true;
                MinimizeBox = false;

                //Show details on the mismatches here
                lblMsg.Text += GetDetailedDifferences(gooseDiff, smvDiff);
            }
        }

        /// <summary>
        /// Each flagged branch writes a PCM heading followed by one OuterXml line per ExtRef, then
        /// an IED heading followed by its lines. A null list contributes only its heading.
        /// </summary>
        private string GetDetailedDifferences(bool gooseDiff, bool smvDiff)
        {
            var diffStr = String.Empty;

            if (gooseDiff)
            {
                diffStr = "\n" + Dyn_ConPackUtilities.Goose_PCM + "\n";
                if (pcmGOOSEConnections != null)
                {
                    diffStr = pcmGOOSEConnections.Aggregate(diffStr, (current, extRef) => current + (extRef.OuterXml + "\n"));
                }

                diffStr += "\n" + Dyn_ConPackUtilities.Goose_IED + "\n";
                if (iedGOOSEConnections != null)
                {
                    diffStr = iedGOOSEConnections.Aggregate(diffStr, (current, extRef) => current + (extRef.OuterXml + "\n"));
                }
            }

            if (smvDiff)
            {
                diffStr = "\n" + Dyn_ConPackUtilities.SMV_PCM + "\n";
                if (pcmSMVConnections != null)
                {
                    diffStr = pcmSMVConnections.Aggregate(diffStr, (current, extRef) => current + (extRef.OuterXml + "\n"));
                }

                diffStr += "\n" + Dyn_ConPackUtilities.SMV_IED + "\n";
                if (iedSMVConnections != null)
                {
                    diffStr = iedSMVConnections.Aggregate(diffStr, (current, extRef) => current + (extRef.OuterXml + "\n"));
                }
            }

            return diffStr;
        }

        /// <summary>
        /// Only a kind with differences gets an enabled panel and checkbox, and that checkbox is
        /// pre-checked. Nothing here ever unchecks a box.
        /// </summary>
        private void DisplayPanels(bool gooseDiff, bool smvDiff)
        {
            pnlGOOSE.Enabled = gooseDiff;
            chkGOOSE.Enabled = gooseDiff;
            if (gooseDiff)
            {
                chkGOOSE.Checked = true;
            }

            pnlSMV.Enabled = smvDiff;
            chkSMV.Enabled = smvDiff;
            if (smvDiff)
            {
                chkSMV.Checked = true;
            }
        }

        /// <summary>
        /// Checks if the connections are different. 
        /// </summary>
        /// <param name="gooseDiff"> returns true if the external references for goose are different </param>
        /// <param name="smvDiff">returns true if the external reverences for smv are different</param>
        private void GetDifferences(out bool gooseDiff, out bool smvDiff)
        {
            // A null source list leaves the matching GOOSE copy null, which AreExtRefsEqual
            // reports as unequal, so gooseDiff is true whenever either read failed.
            iedGOOSEConnections = new List<XmlNode>();
            iedSMVConnections = new List<XmlNode>();

            if (iedConnections != null)
            {
                foreach (var con in iedConnections)
                {
                    iedGOOSEConnections.Add(con);
                }
            }
            else
            {
                iedGOOSEConnections = null;
            }

            pcmGOOSEConnections = new List<XmlNode>();
            pcmSMVConnections = new List<XmlNode>();

            if (pcmConnections != null)
            {
                foreach (var con in pcmConnections)
                {
                    pcmGOOSEConnections.Add(con);
                }
            }
            else
            {
                pcmGOOSEConnections = null;
            }

            gooseDiff = !AreExtRefsEqual(pcmGOOSEConnections, iedGOOSEConnections);
            smvDiff = !AreExtRefsEqual(pcmSMVConnections, iedSMVConnections);
        }

        /// <summary>
        /// Compares by serialized XML regardless of order: both lists become sorted OuterXml
        /// strings and are then matched position by position. For example, [&lt;b/&gt;, &lt;a/&gt;]
        /// and [&lt;a/&gt;, &lt;b/&gt;] both sort to [&lt;a/&gt;, &lt;b/&gt;] and match, while
        /// [&lt;a/&gt;, &lt;a/&gt;] against [&lt;a/&gt;] fails on count. Reordered attributes
        /// serialize differently and count as unequal. A null list gives false.
        /// </summary>
        private static bool AreExtRefsEqual(IEnumerable<XmlNode> connections1, IEnumerable<XmlNode> connections2)
        {
            if (connections1 == null || connections2 == null)
            {
                return false;
            }

            var connections1ToCompare = connections1.Select(pcmConnection => pcmConnection.OuterXml).ToList();
            var connections2ToCompare = connections2.Select(iedConnection => iedConnection.OuterXml).ToList();

            connections1ToCompare.Sort();
            connections2ToCompare.Sort();

            return (connections1ToCompare.Count == connections2ToCompare.Count) && 
                !connections2ToCompare.Where((t, i) => string.Compare(t, connections1ToCompare[i], StringComparison.InvariantCulture) != 0).Any();
        }

        /// <summary>
        /// Reads the Horizontal and Process Bus communication information from the selected file.
        /// </summary>
        /// <param name="nso">Navigator object</param>
        /// <param name="confDoc">XML doc object containing the configuration parameters from SCL file</param>
        /// <returns>
        /// The list of connections from the object. 
        /// If the method fails to read, the list will be null.
        /// </returns>
        private static List<XmlNode> ReadConnections(IPCMNavigatorStructureObject nso, XmlDocument confDoc)
        {
            var connections = new List<XmlNode>();

            XmlNodeList extRef;

            var technicalKey = "";
            if (nso.Dso.HasProperty("SCLTechnicalKey"))
            {
                technicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
            }

            // Selects ExtRefs under the Inputs of any logical node in any LDevice of the IED named
            // by the key, keeping only those with intAddr. not(@iedName = key) also keeps ExtRefs
            // that have no iedName attribute.
            string subscriptionXPath = "/SCL/IED[@name = '" + technicalKey + "']/AccessPoint/Server/LDevice/*/Inputs/ExtRef[not(@iedName = '" + technicalKey + "') and @intAddr]";

            try
            {
                extRef = XMLHandler.GetXPathNodes(confDoc, subscriptionXPath);
                connections.AddRange(extRef.Cast<XmlNode>());
            }
            catch (Exception exc)
            {
                new PCMToolMessage("Could not get Horizontal or Process bus connections from file. " + exc.Message, Category.Error);
                // Returning null rather than an empty list lets callers tell a failed read from an
                // IED with no subscriptions.
                connections = null;
            }
            return connections;
        }

        /// <summary>
        /// Replaces the old connections in the PCM SCD document with the new connections of the IED.
        /// </summary>
        /// <param name="oldConnections"> Old Connections of the PCM according to the IED's communication stuff</param>
        /// <param name="newConnections"> New Connections of the IED</param>
        private void UpdateConnections(IEnumerable<XmlNode> oldConnections, List<XmlNode> newConnections)
        {
            var technicalKey = string.Empty;

            if (iedNso.Dso.HasProperty("SCLTechnicalKey"))
            {
                technicalKey = iedNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
            }

            // Remove old extrefs we don't need from Pcm
            try
            {
                // A null list or a node without a parent throws here, which is reported and
                // returns before anything is added. Nodes removed before the failure stay removed.
                foreach (var e in oldConnections)
                {
                    e.ParentNode.RemoveChild(e);
                }
            }
            catch (Exception exc)
            {
                new PCMToolMessage("Could not remove goose inputs from SCL file. " + exc.Message, Category.Error);
                return;
            }

            // add new extrefs from ied scd to the pcm scd
            try
            {

                // A null newConnections throws here and lands in the catch below. An empty list
                // adds nothing, so the old ExtRefs are only removed.
                if (newConnections.Count > 0)
                {
                    // New ExtRefs always go under LN0 of the LDevice with inst LD0, wherever the
                    // removed ones were.
                    string xpathGooseInputs = "/SCL/IED[@name = '" + technicalKey + "']/AccessPoint/Server/LDevice[@inst = 'LD0']/LN0/Inputs";
                    var gooseInputs = XMLHandler.GetXPathNodes(pcmConfDoc, xpathGooseInputs);
                   
                    // If that Inputs element is missing, one is created under every matching LN0
                    // and the query is repeated so the new element is found.
                    if (gooseInputs.Count == 0)
                    {
                        new PCMToolMessage("No Inputs section in " + xpathGooseInputs + ". Adding...", Category.Error);
                        xpathGooseInputs = "/SCL/IED[@name = '" + technicalKey + "']/AccessPoint/Server/LDevice[@inst = 'LD0']/LN0";
                        gooseInputs = XMLHandler.GetXPathNodes(pcmConfDoc, xpathGooseInputs);

                        foreach (XmlNode node in gooseInputs)
                        {
                            var goInputs = pcmConfDoc.CreateElement("Inputs", node.NamespaceURI);
                            goInputs.Attributes.RemoveAll();
                            node.AppendChild(goInputs);
                        }

                        //checking again if the Inputs exisit
                        xpathGooseInputs = "/SCL/IED[@name = '" + technicalKey + "']/AccessPoint/Server/LDevice[@inst = 'LD0']/LN0/Inputs";
                        gooseInputs = XMLHandler.GetXPathNodes(pcmConfDoc, xpathGooseInputs);
                    }

                    if (gooseInputs.Count > 0)
                    {
                        foreach (var connection in newConnections)
                        {
                            // With deep set to false, ImportNode copies the ExtRef element and its
                            // attributes but none of its child nodes. All copies go into the first
                            // Inputs match.
                            var importedNode = pcmConfDoc.ImportNode(connection, false);
                            gooseInputs[0].AppendChild(importedNode);
                        }
                    }
                    else
                    {
                        new PCMToolMessage("Adding Goose Inputs section to file failed.", Category.Error);
                    }
                }
            }
            catch (Exception exc)
            {
                new PCMToolMessage("Could not add goose inputs to SCL file. " + exc.Message, Category.Error);
            }
        }

        /// <summary>
        /// Replaces connections only for a kind whose checkbox is cleared, then saves pcmConfDoc in
        /// every case, even when nothing changed or an update failed.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;

            if (!chkGOOSE.Checked)
            {
                UpdateConnections(pcmGOOSEConnections, iedGOOSEConnections);
            }

            if (!chkSMV.Checked)
            {
                UpdateConnections(pcmSMVConnections, iedSMVConnections);
            }

            pcmConfDoc.Save(saveFileLocation);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        private CheckBox chkGOOSE;
        private CheckBox chkSMV;
        private Button btnOk;
        private Button btnCancel;
        private Label lblMsg;
        private Label lblDifferences;
        private Panel pnlGOOSE;
        private Panel pnlSMV;
        private Panel pnlButtons;
        private Label lblAddInfo;
        private Label lblImage;
        private Panel pnlWarningIcon;
        private Panel pnlAdditionalInfor;
        private Panel panel1;

        /// <summary>
        /// The form opens centered, topmost, fixed-size and without a control box, and
        /// lblDifferences and pnlSMV start hidden. The parameterless constructor then replaces the
        /// form, label, checkbox and button captions set here.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ConfigurationMismatchDialog));
            chkGOOSE = new System.Windows.Forms.CheckBox();
            chkSMV = new System.Windows.Forms.CheckBox();
            btnOk = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            lblMsg = new System.Windows.Forms.Label();
            lblDifferences = new System.Windows.Forms.Label();
            pnlGOOSE = new System.Windows.Forms.Panel();
            pnlSMV = new System.Windows.Forms.Panel();
            pnlButtons = new System.Windows.Forms.Panel();
            lblAddInfo = new System.Windows.Forms.Label();
            lblImage = new System.Windows.Forms.Label();
            pnlWarningIcon = new System.Windows.Forms.Panel();
            pnlAdditionalInfor = new System.Windows.Forms.Panel();
            panel1 = new System.Windows.Forms.Panel();
            pnlGOOSE.SuspendLayout();
            pnlSMV.SuspendLayout();
            pnlButtons.SuspendLayout();
            pnlWarningIcon.SuspendLayout();
            pnlAdditionalInfor.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // chkGOOSE
            // 
            chkGOOSE.AutoSize = true;
            chkGOOSE.Location = new System.Drawing.Point(3, 5);
            chkGOOSE.Name = "chkGOOSE";
            chkGOOSE.Size = new System.Drawing.Size(102, 17);
            chkGOOSE.TabIndex = 0;
            chkGOOSE.Text = resources.GetString("goose_mismatch");
            chkGOOSE.UseVisualStyleBackColor = true;
            // 
            // chkSMV
            // 
            chkSMV.AutoSize = true;
            chkSMV.Location = new System.Drawing.Point(3, 4);
            chkSMV.Name = "chkSMV";
            chkSMV.Size = new System.Drawing.Size(92, 17);
            chkSMV.TabIndex = 1;
            chkSMV.Text = resources.GetString("smv_mismatch");
            chkSMV.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            btnOk.Location = new System.Drawing.Point(17, 3);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 2;
            btnOk.Text = resources.GetString("Go");
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new System.EventHandler(btnOk_Click);
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(98, 3);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 3;
            btnCancel.Text = resources.GetString("Stop");
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // lblMsg
            // 
            lblMsg.AutoSize = true;
            lblMsg.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lblMsg.Location = new System.Drawing.Point(1, 9);
            lblMsg.Name = "lblMsg";
            lblMsg.Size = new System.Drawing.Size(140, 13);
            lblMsg.TabIndex = 4;
            lblMsg.Text = resources.GetString("ConfigurationMismatchText");
            // 
            // lblDifferences
            // 
            lblDifferences.AutoSize = true;
            lblDifferences.Location = new System.Drawing.Point(13, 194);
            lblDifferences.Name = "lblDifferences";
            lblDifferences.Size = new System.Drawing.Size(61, 13);
            lblDifferences.TabIndex = 5;
            lblDifferences.Text = resources.GetString("Differences");
            lblDifferences.Visible = false;
            // 
            // pnlGOOSE
            // 
            pnlGOOSE.Controls.Add(chkGOOSE);
            pnlGOOSE.Location = new System.Drawing.Point(1, 26);
            pnlGOOSE.Name = "pnlGOOSE";
            pnlGOOSE.Size = new System.Drawing.Size(343, 25);
            pnlGOOSE.TabIndex = 6;
            // 
            // pnlSMV
            // 
            pnlSMV.Controls.Add(chkSMV);
            pnlSMV.Location = new System.Drawing.Point(1, 54);
            pnlSMV.Name = "pnlSMV";
            pnlSMV.Size = new System.Drawing.Size(343, 24);
            pnlSMV.TabIndex = 7;
            pnlSMV.Visible = false;
            // 
            // pnlButtons
            // 
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnOk);
            pnlButtons.Location = new System.Drawing.Point(124, 82);
            pnlButtons.Name = "pnlButtons";
            pnlButtons.Size = new System.Drawing.Size(200, 29);
            pnlButtons.TabIndex = 8;
            // 
            // lblAddInfo
            // 
            lblAddInfo.AutoSize = true;
            lblAddInfo.Location = new System.Drawing.Point(1, 3);
            lblAddInfo.Name = "lblAddInfo";
            lblAddInfo.Size = new System.Drawing.Size(74, 13);
            lblAddInfo.TabIndex = 9;
            lblAddInfo.Text = resources.GetString("AdditionalInfo");
            // 
            // lblImage
            // 
            lblImage.Image = Dyn_ConPackUtilities._109_AllAnnotations_Warning_32x32_72;
            lblImage.Location = new System.Drawing.Point(4, 9);
            lblImage.Name = "lblImage";
            lblImage.Size = new System.Drawing.Size(41, 30);
            lblImage.TabIndex = 10;
            // 
            // pnlWarningIcon
            // 
            pnlWarningIcon.Controls.Add(lblImage);
            pnlWarningIcon.Dock = System.Windows.Forms.DockStyle.Left;
            pnlWarningIcon.Location = new System.Drawing.Point(0, 0);
            pnlWarningIcon.Name = "pnlWarningIcon";
            pnlWarningIcon.Size = new System.Drawing.Size(48, 158);
            pnlWarningIcon.TabIndex = 11;
            // 
            // pnlAdditionalInfor
            // 
            pnlAdditionalInfor.AutoSize = true;
            pnlAdditionalInfor.Controls.Add(lblAddInfo);
            pnlAdditionalInfor.Controls.Add(pnlGOOSE);
            pnlAdditionalInfor.Controls.Add(pnlSMV);
            pnlAdditionalInfor.Controls.Add(pnlButtons);
            pnlAdditionalInfor.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlAdditionalInfor.Location = new System.Drawing.Point(48, 44);
            pnlAdditionalInfor.Name = "pnlAdditionalInfor";
            pnlAdditionalInfor.Size = new System.Drawing.Size(339, 114);
            pnlAdditionalInfor.TabIndex = 12;
            // 
            // panel1
            // 
            panel1.AutoScroll = true;
            panel1.AutoSize = true;
            panel1.Controls.Add(lblMsg);
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(48, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(339, 44);
            panel1.TabIndex = 13;
            // 
            // ConfigurationMismatchDialog
            // 
#pragma warning disable 612,618
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
#pragma warning restore 612,618
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(387, 158);
            ControlBox = false;
            Controls.Add(panel1);
            Controls.Add(pnlAdditionalInfor);
            Controls.Add(pnlWarningIcon);
            Controls.Add(lblDifferences);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ConfigurationMismatchDialog";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = resources.GetString("Configuration_Mismatch");
            TopMost = true;
            Load += new System.EventHandler(ConfigurationMismatchDialog_Load);
            pnlGOOSE.ResumeLayout(false);
            pnlGOOSE.PerformLayout();
            pnlSMV.ResumeLayout(false);
            pnlSMV.PerformLayout();
            pnlButtons.ResumeLayout(false);
            pnlWarningIcon.ResumeLayout(false);
            pnlAdditionalInfor.ResumeLayout(false);
            pnlAdditionalInfor.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
