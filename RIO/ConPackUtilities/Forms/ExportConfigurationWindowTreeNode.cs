using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms
{
	/// <summary>
	/// Node of ExportConfigurationWindowTreeView: whether it stands for a device, whether that device
	/// is of the project's type, and whether it is the project's own device.
	/// </summary>
	public class ExportConfigurationWindowTreeNode : TreeNode
	{
		public ExportConfigurationWindowTreeNode(string text) : base(text) { }

		public bool IsIED { get; set; }

		public bool IsSameType { get; set; }

		public bool IsSameIED { get; set; }
	}
}
