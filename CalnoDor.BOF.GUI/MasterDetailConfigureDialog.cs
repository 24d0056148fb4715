/*
 * Edits the child records of a master business object in a list. Execute stores the master, loads
 * its children if they are absent and sets up ordering. It then wraps the modal dialog in
 * BeginChildrenEdit, followed by EndChildrenEdit on OK or CancelChildrenEdit otherwise. Toolbar
 * buttons, shortcut keys and double-click all route to add, edit, delete and move helpers. These
 * change ObjectListView.ObjectList and mark the master Modified. Service must be set before
 * Execute, because localization, child loading and error reporting all read it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	public class MasterDetailConfigureDialog : System.Windows.Forms.Form, IConfigureDialog
	{
		#region Controls
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button OkBtn;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Private properties
		/// <summary>
		/// Supplies NLSManager strings and BLLayers for loading children, and is handed on to each
		/// BOEditDialog.
		/// </summary>
		private IBOFService _Service;
		/// <summary>
		/// The master set by Execute. Every handler reads it, so they assume Execute has already
		/// run.
		/// </summary>
		private BusinessObject _BO;
		private System.Windows.Forms.ImageList FieldsToolbarImages;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton MoveFieldUpButton;
		private System.Windows.Forms.ToolBarButton MoveFieldDownButton;
		private System.Windows.Forms.ToolBar FieldsToolBar;
		private System.Windows.Forms.ToolBarButton AddFieldButton;
		private System.Windows.Forms.ToolBarButton EditFieldButton;
		private System.Windows.Forms.ToolBarButton DeleteFieldButton;
		#endregion
		private System.Windows.Forms.Panel ListViewPanel;
		private CalnoDor.BOF.GUI.DataListView ObjectListView;

		#region public MasterDetailConfigureDialog() 
		public MasterDetailConfigureDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ObjectListView = new CalnoDor.BOF.GUI.DataListView();
			ObjectListView.Dock = DockStyle.Right;
			// Dock is assigned twice. The later Fill value is the one in effect, so the list fills
			// ListViewPanel.
			ObjectListView.Dock = DockStyle.Fill;
			ObjectListView.DoubleClick += new EventHandler(this.ObjectListView_DoubleClick);
			ObjectListView.KeyDown +=new KeyEventHandler(ObjectListView_KeyDown);
			this.ListViewPanel.Controls.Add(this.ObjectListView);
		}
    #endregion


    #region protected override void Dispose( bool disposing ) 
    /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
    #endregion
    #region private void InitializeComponent() 
    #region Windows Form Designer generated code
    /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MasterDetailConfigureDialog));
			this.panel1 = new System.Windows.Forms.Panel();
			this.ListViewPanel = new System.Windows.Forms.Panel();
			this.FieldsToolBar = new System.Windows.Forms.ToolBar();
			this.AddFieldButton = new System.Windows.Forms.ToolBarButton();
			this.EditFieldButton = new System.Windows.Forms.ToolBarButton();
			this.DeleteFieldButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.MoveFieldUpButton = new System.Windows.Forms.ToolBarButton();
			this.MoveFieldDownButton = new System.Windows.Forms.ToolBarButton();
			this.FieldsToolbarImages = new System.Windows.Forms.ImageList(this.components);
			this.CancelBtn = new System.Windows.Forms.Button();
			this.OkBtn = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panel1.Controls.Add(this.ListViewPanel);
			this.panel1.Controls.Add(this.FieldsToolBar);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(528, 352);
			this.panel1.TabIndex = 0;
			// 
			// ListViewPanel
			// 
			this.ListViewPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ListViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ListViewPanel.Location = new System.Drawing.Point(0, 28);
			this.ListViewPanel.Name = "ListViewPanel";
			this.ListViewPanel.Size = new System.Drawing.Size(528, 324);
			this.ListViewPanel.TabIndex = 4;
			// 
			// FieldsToolBar
			// 
			this.FieldsToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.FieldsToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.AddFieldButton,
																							this.EditFieldButton,
																							this.DeleteFieldButton,
																							this.toolBarButton4,
																							this.MoveFieldUpButton,
																							this.MoveFieldDownButton});
			this.FieldsToolBar.DropDownArrows = true;
			this.FieldsToolBar.ImageList = this.FieldsToolbarImages;
			this.FieldsToolBar.Location = new System.Drawing.Point(0, 0);
			this.FieldsToolBar.Name = "FieldsToolBar";
			this.FieldsToolBar.ShowToolTips = true;
			this.FieldsToolBar.Size = new System.Drawing.Size(528, 28);
			this.FieldsToolBar.TabIndex = 3;
			this.FieldsToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.FieldsToolBar_ButtonClick);
			// 
			// AddFieldButton
			// 
			this.AddFieldButton.ImageIndex = 0;
			this.AddFieldButton.ToolTipText = "Add field";
			// 
			// EditFieldButton
			// 
			this.EditFieldButton.ImageIndex = 2;
			this.EditFieldButton.ToolTipText = "Edit field";
			// 
			// DeleteFieldButton
			// 
			this.DeleteFieldButton.ImageIndex = 1;
			this.DeleteFieldButton.ToolTipText = "Delete field";
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// MoveFieldUpButton
			// 
			this.MoveFieldUpButton.ImageIndex = 6;
			this.MoveFieldUpButton.ToolTipText = "Move up";
			// 
			// MoveFieldDownButton
			// 
			this.MoveFieldDownButton.ImageIndex = 7;
			this.MoveFieldDownButton.ToolTipText = "Move down";
			// 
			// FieldsToolbarImages
			// 
			this.FieldsToolbarImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth4Bit;
			this.FieldsToolbarImages.ImageSize = new System.Drawing.Size(16, 16);
			this.FieldsToolbarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("FieldsToolbarImages.ImageStream")));
			this.FieldsToolbarImages.TransparentColor = System.Drawing.Color.White;
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(440, 368);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 3;
			this.CancelBtn.Text = "Cancel";
			// 
			// OkBtn
			// 
			this.OkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OkBtn.Location = new System.Drawing.Point(344, 368);
			this.OkBtn.Name = "OkBtn";
			this.OkBtn.TabIndex = 2;
			this.OkBtn.Text = "Ok";
			this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
			// 
			// MasterDetailConfigureDialog
			// 
			this.AcceptButton = this.OkBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(528, 405);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OkBtn);
			this.Controls.Add(this.panel1);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MasterDetailConfigureDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "MasterDetailConfigureDialog";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MasterDetailConfigureDialog_KeyDown);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region private void LocalizeControls() 
		/// <summary>
		/// Replaces the title and three tool tips with NLSManager strings; the move buttons keep
		/// their designer tool tips. Execute calls this before appending the display value, so the
		/// suffix lands on the localized title.
		/// </summary>
		private void LocalizeControls()
			{
			Text = Service.NLSManager["MasterDetailConfigureDialog.Text"];
			AddFieldButton.ToolTipText   = Service.NLSManager["MasterDetailConfigureDialog.AddFieldButton.ToolTipText"];
			EditFieldButton.ToolTipText  = Service.NLSManager["MasterDetailConfigureDialog.EditFieldButton.ToolTipText"];
			DeleteFieldButton.ToolTipText= Service.NLSManager["MasterDetailConfigureDialog.DeleteFieldButton.ToolTipText"];
			}
    #endregion


    #endregion
    #region public IBOFService Service 
    public IBOFService Service
		{
			get { return _Service; }
			set {_Service = value;}
		}
    #endregion

    #region public bool ExecuteWithSave(BusinessObject businessObject, params object[] Parameters)
    /// <summary>
    /// Passes straight through to Execute, with no extra save step here.
    /// </summary>
    public bool ExecuteWithSave(BusinessObject businessObject,params object[] Parameters)
		{
			return Execute(businessObject,Parameters);
		}

    #endregion
    #region public bool Execute(BusinessObject businessObject) 
    public bool Execute(BusinessObject businessObject,params object[] Parameters)
		{
			bool ReturnValue =false;
			try
			{
  			//Remember business object
				_BO = businessObject;
				//Localize controls
				LocalizeControls();

				// Appends the master's display field, cast to string, directly to the title with
				// no separator.
				this.Text += (string)_BO[_BO.TableMaster.DisplayField].Value;
				//Load parameters children
				if (_BO.Children == null || _BO.Children.Count == 0)
				{
				// Children are loaded only when the collection is null or empty, so existing
				// children are kept as they are.
				Service.BLLayers[_BO.TableName].LoadChildren(_BO);
				}

				// Manual ordering applies only when the child table has an Integer ORDER_NUMBER
				// field. In that case column sorting is turned off and the move buttons and
				// separator are shown. If the field is missing or not Integer, column sorting is
				// on and the move buttons are hidden.
				bool	AllowSorting =_BO.Children.TableMaster.Fields.ContainsKey("ORDER_NUMBER");
				if (AllowSorting)
				{AllowSorting &= _BO.Children.TableMaster.Fields["ORDER_NUMBER"].DataType == FieldDataType.Integer;}
				ObjectListView.AllowSort = !AllowSorting;

				MoveFieldDownButton.Visible = !ObjectListView.AllowSort;
				MoveFieldUpButton.Visible = !ObjectListView.AllowSort;
				toolBarButton4.Visible = !ObjectListView.AllowSort;
				ObjectListView.SetObjectList(_BO.Children);

				// OkBtn_Click runs before the OK result closes the dialog, so its ORDER_NUMBER
				// renumbering falls inside the edit that EndChildrenEdit commits.
				_BO.BeginChildrenEdit();
				ReturnValue = ShowDialog() == DialogResult.OK;
				if (ReturnValue)
				{
					_BO.EndChildrenEdit();
				}
				else
				{
					_BO.CancelChildrenEdit();
				}

			}
			catch (Exception ex)
				{
					// Failures are shown, not rethrown. If the exception comes before the dialog
					// result is assigned, false is returned.
					ExceptionForm.ShowException(ex,Service.NLSManager["nls_Error"]);
				}
			return ReturnValue;
		}
    #endregion

    #region private void ObjectListView_DoubleClick(object sender, EventArgs e) 
    private void ObjectListView_DoubleClick(object sender, EventArgs e)
		{
			EditFieldButtonClick();
		}
    #endregion
    #region private void FieldsToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) 
    /// <summary>
    /// Dispatches on button identity. A click on the separator matches no branch and does nothing.
    /// </summary>
    private void FieldsToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
    {
      if( e.Button == this.AddFieldButton) 
      {
        AddFieldButtonClick();
      }
      else if(e.Button == this.DeleteFieldButton) 
      {
        DeleteFieldButtonClick();
      }
      else if(e.Button == this.EditFieldButton)
      {
        EditFieldButtonClick();
      }
      else if (e.Button == this.MoveFieldUpButton)
      {
        MoveField(-1);
      }
      else if (e.Button == this.MoveFieldDownButton)
      {
        MoveField(1);
      }
    }
    #endregion

    #region private void AddFieldButtonClick() 
    /// <summary>
    /// Creates a child in the table that owns the foreign key field. Its foreign key gets the value
    /// of the master's first key field only, and its LinkObject points to the master. The child is
    /// added and the master marked Modified only when the edit dialog returns true.
    /// </summary>
    private void AddFieldButtonClick()
    {
      try
      {
        FieldMaster		FM = _BO.GetChildrenFK();

        BusinessObject BO = new BusinessObject(FM.Owner);
        BO[FM.FieldName].Value = _BO[_BO.TableMaster.ParseKeyFields()[0]].Value;
        BO[FM.FieldName].LinkObject = _BO;
        BOEditDialog	dlgEdit = new CalnoDor.BOF.GUI.BOEditDialog();
        dlgEdit.Service = this.Service;

        if (dlgEdit.Execute(BO, ""))
        {
          ObjectListView.ObjectList.Add(BO);
          _BO.State = BusinessObjectState.Modified;
        }
      }
      catch (Exception ex)
      {
        ExceptionForm.ShowException(ex,Service.NLSManager["nls_Error"]);
      }
    }
    #endregion

    #region private void DeleteFieldButtonClick()
    /// <summary>
    /// Nothing happens when no row is selected (index -1) or the prompt is answered No. The child
    /// gets BeginEdit before it is removed from the list.
    /// </summary>
    private void DeleteFieldButtonClick()
    {
      try
      {
        int		Index;
        Index = ObjectListView.SelectedIndex;
        if (Index>=0)
        {
          if (MessageBox.Show(Service.NLSManager["nls_DeleteBOPrompt"],Service.NLSManager["nls_DeleteDialogCaption"],MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
          {
            ObjectListView.ObjectList[Index].BeginEdit();
            ObjectListView.ObjectList.RemoveAt(Index);
            _BO.State = BusinessObjectState.Modified;
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionForm.ShowException(ex,Service.NLSManager["nls_Error"]);
      }
    }
    #endregion

    #region private void EditFieldButtonClick()
    /// <summary>
    /// Edits the selected child in place. On success, only that row is redrawn.
    /// </summary>
    private void EditFieldButtonClick()
    {
      try
      {
        int		Index;
        Index = ObjectListView.SelectedIndex;
        if (Index>=0)
        {
          BOEditDialog	 dlgEdit = new BOEditDialog();
          dlgEdit.Service = Service;
          if (dlgEdit.Execute(ObjectListView.ObjectList[Index], ""))
          {
            _BO.State = BusinessObjectState.Modified;
            ObjectListView.RedrawItems(Index,Index);
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionForm.ShowException(ex,Service.NLSManager["nls_Error"]);
      }
      
    }
    #endregion

    #region private void MasterDetailConfigureDialog_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) 
    /// <summary>
    /// KeyPreview is true, so these keys reach the form before the focused control. Ctrl+N adds;
    /// Ctrl+D or Delete deletes.
    /// </summary>
    private void MasterDetailConfigureDialog_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      //ctrl+N
      if (e.Control && e.KeyCode == Keys.N) {AddFieldButtonClick();e.Handled = true;}
      //ctrl + D or delete
      else if ((e.Control && e.KeyCode == Keys.D) || (e.KeyCode == Keys.Delete)) {DeleteFieldButtonClick();e.Handled = true;}
    }
    #endregion
    #region private void ObjectListView_KeyDown(object sender, KeyEventArgs e) 
    private void ObjectListView_KeyDown(object sender, KeyEventArgs e)
		{
			// Alt+Enter on the list opens the editor, the same as a double-click.
			if (e.Alt && e.KeyCode == Keys.Enter) {EditFieldButtonClick();e.Handled = true;}
		}
    #endregion
    #region private void MoveField(int direction) 
    /// <summary>
    /// Swaps the selected item with its neighbour: -1 moves up and 1 moves down. Nothing happens
    /// with no selection, or when moving up from the first row or down from the last. For example,
    /// index 2 and direction -1 swaps rows 1 and 2, redraws 1..2 and selects 1.
    /// </summary>
    private void MoveField(int direction)
    {
      int Index = ObjectListView.SelectedIndex;
      //nothing selected
      if (Index == -1)
      {return;}
      if (direction == -1 && Index == 0)
      {return;}
      if (direction == 1 && Index == ObjectListView.ObjectList.Count-1)
      {return;}
      BusinessObject	tmpBO = ObjectListView.ObjectList[Index];
      ObjectListView.ObjectList[Index] = ObjectListView.ObjectList[Index + direction];
      ObjectListView.ObjectList[Index + direction] = tmpBO;
      if (direction == 1)
      {ObjectListView.RedrawItems(Index,Index+direction);}
      else
      {ObjectListView.RedrawItems(Index + direction,Index);}
      ObjectListView.SelectedIndex = Index+direction;

    }
    #endregion
    #region private void OkBtn_Click(object sender, System.EventArgs e) 
    /// <summary>
    /// Repeats Execute's ORDER_NUMBER test. When it passes, the master gets BeginEdit and each
    /// child receives its 1-based list position; three children get 1, 2 and 3.
    /// </summary>
    private void OkBtn_Click(object sender, System.EventArgs e)
		{

			bool	AllowSorting =_BO.Children.TableMaster.Fields.ContainsKey(
				"ORDER_NUMBER");
			if (AllowSorting)
			{AllowSorting &= _BO.Children.TableMaster.Fields["ORDER_NUMBER"].DataType == FieldDataType.Integer;}
			if (AllowSorting)
			{
				_BO.BeginEdit();
				for (int i = 0;i<ObjectListView.ObjectList.Count;i++)
				{
					ObjectListView.ObjectList[i]["ORDER_NUMBER"].Value = i+1;

				}
			}
		}
    #endregion

  }
}
