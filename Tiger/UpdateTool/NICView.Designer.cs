using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;

namespace DRAVEVIO.FI.Tiger.UpdateTool
{
    public partial class NICView : Form
    {
        private GroupBox groupBoxNIC;
        private ComboBox comboBoxNIC;
        private Button buttonOK;
        private String _ipv4Address;
        private IContainer components = null;

        public String IPv4Address
        {
            get { return _ipv4Address; }
            private set { _ipv4Address = value; }
        }

        public NICView()
        {
            InitializeComponent();
        }

        private void NICView_Load(object sender, EventArgs e)
        {
            this.Text = Properties.Resources.NICTitle;
            groupBoxNIC.Text = Properties.Resources.NICGroupBoxInfo;
            FillNICComboBox();
        }

        private void FillNICComboBox()
        {
            List<NetworkInterface> CorrectNetworkInterfaceList = new List<NetworkInterface>();

            NetworkInterface[] IPNetworkInterfaceList = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface NIC in IPNetworkInterfaceList)
            {
                if (NIC.OperationalStatus == OperationalStatus.Up
                    && NIC.Supports(NetworkInterfaceComponent.IPv4)
                    && NIC.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    CorrectNetworkInterfaceList.Add(NIC);
                }
            }
            comboBoxNIC.DataSource = CorrectNetworkInterfaceList;
            comboBoxNIC.DisplayMember = "Description";
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            NetworkInterface selectedAdapter = comboBoxNIC.SelectedItem as NetworkInterface;

            if (selectedAdapter != null && selectedAdapter.GetIPProperties() != null)
            {
                if (selectedAdapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    foreach (UnicastIPAddressInformation ip in selectedAdapter.GetIPProperties().UnicastAddresses)
                    {
                        if (!System.Net.IPAddress.IsLoopback(ip.Address) && ip.Address.AddressFamily != AddressFamily.InterNetworkV6) // we're not interested in loopbacks or IPv6 adresses
                        {
                            if (ip.Address != null)
                                this.IPv4Address = ip.Address.ToString();
                        }
                    }
                }
            }
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NICView));
            this.groupBoxNIC = new GroupBox();
            this.comboBoxNIC = new ComboBox();
            this.buttonOK = new Button();
            this.groupBoxNIC.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxNIC
            // 
            this.groupBoxNIC.Controls.Add(this.comboBoxNIC);
            resources.ApplyResources(this.groupBoxNIC, "groupBoxNIC");
            this.groupBoxNIC.Name = "groupBoxNIC";
            this.groupBoxNIC.TabStop = false;
            // 
            // comboBoxNIC
            // 
            resources.ApplyResources(this.comboBoxNIC, "comboBoxNIC");
            this.comboBoxNIC.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxNIC.FormattingEnabled = true;
            this.comboBoxNIC.Name = "comboBoxNIC";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // NICView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxNIC);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "NICView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Load += new EventHandler(this.NICView_Load);
            this.groupBoxNIC.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
