using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms
{
	/// <summary>
	/// Tree view that paints its own nodes and blocks checking of devices whose type differs from
	/// the project's. Every node is expected to be an ExportConfigurationWindowTreeNode.
	/// </summary>
	public class ExportConfigurationWindowTreeView : TreeView
	{
		protected override void OnDrawNode(DrawTreeNodeEventArgs e)
		{
			e.DrawDefault = false;

			// Nodes that are not laid out, such as children of a collapsed parent, have empty
			// bounds and are skipped.
			if (e.Node.Bounds == Rectangle.Empty)
			{
				return;
			}

			var node = e.Node as ExportConfigurationWindowTreeNode;

			if (node.IsIED && node.IsSameType && !node.IsSameIED)
			{
				var forecolor = e.Node.ForeColor;

				e.Graphics.FillRectangle(SystemBrushes.Window, e.Node.Bounds);
				TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont, e.Node.Bounds, forecolor);
			}
			else
			{
				var bounds = e.Node.Bounds;

				var forecolor = System.Drawing.Color.Black;

				if (node.IsIED)
				{
					if (node.IsSameIED)
					{
						//if this ied is highlighted blue
						forecolor = System.Drawing.Color.Blue;
					}
					else if (!node.IsSameType)
					{
						//if this ied is not the same type as the one the project is based on, draw it grey
						forecolor = System.Drawing.Color.Gray;
					}
				}

				e.Graphics.FillRectangle(SystemBrushes.Window, bounds);
				var textRect = bounds;

				TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont, textRect, forecolor);
				e.DrawDefault = false;
			}
		}

		/// <summary>
		/// Cancelling here keeps the check box from toggling, so a device of another type can never
		/// become checked.
		/// </summary>
		protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
		{
			var node = e.Node as ExportConfigurationWindowTreeNode;

			//only allow exports to IEDs of the same type as the project
			if (node != null)
				e.Cancel = node.IsIED && !node.IsSameType;

			base.OnBeforeCheck(e);
		}

		/// <summary>
		/// Left double clicks never reach the base control, so the native tree view never acts on
		/// them.
		/// </summary>
		protected override void WndProc(ref Message message)
		{
			const int WM_LBUTTONDBLCLK = 0x0203;
			if (message.Msg == WM_LBUTTONDBLCLK)
			{
				//Suppress WM_LBUTTONDBLCLK
				message.Result = System.IntPtr.Zero;
			}
			else
			{
				base.WndProc(ref message);
			}
		}
	}
}
