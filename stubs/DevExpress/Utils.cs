// Stand-in for the DevExpress WinForms controls, which no registry serves: appearance and layout option classes.
using System;
using System.Drawing;

namespace DevExpress.Utils
{
	public enum HorzAlignment { Default, Near, Center, Far }
	public enum VertAlignment { Default, Top, Center, Bottom }
	public enum WordWrap { Default, Wrap, NoWrap }
	public enum FormatType { None, Numeric, DateTime, Custom }
	public enum DefaultBoolean { True, False, Default }

	public class TextOptions
	{
		public HorzAlignment HAlignment { get; set; }
		public VertAlignment VAlignment { get; set; }
		public WordWrap WordWrap { get; set; }
	}

	public class AppearanceOptions
	{
		public bool UseTextOptions { get; set; }
		public bool UseForeColor { get; set; }
		public bool UseBackColor { get; set; }
		public bool UseFont { get; set; }
	}

	/// <summary>
	/// Colours, font and text layout of one painted element. The Use* flags of Options say which
	/// values the painter applies.
	/// </summary>
	public class AppearanceObject
	{
		private readonly TextOptions _TextOptions = new TextOptions();
		private readonly AppearanceOptions _Options = new AppearanceOptions();

		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Font Font { get; set; }
		public TextOptions TextOptions { get { return _TextOptions; } }
		public AppearanceOptions Options { get { return _Options; } }
	}

	public class FormatInfo
	{
		public string FormatString { get; set; }
		public FormatType FormatType { get; set; }
	}

	public class OptionsColumnLayout
	{
		public bool StoreLayout { get; set; }
		public bool AddNewColumns { get; set; }
		public bool RemoveOldColumns { get; set; }
	}

	public class OptionsLayoutGrid
	{
		private readonly OptionsColumnLayout _Columns = new OptionsColumnLayout();

		public bool StoreAllOptions { get; set; }
		public bool StoreAppearance { get; set; }
		public OptionsColumnLayout Columns { get { return _Columns; } }
	}
}
