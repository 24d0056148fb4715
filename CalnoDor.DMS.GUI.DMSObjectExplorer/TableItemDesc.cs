/*
 * Settings for one object-explorer menu entry, stored in its command's Tag; icon holds an Image,
 * an Icon or null.
 */
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;

namespace CalnoDor.DMS.GUI.DMSObjectExplorer
{
	public class TableItemDesc
	{
		public string tableName;
        public string caption;
		public object icon;
		public ListViewStyle listViewStyle;
		public bool IsMasterDetail;
		public TableMaster queryTag;
		public bool readOnly;
		public BusinessObjectPermission permission;
		public bool inplaceEdit;
		public AbstractCommand command;
	}
}
