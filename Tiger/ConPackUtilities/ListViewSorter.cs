/*
 * Sorts on header clicks without any further setup by the caller. The constructor subscribes to
 * ColumnClick, and each click stores the column and direction, installs this object as the item
 * sorter and re-sorts. Compare then uses that stored state, calling the comparer held at the
 * clicked column's index.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Sorts a ListView by the clicked column with that column's comparer; a second click on the
    /// same column reverses the order.
    /// </summary>
    public class ListViewSorter : IComparer
    {
        public delegate int Comparer(string x, string y);

        private readonly ListView _listView;
        /// <summary>
        /// Indexed by column number, so it must hold an entry for every column that can be clicked,
        /// or Compare throws.
        /// </summary>
        private readonly Comparer[] _comparers;
        private int _column = -1;
        private bool _descending;

        public ListViewSorter(ListView listView, Comparer[] comparers)
        {
            _listView = listView;
            _comparers = comparers;
            _listView.ColumnClick += OnColumnClick;
        }

        public static int CompareStrings(string x, string y)
        {
            return string.Compare(x, y, StringComparison.CurrentCulture);
        }

        private void OnColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Example: clicking column 2 twice sorts ascending, then descending; clicking column 1
            // afterwards starts ascending again.
            _descending = e.Column == _column && !_descending;
            _column = e.Column;
            _listView.ListViewItemSorter = this;
            _listView.Sort();
        }

        public int Compare(object x, object y)
        {
            ListViewItem a = (ListViewItem)x;
            ListViewItem b = (ListViewItem)y;
            // An item with fewer subitems than the column index sorts as if its text were empty.
            string textA = _column < a.SubItems.Count ? a.SubItems[_column].Text : string.Empty;
            string textB = _column < b.SubItems.Count ? b.SubItems[_column].Text : string.Empty;
            int result = _comparers[_column](textA, textB);
            return _descending ? -result : result;
        }
    }
}
