/*
 * Defines a handler signature that receives the sender and a DevExpress TreeListNode.
 */
using DevExpress.XtraTreeList.Nodes;

namespace CalnoDor.BOF.GUI
{
    public delegate void InitTreeListNodeEventHandler(object sender, TreeListNode node);
}
