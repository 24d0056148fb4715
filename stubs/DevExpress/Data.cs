// Stand-in for the DevExpress WinForms controls, which no registry serves: the row map behind a grid view.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.Data
{
	public enum SummaryItemType { None, Sum, Min, Max, Count, Average, Custom }

	/// <summary>
	/// Maps the row handles of a view (its rows in displayed order, after sorting and filtering)
	/// to indexes in the bound list. The view fills Rows whenever its order changes.
	/// </summary>
	public class DataController
	{
		internal readonly List<int> Rows = new List<int>();
		private readonly GroupRowInfoCollection _GroupInfo = new GroupRowInfoCollection();

		public GroupRowInfoCollection GroupInfo { get { return _GroupInfo; } }

		public int GetListSourceRowIndex(int rowHandle)
		{
			return rowHandle >= 0 && rowHandle < Rows.Count ? Rows[rowHandle] : -1;
		}

		internal int GetRowHandle(int listSourceIndex)
		{
			return Rows.IndexOf(listSourceIndex);
		}
	}

	public class GroupRowInfo
	{
		internal readonly int RowHandle;
		private readonly int _ChildControllerRow;

		internal GroupRowInfo(int rowHandle, int childControllerRow)
		{
			RowHandle = rowHandle;
			_ChildControllerRow = childControllerRow;
		}

		/// <summary>The row handle of the first data row in the group.</summary>
		public int ChildControllerRow { get { return _ChildControllerRow; } }
	}

	public class GroupRowInfoCollection : CollectionBase
	{
		internal void Add(GroupRowInfo info)
		{
			InnerList.Add(info);
		}

		public GroupRowInfo GetGroupRowInfoByControllerRowHandle(int controllerRowHandle)
		{
			foreach (GroupRowInfo info in InnerList)
				if (info.RowHandle == controllerRowHandle)
					return info;
			return null;
		}
	}
}
