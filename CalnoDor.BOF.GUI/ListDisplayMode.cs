/*
 * Internal enumeration with three values for how a list is displayed.
 */
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using System.Data;

namespace CalnoDor.BOF.GUI
{
    enum ListDisplayMode
    {
        BusinessObjectList,
        DataTable,
        BOLTreeView
    }

}
