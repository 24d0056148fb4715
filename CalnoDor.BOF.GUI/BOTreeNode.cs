/*
 * Windows Forms tree node that carries one BusinessObject; the menu and table nodes create it with
 * image index 1 and assign the object right after construction.
 */
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// Tree node that holds a business object.
	/// </summary>
	public class BOTreeNode : TreeNode
	{
		public BOTreeNode(string text, int imageIndex, int selectedImageIndex) : base(text,imageIndex,selectedImageIndex) 
		{
		}

		private BusinessObject _BusinessObject;

		public BusinessObject BusinessObject 
		{  
			get 
			{
				return _BusinessObject;
			}
			set
			{
				_BusinessObject = value;
			}
		}
	}
}
