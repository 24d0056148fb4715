using System;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using CalnoDor.DMS.GUI;

namespace CalnoDor.DMS.GUI.DMSObjectExplorer
{
	internal class TableViewDesc
	{
		internal DataListView listView = null;
		internal DevExpress.XtraGrid.GridControl xtragrid = null;
		internal ListViewStyle listViewStyle = ListViewStyle.ListView;
		internal BusinessObjectTreeList treeView = null;
		internal FieldMaster parentKey = null;
		internal TableMaster tableMaster = null;
		internal TableMaster[] linkedTMs = null;
		internal BusinessObjectList objectList = null;
		internal BusinessObjectPermission permission = null;
		internal bool usesMasterDetail = false;
		internal bool inplaceEdit = true;
	}
	
	internal class ParentStackDesc
	{
		internal BusinessObject parentObject = null;
		internal BusinessObjectList objectList = null;
		internal int lastPosition;
		internal string tableName;
		internal string lastWindowTitle;
		internal ListViewStyle parentListViewStyle;
		internal BusinessObjectPermission permission = null;
	}
	internal class SubroutineItemDesc
	{
		internal string subroutineName;
		internal DevExpress.XtraBars.ItemClickEventHandler ItemClick;
		
		/// <summary>
		/// Does nothing when no handler is assigned.
		/// </summary>
		internal void PerformClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if (ItemClick != null)
				ItemClick(sender, e);
		}
		
		internal bool defaultItem = false;
	}
	
	public enum ListViewStyle
	{
		ListView=0,
		DataGrid=1,
		TreeView=2,
		Detail=ListView
	};
	public delegate BusinessObjectList TERefreshListDelegate(DMSTableEditorForm sender);
	internal class QueryCondition
	{
	    internal string concatOperation;
	    internal string fieldName;
	    internal string fieldDisplayName;
	    internal string operation;
	    internal object value;
	    internal string displayValue;
	    
	    /// <summary>
	    /// Renders the condition with one positional "?" placeholder, so the caller must bind value
	    /// as the parameter. A null value becomes "is null", as in ToPlainSQL; its placeholder
	    /// then tests only the bound null, which keeps the parameters in condition order.
	    /// </summary>
	    internal string ToSQL()
	    {
	        return fieldName + (value != null ? " " + operation + " ?" : " is null and ? is null");
	    }
	    
	    /// <summary>
	    /// Embeds value as a quoted literal with single quotes doubled, so "O'Neil" becomes
	    /// 'O''Neil'. A null value becomes "is null" whatever operation holds.
	    /// </summary>
	    public string ToPlainSQL()
	    {
	    	string s = 
					value!=null
					? " " + operation + " '" + (Convert.ToString(value) ?? "").Replace("'", "''") + "'"
					: " is null ";

	        return fieldName + s;
	    }

		/// <summary>
		/// Text shown to users: uses display name and displayValue, and prefixes concatOperation, the
		/// operator joining this condition to the preceding one.
		/// </summary>
		public override string ToString() 
		{
			string s = value!=null
					? " " + operation + " '" + displayValue + "'"
					: " is null ";

			return concatOperation + " " + fieldDisplayName + s;
		}
	}
}
