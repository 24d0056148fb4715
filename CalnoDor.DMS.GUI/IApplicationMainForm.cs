using System.Collections;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Application main form interface.
	/// </summary>
	public interface IApplicationMainForm  
	{
		/// <summary>
		/// Commands cast the main form to Form to set the cursor, so implementers must derive from
		/// Form.
		/// </summary>
		void Show();

		/// <summary>
		/// Properties.
		/// </summary>
		string StatusBarText
		{
			get;
			set;
		}

		/// <summary>
		/// properties.
		/// </summary>
		DMSGUIService Service
		{
			get;
			set;
		}

		string Text
		{
			get;
			set;
		}

		/// <summary>
		/// Closes all windows.
		/// </summary>
		void CloseAll();

		/// <summary>
		/// Creates the gui for a collection of commands.
		/// </summary>
		void CreateCommandArrayGUI(IList commands);

		/// <summary>
		/// Recreates menus.
		/// </summary>
		void RecreateMenus();
	}
}
