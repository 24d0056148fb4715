// Stand-in for the NineRays report designer: a plain page canvas with named actions for the menus of a designer form.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NineRays.Reporting.Components;
using NineRays.Reporting.DOM;
using NineRays.Reporting.Parsers;
using NineRays.Reporting.View;

namespace NineRays.Reporting.Designer
{
	/// <summary>
	/// A window that follows the designer; the designer calls every registered tool.
	/// </summary>
	public interface IDesignerTool
	{
		void UpdateTool(DesignerToolArgs args);
		void SetStatusText(string text);
	}

	public class DesignerToolArgs
	{
		private readonly bool _Init;
		private readonly bool _UpdateErrorList;

		public DesignerToolArgs(bool init, bool updateErrorList)
		{
			_Init = init;
			_UpdateErrorList = updateErrorList;
		}

		/// <summary>
		/// True when a document (or the data sources) was attached.
		/// </summary>
		public bool Init
		{
			get { return _Init; }
		}

		public bool UpdateErrorList
		{
			get { return _UpdateErrorList; }
		}
	}

	/// <summary>
	/// A designer command; clicking a bound menu item raises Execute. Actions this designer does not
	/// offer are disabled.
	/// </summary>
	public class DesignerAction
	{
		private readonly bool _Enabled;

		public event EventHandler Execute;

		internal DesignerAction(bool enabled)
		{
			_Enabled = enabled;
		}

		public void BindControl(MenuItem menuItem)
		{
			menuItem.Enabled = _Enabled;
			menuItem.Click += delegate { PerformExecute(); };
		}

		internal void PerformExecute()
		{
			if (_Enabled && Execute != null)
				Execute(this, EventArgs.Empty);
		}
	}

	public class ReportDesigner : UserControl
	{
		private const int Gap = 20;
		private const string FileFilter = "Report templates (*.xml)|*.xml|All files (*.*)|*.*";

		private readonly List<IDesignerTool> _Tools = new List<IDesignerTool>();
		private readonly Dictionary<string, DesignerAction> _Actions = new Dictionary<string, DesignerAction>();
		private Document _Document;
		private DataSourceManager _DataSourceManager;
		private int _PageNumber;
		private float _Zoom = 1f;
		private object _Selection;
		private ReportControl _Clipboard;
		private Point _DragStart;
		private string _FileName;

		public ReportDesigner()
		{
			AutoScroll = true;
			DoubleBuffered = true;
			BackColor = SystemColors.AppWorkspace;
			foreach (string name in new string[] { "SelectMode", "PanMode", "WindowZoomMode", "DynamicZoomMode", "CustomZoom",
				"Undo", "Redo", "CheckScript", "BringToFront", "MoveForward", "MoveBack", "SendToBack",
				"ShowGrid", "SnapToGrid", "ShowObjectBounds", "LayoutBands", "SelectLanguage", "ShowRulers", "About" })
				_Actions.Add(name, new DesignerAction(false));
			AddAction("NewDocument", delegate { NewDocument(); });
			AddAction("Open", delegate { Open(); });
			AddAction("Save", delegate { Save(_FileName); });
			AddAction("SaveAs", delegate { Save(null); });
			AddAction("DeleteObjects", delegate { DeleteObjects(); });
			AddAction("CutObjects", delegate { CopyObjects(); DeleteObjects(); });
			AddAction("CopyObjects", delegate { CopyObjects(); });
			AddAction("PasteObjects", delegate { PasteObjects(); });
			AddAction("AddPage", delegate { AddPage(); });
			AddAction("DeletePage", delegate { DeletePage(); });
			AddAction("DocumentProperties", delegate { Select(_Document); });
			AddAction("PageProperties", delegate { Select(CurrentPage); });
			AddAction("Preview", delegate { Preview(); });
			AddAction("ZoomInMode", delegate { SetZoom(_Zoom * 1.25f); });
			AddAction("ZoomOutMode", delegate { SetZoom(_Zoom / 1.25f); });
			AddAction("ActualSize", delegate { SetZoom(1f); });
			AddAction("PageWidth", delegate { FitPage(false); });
			AddAction("WholePage", delegate { FitPage(true); });
		}

		#region Members used by designer forms

		public Document Document
		{
			get { return _Document; }
			set
			{
				_Document = value;
				_PageNumber = 0;
				_Selection = value;
				_FileName = null;
				UpdateCanvas();
				UpdateTools(true);
			}
		}

		public DataSourceManager DataSourceManager
		{
			get { return _DataSourceManager; }
			set
			{
				_DataSourceManager = value;
				UpdateTools(true);
			}
		}

		public int PageNumber
		{
			get { return _PageNumber; }
			set
			{
				_PageNumber = value;
				UpdateCanvas();
			}
		}

		public List<IDesignerTool> Tools
		{
			get { return _Tools; }
		}

		public Dictionary<string, DesignerAction> Actions
		{
			get { return _Actions; }
		}

		public void AttachDocument(string name, Document document)
		{
			document.Name = name;
			Document = document;
		}

		/// <summary>
		/// Adds a new control of the type to the current page and selects it.
		/// </summary>
		public void InsertControl(Type type)
		{
			Page page = CurrentPage;
			if (page == null)
				return;
			ReportControl control = (ReportControl)Activator.CreateInstance(type);
			control.Name = type.Name + (page.Controls.Count + 1);
			control.Left = Gap + 10 * (page.Controls.Count % 10);
			control.Top = control.Left;
			page.Controls.Add(control);
			Select(control);
		}

		#endregion

		#region Members used by the designer's tool windows

		internal object Selection
		{
			get { return _Selection; }
		}

		internal Page CurrentPage
		{
			get { return _Document == null || _Document.Pages.Count == 0 ? null : _Document.Pages[_PageNumber]; }
		}

		/// <summary>
		/// Selects the document, a page or a control, shows the page it is on and updates the tools.
		/// </summary>
		internal void Select(object item)
		{
			_Selection = item;
			if (_Document != null)
				for (int i = 0; i < _Document.Pages.Count; i++)
					if (_Document.Pages[i] == item || _Document.Pages[i].Controls.Contains(item as ReportControl))
						_PageNumber = i;
			UpdateCanvas();
			UpdateTools(false);
		}

		internal void UpdateCanvas()
		{
			Page page = CurrentPage;
			AutoScrollMinSize = page == null ? Size.Empty
				: new Size((int)(page.Width * _Zoom) + 2 * Gap, (int)(page.Height * _Zoom) + 2 * Gap);
			Invalidate();
		}

		#endregion

		#region Actions

		private void AddAction(string name, EventHandler handler)
		{
			DesignerAction action = new DesignerAction(true);
			action.Execute += handler;
			_Actions.Add(name, action);
		}

		private void UpdateTools(bool init)
		{
			foreach (IDesignerTool tool in _Tools)
				tool.UpdateTool(new DesignerToolArgs(init, false));
		}

		private void NewDocument()
		{
			Document document = new Document();
			document.IsTemplate = true;
			document.Pages.Add(new Page());
			AttachDocument("Report", document);
		}

		private void Open()
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = FileFilter;
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				try
				{
					using (Stream stream = File.OpenRead(dialog.FileName))
						Document = TemplateSerializer.Load(stream);
					_FileName = dialog.FileName;
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Open", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Without a file name the user is asked for one.
		/// </summary>
		private void Save(string fileName)
		{
			if (_Document == null)
				return;
			if (fileName == null)
				using (SaveFileDialog dialog = new SaveFileDialog())
				{
					dialog.Filter = FileFilter;
					if (dialog.ShowDialog(this) != DialogResult.OK)
						return;
					fileName = dialog.FileName;
				}
			try
			{
				using (Stream stream = File.Create(fileName))
					TemplateSerializer.Save(_Document, stream);
				_FileName = fileName;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void DeleteObjects()
		{
			ReportControl control = _Selection as ReportControl;
			if (control != null)
			{
				CurrentPage.Controls.Remove(control);
				Select(CurrentPage);
			}
		}

		private void CopyObjects()
		{
			ReportControl control = _Selection as ReportControl;
			if (control != null)
				_Clipboard = control.Clone();
		}

		private void PasteObjects()
		{
			if (_Clipboard == null || CurrentPage == null)
				return;
			ReportControl control = _Clipboard.Clone();
			control.Left += 10;
			control.Top += 10;
			CurrentPage.Controls.Add(control);
			Select(control);
		}

		private void AddPage()
		{
			if (_Document == null)
				return;
			Page page = new Page();
			_Document.Pages.Add(page);
			Select(page);
		}

		/// <summary>
		/// The last page stays.
		/// </summary>
		private void DeletePage()
		{
			if (_Document == null || _Document.Pages.Count < 2)
				return;
			_Document.Pages.RemoveAt(_PageNumber);
			_PageNumber = Math.Min(_PageNumber, _Document.Pages.Count - 1);
			Select(CurrentPage);
		}

		/// <summary>
		/// Prepares the document over the data sources of the designer and shows the result.
		/// </summary>
		private void Preview()
		{
			if (_Document == null)
				return;
			ReportGenerator generator = new ReportGenerator();
			if (_DataSourceManager != null)
				foreach (KeyValuePair<string, DataSet> source in _DataSourceManager)
					generator.DataSources.Add(source.Key, source.Value);
			generator.Template = _Document;
			generator.Prepare();
			using (PreviewForm form = new PreviewForm(generator))
				form.ShowDialog(this);
		}

		private void SetZoom(float zoom)
		{
			_Zoom = zoom;
			UpdateCanvas();
		}

		private void FitPage(bool wholePage)
		{
			Page page = CurrentPage;
			if (page == null)
				return;
			float zoom = (ClientSize.Width - 2 * Gap) / (float)page.Width;
			if (wholePage)
				zoom = Math.Min(zoom, (ClientSize.Height - 2 * Gap) / (float)page.Height);
			SetZoom(Math.Max(zoom, 0.1f));
		}

		#endregion

		#region Canvas

		private Point ToPage(Point point)
		{
			return new Point((int)((point.X - AutoScrollPosition.X - Gap) / _Zoom), (int)((point.Y - AutoScrollPosition.Y - Gap) / _Zoom));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Page page = CurrentPage;
			if (page == null)
				return;
			e.Graphics.TranslateTransform(AutoScrollPosition.X + Gap, AutoScrollPosition.Y + Gap);
			e.Graphics.ScaleTransform(_Zoom, _Zoom);
			page.Draw(e.Graphics, true);
			ReportControl control = _Selection as ReportControl;
			if (control != null)
				using (Pen pen = new Pen(Color.Blue, 2 / _Zoom))
					e.Graphics.DrawRectangle(pen, control.Bounds);
		}

		/// <summary>
		/// Selects the topmost control under the mouse, or the page.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Page page = CurrentPage;
			if (page == null)
				return;
			_DragStart = ToPage(e.Location);
			object item = page;
			foreach (ReportControl control in page.Controls)
				if (control.Bounds.Contains(_DragStart))
					item = control;
			Select(item);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			ReportControl control = _Selection as ReportControl;
			if (e.Button != MouseButtons.Left || control == null)
				return;
			Point point = ToPage(e.Location);
			control.Left += point.X - _DragStart.X;
			control.Top += point.Y - _DragStart.Y;
			_DragStart = point;
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (_Selection is ReportControl)
				UpdateTools(false);
		}

		#endregion
	}
}
