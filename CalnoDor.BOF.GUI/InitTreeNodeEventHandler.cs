/*
 * Defines a handler signature that receives the sender and a Windows Forms TreeNode.
 */
using System.Windows.Forms;


namespace CalnoDor.BOF.GUI
{
    public delegate void InitTreeNodeEventHandler(object sender, TreeNode Node);
}
