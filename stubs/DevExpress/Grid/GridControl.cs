// Stand-in for the DevExpress WinForms controls, which no registry serves: the grid control, a DataGridView driven by its main view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
	public enum ColumnSortMode { Default, Custom }
	public enum ColumnFilterMode { Default, Custom }

	/// <summary>A level of a master-detail grid; kept as set, the grid shows the main level only.</summary>
	public class GridLevelNode
	{
		private readonly GridLevelNodeCollection _Nodes = new GridLevelNodeCollection();

		public BaseView LevelTemplate { get; set; }
		public string RelationName { get; set; }
		public GridLevelNodeCollection Nodes { get { return _Nodes; } }
	}

	public class GridLevelNodeCollection : CollectionBase
	{
		public void AddRange(GridLevelNode[] nodes)
		{
			InnerList.AddRange(nodes);
		}
	}

	/// <summary>The views of a grid; the main view is the first.</summary>
	public class ViewRepositoryCollection : CollectionBase
	{
		public BaseView this[int index] { get { return (BaseView)InnerList[index]; } }

		public void AddRange(BaseView[] views)
		{
			foreach (BaseView view in views)
				if (!InnerList.Contains(view))
					InnerList.Add(view);
		}

		internal void SetMain(BaseView view)
		{
			InnerList.Remove(view);
			InnerList.Insert(0, view);
		}
	}

	public class GridControlNavigator
	{
		public string Name { get; set; }
	}

	/// <summary>
	/// Shows its DataSource (a list, a DataTable, or a DataSet with DataMember) in a DataGridView
	/// run by MainView. The view finds the rows through BindingContext[DataSource, DataMember], so
	/// that CurrencyManager's Position is the focused row.
	/// </summary>
	public class GridControl : UserControl, ISupportInitialize
	{
		private readonly GridHost _Host;
		private readonly RepositoryItemCollection _RepositoryItems = new RepositoryItemCollection();
		private readonly GridControlNavigator _EmbeddedNavigator = new GridControlNavigator();
		private readonly GridLevelNode _LevelTree = new GridLevelNode();
		private readonly ViewRepositoryCollection _Views = new ViewRepositoryCollection();
		private BaseView _MainView;
		private object _DataSource;
		private string _DataMember = string.Empty;
		private bool _Initializing;
		private bool _Binding;

		public GridControl()
		{
			_Host = new GridHost(this);
			_Host.Dock = DockStyle.Fill;
			Controls.Add(_Host);
		}

		internal GridHost Host { get { return _Host; } }

		public BaseView MainView
		{
			get { return _MainView; }
			set
			{
				if (value == _MainView)
					return;
				ColumnView oldView = _MainView as ColumnView;
				if (oldView != null)
					oldView.Detach();
				_MainView = value;
				if (value != null)
				{
					value.GridControl = this;
					_Views.SetMain(value);
					ColumnView view = value as ColumnView;
					if (view != null)
						view.Attach(_Host);
				}
				Bind();
			}
		}

		public object DataSource
		{
			get { return _DataSource; }
			set
			{
				_DataSource = value;
				Bind();
			}
		}

		public string DataMember
		{
			get { return _DataMember; }
			set
			{
				_DataMember = value ?? string.Empty;
				Bind();
			}
		}

		public RepositoryItemCollection RepositoryItems { get { return _RepositoryItems; } }
		public GridControlNavigator EmbeddedNavigator { get { return _EmbeddedNavigator; } }
		public GridLevelNode LevelTree { get { return _LevelTree; } }
		public ViewRepositoryCollection ViewCollection { get { return _Views; } }
		/// <summary>
		/// This stub gives the same collection as ViewCollection. In DevExpress, Views holds the
		/// views being shown, including clones of detail views, and ViewCollection holds the
		/// pattern views.
		/// </summary>
		public ViewRepositoryCollection Views { get { return _Views; } }
		public BaseView DefaultView { get { return _MainView; } }

		private void Bind()
		{
			ColumnView view = _MainView as ColumnView;
			if (_Initializing || _Binding || view == null)
				return;
			// Reading BindingContext can create it, which raises BindingContextChanged; that must not bind again.
			_Binding = true;
			try
			{
				view.Bind();
			}
			finally
			{
				_Binding = false;
			}
		}

		protected override void OnBindingContextChanged(EventArgs e)
		{
			base.OnBindingContextChanged(e);
			if (_DataSource != null)
				Bind();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_Host.Focus();
		}

		internal void RaiseClick(EventArgs e) { OnClick(e); }
		internal void RaiseDoubleClick(EventArgs e) { OnDoubleClick(e); }
		internal void RaiseKeyDown(KeyEventArgs e) { OnKeyDown(e); }

		void ISupportInitialize.BeginInit()
		{
			_Initializing = true;
		}

		void ISupportInitialize.EndInit()
		{
			_Initializing = false;
			Bind();
		}

		/// <summary>Shows the main view's visible columns and rows in a print preview; it needs no printer.</summary>
		public void ShowPreview()
		{
			ColumnView view = _MainView as ColumnView;
			if (view == null)
				return;
			try
			{
				using (PrintDocument document = new PrintDocument())
				{
					GridPrinter printer = new GridPrinter(view);
					Form form = FindForm();
					document.DocumentName = form != null ? form.Text : Name;
					document.BeginPrint += new PrintEventHandler(printer.BeginPrint);
					document.PrintPage += new PrintPageEventHandler(printer.PrintPage);
					using (GridPreviewForm dialog = new GridPreviewForm(document, printer))
						dialog.ShowDialog(form);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(FindForm(), ex.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				foreach (RepositoryItem item in new ArrayList(_RepositoryItems))
					item.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>Prints a view's shown rows under its column headers, page after page.</summary>
	internal class GridPrinter
	{
		private readonly ColumnView _View;
		private int _Row;

		public GridPrinter(ColumnView view)
		{
			_View = view;
		}

		public void BeginPrint(object sender, PrintEventArgs e)
		{
			_Row = 0;
		}

		public void PrintPage(object sender, PrintPageEventArgs e)
		{
			Rectangle bounds = e.MarginBounds;
			List<GridColumn> columns = _View.GetVisibleColumnList();
			GridView gridView = _View as GridView;
			int total = 0;
			foreach (GridColumn column in columns)
				total += column.Width;
			float scale = total > 0 && (total > bounds.Width || (gridView != null && gridView.OptionsPrint.AutoWidth)) ? (float)bounds.Width / total : 1f;
			Font font = Control.DefaultFont;
			int lineHeight = font.Height + 6;
			int y = bounds.Top;
			using (Font bold = new Font(font, FontStyle.Bold))
			{
				float x = bounds.Left;
				foreach (GridColumn column in columns)
				{
					RectangleF cell = new RectangleF(x, y, column.Width * scale, lineHeight);
					e.Graphics.FillRectangle(Brushes.Gainsboro, cell);
					DrawText(e.Graphics, column.Caption, bold, cell);
					x += cell.Width;
				}
				y += lineHeight;
				for (; y + lineHeight <= bounds.Bottom; _Row++)
				{
					int handle = _View.DisplayHandle(_Row);
					if (handle == ColumnView.InvalidRowHandle)
						break;
					if (handle < 0)
						DrawText(e.Graphics, _View.GetGroupText(handle), bold, new RectangleF(bounds.Left, y, bounds.Width, lineHeight));
					else
					{
						x = bounds.Left;
						foreach (GridColumn column in columns)
						{
							RectangleF cell = new RectangleF(x, y, column.Width * scale, lineHeight);
							DrawText(e.Graphics, _View.GetRowCellDisplayText(handle, column), font, cell);
							x += cell.Width;
						}
					}
					e.Graphics.DrawLine(Pens.LightGray, bounds.Left, y + lineHeight - 1, bounds.Right, y + lineHeight - 1);
					y += lineHeight;
				}
			}
			e.HasMorePages = _View.DisplayHandle(_Row) != ColumnView.InvalidRowHandle;
		}

		private static void DrawText(Graphics graphics, string text, Font font, RectangleF bounds)
		{
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			{
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				RectangleF inner = new RectangleF(bounds.X + 2, bounds.Y, Math.Max(0, bounds.Width - 4), bounds.Height);
				graphics.DrawString(text, font, Brushes.Black, inner, format);
			}
		}
	}

	/// <summary>
	/// The pages of a grid's document drawn on the screen one below the other, on the printer's
	/// page or, with no printer, on an A4 page with inch margins; Print sends the document to the printer.
	/// </summary>
	internal class GridPreviewForm : Form
	{
		private readonly FlowLayoutPanel _Pages = new FlowLayoutPanel();

		public GridPreviewForm(PrintDocument document, GridPrinter printer)
		{
			Text = "Preview - " + document.DocumentName;
			ClientSize = new Size(880, 640);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			_Pages.Dock = DockStyle.Fill;
			_Pages.AutoScroll = true;
			_Pages.FlowDirection = FlowDirection.TopDown;
			_Pages.WrapContents = false;
			_Pages.BackColor = SystemColors.AppWorkspace;
			ToolStrip tools = new ToolStrip();
			tools.GripStyle = ToolStripGripStyle.Hidden;
			tools.Items.Add("Print", null, delegate { Print(document); });
			tools.Items.Add("Close", null, delegate { Close(); });
			Controls.Add(_Pages);
			Controls.Add(tools);

			PageSettings settings = document.PrinterSettings.IsValid ? document.DefaultPageSettings : null;
			Rectangle bounds = settings != null ? settings.Bounds : new Rectangle(0, 0, 827, 1169);
			Margins margins = settings != null ? settings.Margins : new Margins(100, 100, 100, 100);
			Rectangle marginBounds = Rectangle.FromLTRB(margins.Left, margins.Top, bounds.Width - margins.Right, bounds.Height - margins.Bottom);
			PrintPageEventArgs page;
			printer.BeginPrint(document, new PrintEventArgs());
			do
			{
				Bitmap image = new Bitmap(bounds.Width, bounds.Height);
				image.SetResolution(100, 100);
				using (Graphics graphics = Graphics.FromImage(image))
				{
					graphics.Clear(Color.White);
					page = new PrintPageEventArgs(graphics, marginBounds, new Rectangle(Point.Empty, bounds.Size), settings);
					printer.PrintPage(document, page);
				}
				PictureBox picture = new PictureBox();
				picture.Image = image;
				picture.Size = image.Size;
				picture.Margin = new Padding(20, 20, 20, 0);
				_Pages.Controls.Add(picture);
			}
			while (page.HasMorePages);
		}

		private void Print(PrintDocument document)
		{
			try
			{
				document.Print();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				foreach (PictureBox picture in _Pages.Controls)
					picture.Image.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>The DataGridView of a grid control; it runs in virtual mode and hands its events to the main view.</summary>
	internal class GridHost : DataGridView
	{
		internal const int FilterSignWidth = 14;
		private readonly GridControl _Grid;

		public GridHost(GridControl grid)
		{
			_Grid = grid;
			VirtualMode = true;
			AutoGenerateColumns = false;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToOrderColumns = true;
			AllowUserToResizeRows = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
			RowHeadersWidth = 24;
			BorderStyle = BorderStyle.None;
			BackgroundColor = SystemColors.Window;
		}

		internal ColumnView View
		{
			get
			{
				ColumnView view = _Grid.MainView as ColumnView;
				return view != null && view.IsAttached ? view : null;
			}
		}

		/// <summary>Creating the handle or changing the binding context moves the current cell to the first row; the view's focus is kept.</summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			if (View != null)
				View.KeepFocus(delegate { base.OnHandleCreated(e); });
			else
				base.OnHandleCreated(e);
		}

		protected override void OnBindingContextChanged(EventArgs e)
		{
			if (View != null)
				View.KeepFocus(delegate { base.OnBindingContextChanged(e); });
			else
				base.OnBindingContextChanged(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return (keyData & Keys.KeyCode) == Keys.Enter || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (View != null && View.HostKeyDown(e))
				return;
			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (View != null)
				View.HostKeyPress(e);
			if (!e.Handled)
				base.OnKeyPress(e);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (View != null)
				View.HostClick(e);
			_Grid.RaiseClick(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (View != null && IsCurrentCellInEditMode)
				return;
			if (View != null)
				View.HostDoubleClick(e);
			_Grid.RaiseDoubleClick(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (View != null)
				View.HostMouseUp(e);
		}

		/// <summary>A row header selects its row; Mono's grid leaves the current cell where it was.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			HitTestInfo hit = HitTest(e.X, e.Y);
			if (e.Button == MouseButtons.Left && hit.Type == DataGridViewHitTestType.RowHeader && CurrentCellAddress.X >= 0)
				CurrentCell = Rows[hit.RowIndex].Cells[CurrentCellAddress.X];
			base.OnMouseDown(e);
		}

		protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
			if (View != null)
				View.HostCellMouseDown(e);
			base.OnCellMouseDown(e);
		}

		protected override void OnCellClick(DataGridViewCellEventArgs e)
		{
			base.OnCellClick(e);
			if (View != null)
				View.HostCellClick(e);
		}

		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnColumnHeaderMouseClick(e);
			if (View != null)
				View.HostColumnHeaderMouseClick(e);
		}

		protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
		{
			base.OnCellValueNeeded(e);
			if (View != null)
				View.HostCellValueNeeded(e);
		}

		protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e)
		{
			base.OnCellValuePushed(e);
			if (View != null)
				View.HostCellValuePushed(e);
		}

		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			base.OnCellFormatting(e);
			if (View != null)
				View.HostCellFormatting(e);
		}

		protected override void OnCellErrorTextNeeded(DataGridViewCellErrorTextNeededEventArgs e)
		{
			base.OnCellErrorTextNeeded(e);
			if (View != null)
				View.HostCellErrorTextNeeded(e);
		}

		/// <summary>Group rows are painted by the view; a header gets its sort arrow and a filter sign at its right edge.</summary>
		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			base.OnCellPainting(e);
			if (View != null)
				View.HostCellPainting(e);
			if (e.Handled || e.RowIndex != -1 || e.ColumnIndex < 0 || View == null)
				return;
			e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
			int x = e.CellBounds.Right - FilterSignWidth + 3, y = e.CellBounds.Top + e.CellBounds.Height / 2 - 2;
			Point[] sign = { new Point(x, y), new Point(x + 7, y), new Point(x + 3, y + 4) };
			e.Graphics.FillPolygon(View.IsColumnFiltered(e.ColumnIndex) ? Brushes.RoyalBlue : SystemBrushes.ControlDark, sign);
			SortOrder order = View.GetColumnSortOrder(e.ColumnIndex);
			if (order != SortOrder.None)
			{
				x -= 11;
				Point[] arrow = order == SortOrder.Ascending
					? new Point[] { new Point(x, y + 4), new Point(x + 8, y + 4), new Point(x + 4, y - 1) }
					: new Point[] { new Point(x, y - 1), new Point(x + 8, y - 1), new Point(x + 4, y + 4) };
				e.Graphics.FillPolygon(SystemBrushes.ControlText, arrow);
			}
			e.Handled = true;
		}

		protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
		{
			base.OnRowPostPaint(e);
			if (View != null)
				View.HostRowPostPaint(e);
		}

		protected override void OnCurrentCellChanged(EventArgs e)
		{
			base.OnCurrentCellChanged(e);
			if (View != null)
				View.HostCurrentCellChanged();
		}

		protected override void OnCellContentClick(DataGridViewCellEventArgs e)
		{
			base.OnCellContentClick(e);
			if (View != null)
				View.HostCheckBoxChanged();
		}

		protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
		{
			base.OnCellBeginEdit(e);
			if (View != null)
				View.HostCellBeginEdit(e);
		}

		protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
		{
			base.OnCellValidating(e);
			if (View != null)
				View.HostCellValidating(e);
		}

		protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
		{
			base.OnCellEndEdit(e);
			if (View != null)
				View.HostCellEndEdit();
		}

		protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
		{
			base.OnColumnWidthChanged(e);
			if (View != null)
				View.HostColumnWidthChanged(e);
		}

		protected override void OnColumnDisplayIndexChanged(DataGridViewColumnEventArgs e)
		{
			base.OnColumnDisplayIndexChanged(e);
			if (View != null)
				View.HostColumnDisplayIndexChanged();
		}

		protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
		{
			e.ThrowException = false;
		}
	}

	/// <summary>
	/// A cell edited with its column's repository item. It takes and gives the raw value, and paints
	/// the picture of a picture column and the colour of a colour column.
	/// </summary>
	internal class GridCell : DataGridViewTextBoxCell
	{
		private RepositoryItem Item
		{
			get
			{
				GridHost host = DataGridView as GridHost;
				ColumnView view = host != null ? host.View : null;
				return view != null && OwningColumn != null ? view.GetColumnItem(OwningColumn.Tag as GridColumn) : null;
			}
		}

		public override Type EditType
		{
			get
			{
				RepositoryItem item = Item;
				return item != null ? item.EditorType : typeof(TextEdit);
			}
		}

		public override Type FormattedValueType { get { return typeof(object); } }

		public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
		{
			return formattedValue;
		}

		/// <summary>
		/// Hands the edit to the view. The text box cell's own set-up is skipped, as it would put its
		/// text box in place of the edit.
		/// </summary>
		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			GridHost host = DataGridView as GridHost;
			if (host != null && host.View != null)
				host.View.HostInitEditor(host.EditingControl);
		}

		public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle,
			bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
		{
			Control edit = DataGridView != null ? DataGridView.EditingControl : null;
			if (edit == null)
				return;
			Rectangle bounds = new Rectangle(cellBounds.X, cellBounds.Y, Math.Max(1, cellBounds.Width - 1), Math.Max(1, cellBounds.Height - 1));
			if (Item is RepositoryItemMemoEdit)
				bounds.Height = Math.Max(bounds.Height, 80);
			if (setLocation)
				edit.Location = bounds.Location;
			if (setSize)
				edit.Size = bounds.Size;
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
			object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
			DataGridViewPaintParts paintParts)
		{
			RepositoryItem item = Item;
			bool picture = item is RepositoryItemPictureEdit;
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, picture ? null : formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
			if (value is DBNull || value == null || (paintParts & DataGridViewPaintParts.ContentForeground) == 0)
				return;
			Rectangle inner = Rectangle.Inflate(cellBounds, -2, -2);
			if (picture)
			{
				Image image = RepositoryItemPictureEdit.ToImage(value);
				if (image == null)
					return;
				Rectangle target = inner;
				if (((RepositoryItemPictureEdit)item).SizeMode == DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom)
				{
					float zoom = Math.Min((float)inner.Width / image.Width, (float)inner.Height / image.Height);
					Size size = new Size((int)(image.Width * zoom), (int)(image.Height * zoom));
					target = new Rectangle(inner.X + (inner.Width - size.Width) / 2, inner.Y + (inner.Height - size.Height) / 2, size.Width, size.Height);
				}
				else if (((RepositoryItemPictureEdit)item).SizeMode == DevExpress.XtraEditors.Controls.PictureSizeMode.Clip)
					target = new Rectangle(inner.Location, image.Size);
				Region clip = graphics.Clip;
				graphics.SetClip(inner);
				graphics.DrawImage(image, target);
				graphics.Clip = clip;
			}
			else if (item is RepositoryItemColorEdit && (value is int || value is Color))
			{
				Color color = value is int ? Color.FromArgb((int)value) : (Color)value;
				Rectangle swatch = new Rectangle(inner.Right - inner.Height - 1, inner.Y, inner.Height, inner.Height);
				using (Brush brush = new SolidBrush(Color.FromArgb(255, color)))
					graphics.FillRectangle(brush, swatch);
				graphics.DrawRectangle(SystemPens.ControlDark, swatch);
			}
		}
	}
}

// Imported by the forms that use the grid; nothing in them is used, but a using directive needs the namespace to exist.
namespace DevExpress.XtraGrid.Registrator { internal class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Repository { internal class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Views { internal class NamespaceAnchor { } }
