// Stand-in for the DevExpress WinForms controls, which no registry serves: the repository items that carry an editor's settings.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
	using DevExpress.XtraEditors;

	/// <summary>
	/// The settings and events of one kind of editor. A grid column with this item as its ColumnEdit
	/// edits its cells with an edit of EditorType, which raises the item's events with itself as the
	/// sender.
	/// </summary>
	public class RepositoryItem : Component
	{
		private readonly AppearanceObject _Appearance = new AppearanceObject();

		public string Name { get; set; }
		public bool AutoHeight { get; set; } = true;
		public BorderStyles BorderStyle { get; set; }
		public DefaultBoolean AllowNullInput { get; set; } = DefaultBoolean.Default;
		public AppearanceObject Appearance { get { return _Appearance; } }

		public event KeyPressEventHandler KeyPress;
		public event KeyEventHandler KeyDown;
		public event CancelEventHandler Validating;
		internal event EventHandler PropertiesChanged;

		protected static Point MousePosition { get { return Control.MousePosition; } }

		internal void RaiseKeyDown(object sender, KeyEventArgs e)
		{
			if (KeyDown != null)
				KeyDown(sender, e);
		}

		internal void RaiseKeyPress(object sender, KeyPressEventArgs e)
		{
			if (KeyPress != null)
				KeyPress(sender, e);
		}

		internal void RaiseValidating(object sender, CancelEventArgs e)
		{
			if (Validating != null)
				Validating(sender, e);
		}

		internal void OnPropertiesChanged()
		{
			if (PropertiesChanged != null)
				PropertiesChanged(this, EventArgs.Empty);
		}

		internal virtual string GetDisplayText(object editValue)
		{
			return editValue == null || editValue is DBNull ? string.Empty : editValue.ToString();
		}

		/// <summary>The edit a grid cell of a column with this item is edited with.</summary>
		internal virtual Type EditorType { get { return typeof(TextEdit); } }

		/// <summary>The cell value as the edit takes it.</summary>
		internal virtual object ToEditValue(object cellValue)
		{
			return cellValue is DBNull ? null : cellValue;
		}

		/// <summary>
		/// The edit's value as a value of the column's type: a typed text is parsed, an empty text is
		/// null, other values are converted. Throws when the text does not parse.
		/// </summary>
		internal virtual object FromEditValue(object editValue, Type valueType)
		{
			if (editValue == null || editValue is DBNull)
				return null;
			if (valueType == null || valueType == typeof(object) || valueType.IsInstanceOfType(editValue))
				return editValue;
			Type type = Nullable.GetUnderlyingType(valueType) ?? valueType;
			string text = editValue as string;
			if (text != null)
			{
				if (text.Trim().Length == 0)
					return null;
				return TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.CurrentCulture, text);
			}
			if (editValue is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				return Convert.ChangeType(editValue, type, CultureInfo.CurrentCulture);
			return editValue;
		}
	}

	public class RepositoryItemTextEdit : RepositoryItem
	{
		private char _PasswordChar;

		public char PasswordChar
		{
			get { return _PasswordChar; }
			set
			{
				_PasswordChar = value;
				OnPropertiesChanged();
			}
		}
	}

	public class RepositoryItemButtonEdit : RepositoryItemTextEdit
	{
		private readonly EditorButtonCollection _Buttons = new EditorButtonCollection();

		public EditorButtonCollection Buttons { get { return _Buttons; } }

		public event ButtonPressedEventHandler ButtonClick;

		internal override Type EditorType { get { return typeof(ButtonEdit); } }

		internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e)
		{
			if (ButtonClick != null)
				ButtonClick(sender, e);
		}
	}

	/// <summary>
	/// An edit that drops down PopupControl. QueryPopUp may cancel the opening, CloseUp decides
	/// whether the pick is taken, QueryResultValue gives the new value and QueryDisplayText the
	/// text shown for a value.
	/// </summary>
	public class RepositoryItemPopupContainerEdit : RepositoryItemButtonEdit
	{
		public PopupContainerControl PopupControl { get; set; }
		public bool CloseOnOuterMouseClick { get; set; } = true;

		public event CancelEventHandler QueryPopUp;
		public event CloseUpEventHandler CloseUp;
		public event QueryResultValueEventHandler QueryResultValue;
		public event QueryDisplayTextEventHandler QueryDisplayText;

		internal override Type EditorType { get { return typeof(PopupContainerEdit); } }

		internal void RaiseQueryPopUp(object sender, CancelEventArgs e)
		{
			if (QueryPopUp != null)
				QueryPopUp(sender, e);
		}

		internal void RaiseCloseUp(object sender, CloseUpEventArgs e)
		{
			if (CloseUp != null)
				CloseUp(sender, e);
		}

		internal void RaiseQueryResultValue(object sender, QueryResultValueEventArgs e)
		{
			if (QueryResultValue != null)
				QueryResultValue(sender, e);
		}

		internal override string GetDisplayText(object editValue)
		{
			QueryDisplayTextEventArgs e = new QueryDisplayTextEventArgs(editValue, base.GetDisplayText(editValue));
			if (QueryDisplayText != null)
				QueryDisplayText(this, e);
			return e.DisplayText;
		}
	}

	/// <summary>A date and time edit. EditMask "g" shows the short date with the short time.</summary>
	public class RepositoryItemDateEdit : RepositoryItemTextEdit
	{
		private string _EditMask;

		public string EditMask
		{
			get { return _EditMask; }
			set
			{
				_EditMask = value;
				OnPropertiesChanged();
			}
		}

		/// <summary>The custom format of the DateTimePicker and of the shown text.</summary>
		internal string DateFormat
		{
			get
			{
				DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
				if (string.IsNullOrEmpty(_EditMask) || _EditMask == "d")
					return info.ShortDatePattern;
				if (_EditMask == "g")
					return info.ShortDatePattern + " " + info.ShortTimePattern;
				if (_EditMask == "G")
					return info.ShortDatePattern + " " + info.LongTimePattern;
				return _EditMask;
			}
		}

		internal override string GetDisplayText(object editValue)
		{
			if (editValue is DateTime)
				return ((DateTime)editValue).ToString(DateFormat);
			return base.GetDisplayText(editValue);
		}

		internal override Type EditorType { get { return typeof(DateEdit); } }
	}

	/// <summary>A whole number edit with up and down buttons.</summary>
	public class RepositoryItemSpinEdit : RepositoryItemTextEdit
	{
		internal override Type EditorType { get { return typeof(SpinEdit); } }
	}

	/// <summary>A number edit: the typed text is parsed as the column's number type.</summary>
	public class RepositoryItemCalcEdit : RepositoryItemTextEdit
	{
		internal override Type EditorType { get { return typeof(CalcEdit); } }
	}

	/// <summary>A multi-line text edit.</summary>
	public class RepositoryItemMemoEdit : RepositoryItemTextEdit
	{
		internal override Type EditorType { get { return typeof(MemoEdit); } }
	}

	/// <summary>A colour edit; an integer cell holds the colour as ARGB.</summary>
	public class RepositoryItemColorEdit : RepositoryItemButtonEdit, ISupportInitialize
	{
		internal override Type EditorType { get { return typeof(ColorEdit); } }

		internal override string GetDisplayText(object editValue)
		{
			if (editValue is int)
				editValue = Color.FromArgb((int)editValue);
			if (editValue is Color)
			{
				Color color = (Color)editValue;
				return color.IsNamedColor ? color.Name : string.Format("{0}, {1}, {2}", color.R, color.G, color.B);
			}
			return base.GetDisplayText(editValue);
		}

		void ISupportInitialize.BeginInit() { }

		void ISupportInitialize.EndInit() { OnPropertiesChanged(); }
	}

	/// <summary>A picture edit; a grid cell shows the image of its value.</summary>
	public class RepositoryItemPictureEdit : RepositoryItem, ISupportInitialize
	{
		private PictureSizeMode _SizeMode;
		private bool _ShowMenu;
		private ContextMenu _ContextMenu;

		public PictureSizeMode SizeMode
		{
			get { return _SizeMode; }
			set { _SizeMode = value; OnPropertiesChanged(); }
		}

		public bool ShowMenu
		{
			get { return _ShowMenu; }
			set { _ShowMenu = value; OnPropertiesChanged(); }
		}

		public ContextMenu ContextMenu
		{
			get { return _ContextMenu; }
			set { _ContextMenu = value; OnPropertiesChanged(); }
		}

		internal override Type EditorType { get { return typeof(PictureEdit); } }

		/// <summary>The image of a cell value: an Image, its bytes, or the path of an image file.</summary>
		internal static Image ToImage(object value)
		{
			if (value is Image)
				return (Image)value;
			try
			{
				if (value is byte[] && ((byte[])value).Length > 0)
					return new Bitmap(new System.IO.MemoryStream((byte[])value));
				string path = value as string;
				if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
					return new Bitmap(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(path)));
			}
			catch (ArgumentException)
			{
			}
			return null;
		}

		void ISupportInitialize.BeginInit() { }

		void ISupportInitialize.EndInit() { OnPropertiesChanged(); }
	}

	/// <summary>A drop-down list of Items; the column filter popup lists its values in one.</summary>
	public class RepositoryItemComboBox : RepositoryItemTextEdit
	{
		private readonly ComboBoxItemCollection _Items = new ComboBoxItemCollection();

		public ComboBoxItemCollection Items { get { return _Items; } }
	}

	/// <summary>The repository items a grid owns; they are disposed with it.</summary>
	public class RepositoryItemCollection : CollectionBase
	{
		public RepositoryItem this[int index] { get { return (RepositoryItem)InnerList[index]; } }

		public int Add(RepositoryItem item)
		{
			return InnerList.Add(item);
		}
	}
}
