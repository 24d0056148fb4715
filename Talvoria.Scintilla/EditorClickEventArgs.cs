using System;

namespace Talvoria.Scintilla
{
	/// <summary>
	/// Summary description for EditorClickEventArgs.
	/// </summary>
	public class EditorClickEventArgs : EventArgs
	{
		private readonly int _position;

		/// <summary>
		/// The position is stored as given and is read-only afterwards.
		/// </summary>
		public EditorClickEventArgs(int position)
		{
			_position = position;
		}
		/// <summary>
		/// Position of the cursor when the mouse button was clicked.
		/// </summary>
		public int Position
		{
			get
			{
				return _position;
			}
		}
	}
}
