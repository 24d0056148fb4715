using System;
using System.Collections;
using System.Windows.Forms;

namespace CalnoDor.DMS.GUI.DMSClassExplorer
{
	/// <summary>
	/// Orders list view items by the text of one column, the one whose header was clicked.
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		private int _Column;

		public ListViewItemComparer(int column)
		{
			_Column = column;
		}

		public int Compare(object x, object y)
		{
			return String.Compare(((ListViewItem)x).SubItems[_Column].Text, ((ListViewItem)y).SubItems[_Column].Text);
		}
	}
}
