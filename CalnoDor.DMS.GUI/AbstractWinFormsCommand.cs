using System.Windows.Forms;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Base of the commands that open WinForms windows. Its Service is the base command's service
	/// seen as a DMSGUIService, so a command whose service was set through an AbstractCommand
	/// reference sees the same service.
	/// </summary>
	public abstract class AbstractWinFormsCommand : AbstractCommand
	{
		protected Shortcut _Shortcut = Shortcut.None;

		public new DMSGUIService Service
		{
			get{return (DMSGUIService)_Service;}
			set{_Service=value;}
		}

		/// <summary>
		/// The menu item of the command takes this shortcut.
		/// </summary>
		public Shortcut Shortcut
		{
			get{return _Shortcut;}
			set{_Shortcut=value;}
		}
	}
}
