// Stand-in for the DevExpress WinForms controls, which no registry serves: the application-wide look and feel.
using System;
using System.Windows.Forms;

namespace DevExpress.LookAndFeel
{
	/// <summary>
	/// Keeps the style chosen at start and gives every tool strip the matching renderer: the
	/// flat and 3D styles draw like the system, the others with the professional renderer.
	/// </summary>
	public class UserLookAndFeel
	{
		private static readonly UserLookAndFeel _Default = new UserLookAndFeel();
		private string _StyleName = "WindowsXP";
		private string _SkinName;

		public static UserLookAndFeel Default { get { return _Default; } }

		internal string StyleName { get { return _StyleName; } }
		internal string SkinName { get { return _SkinName; } }

		public void SetFlatStyle() { SetStyle("Flat", ToolStripManagerRenderMode.System); }
		public void SetStyle3D() { SetStyle("Style3D", ToolStripManagerRenderMode.System); }
		public void SetOffice2003Style() { SetStyle("Office2003", ToolStripManagerRenderMode.Professional); }
		public void SetWindowsXPStyle() { SetStyle("WindowsXP", ToolStripManagerRenderMode.Professional); }

		public void SetSkinStyle(string skinName)
		{
			_SkinName = skinName;
			SetStyle("Skin", ToolStripManagerRenderMode.Professional);
		}

		private void SetStyle(string styleName, ToolStripManagerRenderMode renderMode)
		{
			_StyleName = styleName;
			ToolStripManager.RenderMode = renderMode;
		}
	}
}
