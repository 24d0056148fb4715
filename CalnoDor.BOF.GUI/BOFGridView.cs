/*
 * Shows a BusinessObjectDisplayList in a banded DevExpress grid. Columns and bands are built from
 * the list's TableMaster field list, and display text, sorting, grouping, filtering, validation
 * and cell styling all come from BusinessObjectField objects instead of raw bound values. Each
 * hook turns a grid row handle into a list-source index through DataController, casts DataSource
 * to BusinessObjectDisplayList and reads the field for the column's FieldName. The ownerGrid
 * constructor creates shared editors that PopulateColumns later assigns to columns. Errors in
 * display and layout hooks are shown through ExceptionForm with a localized caption, and the hook
 * then falls back to the base behavior.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraGrid.Registrator;
using System.Collections.Generic;

namespace CalnoDor.BOF.GUI
{
    /// <summary>
    /// Banded grid view bound to a BusinessObjectDisplayList. Every override and handler below
    /// casts DataSource to that type, so any other data source makes the cast throw.
    /// </summary>
    public class BOFGridView : DevExpress.XtraGrid.Views.BandedGrid.BandedGridView
    {
        /// <summary>
        /// Parameterless constructor wires the sort, group, display-text and editor-validation
        /// hooks only. It does not hook ValidateRow or create the repository editors, so those
        /// fields stay null and PopulateColumns assigns null editors.
        /// </summary>
        public BOFGridView()
        {
            this.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(BOFGridView_CustomColumnSort);
            // Grouping reuses the sort handler, so group order follows the same
            // BusinessObjectComparer ordering as sorting.
            this.CustomColumnGroup += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(BOFGridView_CustomColumnSort);
            this.OptionsView.ColumnAutoWidth = false;
            this.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(BOFGridView_CustomColumnDisplayText);
            this.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(BOFGridView_ValidatingEditor);
            // InitializeComponent runs last and adds the RowCellStyle hook on top of the handlers
            // above.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor used with a grid control. It wires the same hooks plus row validation and
        /// creates one instance of each custom editor, which PopulateColumns shares across every
        /// column of the matching type.
        /// </summary>
        public BOFGridView(DevExpress.XtraGrid.GridControl ownerGrid)
            : base(ownerGrid)
        {
            this.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(BOFGridView_CustomColumnSort);
            this.CustomColumnGroup += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(BOFGridView_CustomColumnSort);
            this.OptionsView.ColumnAutoWidth = false;
            this.OptionsView.RowAutoHeight = true;
            this.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(BOFGridView_CustomColumnDisplayText);
            this.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(BOFGridView_ValidatingEditor);
            // Row-level validation is only hooked here; the parameterless constructor has no
            // equivalent.
            this.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(BOFGridView_ValidateRow);

            // Each editor is added to ownerGrid.RepositoryItems so the grid control holds it,
            // while this view keeps a field reference for PopulateColumns to assign.
            this.repositoryItemDateEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
                        // The "g" mask is the general date/time pattern (short date plus short
                        // time), so dates are edited with their time of day.
                        this.repositoryItemDateEdit.EditMask = "g";
                        this.repositoryItemDateEdit.Name = "BOFRepositoryItemDateEdit";
			ownerGrid.RepositoryItems.Add(this.repositoryItemDateEdit);

			// The button editor receives this view; it is used for list-backed fields that open a
			// list dialog.
			this.repositoryItemButtonEdit = new BOFRepositoryItemButtonEdit(this);
			this.repositoryItemButtonEdit.Name = "repositoryItemButtonEdit";
			ownerGrid.RepositoryItems.Add(this.repositoryItemButtonEdit);

			this.repositoryItemSpinEdit = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.repositoryItemSpinEdit.Name = "BOFRepositoryItemSpinEdit";
			ownerGrid.RepositoryItems.Add(this.repositoryItemSpinEdit);

			this.repositoryItemCalcEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCalcEdit();
			this.repositoryItemCalcEdit.Name = "BOFRepositoryItemCalcEdit";
			ownerGrid.RepositoryItems.Add(this.repositoryItemCalcEdit);

			this.repositoryItemMemoEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
			this.repositoryItemMemoEdit.Name = "BOFRepositoryItemMemoEdit";
			ownerGrid.RepositoryItems.Add(this.repositoryItemMemoEdit);

			// The popup container editor also receives this view; it serves list-backed fields
			// that do not use a list dialog.
			this.repositoryItemPopupContainerEdit = new BOFRepositoryItemPopupContainerEdit(this);
			ownerGrid.RepositoryItems.Add(this.repositoryItemPopupContainerEdit);


			this.repositoryItemPictureEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
			// Zoom scales each picture to fit the cell while keeping its aspect ratio, and
			// ShowMenu enables the editor's context menu.
			this.repositoryItemPictureEdit.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
			this.repositoryItemPictureEdit.ShowMenu = true;
			ownerGrid.RepositoryItems.Add(this.repositoryItemPictureEdit);

            this.repositoryItemColorEdit = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            ownerGrid.RepositoryItems.Add(this.repositoryItemColorEdit);

            this.repositoryItemPasswordEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            // Typed characters are masked with '*'. PopulateColumns uses this editor only for Text
            // or Hyperlink fields whose edit control type is Password.
            this.repositoryItemPasswordEdit.PasswordChar = '*';
            ownerGrid.RepositoryItems.Add(this.repositoryItemPasswordEdit);

            InitializeComponent();
        }

        /// <summary>
        /// Option changes are grouped between BeginInit and EndInit. RowAutoHeight lets rows grow
        /// to fit wrapped memo text, and AllowRowSizing lets users resize rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.BeginInit();
            this.OptionsCustomization.AllowRowSizing = true;
            this.OptionsPrint.AutoWidth = false;
            this.OptionsView.RowAutoHeight = true;
            this.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.BOFGridView_RowCellStyle);

            this.EndInit();
        }

        /// <summary>
        /// Shared editor instances, set only by the ownerGrid constructor and read by
        /// PopulateColumns when choosing each column's ColumnEdit.
        /// </summary>
        DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit;
        BOFRepositoryItemButtonEdit repositoryItemButtonEdit;
        DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit;
        DevExpress.XtraEditors.Repository.RepositoryItemCalcEdit repositoryItemCalcEdit;
        BOFRepositoryItemPopupContainerEdit repositoryItemPopupContainerEdit;
        DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit;
        DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit repositoryItemPictureEdit;
        DevExpress.XtraEditors.Repository.RepositoryItemColorEdit repositoryItemColorEdit;
        DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemPasswordEdit;

        /// <summary>
        /// Cell text comes from the business object's field ToString rather than the bound value.
        /// If the field is missing, the base text is used. Any exception, including a failed
        /// DataSource cast, shows an error dialog and also falls back to the base text.
        /// </summary>
        public override string GetRowCellDisplayText(int rowHandle, DevExpress.XtraGrid.Columns.GridColumn column)
        {
            try
            {
                int index = this.DataController.GetListSourceRowIndex(rowHandle);
                BusinessObjectDisplayList list = (BusinessObjectDisplayList)this.DataSource;
                BusinessObjectField field = list[index][column.FieldName];
                if (field != null)
                    return field.ToString();
                else
                    return base.GetRowCellDisplayText(rowHandle, column);

            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, TableMaster.DefaultService.NLSManager["nls_Error"]);
                return base.GetRowCellDisplayText(rowHandle, column);
            }
        }

        /// <summary>
        /// Group row text is built from the first child row of the group. The grouping column is
        /// chosen by the row's nesting level.
        /// </summary>
        public override string GetGroupRowDisplayText(int rowHandle, bool fullText)
        {
            try
            {
                // ChildControllerRow supplies a representative data row, whose field value is
                // shared by all rows in the group.
                GroupRowInfo gri = this.DataController.GroupInfo.GetGroupRowInfoByControllerRowHandle(rowHandle);
                int index = this.DataController.GetListSourceRowIndex(gri.ChildControllerRow);
                int level = this.GetRowLevel(rowHandle);
                // SortInfo lists grouped columns first, so the level indexes straight into it. For
                // example, a level-1 row with two grouped columns uses the second one. A level at
                // or beyond GroupCount yields no column and an empty caption.
                DevExpress.XtraGrid.Columns.GridColumn gridColumn = level < this.SortInfo.GroupCount ? this.SortInfo[level].Column : null;
                if (gridColumn == null)
                    return string.Empty;
                BusinessObjectDisplayList list = (BusinessObjectDisplayList)this.DataSource;
                BusinessObjectField field = list[index][gridColumn.FieldName];
                // Only linked fields with a resolved LinkObject get custom text: the linked
                // object's text plus the group summary, which is the Count summary added in
                // PopulateColumns. Other fields keep the base group caption.
                if (field.FieldMaster.LinkTable != null && field.LinkObject != null)
                    return field.ToString() + " " + GetGroupSummaryText(rowHandle);
                else
                    return base.GetGroupRowDisplayText(rowHandle, fullText);
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, TableMaster.DefaultService.NLSManager["nls_Error"]);
                return base.GetGroupRowDisplayText(rowHandle, fullText);
            }
        }

        /// <summary>
        /// Handles both custom sorting and grouping. The two rows are compared as whole business
        /// objects through BusinessObjectComparer, keyed by the column's FieldName. Setting Handled
        /// makes the grid use Result, where a negative value puts the first row first. A new
        /// comparer is built for every comparison.
        /// </summary>
        private void BOFGridView_CustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e)
        {
            BusinessObjectDisplayList list = (BusinessObjectDisplayList)this.DataSource;
            BusinessObject bo1 = list[e.ListSourceRowIndex1];
            BusinessObject bo2 = list[e.ListSourceRowIndex2];
            BusinessObjectComparer comparer = new BusinessObjectComparer();
            comparer.SortField = e.Column.FieldName;

            e.Result = comparer.Compare(bo1, bo2);
            e.Handled = true;
        }

        /// <summary>
        /// Builds columns only when the view has none and a data source is set, so an existing
        /// layout is never rebuilt. It runs in three passes: creating columns and bands, fixing
        /// widths, then adding the group count summary.
        /// </summary>
        public override void PopulateColumns()
        {
            if (this.Columns != null && this.DataSource != null && this.Columns.Count == 0)
            {
                BeginInit();
                try
                {
                    this.Columns.Clear();
                    this.Bands.Clear();
                    BusinessObjectDisplayList list = (BusinessObjectDisplayList)this.DataSource;
                    ArrayList arFields = list.TableMaster.GetFieldList();
                    ArrayList aggBands = new ArrayList();
                    string lastCategory = string.Empty;
                    // Whether bands follow categories is read from the first field's owner. An
                    // empty field list throws here, the outer catch shows the error, and the view
                    // is left without columns.
                    bool hasCategory = ((FieldMaster)(arFields[0])).Owner.HasCategories();
                    DevExpress.XtraGrid.Views.BandedGrid.GridBand agg = null;
                    for (int i = 0; i < arFields.Count; i++)
                    {
                        try
                        {
                            FieldMaster field = (FieldMaster)arFields[i];
                            // A new band starts at the first field and, when categories are used,
                            // at each category change. For example, categories A, A, B give band A
                            // with two columns and band B with one. Without categories there is a
                            // single band captioned with the owner's DisplayName.
                            if ((hasCategory && field.Category != lastCategory) || i == 0)
                            {
                                // The previous band is kept only if it received at least one
                                // column, so categories made up only of skipped fields produce no
                                // band.
                                if (agg != null && agg.Columns.Count > 0)
                                    aggBands.Add(agg);
                                agg = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
                                agg.Caption = (hasCategory) ? field.Category : field.Owner.DisplayName;
                                agg.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                            }

                            if (!field.Hidden)
                            {
                                // In an editable view, NotEditable fields get no column. In a
                                // read-only view they are shown.
                                if (!OptionsBehavior.Editable || field.EditStyle != FieldEditStyle.NotEditable)
                                {

                                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colNew = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
                                    // Calculated or other non-Normal field types are read-only, as
                                    // are NotEditable fields shown in a read-only view.
                                    colNew.OptionsColumn.ReadOnly = field.FieldType != FieldType.Normal || field.EditStyle == FieldEditStyle.NotEditable;
                                    colNew.Caption = field.DisplayName;
                                    colNew.FieldName = field.FieldName;
                                    colNew.Name = field.FieldName;
                                    if (field.Format != string.Empty && field.Format != null)
                                    {
                                        colNew.DisplayFormat.FormatString = field.Format;
                                        colNew.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
                                    }
                                    // Custom sort mode routes sorting of this column through
                                    // BOFGridView_CustomColumnSort.
                                    colNew.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
                                    // Linked columns use custom filtering, which CreateFilterPopup
                                    // answers with BOFColumnFilterPopup.
                                    if (field.LinkTable != null)
                                    {
                                        colNew.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                                        colNew.AppearanceCell.Options.UseTextOptions = true;
                                        colNew.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.Custom;
                                    }
                                    else
                                        colNew.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.Default;
                                    // Only Memo and BLOB text wraps; with RowAutoHeight, those
                                    // rows grow taller.
                                    colNew.AppearanceCell.TextOptions.WordWrap = (field.DataType == FieldDataType.Memo || field.DataType == FieldDataType.BLOB) ? DevExpress.Utils.WordWrap.Wrap : DevExpress.Utils.WordWrap.NoWrap;
                                    colNew.FilterMode = (field.LinkTable != null) ? DevExpress.XtraGrid.ColumnFilterMode.Custom : DevExpress.XtraGrid.ColumnFilterMode.Default;

                                    this.Columns.Add(colNew);

                                    // A field counts as list-backed if it has a list name, a link
                                    // table, or a script containing " GETSTANDARDVALUES" after
                                    // uppercasing. For example, "x = GetStandardValues()" matches,
                                    // but a script starting with "GetStandardValues" has no
                                    // leading space and does not.
                                    if (field.ListName != string.Empty || field.LinkTable != null || (field.Script != null && field.Script.Trim() != "" && field.Script.Trim().ToUpper().IndexOf(" GETSTANDARDVALUES") >= 0))
                                    {
                                        // List-backed fields that use a list dialog get the button
                                        // editor; the rest get the popup container editor.
                                        if (field.UsesListDialog)
                                            colNew.ColumnEdit = repositoryItemButtonEdit;
                                        else
                                            colNew.ColumnEdit = repositoryItemPopupContainerEdit;
                                    }
                                    else
                                        switch (field.DataType)
                                        {
                                            // Other fields get an editor chosen by data type.
                                            // Types not listed keep no ColumnEdit, so the grid
                                            // picks its editor.
                                            case FieldDataType.DateTime:
                                                colNew.ColumnEdit = repositoryItemDateEdit;
                                                break;
                                            case FieldDataType.Integer:
                                                // Integer fields marked as color pickers get the
                                                // color editor; all other integers get the spin
                                                // editor.
                                                if(field.FieldEditControlType== FieldEditControlType.ColorPicker)
                                                    colNew.ColumnEdit = repositoryItemColorEdit;
                                                else
                                                    colNew.ColumnEdit = repositoryItemSpinEdit;
                                                break;
                                            case FieldDataType.Number:
                                            case FieldDataType.Currency:
                                            case FieldDataType.Sequence:
                                                colNew.ColumnEdit = repositoryItemCalcEdit;
                                                break;
                                            // Text and Hyperlink fields get the password editor
                                            // only when marked Password; otherwise ColumnEdit
                                            // stays unset.
                                            case FieldDataType.Text:
                                            case FieldDataType.Hyperlink:
                                                if (field.FieldEditControlType == FieldEditControlType.Password)
                                                    colNew.ColumnEdit = repositoryItemPasswordEdit;
                                                break;
 

                                            case FieldDataType.Memo:
                                            case FieldDataType.BLOB:
                                                colNew.ColumnEdit = repositoryItemMemoEdit;
                                                break;
                                            case FieldDataType.Picture:
                                                // Picture fields get the picture editor only for the
                                                // four listed control types; any other control type
                                                // leaves ColumnEdit unset.
                                                switch (field.FieldEditControlType)
                                                {
                                                    case FieldEditControlType.FastForward:
                                                    case FieldEditControlType.NextFile:
                                                    case FieldEditControlType.PrevFile:
                                                    case FieldEditControlType.SelectPicture:
                                                        colNew.ColumnEdit = repositoryItemPictureEdit;
                                                        break;
                                                }
                                                break;
                                        }

                                    // The current band always exists here, because the first field
                                    // (i == 0) creates one.
                                    agg.Columns.Add(colNew);
                                    colNew.Visible = true;
                                }
                            }
                            // The visible list is refreshed after every field so the first
                            // focusable column can be focused as soon as one exists.
                            RefreshVisibleColumnsList();
                            if (this.FocusedColumn == null && this.VisibleColumns.Count > 0)
                                this.FocusedColumn = GetNearestCanFocusedColumn(this.GetVisibleColumn(0), 0);

                            // The category is tracked for hidden and skipped fields too, so they
                            // can still trigger a band change.
                            lastCategory = field.Category;
                        }
                        catch (Exception ex)
                        {
                            // A failure on one field is reported, and the loop moves on to the
                            // next field.
                            ExceptionForm.ShowException(ex, TableMaster.DefaultService.NLSManager["nls_Error"]);
                        }
                    }
                    // Flushes the last band, which the loop only adds when the category changes.
                    if (agg != null && agg.Columns.Count > 0)
                        aggBands.Add(agg);
                    Bands.AddRange((DevExpress.XtraGrid.Views.BandedGrid.GridBand[])aggBands.ToArray(typeof(DevExpress.XtraGrid.Views.BandedGrid.GridBand)));
                    RefreshVisibleColumnsList();
                    // Best-fit widths are computed first, and the loop below overrides them where
                    // the field defines a width.
                    BestFitColumns();

                    for (int i = 0; i < arFields.Count; i++)
                    {
                        FieldMaster field = (FieldMaster)arFields[i];
                        // Width rules: Memo and BLOB use ColumnWidth, or 400 when it is negative.
                        // Linked fields get 150 only when ColumnWidth is negative, so a linked
                        // width of 200 keeps the best-fit width. Other fields take any ColumnWidth
                        // of 0 or more.
                        if (!field.Hidden && field.EditStyle != FieldEditStyle.NotVisible)
                        {
                            DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn col = this.Columns[field.FieldName];
                            // Fields that got no column in the first pass, such as NotEditable
                            // fields in an editable view, are skipped.
                            if (col == null)
                                continue;
                            if (field.DataType == FieldDataType.Memo || field.DataType == FieldDataType.BLOB)
                                col.Width = (field.ColumnWidth < 0) ? 400 : field.ColumnWidth;
                            else if (field.LinkTable != null)
                            {
                                if (field.ColumnWidth < 0)
                                    col.Width = 150;
                            }
                            else if (field.ColumnWidth > -1)
                                col.Width = field.ColumnWidth;
                        }
                    }
                    // The populate notification is raised only after columns, bands and widths are
                    // final.
                    this.OnPopulateColumns();

                    if (this.Columns.Count > 0)
                    {
                        // The Count group summary on the first column is the text
                        // GetGroupRowDisplayText appends after linked group captions.
                        this.GroupSummary.Add(DevExpress.Data.SummaryItemType.Count, this.Columns[0].FieldName, null);
                        this.Columns[0].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Count;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionForm.ShowException(ex, TableMaster.DefaultService.NLSManager["nls_Error"]);
                }
                finally
                {
                    // EndInit runs in finally so the view leaves init mode even when building
                    // fails.
                    EndInit();
                }
            }
        }

        /// <summary>
        /// Linked fields get the custom filter popup, matching the Custom FilterMode set in
        /// PopulateColumns. Without a data source, or for unlinked fields, the base popup is used.
        /// </summary>
        protected override DevExpress.XtraGrid.Views.Base.ColumnFilterPopup CreateFilterPopup(
            DevExpress.XtraGrid.Columns.GridColumn column, Control ownerControl, object creator)
        {
            BusinessObjectDisplayList list = (BusinessObjectDisplayList)this.DataSource;
            if (list != null && list.TableMaster.Fields[column.FieldName].LinkTable != null)
                return new BOFColumnFilterPopup(this, column, ownerControl, creator);
            else
                return base.CreateFilterPopup(column, ownerControl, creator);
        }

        /// <summary>
        /// Overrides the shown text with the field's ToString. The index is range-checked first, so
        /// rows with no list index (-1) or past the list's end keep the grid's text.
        /// </summary>
        private void BOFGridView_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            try
            {
                int index = this.DataController.GetListSourceRowIndex(e.RowHandle);
                if (index > -1 && index < ((BusinessObjectDisplayList)this.DataSource).Count)
                {
                    BusinessObjectField field = ((BusinessObjectDisplayList)this.DataSource)[index][e.Column.FieldName];
                    if (field != null)
                        e.DisplayText = field.ToString();
                }
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, TableMaster.DefaultService.NLSManager["nls_Error"]);
            }
        }

        /// <summary>
        /// Checks an edit by writing the editor value into the field and calling its Validate.
        /// Validate returns an exception or null, and a thrown exception counts the same. On
        /// failure the editor shows the message, and both Value and LinkObject are restored so the
        /// field is back to its pre-edit state.
        /// </summary>
        private void BOFGridView_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            int index = this.DataController.GetListSourceRowIndex(this.FocusedRowHandle);
            // A row with no list index is accepted without any check.
            if (index != -1)
            {
                BusinessObjectField field = ((BusinessObjectDisplayList)this.DataSource)[index][FocusedColumn.FieldName];

                object oldValue = field.Value;
                BusinessObject oldLinkObject = field.LinkObject;

                // The new value is assigned before Validate, so validation sees the field as it
                // would be after the edit.
                field.Value = e.Value;
                System.Exception exValid = null;
                try
                {
                    exValid = field.Validate();
                }
                catch (System.Exception ex)
                {
                    exValid = ex;
                }
                if (exValid != null)
                {
                    e.ErrorText = exValid.Message;
                    e.Valid = false;
                    field.Value = oldValue;
                    field.LinkObject = oldLinkObject;
                }
                else
                    e.Valid = true;
            }
            else
                e.Valid = true;
        }

        /// <summary>
        /// Validates every column's field in the row without stopping at the first error, so every
        /// failing column gets its own error mark. The row is invalid if any field fails.
        /// </summary>
        private void BOFGridView_ValidateRow(object sender, DevExpress.XtraGrid.Views.Base.ValidateRowEventArgs e)
        {
            e.Valid = true;
            int index = this.DataController.GetListSourceRowIndex(e.RowHandle);
            if (index != -1)
            {
                BusinessObject bo = ((BusinessObjectDisplayList)this.DataSource)[index];
                foreach (DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn col in this.Columns)
                {
                    BusinessObjectField field = bo[col.FieldName];
                    System.Exception exValid = null;
                    try
                    {
                        exValid = field.Validate();
                    }
                    catch (System.Exception ex)
                    {
                        exValid = ex;
                    }
                    if (exValid != null)
                    {
                        this.SetColumnError(col, exValid.Message);
                        e.Valid = false;
                    }
                }
            }
        }

        /// <summary>
        /// Styles each cell from its field's FormatStyle. Cells whose field has no FormatStyle keep
        /// the grid's appearance.
        /// </summary>
        private void BOFGridView_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            try
            {
                System.Drawing.FontStyle style;
                int index = this.DataController.GetListSourceRowIndex(e.RowHandle);
                if (index > -1)
                {
                    BusinessObject bo = ((BusinessObjectDisplayList)this.DataSource)[index];
                    BusinessObjectField field = bo[e.Column.FieldName];
                    FormatStyle formatStyle = field.FormatStyle;
                    if (formatStyle != null)
                    {
                        // FontStyle.Regular is zero, so the flags simply add up; Bold plus Italic
                        // gives Bold|Italic.
                        style = System.Drawing.FontStyle.Regular;
                        if (formatStyle.Bold)
                            style |= System.Drawing.FontStyle.Bold;
                        if (formatStyle.Italic)
                            style |= System.Drawing.FontStyle.Italic;
                        if (formatStyle.Strikeout)
                            style |= System.Drawing.FontStyle.Strikeout;
                        if (formatStyle.Underline)
                            style |= System.Drawing.FontStyle.Underline;

                        // The stored integers are read as 32-bit ARGB values, so the top byte sets
                        // the alpha.
                        e.Appearance.BackColor = System.Drawing.Color.FromArgb(formatStyle.BackColor);
                        e.Appearance.ForeColor = System.Drawing.Color.FromArgb(formatStyle.ForeColor);
                        e.Appearance.Options.UseForeColor = true;
                        e.Appearance.Options.UseBackColor = true;

                        // The font family name and size come from the format style, with the size
                        // converted to float for the Font constructor.
                        e.Appearance.Font = new System.Drawing.Font(formatStyle.Font, Convert.ToSingle(formatStyle.FontSize), style);
                        e.Appearance.Options.UseFont = true;

                        DevExpress.Utils.HorzAlignment hAlignment;
                        // Center maps to Center and Left to Near; any other value, including
                        // Right, maps to Far.
                        if (formatStyle.HAlignment == FormatStyleHAlignment.Center)
                            hAlignment = DevExpress.Utils.HorzAlignment.Center;
                        else if (formatStyle.HAlignment == FormatStyleHAlignment.Left)
                            hAlignment = DevExpress.Utils.HorzAlignment.Near;
                        else
                            hAlignment = DevExpress.Utils.HorzAlignment.Far;

                        DevExpress.Utils.VertAlignment vAlignment;
                        // Middle maps to Center and Top to Top; any other value maps to Bottom.
                        if (formatStyle.VAlignment == FormatStyleVAlignment.Middle)
                            vAlignment = DevExpress.Utils.VertAlignment.Center;
                        else if (formatStyle.VAlignment == FormatStyleVAlignment.Top)
                            vAlignment = DevExpress.Utils.VertAlignment.Top;
                        else
                            vAlignment = DevExpress.Utils.VertAlignment.Bottom;

                        e.Appearance.TextOptions.HAlignment = hAlignment;
                        e.Appearance.TextOptions.VAlignment = vAlignment;
                        e.Appearance.Options.UseTextOptions = true;

                    }
                }

            }
            catch (Exception ex)
            {
                // A styling error is reported, and the cell keeps whatever appearance was already
                // set.
                ExceptionForm.ShowException(ex, TableMaster.DefaultService.NLSManager["nls_Error"]);
            }
        }
    }
}
