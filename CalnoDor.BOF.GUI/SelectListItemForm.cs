/*
 * Shows a modal pick list built from a DataTable, a TableMaster or a BusinessObjectList and
 * returns the chosen key or keys. Execute records the source, and CreateGrid then builds a grid,
 * or a tree of business objects when the table master refers to itself. Execute then preselects
 * the old value or values and shows the dialog. Typing in the search box moves the current row or
 * node to the first match, and key preview sends navigation and character keys to the list or the
 * search box. On OK, Execute fills Value and DisplayValue and stores the window bounds per table
 * in the current user's registry, which LoadPreferences restores on the next load.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using System.Data;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors;
using Microsoft.Win32;
using CalnoDor.BOF;
using System.Runtime.InteropServices;

namespace CalnoDor.BOF.GUI
{
  public class SelectListItemForm : Form
  {
    // Simulates a key press: sends the key again to the control that has the focus now
    static void SendKey(KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
        case Keys.Down: SendKeys.Send("{DOWN}"); break;
        case Keys.Up: SendKeys.Send("{UP}"); break;
        case Keys.PageDown: SendKeys.Send("{PGDN}"); break;
        case Keys.PageUp: SendKeys.Send("{PGUP}"); break;
        // Any other key is sent as the character of its key value, lower-cased unless Shift is
        // held. For the A key (value 65) that gives "A" with Shift and "a" without. Digit keys
        // give their digit either way, never the shifted symbol.
        default: SendKeys.Send(e.Shift ? ((char)e.KeyValue).ToString() : ((char)e.KeyValue).ToString().ToLower()); break;
      }
    }
    
    #region Fields and Properties
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button OKBtn;
    private DevExpress.XtraGrid.GridControl grid;
    /// <summary>
    /// Result after OK: null for the null button or no selection, an object array of keys in
    /// multi-select, a key column value in DataTable mode, the business object itself in list mode,
    /// or the tree's selected object.
    /// </summary>
    public object Value=null;
    /// <summary>
    /// Text for the result: the display column or the object's ToString in single-select mode, or
    /// the quoted keys joined by commas in multi-select mode.
    /// </summary>
    public string DisplayValue = "";
    /// <summary>
    /// Set only by a single-select pick in DataTable mode; stays null otherwise.
    /// </summary>
    public DataRow SelectedRow=null;
    private DataTable _DataTable;
    private TableMaster _TableMaster = null;
    private BusinessObjectList bol;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Column positions into the DataTable. Execute recomputes them before the search box or the
    /// result code reads them.
    /// </summary>
    private int KeyFieldIndex = 0;
    private int DisplayFieldIndex =1;
    /// <summary>
    /// Set by the null button so that the OK result returns null and ignores the list's selection.
    /// </summary>
    private bool _NullSelected = false;
    private string _InitialText;
    private bool _MultiSelect = false;
    private System.Windows.Forms.Button ReturnNullButton;
    private BusinessObjectTreeView treeView;
    private System.Windows.Forms.TextBox SearchTextBox;
    private System.Windows.Forms.Label label1;
    /// <summary>
    /// Chosen by CreateGrid. Every later branch in Execute and in the search handler switches on
    /// it.
    /// </summary>
    private ListDisplayMode _ListDisplayMode;

    private DataTable DataTable
    {
      get { return _DataTable; }
      set { _DataTable = value; }
    }
    private BusinessObjectList ObjectList
    {
      get { return bol; }
      set { bol=value; }
    }
    private TableMaster TableMaster
    {
      get { return _TableMaster; }
      set { _TableMaster = value; }
    }
    public bool MultiSelect
    {
      get { return _MultiSelect; }
      set { _MultiSelect=value; }
    }
    #endregion

    #region Constructors & Destructor
		public SelectListItemForm()
		{
			InitializeComponent();
		}

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
        
      base.Dispose(disposing);
    }
    #endregion

    #region Methods
		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectListItemForm));
      this.OKBtn = new System.Windows.Forms.Button();
      this.CancelBtn = new System.Windows.Forms.Button();
      this.SearchTextBox = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.ReturnNullButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // OKBtn
      // 
      this.OKBtn.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.OKBtn.Location = new System.Drawing.Point(216, 344);
      this.OKBtn.Name = "OKBtn";
      this.OKBtn.TabIndex = 0;
      this.OKBtn.Text = "Ok";
      this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
      // 
      // CancelBtn
      // 
      this.CancelBtn.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.CancelBtn.Location = new System.Drawing.Point(312, 344);
      this.CancelBtn.Name = "CancelBtn";
      this.CancelBtn.TabIndex = 1;
      this.CancelBtn.Text = "Cancel";
      // 
      // SearchTextBox
      // 
      this.SearchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.SearchTextBox.Location = new System.Drawing.Point(72, 312);
      this.SearchTextBox.Name = "SearchTextBox";
      this.SearchTextBox.Size = new System.Drawing.Size(312, 20);
      this.SearchTextBox.TabIndex = 2;
      this.SearchTextBox.Text = "";
      this.SearchTextBox.TextChanged += new System.EventHandler(this.SearchTextBox_TextChanged);
      // 
      // label1
      // 
      this.label1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
      this.label1.Location = new System.Drawing.Point(8, 312);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(64, 23);
      this.label1.TabIndex = 3;
      this.label1.Text = "Search for:";
      // 
      // ReturnNullButton
      // 
      this.ReturnNullButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.ReturnNullButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.ReturnNullButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.ReturnNullButton.Location = new System.Drawing.Point(8, 344);
      this.ReturnNullButton.Name = "ReturnNullButton";
      this.ReturnNullButton.Size = new System.Drawing.Size(128, 23);
      this.ReturnNullButton.TabIndex = 3;
      this.ReturnNullButton.Text = "Null value";
      this.ReturnNullButton.Click += new System.EventHandler(this.ReturnNullButton_Click);
      // 
      // SelectListItemForm
      // 
      this.AcceptButton = this.OKBtn;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.AutoScroll = true;
      this.CancelButton = this.CancelBtn;
      this.ClientSize = new System.Drawing.Size(400, 381);
      this.Controls.Add(this.ReturnNullButton);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.SearchTextBox);
      this.Controls.Add(this.OKBtn);
      this.Controls.Add(this.CancelBtn);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.MinimizeBox = false;
      this.Name = "SelectListItemForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "SelectListItemForm";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SelectListItemForm_KeyDown);
      this.Load += new System.EventHandler(this.SelectListItemForm_Load);
      this.Activated += new System.EventHandler(this.SelectListItemForm_Activated);
      this.ResumeLayout(false);

    }
    #endregion
    /// <summary>
    /// Creates the display grid or tree  that contains the list of objects
    /// </summary>
    private bool CreateGrid()
    {
      // A DataTable source takes the plain grid path further down. Otherwise the table master
      // comes from the TableMaster argument or from the list's own master.
      if (DataTable == null)
      {
        TableMaster objectTableMaster = TableMaster == null ? bol.TableMaster : TableMaster;
        // When the table master has no self reference, the candidates are shown as a flat grid.
        // When it has one, they are shown as a parent/child tree.
        if (objectTableMaster.GetSelfReference() == null) // No self-join present, so grid display
        {
          _ListDisplayMode = ListDisplayMode.BusinessObjectList;
          grid = new GridControl();
          BOFGridView gridView = new BOFGridView(grid);
          gridView.OptionsBehavior.Editable = false;
          gridView.OptionsSelection.MultiSelect = MultiSelect;
          grid.MainView = gridView;
          grid.Top = 0;
          grid.Left = 0;
          grid.Width = ClientSize.Width;
          // The grid fills the width and stops above the search box and buttons. With the
          // designer's 381-pixel client height, a 23-pixel button and a 20-pixel box, it is
          // 381-23-20-50 = 288 pixels high.
          grid.Height = ClientSize.Height - OKBtn.Height - SearchTextBox.Height - 50;
          grid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)); grid.DoubleClick+=new EventHandler(grid_DoubleClick);
          grid.Parent = this;

          // The following actions could raise the BeforeDisplayConfigureDialog event when the TableMaster has a DisplayQueryTagName attached
          if (TableMaster != null)
          {
            // With a display query, the user fills in the query's business object first, and only
            // matching rows are loaded. Without one, the whole object list is loaded from the
            // business layer.
            if (TableMaster.DisplayQueryTagName.Length>0) // Display query exists
            {
              BusinessObject bo = new BusinessObject(TableMaster.Service.QueryTags[TableMaster.DisplayQueryTagName]);
              object returnObj = bo.RunEventScript("BeforeDisplayConfigureDialog");
              bool dialogResult;
              // A null or non-bool script result counts as true. False cancels, as the query
              // dialog's Cancel does.
              if (returnObj != null && returnObj is bool)
                dialogResult = (bool)returnObj;
              else
                dialogResult = true;
              // Returning false makes Execute return false without showing the dialog, just as
              // cancelling the query dialog does.
              if (!dialogResult) return false;
              if (BOEditDialog.Execute(bo))
              {
                string whereConditions;
                object[] parameters;
                TableMaster.GenerateQueryTagWhereCondition(bo, out whereConditions, out parameters);
                bol = TableMaster.Service.BLLayers[TableMaster.TableName].GetObjectList(TableMaster, whereConditions, parameters);
              }
              else
                return false;
            }
            else
              bol = TableMaster.Service.BLLayers[TableMaster.TableName].GetObjectList(TableMaster);
          }
          else
            TableMaster = bol.TableMaster;
          // When a list was passed in, TableMaster is taken from it here, so the key and display
          // field lookups in Execute and in the search handler still have a master.
          if (bol != null)
            grid.DataSource = bol.GetList();
        }
        else // Self-join present, so tree display
        {
          _ListDisplayMode = ListDisplayMode.BOLTreeView;
          treeView = new BusinessObjectTreeView();
          treeView.Top = 0;
          treeView.Left = 0;
          treeView.Width = ClientSize.Width;
          treeView.Height = ClientSize.Height - OKBtn.Height - SearchTextBox.Height - 50;
          treeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)); 
          treeView.BorderStyle = BorderStyle.FixedSingle;
          treeView.DoubleClick+=new EventHandler(treeView_DoubleClick);
          treeView.Parent = this;
          treeView.TableMaster=objectTableMaster;
          treeView.HideSelection = false;
          treeView.Sorted = true;
          // The tree is filled from the table master. Check boxes appear only in multi-select
          // mode, and then the checked nodes become the result.
          treeView.BuildTreeView();
          treeView.CheckBoxes = MultiSelect;
          // A single root is expanded at once. The first root is selected so that the tree search
          // has a starting node.
          if (treeView.Nodes.Count == 1) treeView.Nodes[0].Expand();
          if (treeView.Nodes.Count > 0 && treeView.Nodes[0] != null) treeView.SelectedNode = treeView.Nodes[0];
        }
      }
      else
      {
        // A DataTable is shown as it is, in a read-only grid with one column per table column.
        _ListDisplayMode = ListDisplayMode.DataTable;
        grid = new GridControl();
        grid.Top = 0;
        grid.Left = 0;
        grid.Width = ClientSize.Width;
        grid.Height = ClientSize.Height - OKBtn.Height - SearchTextBox.Height - 50;
        grid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)); grid.DoubleClick+=new EventHandler(grid_DoubleClick);
        DevExpress.XtraGrid.Views.Grid.GridView gridView = new DevExpress.XtraGrid.Views.Grid.GridView(grid);
        gridView.OptionsBehavior.Editable = false;
        gridView.OptionsSelection.MultiSelect = MultiSelect;
        grid.MainView = gridView;
        grid.Parent = this;
        grid.DataSource = DataTable;
        (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).OptionsBehavior.Editable = false;
      }
      return true;
    }
    /// <summary>
    /// Show the dialog with the list of candidates
    /// </summary>
    /// <param name="standardValues">Either a DataTable, a TableMaster or a BusinessObjectList, from which collects the candidate list</param>
    /// <param name="OldValue">The key value of a selected item</param>
    /// <param name="Caption">The dialog caption</param>
    /// <param name="InitialText">The initial filter that will apply when typing in the edit box below the grid</param>
    public bool Execute(object standardValues, object OldValue, string Caption, string InitialText)
    {
      // Only these three source types are accepted. Any other object makes Execute return false
      // before the form is built.
      Text = Caption;
      _InitialText = InitialText;
      if (standardValues is DataTable) DataTable = (DataTable)standardValues;
      else if (standardValues is TableMaster)
      {
        TableMaster = (TableMaster)standardValues;
        Text = TableMaster.DisplayName + ": " + Text;
      }
      else if (standardValues is BusinessObjectList)
      {
        ObjectList = (BusinessObjectList)standardValues;
        Text = ObjectList.TableMaster.DisplayName + ": " + Text;
      }
      else return false;
      // A false result from CreateGrid comes from a cancelled query dialog or a false
      // BeforeDisplayConfigureDialog result. The dialog is then never shown.
      if (!CreateGrid()) return false;
      if (MultiSelect) // Multi select display, OldValue is an array of key values
      {
        if (_ListDisplayMode == ListDisplayMode.DataTable)
        {
          // Without a table master, the key is column 0 and the display is column 1, or column 0
          // when the table has only one column. With a master, both are found by column name.
          KeyFieldIndex = TableMaster == null ? 0 : DataTable.Columns.IndexOf(TableMaster.KeyFields);
          DisplayFieldIndex = TableMaster == null ? (DataTable.Columns.Count > 1 ? 1 : 0) : DataTable.Columns.IndexOf(TableMaster.DisplayField);
        }
        if (OldValue != null)
        {
          // In multi-select mode the caller must pass the old keys as an object array. A single
          // value would fail this cast.
          object[] oldValues = (object[])OldValue;
          if (_ListDisplayMode == ListDisplayMode.DataTable)
          {
            bool firstItem = true; 
            (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).ClearSelection();
            for (int i = 0; i < oldValues.Length; i++)
            {
              int index = 0;
              foreach (DataRowView dr in _DataTable.DefaultView)
              {
                // Scans the default view for the first row whose key column equals the old key.
                // Equals compares by value type, so an Int32 key does not match an Int64 value.
                if (dr[KeyFieldIndex].Equals(oldValues[i])) break;
                index++;
              }
              // The scan leaves index equal to the row count when nothing matched. For example,
              // with 3 rows and no match the index is 3, and that key is skipped.
              if (index != _DataTable.Rows.Count)
              {
                // Only the first match becomes the current row and is scrolled into view. The
                // other matches are just added to the selection.
                if (firstItem)
                {
                  grid.BindingContext[_DataTable].Position = index;
                  (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).MakeRowVisible((grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).GetRowHandle(index), true);
                  firstItem = false;
                }
                (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).SelectRow((grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).GetRowHandle(index));
              }
            }
          }
          else if (_ListDisplayMode == ListDisplayMode.BusinessObjectList)
          {
            bool firstItem = true;
            (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).ClearSelection();
            for (int i = 0; i < oldValues.Length; i++)
            {
              // Keys are looked up by the first key field only.
              int index = (grid.DataSource as BusinessObjectDisplayList).Find(TableMaster.ParseKeyFields()[0], oldValues[i],false);
              if (firstItem)
              {
                grid.BindingContext[grid.DataSource].Position = index;
                (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).MakeRowVisible((grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).GetRowHandle(index), true);
                firstItem = false;
              }
              (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).SelectRow((grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).GetRowHandle(index));
            }
          }
          else if (_ListDisplayMode == ListDisplayMode.BOLTreeView) // Already done when creating the treeview
          {
          }

        }
      }
      else // Single-select display
      {
        if (_ListDisplayMode == ListDisplayMode.DataTable)
        {
          KeyFieldIndex = TableMaster == null ? 0 : DataTable.Columns.IndexOf(TableMaster.KeyFields);
          DisplayFieldIndex = TableMaster == null ? (DataTable.Columns.Count > 1 ? 1 : 0) : DataTable.Columns.IndexOf(TableMaster.DisplayField);
          int index = 0;
          foreach (DataRowView dr in _DataTable.DefaultView)
          {
            if (dr[KeyFieldIndex].Equals(OldValue)) break;
            index++;
          }
          if (index != _DataTable.Rows.Count)
          {
            grid.BindingContext[_DataTable].Position = index;
            (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).MakeRowVisible((grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).GetRowHandle(index), true);
          }
        }
        else if (_ListDisplayMode == ListDisplayMode.BusinessObjectList)
        {
          // The current row becomes the row whose first key field matches OldValue. In tree mode
          // no preselection is done here.
          grid.BindingContext[grid.DataSource].Position = (grid.DataSource as BusinessObjectDisplayList).Find(TableMaster.ParseKeyFields()[0], OldValue, false);
          (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).MakeRowVisible((grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).GetRowHandle(grid.BindingContext[grid.DataSource].Position), true);
        }
      }
      // The search box takes the focus, so typing filters at once. Arrow and page keys are passed
      // to the list by the KeyDown handler.
      this.ActiveControl = SearchTextBox;
      // Localize
      this.ReturnNullButton.Text = TableMaster.DefaultService.NLSManager["SelectListItemForm.ReturnNullButton.Text"];
 
      // Cancel, Escape and closing the window all return false and leave Value and DisplayValue
      // unchanged. The bounds are not saved either.
      if (this.ShowDialog() == DialogResult.OK)
      {
        // The null button's flag wins over any selection in the list.
        if (_NullSelected) // Null value selected
        {
          Value = null;
        }
        else
        {

          if (MultiSelect)
          {
            Object[] returnValue = null;
            if (_ListDisplayMode == ListDisplayMode.BusinessObjectList)
            {
              if ((grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).SelectedRowsCount > 0)
              {
                returnValue = new Object[(grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).SelectedRowsCount];
                int[] selectedRows = (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).GetSelectedRows();
                for (int i = 0; i < selectedRows.Length; i++)
                {
                  BusinessObject bo = (BusinessObject)(grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).GetRow(selectedRows[i]);
                  // Each selected business object yields the value of its first key field, in the
                  // order GetSelectedRows returns them.
                  returnValue[i] = bo[bo.TableMaster.ParseKeyFields()[0]].Value;
                }
                Value = returnValue;
              }
              else
                Value = null;
            }
            else if (_ListDisplayMode == ListDisplayMode.BOLTreeView)
            {
              returnValue = GetTreeViewSelectedValues();
              Value = returnValue;
            }
            else
            {
              if ((grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).SelectedRowsCount > 0)
              {
                returnValue = new Object[(grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).SelectedRowsCount];
                int[] selectedRows = (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).GetSelectedRows();
                for (int i = 0; i < selectedRows.Length; i++)
                {
                  DataRow dr = (grid.MainView as DevExpress.XtraGrid.Views.Grid.GridView).GetDataRow(selectedRows[i]);
                  returnValue[i] = dr[KeyFieldIndex];
                }
                Value = returnValue;
              }
              else
                Value = null;
            }
            // Build DisplayValue
            if (returnValue != null)
            {
              // Quotes and joins the keys. For keys 5 and 7 this gives "'5','7',", and the
              // Substring then drops the trailing comma to give "'5','7'".
              DisplayValue = string.Empty;
              for (int i = 0; i < returnValue.Length; i++)
              {
                DisplayValue += "'" + returnValue[i].ToString() + "',";
              }
              DisplayValue = DisplayValue.Substring(0, DisplayValue.Length - 1);
            }
          }
          else // Not MultiSelect
          {
            if (_ListDisplayMode == ListDisplayMode.DataTable)
            {
              int cur = grid.BindingContext[grid.DataSource].Position;
              // Position is -1 when the grid has no current row. Value, DisplayValue and
              // SelectedRow are then all null.
              Value = cur == -1 ? null : ((DataTable)grid.DataSource).DefaultView[cur].Row[KeyFieldIndex];
              DisplayValue = cur == -1 ? null : Convert.ToString(((DataTable)grid.DataSource).DefaultView[cur].Row[DisplayFieldIndex]);
              SelectedRow = cur == -1 ? null : ((DataTable)grid.DataSource).DefaultView[cur].Row;
            }
            else if (_ListDisplayMode == ListDisplayMode.BusinessObjectList)
            {
              int cur = grid.BindingContext[grid.DataSource].Position;
              // Here Value is the business object at the current position, not a key value.
              Value = cur == -1 ? null : (grid.DataSource as BusinessObjectDisplayList)[cur];
              DisplayValue = cur == -1 ? "" : (grid.DataSource as BusinessObjectDisplayList)[cur].ToString();
            }
            else if (_ListDisplayMode == ListDisplayMode.BOLTreeView)
            {
              // In single-select tree mode the highlighted node's object is the result, and check
              // boxes are not used.
              Value = treeView.SelectedObject;
              DisplayValue = treeView.SelectedObject == null ? "" : treeView.SelectedObject.ToString();
            }
            else
            {
              int cur = grid.BindingContext[grid.DataSource].Position;
              Value = cur == -1 ? null : ((DataTable)grid.DataSource).DefaultView[cur].Row[KeyFieldIndex];
              DisplayValue = cur == -1 ? null : Convert.ToString(((DataTable)grid.DataSource).DefaultView[cur].Row[DisplayFieldIndex]);
              SelectedRow = cur == -1 ? null : ((DataTable)grid.DataSource).DefaultView[cur].Row;
            }
            // A null pick always yields an empty DisplayValue, never null.
            if (Value == null) DisplayValue = string.Empty;
          }
        }
        // The bounds are saved only after an OK, including a null pick.
        SavePreferences();
        return true;
      }
      return false;
    }
    /// <summary>
    /// Recursive function to get the checked values in the tree view
    /// </summary>
    private object[] GetTreeViewSelectedValues()
    {
      // Walks every root and its subtree, so checked nodes at any depth are collected in
      // depth-first order.
      ArrayList values = new ArrayList();
      for (int i=0; i<treeView.Nodes.Count;i++)
        GetTreeViewSelectedValues(values, (BOTreeNode)treeView.Nodes[i]);
      // With nothing checked the result is null, not an empty array, so Value becomes null.
      if (values.Count ==0) return null;
      return values.ToArray();
    }
    /// <summary>
    /// Recursive function to get the checked values in node and its children
    /// </summary>
    /// <param name="values">List of values that have been collected by this function</param>
    /// <param name="currentNode">The node to analyze</param>
    private void GetTreeViewSelectedValues(ArrayList values, BOTreeNode currentNode)
    {
      // A checked node adds its own key before its children are visited. Unchecked parents are
      // still searched.
      if (currentNode.Checked)
        values.Add(currentNode.BusinessObject[currentNode.BusinessObject.TableMaster.ParseKeyFields()[0]].Value);
      for (int i=0; i<currentNode.Nodes.Count;i++)
        GetTreeViewSelectedValues(values, (BOTreeNode)currentNode.Nodes[i]);
    }

    private void LoadPreferences()
    {
      try
      { 
        // A missing key along the registry path makes OpenSubKey return null. The next call then
        // throws, and the empty catch keeps the designer's bounds.
        RegistryKey rKey = Registry.CurrentUser.OpenSubKey(@"Software",false);
        rKey = rKey.OpenSubKey(@"DM Automation",false);
        rKey = rKey.OpenSubKey(@"Business Applications Architect",false);
        rKey = rKey.OpenSubKey(TableMaster.DefaultService.Configuration.ApplicationName,false);
        rKey = rKey.OpenSubKey(@"SelectListItemForm",false);
        // Bounds are stored under one value per table name, so each source table keeps its own
        // window size and place.
        string currentKey = TableMaster == null ? _DataTable.TableName : TableMaster.TableName;
        string rKeyValue = (string)Convert.ToString(rKey.GetValue(currentKey, (object)string.Empty));
        if (rKeyValue != string.Empty)
        {
          int x, y, width, height;
          // The value is "left,top,width,height". For example, "100,120,400,381" moves the form to
          // 100,120 and sizes it 400 by 381. A text that does not parse is dropped by the catch.
          string[] bounds = rKeyValue.Split(new char[] {','}, 4);
          x = int.Parse(bounds[0]);
          y = int.Parse(bounds[1]);
          width = int.Parse(bounds[2]);
          height = int.Parse(bounds[3]);
          // A position is applied only when it is positive and within the primary screen's working
          // area.
          if (x>0 && x<Screen.PrimaryScreen.WorkingArea.Width)
            this.Left=x;
          if (y>0 && y<Screen.PrimaryScreen.WorkingArea.Height)
            this.Top=y;
          // A width or height of 50 or less is ignored. For example, a stored width of 40 keeps
          // the current width.
          if (width>50)
            this.Width=width;
          if (height>50)
            this.Height=height;
        }
      }
      catch
      {
      }
    }
    private void SavePreferences()
    {
      try
      { 
        // CreateSubKey opens or creates each level in turn. Any registry failure is swallowed, so
        // closing the dialog never fails here.
        RegistryKey rKey = Registry.CurrentUser.OpenSubKey(@"Software",true);
        rKey = rKey.CreateSubKey(@"DM Automation");
        rKey = rKey.CreateSubKey(@"Business Applications Architect");
        rKey = rKey.CreateSubKey(TableMaster.DefaultService.Configuration.ApplicationName);
        rKey = rKey.CreateSubKey(@"SelectListItemForm");
        // Written in the same "left,top,width,height" order that LoadPreferences splits.
        string rKeyValue =Left+","+Top+","+Width+","+Height;
        string currentKey = TableMaster == null ? _DataTable.TableName : TableMaster.TableName;
        rKey.SetValue(currentKey,rKeyValue);
      }
      catch
      {
      }
    }
    /// <summary>
    /// Escapes a value so that it is matched literally inside a DataTable LIKE expression
    /// </summary>
    private static string EscapeLikeValue(string value)
    {
      // Wildcard and bracket characters are wrapped in brackets, and a single quote is doubled.
      // For example, "50%" becomes "50[%]" and "a'b" becomes "a''b".
      StringBuilder escaped = new StringBuilder(value.Length);
      foreach (char ch in value)
      {
        if (ch == '*' || ch == '%' || ch == '[' || ch == ']')
          escaped.Append('[').Append(ch).Append(']');
        else if (ch == '\'')
          escaped.Append("''");
        else
          escaped.Append(ch);
      }
      return escaped.ToString();
    }
    #endregion

    #region Events
    private void grid_DoubleClick(object sender, System.EventArgs e)
    {
      // The dialog closes only when the double-click hits a row or a cell, not a header or an
      // empty area.
      GridHitInfo info = (GridHitInfo)grid.MainView.CalcHitInfo(grid.PointToClient(MousePosition));
      if (info.InRow || info.InRowCell)
        DialogResult = DialogResult.OK;
    }
		private void OKBtn_Click(object sender, System.EventArgs e)
		{
      DialogResult = DialogResult.OK;
		}
    private void SearchTextBox_TextChanged(object sender, EventArgs e)
    {
      string filterStr = SearchTextBox.Text;
      if (_ListDisplayMode == ListDisplayMode.DataTable)
      {
        // Finds the rows whose display column starts with the typed text, as the pattern ends in
        // the * wildcard. An empty text matches every row.
        DataRow[] foundRows = _DataTable.Select("["+(_DataTable.Columns[DisplayFieldIndex]).ColumnName +"] like '"+EscapeLikeValue(filterStr)+"*'"); 
        if (foundRows.Length >0) 
        {
          int index = 0;
          // Locates the first match by its position in Rows, and that index becomes the current
          // position.
          foreach (DataRow dr in _DataTable.Rows)
          {
            if (dr==foundRows[0]) break;
            index++;
          }  
          if (index != _DataTable.Rows.Count)
          {
            grid.BindingContext[grid.DataSource].Position = index;
            return;
          }
        }
      }
      else if (_ListDisplayMode == ListDisplayMode.BusinessObjectList)
      {
        // The display field is tried first and then the first key field. The current row is left
        // alone when neither matches.
        int index = (grid.DataSource as BusinessObjectDisplayList).Find(TableMaster.DisplayField, (object)filterStr,true);
        if (index==-1)
          index = (grid.DataSource as BusinessObjectDisplayList).Find(TableMaster.ParseKeyFields()[0], (object)filterStr,true);
        if (index!= -1)
        {
          grid.BindingContext[grid.DataSource].Position = index;
          return;
        }
      }
      else if (treeView.SelectedNode != null)
      {
        // Tree search looks only among the siblings of the selected node. It starts from the first
        // sibling and picks the first node whose text begins with the typed text, ignoring case.
        TreeNode firstNode = treeView.SelectedNode;
        while (firstNode.PrevNode != null)
          firstNode = firstNode.PrevNode;
        while (firstNode != null)
        {
          if (firstNode.Text.ToUpper().StartsWith(filterStr.ToUpper())) break;
          firstNode = firstNode.NextNode;
        }
        if (firstNode != null)
        {
          treeView.SelectedNode = firstNode;
          return;
        }
      }
    }

    private void SelectListItemForm_Activated(object sender, EventArgs e)
    {
      // On each activation the current row is moved to the first row and back, with pending
      // messages processed in between. The grid then shows the restored position.
      if (grid != null && grid.DataSource != null && grid.BindingContext[grid.DataSource].Count > 0)
      {
        int pos = grid.BindingContext[grid.DataSource].Position;
        grid.BindingContext[grid.DataSource].Position = 0;
        Application.DoEvents();
        grid.BindingContext[grid.DataSource].Position = pos;
      }
      SearchTextBox.Focus();
    }

    private void treeView_DoubleClick(object sender, EventArgs e)
    {
      this.DialogResult=DialogResult.OK;
    }

    private void SelectListItemForm_Load(object sender, EventArgs e)
    {
      // The saved bounds are applied once the form has scaled itself to its font, so they are
      // not scaled again.
      LoadPreferences();
      // The initial text is put in the search box, which runs the search handler. The caret is
      // placed at its end so typing continues the text.
      if (_InitialText.Length != 0)
      {
        SearchTextBox.Text = _InitialText;
        SearchTextBox.SelectionStart = SearchTextBox.Text.Length;
        SearchTextBox.SelectionLength = 0;
      }
    }
    private void SelectListItemForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      // Navigation keys pressed elsewhere move focus to the list. SendKey then sends the key
      // again, so the newly focused control handles it.
      if ((e.KeyCode == Keys.Down || e.KeyCode == Keys.Up || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown))
      {
        // The grid, when one was built, takes the navigation key. Otherwise the tree does.
        if (grid != null && !grid.Focused)
        {
          grid.Focus();
          SendKey(e);
        }
        else if (treeView != null && !treeView.Focused)
        {
          treeView.Focus();
          SendKey(e);
        }
      }
      else if (e.KeyCode >=Keys.D0 && e.KeyCode <=Keys.Z && !SearchTextBox.Focused)
      {
        // Key codes from D0 to Z, typed anywhere else on the form, are sent to the search box.
        SearchTextBox.Focus();
        SendKey(e);
      }
      return;
    }
    private void ReturnNullButton_Click(object sender, EventArgs e)
    {
      // The button's designer DialogResult is already OK. The flag tells Execute to return null.
      _NullSelected = true;
      DialogResult = DialogResult.OK;
    }
    #endregion


	}
}
