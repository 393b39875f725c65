using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms
{
	/// <summary>
	/// Lets the user pick the devices of the project whose configuration files are exported to a
	/// folder (instead of written to the device) and that folder. OK stores on each device of the
	/// same type whether it is picked (ConPackUtilitiesRIO.EXPORTCONFIGSTATUAPROPERTY) and, for the
	/// picked ones, the folder (EXPORTCONFIGDIRECTORYPROPERTY); the writes then read them.
	/// </summary>
	public class ExportConfigurationWindow : Form
	{
		private readonly IPCMNavigatorStructureObject nso;

		internal readonly ExportConfigurationWindowTreeView treeView = new ExportConfigurationWindowTreeView();
		internal readonly TextBox txtDirectory = new TextBox();
		internal readonly Button btnBrowse = new Button();
		internal readonly Button btnOk = new Button();
		internal readonly Button btnClose = new Button();

		public ExportConfigurationWindow(IPCMNavigatorStructureObject nso)
		{
			treeView.Name = "treeView";
			txtDirectory.Name = "txtDirectory";
			btnBrowse.Name = "btnBrowse";
			btnOk.Name = "btnOk";
			btnClose.Name = "btnClose";
			this.nso = nso;

			Text = Dyn_ConPackUtilities.export;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new Size(420, 360);

			treeView.CheckBoxes = true;
			treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
			treeView.SetBounds(10, 10, 400, 270);

			txtDirectory.SetBounds(10, 292, 319, 21);
			txtDirectory.Text = ConPackUtilitiesRIO.GetExportConfigFilesDirectory(nso);
			btnBrowse.Text = Dyn_ConPackUtilities.SelectBrowseBtn;
			btnBrowse.SetBounds(335, 291, 75, 23);
			btnBrowse.Click += btnBrowse_Click;

			btnOk.Text = Dyn_ConPackUtilities.SelectOkBtn;
			btnOk.SetBounds(254, 327, 75, 23);
			btnOk.Click += btnOk_Click;
			btnClose.Text = Dyn_ConPackUtilities.SelectCloseBtn;
			btnClose.SetBounds(335, 327, 75, 23);
			btnClose.DialogResult = DialogResult.Cancel;
			CancelButton = btnClose;

			Controls.AddRange(new Control[] { treeView, txtDirectory, btnBrowse, btnOk, btnClose });
		}

		/// <summary>
		/// Fills the tree with the project's structure from its top object down to the devices; a
		/// device is checked when its files are exported already.
		/// </summary>
		public void ConstructTree()
		{
			IPCMNavigatorStructureObject root = nso;
			while (root.GetParent() != null)
				root = root.GetParent();

			treeView.Nodes.Clear();
			treeView.Nodes.Add(CreateNode(root));
			treeView.ExpandAll();
		}

		private ExportConfigurationWindowTreeNode CreateNode(IPCMNavigatorStructureObject current)
		{
			var node = new ExportConfigurationWindowTreeNode(current.Caption);
			node.Tag = current;
			node.IsIED = current.Dso.DataStructureObjectType == DataStructureObjectType.IED;
			if (node.IsIED)
			{
				node.IsSameType = current.PCMObjectType != null && current.PCMObjectType.Name == nso.PCMObjectType.Name;
				node.IsSameIED = current.GuidValue == nso.GuidValue;
				node.Checked = node.IsSameType && ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(current);
				return node;
			}
			foreach (IPCMNavigatorStructureObject child in current.GetAllNodesOnObject())
				node.Nodes.Add(CreateNode(child));
			return node;
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				dlg.SelectedPath = txtDirectory.Text;
				if (dlg.ShowDialog(this) == DialogResult.OK)
					txtDirectory.Text = dlg.SelectedPath;
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			foreach (TreeNode node in treeView.Nodes)
				Store(node);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void Store(TreeNode treeNode)
		{
			var node = (ExportConfigurationWindowTreeNode)treeNode;
			if (node.IsIED && node.IsSameType)
			{
				var ied = (IPCMNavigatorStructureObject)node.Tag;
				ied.SetPropertyValue(ConPackUtilitiesRIO.EXPORTCONFIGSTATUAPROPERTY, typeof(bool), node.Checked);
				if (node.Checked)
					ied.SetPropertyValue(ConPackUtilitiesRIO.EXPORTCONFIGDIRECTORYPROPERTY, typeof(string), txtDirectory.Text);
			}
			foreach (TreeNode child in node.Nodes)
				Store(child);
		}
	}
}
