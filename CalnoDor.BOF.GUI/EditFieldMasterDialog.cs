/*
 * Shows a modal editor for a field-master business object: its properties in a
 * BusinessObjectInspector and its SCRIPT text in a VBScriptEditor hosted in SCPanel. Execute
 * localizes the form, binds the object, copies SCRIPT into the editor, calls BeginEdit and shows
 * the dialog. On OK, the inspector posts its changes; if there are no validation errors, the
 * script is written back and EndEdit is called. Closing with any result other than OK cancels the
 * edit through the inspector. The overload taking an error line number also opens the Script tab
 * at that line.
 */
#region Using directives

using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

#endregion


namespace CalnoDor.BOF.GUI
{
    /// <summary>
    /// Field Master Editing Dialog.
    /// </summary>
	public class EditFieldMasterDialog : Form, IConfigureDialog
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button OkBtn;
        private System.Windows.Forms.TabPage PropertiesPage;
		private System.Windows.Forms.TabPage ScriptPage;
		private BusinessObjectInspector BOInspector;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList FieldsToolbarImages;
		private System.Windows.Forms.ToolBar ScriptToolBar;
        private System.Windows.Forms.ToolBarButton InsertTemplateButton;
        private System.Windows.Forms.ToolBarButton WordWrapButton;
		private System.Windows.Forms.Panel SCPanel;
		/// <summary>
		/// Created in the constructor instead of InitializeComponent and docked to fill SCPanel.
		/// </summary>
		VBScriptEditor _VBScriptEditor;
		
		private IBOFService _Service = null;

		public EditFieldMasterDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// This must follow InitializeComponent, because SCPanel does not exist before then.
			_VBScriptEditor = new VBScriptEditor();
			_VBScriptEditor.Dock = DockStyle.Fill;
			SCPanel.Controls.Add(_VBScriptEditor);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
        /// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EditFieldMasterDialog));
			this.tabControl1 = new System.Windows.Forms.TabControl();
            this.PropertiesPage = new System.Windows.Forms.TabPage();
			this.BOInspector = new BusinessObjectInspector();
			this.ScriptPage = new System.Windows.Forms.TabPage();
			this.SCPanel = new System.Windows.Forms.Panel();
            this.ScriptToolBar = new System.Windows.Forms.ToolBar();
            this.InsertTemplateButton = new System.Windows.Forms.ToolBarButton();
            this.WordWrapButton = new System.Windows.Forms.ToolBarButton();
            this.FieldsToolbarImages = new System.Windows.Forms.ImageList(this.components);
			this.CancelBtn = new System.Windows.Forms.Button();
			this.OkBtn = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
            this.PropertiesPage.SuspendLayout();
			this.ScriptPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.tabControl1.Controls.Add(this.PropertiesPage);
			this.tabControl1.Controls.Add(this.ScriptPage);
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(584, 448);
			this.tabControl1.TabIndex = 0;
			// 
			// PropertiesPage
			// 
            this.PropertiesPage.Controls.Add(this.BOInspector);
            this.PropertiesPage.Location = new System.Drawing.Point(4, 22);
            this.PropertiesPage.Name = "PropertiesPage";
            this.PropertiesPage.Size = new System.Drawing.Size(576, 422);
            this.PropertiesPage.TabIndex = 0;
            this.PropertiesPage.Text = "Field Properties";
			// 
			// BOInspector
			// 
			this.BOInspector.AutoScroll = true;
			this.BOInspector.BusinessObject = null;
			this.BOInspector.ControlAutoSize = true;
			this.BOInspector.ControlBackColor = System.Drawing.SystemColors.Window;
			this.BOInspector.ControlForeColor = System.Drawing.SystemColors.WindowText;
			this.BOInspector.ControlHeight = 20;
			this.BOInspector.ControlInterval = 5;
			this.BOInspector.DateTimeFormat = "yyyy/MM/dd HH:mm";
			this.BOInspector.Dock = DockStyle.Fill;
			this.BOInspector.Font = new System.Drawing.Font("Microsoft Sans Serif",8.25F,FontStyle.Regular,GraphicsUnit.Point,((System.Byte)(204)));
			this.BOInspector.LabelForeColor = System.Drawing.Color.Black;
			this.BOInspector.LargeTextControlHeight = 80;
			this.BOInspector.Location = new System.Drawing.Point(0, 0);
			this.BOInspector.Name = "BOInspector";
			this.BOInspector.PKLabelForeColor = System.Drawing.Color.Blue;
			this.BOInspector.Size = new System.Drawing.Size(576, 422);
			this.BOInspector.TabIndex = 0;
			this.BOInspector.TopMargin = 20;
			// 
			// ScriptPage
			// 
			this.ScriptPage.Controls.Add(this.SCPanel);
			this.ScriptPage.Controls.Add(this.ScriptToolBar);
			this.ScriptPage.Location = new System.Drawing.Point(4, 22);
			this.ScriptPage.Name = "ScriptPage";
			this.ScriptPage.Size = new System.Drawing.Size(576, 422);
			this.ScriptPage.TabIndex = 1;
			this.ScriptPage.Text = "Script";
			// 
			// SCPanel
			// 
			this.SCPanel.Dock = DockStyle.Fill;
			this.SCPanel.Location = new System.Drawing.Point(0, 42);
			this.SCPanel.Name = "SCPanel";
			this.SCPanel.Size = new System.Drawing.Size(576, 380);
			this.SCPanel.TabIndex = 4;
			// 
			// ScriptToolBar
			// 
			this.ScriptToolBar.Appearance = ToolBarAppearance.Flat;
			this.ScriptToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                        this.InsertTemplateButton,
                        this.WordWrapButton});
			this.ScriptToolBar.DropDownArrows = true;
			this.ScriptToolBar.ImageList = this.FieldsToolbarImages;
			this.ScriptToolBar.Location = new System.Drawing.Point(0, 0);
			this.ScriptToolBar.Name = "ScriptToolBar";
			this.ScriptToolBar.ShowToolTips = true;
			this.ScriptToolBar.Size = new System.Drawing.Size(576, 42);
			this.ScriptToolBar.TabIndex = 3;
			this.ScriptToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ScriptToolBar_ButtonClick);
			// 
            // InsertTemplateButton
			// 
            this.InsertTemplateButton.ImageIndex = 4;
            this.InsertTemplateButton.ToolTipText = "Insert Template";
			// 
			// WordWrapButton
			// 
			this.WordWrapButton.ImageIndex = 3;
			this.WordWrapButton.ToolTipText = "Wrap Text";
			// 
			// FieldsToolbarImages
			// 
			this.FieldsToolbarImages.ColorDepth = ColorDepth.Depth4Bit;
			this.FieldsToolbarImages.ImageSize = new System.Drawing.Size(16,16);
			this.FieldsToolbarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("FieldsToolbarImages.ImageStream")));
			this.FieldsToolbarImages.TransparentColor = System.Drawing.Color.White;
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(496, 464);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 7;
			this.CancelBtn.Text = "Cancel";
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// OkBtn
			// 
			this.OkBtn.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
			this.OkBtn.FlatStyle = FlatStyle.System;
			this.OkBtn.Location = new System.Drawing.Point(400, 464);
			this.OkBtn.Name = "OkBtn";
			this.OkBtn.TabIndex = 6;
			this.OkBtn.Text = "Ok";
			this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
			// 
			// EditFieldMasterDialog
			// 
			this.AcceptButton = this.OkBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(584, 501);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OkBtn);
			this.Controls.Add(this.tabControl1);
			this.MinimizeBox = false;
			this.Name = "EditFieldMasterDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "EditFieldMasterDialog";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EditFieldMasterDialog_Closing);
			this.tabControl1.ResumeLayout(false);
			this.PropertiesPage.ResumeLayout(false);
			this.ScriptPage.ResumeLayout(false);
			this.ResumeLayout(false);

        }
		#endregion

        #region IConfigureDialog members
        // *****************************************************************
		// *                        IConfigureDialog members
		// *****************************************************************
		/// <summary>
		/// Access to the service objects that is invoking the dialog.
		/// </summary>
		public IBOFService Service
		{
			get
			{
				return _Service;
			}
			set
			{
				_Service = value;
			}
		}

		/// <summary>
		///  Execute and save data to the database (BusinessObject must be passed). 
		/// </summary>
		/// <param name="businessObject">BusinessObject to be configured.</param>
		/// <param name="Parameters">Parameters for the dialog.</param>
		/// <returns>true if the BusinessObject was saved, false if not.</returns>
		public  bool ExecuteWithSave(BusinessObject businessObject, params object[] Parameters)
		{
			return Execute(businessObject, Parameters);
		}

		/// <summary>
		///  Execute and save data to the BusinessObject (BusinessObject must be passed). 
		/// </summary>
		/// <param name="businessObject">BusinessObject to be configured.</param>
		/// <param name="Parameters">Parameters for the dialog.</param>
		/// <returns>true if the BusinessObject was saved, false if not.</returns>
		public  bool Execute(BusinessObject businessObject, params object[] Parameters)
		{
			#region Implementation

			LocalizeControls();

			// The inspector is bound before BeginEdit, and a null SCRIPT appears in the editor as
			// empty text.
			BOInspector.BusinessObject = businessObject;
			//set object properties to edit controls
			_VBScriptEditor.Text = businessObject["SCRIPT"].Value == null ? "" : (string)businessObject["SCRIPT"].Value;
			//start editing
			businessObject.BeginEdit();
			//show dialog box
			ShowDialog();

			//check if user confirm editing
			if (DialogResult != DialogResult.OK)
				return false;

			//return result
			return true;

			#endregion
		}

        /// <summary>
        /// Same flow as Execute, but it opens the Script tab and moves the editor to
        /// errorLineNumber before showing the dialog.
        /// </summary>
        public bool Execute(BusinessObject businessObject, int errorLineNumber)
        {
            LocalizeControls();

            BOInspector.BusinessObject = businessObject;
            //set object properties to edit controls
            _VBScriptEditor.Text = businessObject["SCRIPT"].Value == null ? "" : (string)businessObject["SCRIPT"].Value;
            //start editing
            businessObject.BeginEdit();
            // The Script tab is selected first so the editor is on the visible page when it is
            // moved and focused.
            tabControl1.SelectedTab = ScriptPage;
            _VBScriptEditor.GotoLine(errorLineNumber);
            _VBScriptEditor.Select();
            //show dialog box
            ShowDialog();

            //check if user confirm editing
            if (DialogResult != DialogResult.OK)
                return false;

            //return result
            return true;
        }

        #endregion

        /// <summary>
        /// Needs Service to be set; both toolbar tooltips reuse the keys of
        /// TableMasterConfigureDialog.
        /// </summary>
        public void LocalizeControls()
        {
            this.Text = Service.NLSManager["EditFieldMasterDialog.Text"];
            this.PropertiesPage.Text = Service.NLSManager["EditFieldMasterDialog.PropertiesPage.Text"];
            this.ScriptPage.Text = Service.NLSManager["EditFieldMasterDialog.ScriptPage.Text"];
            this.InsertTemplateButton.ToolTipText = Service.NLSManager["TableMasterConfigureDialog.InsertTemplateButton.ToolTipText"];
            this.WordWrapButton.ToolTipText = Service.NLSManager["TableMasterConfigureDialog.WordWrapButton.ToolTipText"];
        }

		private void OkBtn_Click(object sender, System.EventArgs e)
		{
            try
            {
                // PostChanges pushes control values into the object. If any error remains, the
                // dialog stays open with a message and the script is not written.
                BOInspector.PostChanges();
                if (BOInspector.ErrorCount == 0)
                {
                    // The script is copied in before EndEdit so that it is committed with the
                    // other changes.
                    BOInspector.BusinessObject["SCRIPT"].Value = _VBScriptEditor.Text;
                    BOInspector.BusinessObject.EndEdit();
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    MessageBox.Show(this, Service.NLSManager["err_PageControlValidationErrors"], Service.NLSManager["nls_Error"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch(System.Exception Ex)
            {
                // An exception leaves DialogResult unset, so the dialog stays open.
                ExceptionForm.ShowException(Ex, _Service.NLSManager["nls_Error"]);
            }
		}

		private void CancelBtn_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
		
        
        /// <summary>
        /// WordWrapButton switches line wrapping on and off; InsertTemplateButton replaces the
        /// whole editor text, and any script already there is lost.
        /// </summary>
        private void ScriptToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == WordWrapButton)
			{
				_VBScriptEditor.WrapLines =!_VBScriptEditor.WrapLines;
			}
			else if (e.Button == InsertTemplateButton)
			{
				// The module name is derived from FIELD_NAME, so the generated module is named
				// _<name>_Field.
				string ModuleName = AbstractScriptSite.ConvertToModuleName(BOInspector.BusinessObject["FIELD_NAME"].Value.ToString());
				string Script = @"Imports System
Imports System.Data
Imports System.IO
Imports System.Text
Imports System.Collections
Imports System.Collections.Specialized
Imports System.Drawing
Imports System.Windows.Forms
Imports Microsoft.VisualBasic
Imports CalnoDor.BOF

Module _" + ModuleName + @"_Field

Private Service as IBOFService = TableMaster.DefaultService

Public Sub OnChanging(CurrentField as BusinessObjectField, newValue as object)
End Sub

Public Sub OnChange(CurrentField as BusinessObjectField)
End Sub

Public Function OnValidate(CurrentField as BusinessObjectField) as Exception
  Return Nothing
End Function

'Public Function OnCalculate(CurrentField as BusinessObjectField) as object
'End Function

Public Function GetStandardValues(CurrentField as FieldMaster, runningContext as object()) as object
End Function

Public Function OnSetStandardValue(CurrentField as BusinessObjectField, selectedValue as object) as object
End Function

Public Function Enabled(CurrentField as BusinessObjectField) as Boolean
	Return True
End Function

'Public Function GetFormatStyle(CurrentField as BusinessObjectField) as object
'End Function

End Module";
				_VBScriptEditor.Text = Script;
			}
		}

        /// <summary>
        /// Any non-OK close, whether by Cancel, Escape or the window's close box, cancels the
        /// inspector edit. If that cancel throws, the error is shown and the close is stopped, so
        /// the form stays open.
        /// </summary>
        private void EditFieldMasterDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (DialogResult != DialogResult.OK)
                {
                    //cancel editing
                    BOInspector.CancelEdit();
                }
                e.Cancel = false;
            }
            catch (Exception Ex)
            {
                ExceptionForm.ShowException(Ex, _Service.NLSManager["nls_Error"]);
                e.Cancel = true;
            }
        }
	}
}
