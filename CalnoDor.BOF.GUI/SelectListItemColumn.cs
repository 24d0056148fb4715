/*
 * Implements a grid column that shows a business-object field as text and edits it through a
 * hosted list-item control. Edit snapshots the cell's value and the field's linked object and
 * raises InEdit. Commit and ConcedeFocus hide the control, while Abort restores the snapshot
 * through RollBack. EndEdit clears that shared state. Painting and sizing go through GetText,
 * which reads the field from the grid's BusinessObjectDisplayList rather than the bound value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
  public class SelectListItemColumn : System.Windows.Forms.DataGridColumnStyle
  {
    /// <summary>
    /// Insets between the hosted control or drawn text and the cell edges, so the gridlines stay
    /// visible.
    /// </summary>
    private int xMargin = 2, yMargin = 1;
    public DataGridSelectListItem _ListItemControl;
    private FieldMaster _FieldMaster; //FieldMaster
    /// <summary>
    /// Snapshot taken in Edit and written back by RollBack. EndEdit resets it to null.
    /// </summary>
    private object OldVal = null;
    private bool InEdit = false;
    /// <summary>
    /// The field's LinkObject as it stood when editing began, restored on rollback alongside
    /// OldVal.
    /// </summary>
    private BusinessObject OldLinkedObject;

    /// <summary>
    /// The column maps to the field's name, and the control stays hidden until Edit places it over
    /// a visible cell.
    /// </summary>
    public SelectListItemColumn(FieldMaster fieldMaster) : base()
    {
      // Add the list item control.
      _ListItemControl = new DataGridSelectListItem();
      _ListItemControl.Visible = false;
      this.MappingName = fieldMaster.FieldName;
      _FieldMaster = fieldMaster;
    }

    protected override void Abort(int RowNum)
    {
      // RollBack writes the saved value and link back before the control is hidden and the edit
      // state is cleared.
      RollBack();
      HideListControl();
      EndEdit();
    }

    protected override bool Commit(CurrencyManager DataSource, int RowNum)
    {
      HideListControl();
      // Returns true without touching data when no edit is active, since the control already holds
      // the value.
      if (!this.InEdit) return true;
      try
      {
        bool readOnly = this.ReadOnly;
      }
      catch
      {
        RollBack();
        return true;
      }
      // Don't do anything too drastic here because
      // editing may not actually be complete.
      EndEdit();
      return true;
    }

    protected override void ConcedeFocus()
    {
      _ListItemControl.Visible = false;
    }

    /// <summary>
    /// Keeps the unshrunk bounds for repainting. For a 100x20 cell at (10,10) the control gets
    /// (12,11), 96x19.
    /// </summary>
    protected override void Edit
      (CurrencyManager Source, int Rownum, Rectangle Bounds,
      bool ReadOnly, string InstantText, bool CellIsVisible)
    {
      try
      {
        Rectangle OriginalBounds = Bounds;

        if (CellIsVisible)
        {
          // Offset the size of the text box to show the 
          // column gridlines.
          Bounds.Offset(xMargin, yMargin);
          Bounds.Width -= xMargin * 2;
          Bounds.Height -= yMargin;

          _ListItemControl.Bounds = Bounds;
          _ListItemControl.Font = this.DataGridTableStyle.DataGrid.Font;
          _ListItemControl.Visible = true;
          _ListItemControl.Focus();
        }
        else
        {
          _ListItemControl.Bounds = OriginalBounds;
          _ListItemControl.Visible = false;
        }

        // The grid's DataSource must be a BusinessObjectDisplayList, indexed by row and then by
        // field name, or the cast throws into the catch below.
        BusinessObjectField f = ((BusinessObjectDisplayList)this.DataGridTableStyle.DataGrid.DataSource)[Rownum][_FieldMaster.FieldName];
        _ListItemControl.Field = f;

        object _OldVal;
        try
        {
          // A failed read is stored as null, so a later rollback writes null back.
          _OldVal = GetColumnValueAtRow(Source, Rownum);
        }
        catch
        {
          _OldVal = null;
        }

        OldVal = _OldVal;
        OldLinkedObject = f.LinkObject;

        if (_ListItemControl.Visible)
          // Redraw the old cell.
          this.DataGridTableStyle.DataGrid.Invalidate(OriginalBounds);

        // Set last, so an exception above leaves the column out of edit mode, and Commit then does
        // nothing.
        InEdit = true;
        _ListItemControl.ReadOnly = DataGridTableStyle.DataGrid.ReadOnly;
      }
      catch (Exception ex)
      {
        ExceptionForm.ShowException(ex, "Error");
      }
    }
    protected override int GetMinimumHeight()
    {
      return _ListItemControl.Height + yMargin;
    }
    protected override int GetPreferredHeight(Graphics g, object Value)
    {
      int offset = 0;
      int lines = 0;
      // Counts CRLF breaks to size the row, for example "a\r\nb": the first search from index 1
      // finds 1, the second returns -1, so lines is 2 and the height is FontHeight*2+1.
      string text = GetText(Value, this.DataGridTableStyle.DataGrid.BindingContext[DataGridTableStyle.DataGrid.DataSource].Position);
      do
      {
        offset = text.IndexOf("\r\n", offset + 1);
        lines++;
      } while (offset != -1);

      return (this.FontHeight * lines) + yMargin;
    }
    protected override Size GetPreferredSize(Graphics g, object Value)
    {
      // The current row of the grid's binding context is used, not the row being measured.
      int rowNum = this.DataGridTableStyle.DataGrid.BindingContext[DataGridTableStyle.DataGrid.DataSource].Position;
      Size Size = Size.Ceiling(g.MeasureString(GetText(Value, rowNum), this.DataGridTableStyle.DataGrid.Font));
      // Adds both horizontal margins plus one pixel when solid gridlines are drawn.
      Size.Width += xMargin * 2 + DataGridTableGridLineWidth;
      Size.Height += yMargin;
      return Size;
    }

    protected override void Paint(Graphics g, Rectangle Bounds,
      CurrencyManager Source, int RowNum)
    {
      Paint(g, Bounds, Source, RowNum, false);
    }
    protected override void Paint(Graphics g, Rectangle Bounds,
      CurrencyManager Source, int RowNum, bool AlignToRight)
    {
      string Text = GetText(GetColumnValueAtRow(Source, RowNum), RowNum);
      PaintText(g, Bounds, Text, AlignToRight);
    }

    protected override void Paint(Graphics g, Rectangle Bounds,
      CurrencyManager Source, int RowNum, Brush BackBrush,
      Brush ForeBrush, bool AlignToRight)
    {
      string Text = GetText(GetColumnValueAtRow(Source, RowNum), RowNum);
      PaintText(g, Bounds, Text, BackBrush, ForeBrush, AlignToRight);
    }
    protected override void SetDataGridInColumn(DataGrid Value)
    {
      base.SetDataGridInColumn(Value);
      // Moves the control out of any previous parent so that it is hosted by only the grid this
      // column now belongs to.
      if (_ListItemControl.Parent != Value && _ListItemControl.Parent != null)
        _ListItemControl.Parent.Controls.Remove(_ListItemControl);

      if (Value != null)
        Value.Controls.Add(_ListItemControl);
    }
    protected override void UpdateUI
      (CurrencyManager Source, int RowNum, string InstantText)
    {
    }


    /// <summary>
    /// Width in pixels that gridlines take: 1 for solid lines, 0 otherwise.
    /// </summary>
    private int DataGridTableGridLineWidth
    {
      get
      {
        if (this.DataGridTableStyle.GridLineStyle == DataGridLineStyle.Solid)
          return 1;
        else
          return 0;
      }
    }

    public void EndEdit()
    {
      OldVal = null;
      OldLinkedObject = null;
      InEdit = false;
      Invalidate();
    }

    /// <summary>
    /// DBNull shows NullText, and null shows an empty string. For a real row the text comes from
    /// the display list's field, and the passed Value is ignored. Row -1 falls back to
    /// Value.ToString().
    /// </summary>
    private string GetText(object Value, int rowNum)
    {
      if (Value == System.DBNull.Value) return NullText;
      if (Value == null) return String.Empty;

      DataGrid grid = DataGridTableStyle.DataGrid;
      BusinessObject dRow;
      if (rowNum == -1)
      {
        dRow = null;
      }
      else
      {
        dRow = (grid.DataSource as BusinessObjectDisplayList)[rowNum];
      }

      if (dRow != null)
      {
        return dRow[_FieldMaster.FieldName].ToString();
      }
      else
      {
        return Value.ToString();
      }
    }

    private void HideListControl()
    {
      // Focus goes back to the grid before hiding, so it does not remain on an invisible control.
      if (_ListItemControl.Focused)
      {
        this.DataGridTableStyle.DataGrid.Focus();
      }

      _ListItemControl.Visible = false;
    }

    private void RollBack()
    {
      // The value goes to CurrentRowIndex, but the link is restored on the field at the currency
      // manager's Position.
      CurrencyManager cm = (CurrencyManager)this.DataGridTableStyle.DataGrid.BindingContext[DataGridTableStyle.DataGrid.DataSource];
      SetColumnValueAtRow
          (cm, DataGridTableStyle.DataGrid.CurrentRowIndex, OldVal);
      BusinessObjectDisplayList l = DataGridTableStyle.DataGrid.DataSource as BusinessObjectDisplayList;
      l[cm.Position][_FieldMaster.FieldName].LinkObject = OldLinkedObject;
      EndEdit();
    }

    private void PaintText(Graphics g, Rectangle Bounds, string Text, bool AlignToRight)
    {
      // Uses the table style's own colors when the caller supplies no brushes.
      Brush backBrush = new SolidBrush(DataGridTableStyle.BackColor);
      Brush foreBrush = new SolidBrush(DataGridTableStyle.ForeColor);
      PaintText(g, Bounds, Text, backBrush, foreBrush, AlignToRight);
    }

    private void PaintText(Graphics g, Rectangle TextBounds, string Text, Brush BackBrush, Brush ForeBrush, bool AlignToRight)
    {
      Rectangle rect = TextBounds;
      RectangleF rectF = rect;

      StringFormat format = new StringFormat();

      if (AlignToRight)
      {
        format.FormatFlags = StringFormatFlags.DirectionRightToLeft;
      }

      // Maps the column's HorizontalAlignment onto StringFormat alignment. A right-to-left flag
      // set above is kept because NoClip is OR-ed in afterwards.
      switch (this.Alignment)
      {
        case HorizontalAlignment.Left:
          format.Alignment = StringAlignment.Near;
          break;
        case HorizontalAlignment.Center:
          format.Alignment = StringAlignment.Center;
          break;
        case HorizontalAlignment.Right:
          format.Alignment = StringAlignment.Far;
          break;
      }

      format.FormatFlags = format.FormatFlags | StringFormatFlags.NoClip;

      // The background is filled over the whole cell before the text is drawn into the float
      // rectangle.
      g.FillRectangle(BackBrush, rect);

      rect.Offset(0, yMargin);
      rect.Height -= yMargin;

      g.DrawString(Text, this.DataGridTableStyle.DataGrid.Font, ForeBrush, rectF, format);

      format.Dispose();
    }
  }
}
