// Stand-in for the NineRays report object model: plain documents of pages holding positioned text fields.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace NineRays.Reporting.DOM
{
	/// <summary>
	/// A report template (IsTemplate) or a report prepared from one.
	/// </summary>
	public class Document
	{
		private string _Name;
		private bool _IsTemplate;
		private List<Page> _Pages = new List<Page>();

		[XmlAttribute]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		[XmlAttribute, Browsable(false)]
		public bool IsTemplate
		{
			get { return _IsTemplate; }
			set { _IsTemplate = value; }
		}

		[XmlElement("Page"), Browsable(false)]
		public List<Page> Pages
		{
			get { return _Pages; }
			set { _Pages = value; }
		}
	}

	/// <summary>
	/// Sizes are in pixels at 100% zoom; the default is A4 at 96 dpi.
	/// </summary>
	public class Page
	{
		private int _Width = 794;
		private int _Height = 1123;
		private List<ReportControl> _Controls = new List<ReportControl>();

		[XmlAttribute]
		public int Width
		{
			get { return _Width; }
			set { _Width = value; }
		}

		[XmlAttribute]
		public int Height
		{
			get { return _Height; }
			set { _Height = value; }
		}

		[XmlElement("TextField", typeof(TextField)), Browsable(false)]
		public List<ReportControl> Controls
		{
			get { return _Controls; }
			set { _Controls = value; }
		}

		public Page Clone()
		{
			Page page = (Page)MemberwiseClone();
			page._Controls = new List<ReportControl>();
			foreach (ReportControl control in _Controls)
				page._Controls.Add(control.Clone());
			return page;
		}

		/// <summary>
		/// Draws the page at the origin of the graphics; bounds outline every control (designer view).
		/// </summary>
		public void Draw(Graphics graphics, bool bounds)
		{
			graphics.FillRectangle(Brushes.White, 0, 0, _Width, _Height);
			graphics.DrawRectangle(Pens.Gray, 0, 0, _Width, _Height);
			foreach (ReportControl control in _Controls)
			{
				control.Draw(graphics);
				if (bounds)
					graphics.DrawRectangle(Pens.LightGray, control.Bounds);
			}
		}
	}

	public abstract class ReportControl
	{
		/// <summary>
		/// The control types a designer offers to insert.
		/// </summary>
		public static readonly Type[] ControlTypes = new Type[] { typeof(TextField) };

		private string _Name;
		private int _Left;
		private int _Top;
		private int _Width = 160;
		private int _Height = 20;

		[XmlAttribute]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		[XmlAttribute]
		public int Left
		{
			get { return _Left; }
			set { _Left = value; }
		}

		[XmlAttribute]
		public int Top
		{
			get { return _Top; }
			set { _Top = value; }
		}

		[XmlAttribute]
		public int Width
		{
			get { return _Width; }
			set { _Width = value; }
		}

		[XmlAttribute]
		public int Height
		{
			get { return _Height; }
			set { _Height = value; }
		}

		[XmlIgnore, Browsable(false)]
		public Rectangle Bounds
		{
			get { return new Rectangle(_Left, _Top, _Width, _Height); }
		}

		public ReportControl Clone()
		{
			return (ReportControl)MemberwiseClone();
		}

		public abstract void Draw(Graphics graphics);
	}

	/// <summary>
	/// The base of report bands. This engine lays out no bands, so there are none to insert.
	/// </summary>
	public abstract class Section : ReportControl
	{
	}

	public class TextField : ReportControl
	{
		private string _Text = string.Empty;

		[XmlAttribute]
		public string Text
		{
			get { return _Text; }
			set { _Text = value; }
		}

		public override void Draw(Graphics graphics)
		{
			graphics.DrawString(_Text, SystemFonts.DefaultFont, Brushes.Black, Bounds);
		}
	}
}
