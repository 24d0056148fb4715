// Stand-in for the DevExpress WinForms controls, which no registry serves: editor buttons, item lists and editor events.
using System;
using System.Collections;

namespace DevExpress.XtraEditors
{
	public enum PopupCloseMode { Normal, Cancel }
	public enum BorderStyles { Default, NoBorder, Simple }
}

namespace DevExpress.XtraEditors.Controls
{
	using DevExpress.XtraEditors;

	/// <summary>
	/// Only two of the DevExpress button kinds; the library defines many more, such as Glyph, Plus
	/// and Minus.
	/// </summary>
	public enum ButtonPredefines { Ellipsis, Combo }
	/// <summary>
	/// Only three of the DevExpress size modes; the library also has StretchHorizontal,
	/// StretchVertical and Squeeze.
	/// </summary>
	public enum PictureSizeMode { Clip, Stretch, Zoom }

	public class EditorButton
	{
		private readonly ButtonPredefines _Kind;

		public EditorButton(ButtonPredefines kind)
		{
			_Kind = kind;
		}

		public ButtonPredefines Kind { get { return _Kind; } }
	}

	/// <summary>The buttons an edit shows at its right edge; the edit rebuilds them on Changed.</summary>
	public class EditorButtonCollection : CollectionBase
	{
		internal event EventHandler Changed;

		public EditorButton this[int index] { get { return (EditorButton)InnerList[index]; } }

		public void AddRange(EditorButton[] buttons)
		{
			InnerList.AddRange(buttons);
			OnChanged();
		}

		protected override void OnClearComplete() { OnChanged(); }
		protected override void OnRemoveComplete(int index, object value) { OnChanged(); }

		private void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}

	public class ComboBoxItemCollection : CollectionBase
	{
		public object this[int index] { get { return InnerList[index]; } }

		public int Add(object item)
		{
			return InnerList.Add(item);
		}
	}

	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
	public class ButtonPressedEventArgs : EventArgs
	{
		private readonly EditorButton _Button;

		public ButtonPressedEventArgs(EditorButton button)
		{
			_Button = button;
		}

		public EditorButton Button { get { return _Button; } }
	}

	public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);
	public class CloseUpEventArgs : EventArgs
	{
		private readonly PopupCloseMode _CloseMode;

		public CloseUpEventArgs(object value, bool acceptValue, PopupCloseMode closeMode)
		{
			Value = value;
			AcceptValue = acceptValue;
			_CloseMode = closeMode;
		}

		public object Value { get; set; }
		public bool AcceptValue { get; set; }
		public PopupCloseMode CloseMode { get { return _CloseMode; } }
	}

	public delegate void QueryDisplayTextEventHandler(object sender, QueryDisplayTextEventArgs e);
	public class QueryDisplayTextEventArgs : EventArgs
	{
		private readonly object _EditValue;

		public QueryDisplayTextEventArgs(object editValue, string displayText)
		{
			_EditValue = editValue;
			DisplayText = displayText;
		}

		public object EditValue { get { return _EditValue; } }
		public string DisplayText { get; set; }
	}

	public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);
	public class QueryResultValueEventArgs : EventArgs
	{
		public object Value { get; set; }
	}

	public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);
	public class BaseContainerValidateEditorEventArgs : EventArgs
	{
		public BaseContainerValidateEditorEventArgs(object value)
		{
			Value = value;
			Valid = true;
		}

		public object Value { get; set; }
		public bool Valid { get; set; }
		public string ErrorText { get; set; }
	}
}

// Imported by the grid's editors; nothing in them is used, but a using directive needs the namespace to exist.
namespace DevExpress.XtraEditors.ViewInfo { internal class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.Drawing { internal class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.Mask { internal class NamespaceAnchor { } }
