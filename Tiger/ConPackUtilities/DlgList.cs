/*
 * Shows rows of strings in a grid-lined details list on a form titled by the caller, with one
 * column per header string. Each column is sized to the wider of its header and its widest cell
 * plus padding, and the last column is stretched to fill the rest of the form width. A right-click
 * menu copies every row to the clipboard as semicolon-separated text, one line per row. Once the
 * rows are loaded, the list view and one string comparer per column are passed to ListViewSorter.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class DlgList : Form
    {
        private ListView listview;
        private ContextMenu contextMenu1;
        private MenuItem menuItem1;

        public DlgList(string sTitle, ref string[] vsHeaders, ref ArrayList alItems)
        {
            this.Text = sTitle;
            this.listview = new ListView();
            this.listview.Parent = (Control) this;
            this.listview.Dock = DockStyle.Fill;
            this.listview.View = View.Details;
            this.listview.GridLines = true;
            this.listview.FullRowSelect = true;
            this.contextMenu1 = new ContextMenu();
            this.menuItem1 = new MenuItem();


            this.listview.Activation = ItemActivation.OneClick;
            this.listview.ContextMenu = this.contextMenu1;
            this.contextMenu1.MenuItems.AddRange(new MenuItem[1]
            {
                this.menuItem1
            });
            this.menuItem1.Index = 0;
            this.menuItem1.Text = "Copy table to clipboard";
            this.menuItem1.Click += new EventHandler(this.menuItem1_Click);
            int num = 0;
            int length = vsHeaders.Length;
            int[] numArray = new int[length];
            Graphics graphics = this.CreateGraphics();
            for (int index = 0; index < length; ++index)
            {
                // Starts with the header text width plus 10 pixels of padding.
                numArray[index] = (int) graphics.MeasureString(vsHeaders[index], this.Font).Width + 10;
                // Keeps the larger of the header width and the widest cell in this column, each
                // with 10 pixels of padding; for example, a header 40 wide and a widest cell 75
                // wide give 85.
                numArray[index] = (int) Math.Max(numArray[index], this.MaxWidth(ref alItems, index, graphics, this.Font) + 10f);
                // Only the last column gets at least the width still free on the form; for
                // example, a 300-wide form with 180 already used makes the last column at least
                // 120 wide.
                if (index == length - 1)
                    numArray[index] = Math.Max(this.Bounds.Width - num, numArray[index]);
                this.listview.Columns.Add(vsHeaders[index], numArray[index], HorizontalAlignment.Left);
                num += numArray[index];
            }

            graphics.Dispose();
            foreach (string[] index1 in alItems)
            {
                // Element 0 of each row is the item text and the other elements become subitems,
                // so a row needs at least one element; MaxWidth also reads each row at every
                // header index, so rows need as many entries as there are headers.
                ListViewItem listViewItem = new ListViewItem(index1[0]);
                for (int index2 = 1; index2 < index1.Length; ++index2)
                    listViewItem.SubItems.Add(index1[index2]);
                this.listview.Items.Add(listViewItem);
            }

            // Each column gets the same string comparison, so numbers in cells are compared as
            // text.
            ListViewSorter.Comparer[] comparerArray = new ListViewSorter.Comparer[this.listview.Columns.Count];
            for (int index = 0; index < this.listview.Columns.Count; ++index)
                comparerArray[index] = new ListViewSorter.Comparer(ListViewSorter.CompareStrings);


            // The sorter object is not kept in a field; whatever it does, it must set up on the
            // list view while it is being built.
            ListViewSorter listViewSorter = new ListViewSorter(this.listview, comparerArray);
        }

        private float MaxWidth(ref ArrayList alist, int i, Graphics grfx, Font font)
        {
            // Starting from zero means an empty item list returns 0, so the header width alone
            // sets the column.
            float num = 0.0f;
            foreach (string[] strArray in alist)
                num = Math.Max(num, grfx.MeasureString(strArray[i], font).Width);
            return num;
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            // Builds one line per item in the order of the Items collection, with cells joined by
            // ";" and each line ending in CRLF.
            string text = "";
            foreach (ListViewItem listViewItem in this.listview.Items)
            {
                text += listViewItem.Text;
                for (int index = 1; index < listViewItem.SubItems.Count; ++index)
                    text = text + ";" + listViewItem.SubItems[index].Text;
                text += "\r\n";
            }
            Clipboard.SetDataObject(text);
        }
    }
}
