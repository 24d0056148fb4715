/*
 * Provides a modal dialog for editing a business object's script text, with a separate branch that
 * opens a report designer for some subroutine records. Execute is the entry point: it stores the
 * object in _BO, then either hands off to ExecuteReportDesigner or loads the SCRIPT field into an
 * embedded VB script editor and shows the dialog. The toolbar handler toggles wrapping, replaces
 * the text with a module skeleton, or calls CompileScript. CompileScript writes the text back to
 * SCRIPT, compiles it through a script site and stores the compiled output as base64 in SCRIPT_PE
 * and SCRIPT_PD. Service must be assigned before Execute, because localization and error reporting
 * read it.
 */
#region

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using NineRays.Reporting.Components;

#endregion

namespace CalnoDor.BOF.GUI
{
    /// <summary>
    ///     Dialog for editing and compiling the script of a business object.
    /// </summary>
    public class ScriptEditorForm : Form, IConfigureDialog
    {
        private ImageList FieldsToolbarImages;
        private Panel panel1;
        private Panel SCPanel;
        private ListView ErrorsList;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ToolBar ScriptToolBar;
        private ToolBarButton InsertTemplateButton;
        private ToolBarButton WordWrapButton;
        private ToolBarButton toolBarButton1;
        private ToolBarButton CompileButton;
        private Button CancelBtn;
        private Button OkBtn;
        private IContainer components;

        /// <summary>
        /// The object being edited; it is set only in Execute, and the OK, toolbar and compile
        /// handlers all read and write it.
        /// </summary>
        private BusinessObject _BO;
        private IBOFService _Service;
        /// <summary>
        /// Created in code rather than by the designer and hosted inside SCPanel; its Text is the
        /// working copy of the script until OK or Compile copies it into SCRIPT.
        /// </summary>
        private VBScriptEditor _VBScriptEditor;

        public ScriptEditorForm()
        {
            InitializeComponent();

            // Docking Fill inside SCPanel makes the editor take whatever space the toolbar and the
            // bottom-docked error list leave free.
            _VBScriptEditor = new VBScriptEditor();
            _VBScriptEditor.Dock = DockStyle.Fill;
            SCPanel.Controls.Add(_VBScriptEditor);
            // A width of -1 makes the ListView size the last column to its longest item, replacing
            // the fixed 183 set by InitializeComponent.
            columnHeader4.Width = -1;
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ScriptEditorForm));
            FieldsToolbarImages = new System.Windows.Forms.ImageList(components);
            panel1 = new System.Windows.Forms.Panel();
            SCPanel = new System.Windows.Forms.Panel();
            ErrorsList = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            columnHeader3 = new System.Windows.Forms.ColumnHeader();
            columnHeader4 = new System.Windows.Forms.ColumnHeader();
            ScriptToolBar = new System.Windows.Forms.ToolBar();
            InsertTemplateButton = new System.Windows.Forms.ToolBarButton();
            WordWrapButton = new System.Windows.Forms.ToolBarButton();
            toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            CompileButton = new System.Windows.Forms.ToolBarButton();
            CancelBtn = new System.Windows.Forms.Button();
            OkBtn = new System.Windows.Forms.Button();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // FieldsToolbarImages
            // 
            FieldsToolbarImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            FieldsToolbarImages.ImageSize = new System.Drawing.Size(16, 16);
            FieldsToolbarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("FieldsToolbarImages.ImageStream")));
            FieldsToolbarImages.TransparentColor = System.Drawing.Color.White;
            // 
            // panel1
            // 
            panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            panel1.Controls.Add(SCPanel);
            panel1.Controls.Add(ErrorsList);
            panel1.Controls.Add(ScriptToolBar);
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(552, 432);
            panel1.TabIndex = 0;
            // 
            // SCPanel
            // 
            SCPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            SCPanel.Location = new System.Drawing.Point(0, 28);
            SCPanel.Name = "SCPanel";
            SCPanel.Size = new System.Drawing.Size(552, 332);
            SCPanel.TabIndex = 8;
            // 
            // ErrorsList
            // 
            ErrorsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader1,
            columnHeader2,
            columnHeader3,
            columnHeader4});
            ErrorsList.Dock = System.Windows.Forms.DockStyle.Bottom;
            ErrorsList.FullRowSelect = true;
            ErrorsList.GridLines = true;
            ErrorsList.Location = new System.Drawing.Point(0, 360);
            ErrorsList.MultiSelect = false;
            ErrorsList.Name = "ErrorsList";
            ErrorsList.Size = new System.Drawing.Size(552, 72);
            ErrorsList.TabIndex = 7;
            ErrorsList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Module";
            columnHeader1.Width = 92;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Error Message";
            columnHeader2.Width = 248;
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "Line number";
            // 
            // columnHeader4
            // 
            columnHeader4.Text = "Message type";
            columnHeader4.Width = 183;
            // 
            // ScriptToolBar
            // 
            ScriptToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            ScriptToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            InsertTemplateButton,
            WordWrapButton,
            toolBarButton1,
            CompileButton});
            ScriptToolBar.DropDownArrows = true;
            ScriptToolBar.ImageList = FieldsToolbarImages;
            ScriptToolBar.Location = new System.Drawing.Point(0, 0);
            ScriptToolBar.Name = "ScriptToolBar";
            ScriptToolBar.ShowToolTips = true;
            ScriptToolBar.Size = new System.Drawing.Size(552, 28);
            ScriptToolBar.TabIndex = 6;
            ScriptToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ScriptToolBar_ButtonClick);
            // 
            // InsertTemplateButton
            // 
            InsertTemplateButton.ImageIndex = 4;
            InsertTemplateButton.ToolTipText = "Insert Template";
            // 
            // WordWrapButton
            // 
            WordWrapButton.ImageIndex = 3;
            WordWrapButton.ToolTipText = "Wrap Text";
            // 
            // toolBarButton1
            // 
            toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // CompileButton
            // 
            CompileButton.ImageIndex = 5;
            CompileButton.ToolTipText = "Compile";
            // 
            // CancelBtn
            // 
            CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            CancelBtn.Location = new System.Drawing.Point(456, 440);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.TabIndex = 3;
            CancelBtn.Text = "Cancel";
            // 
            // OkBtn
            // 
            OkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            OkBtn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            OkBtn.Location = new System.Drawing.Point(360, 440);
            OkBtn.Name = "OkBtn";
            OkBtn.TabIndex = 2;
            OkBtn.Text = "Ok";
            OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
            // 
            // ScriptEditorForm
            // 
            this.AcceptButton = OkBtn;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = CancelBtn;
            this.ClientSize = new System.Drawing.Size(552, 477);
            this.Controls.Add(CancelBtn);
            this.Controls.Add(OkBtn);
            this.Controls.Add(panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "ScriptEditorForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Script";
            this.Load += new System.EventHandler(this.ScriptEditorForm_Load);
            panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private void ScriptEditorForm_Load(object sender, EventArgs e)
        {
        }

        #region IConfigureDialog Members

        /// <summary>
        /// Must be set by the caller before Execute; LocalizeControls, the exception handler in
        /// Execute and the subroutine sync in CompileScript all dereference it.
        /// </summary>
        public IBOFService Service
        {
            get { return _Service; }
            set { _Service = value; }
        }

        /// <summary>
        /// Replaces designer texts with localized strings; the toolbar tooltips reuse keys under
        /// the TableMasterConfigureDialog prefix.
        /// </summary>
        private void LocalizeControls()
        {
            this.Text = Service.NLSManager["ScriptEditorForm.Text"];
            InsertTemplateButton.ToolTipText = Service.NLSManager["TableMasterConfigureDialog.InsertTemplateButton.ToolTipText"];
            WordWrapButton.ToolTipText = Service.NLSManager["TableMasterConfigureDialog.WordWrapButton.ToolTipText"];
            CompileButton.ToolTipText = Service.NLSManager["TableMasterConfigureDialog.CompileButton.ToolTipText"];
        }

        /// <summary>
        /// Adds no saving of its own; it behaves exactly like Execute.
        /// </summary>
        public bool ExecuteWithSave(BusinessObject businessObject, params object[] Parameters)
        {
            return Execute(businessObject, Parameters);
        }

        /// <summary>
        /// Returns true only when the chosen dialog closes with OK; any exception is shown to the
        /// user and the method then returns the current value of res, normally false.
        /// </summary>
        public bool Execute(BusinessObject businessObject, params object[] Parameters)
        {
            bool res = false;
            try
            {
                _BO = businessObject;
                // Subroutine rows whose ITEM_TYPE is 1, 5 or 8 skip the script editor entirely and
                // go to the report designer, so no localization or script loading happens for
                // them.
                if (_BO.TableName == "BOF__SUBROUTINE")
                    if (Convert.ToInt32(_BO["ITEM_TYPE"].Value) == 1 ||
                        Convert.ToInt32(_BO["ITEM_TYPE"].Value) == 5 ||
                        Convert.ToInt32(_BO["ITEM_TYPE"].Value) == 8)
                    {
                        res = ExecuteReportDesigner();
                        return res;
                    }

                LocalizeControls();
                // The first key field of the table master identifies the record; its value is
                // appended to the title, so a key of 42 gives a title like "Edit Script 42".
                object ID = _BO[_BO.TableMaster.ParseKeyFields()[0]].Value;
                if (ID != null) Text = this.Text + " " + ID;
                // A null SCRIPT is shown as an empty editor rather than failing the string cast.
                _VBScriptEditor.Text = _BO["SCRIPT"].Value == null ? "" : (string)_BO["SCRIPT"].Value;
                // Blocks until the dialog closes; only OkBtn_Click sets DialogResult.OK, while
                // Cancel and the window close box give a non-OK result.
                res = (this.ShowDialog(null) == DialogResult.OK);
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
            }
            return res;
        }

        /// <summary>
        /// Only ITEM_TYPE 1 is supported: it registers the Tables and QueryTags data sets as data
        /// sources, and other types show a notice and return false. SCRIPT holds the report
        /// template as a base64 string, decoded on open and re-encoded on OK.
        /// </summary>
        private bool ExecuteReportDesigner()
        {
            ReportDesignerForm frm = new ReportDesignerForm();
            ReportGenerator gen = new ReportGenerator();
            if (System.Convert.ToInt32(_BO["ITEM_TYPE"].Value) == 1)
            {
                DataSet ds = Service.Tables.GenerateDataSet();
                DataSet qt = Service.QueryTags.GenerateDataSet();
                gen.DataSources.Add("Tables", ds);
                gen.DataSources.Add("QueryTags", qt);
            }
            else
            {
                MessageBox.Show(this.Parent, "This feature is not implemented yet", "Cube Reports", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            frm.Designer.DataSourceManager = gen.DataSources;
            // A blank or whitespace SCRIPT opens the designer with no attached document; otherwise
            // the stored template is decoded and attached under the record's NAME.
            if (_BO["SCRIPT"].Value != null && _BO["SCRIPT"].Value.ToString().Trim() != string.Empty)
            {
                byte[] buff = Convert.FromBase64String(_BO["SCRIPT"].Value.ToString());
                MemoryStream stream = new MemoryStream(buff);
                gen.LoadTemplate(stream);
                frm.Designer.AttachDocument((string)_BO["NAME"].Value, gen.Template);
            }
            // SCRIPT is overwritten only when the designer closes with OK; cancelling leaves the
            // stored template untouched.
            if (frm.ShowDialog() == DialogResult.OK)
            {
                gen.Template = frm.Designer.Document;
                MemoryStream stream = new MemoryStream();
                gen.SaveTemplate(stream);
                _BO["SCRIPT"].Value = Convert.ToBase64String(stream.ToArray());
            }
            return frm.DialogResult == DialogResult.OK;
        }

        /// <summary>
        /// BeginEdit is called before writing so the business object records the change as an edit;
        /// setting DialogResult then closes the modal dialog with OK.
        /// </summary>
        private void OkBtn_Click(object sender, EventArgs e)
        {
            _BO.BeginEdit();
            _BO["SCRIPT"].Value = _VBScriptEditor.Text;

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Buttons are told apart by reference, so the separator and any unknown button fall
        /// through and do nothing.
        /// </summary>
        private void ScriptToolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            string scriptTemp;
            if (e.Button == this.WordWrapButton)
            {
                this._VBScriptEditor.WrapLines = !this._VBScriptEditor.WrapLines;
            }
            else if (e.Button == this.InsertTemplateButton)
            {
                // Subroutines of ITEM_TYPE 3 get a parameterless Run; every other object gets a
                // Run taking the current object, list and query tag.
                if (this._BO.TableName == "BOF__SUBROUTINE" && (int)(this._BO["ITEM_TYPE"].Value) == 3)
                {
                    // The module name is "_" plus the key value passed through
                    // ConvertToModuleName, matching the "_" prefix CompileScript uses when it
                    // registers the script.
                    scriptTemp = "Imports System" + "\r\nImports System.Data" + "\r\nImports System.IO" + "\r\nImports System.Text" +
                        "\r\nImports System.Collections" + "\r\nImports System.Drawing" + "\r\nImports System.Windows.Forms" +
                        "\r\nImports Microsoft.VisualBasic" + "\r\nImports CalnoDor.BOF" +
                        "\r\n\r\nModule _" + AbstractScriptSite.ConvertToModuleName(_BO[_BO.TableMaster.ParseKeyFields()[0]].Value.ToString()) +
                        "\r\n\r\n" + "Private Service as IBOFService = TableMaster.DefaultService" + "\r\n" +
                        "\r\n" + "Public Function Run() as object()" + "\r\n" +
                        "End Function" +
                        "\r\n\r\n" + "End Module";
                }
                else
                {
                    scriptTemp = "Imports System" + "\r\nImports System.Data" + "\r\nImports System.IO" + "\r\nImports System.Text" +
                        "\r\nImports System.Collections" + "\r\nImports System.Drawing" + "\r\nImports System.Windows.Forms" +
                        "\r\nImports Microsoft.VisualBasic" + "\r\nImports CalnoDor.BOF" +
                        "\r\n\r\nModule _" + AbstractScriptSite.ConvertToModuleName(_BO[_BO.TableMaster.ParseKeyFields()[0]].Value.ToString()) +
                        "\r\n\r\n" + "Private Service as IBOFService = TableMaster.DefaultService" + "\r\n" +
                        "\r\n" + "Public Function Run(CurrentObject as BusinessObject, CurrentList as BusinessObjectList, CurrentQueryTag as BusinessObject) as object()" + "\r\n" +
                        "End Function" +
                        "\r\n\r\n" + "End Module";
                }
                // The skeleton replaces the whole editor text rather than inserting at the caret,
                // so any unsaved script is lost.
                this._VBScriptEditor.Text = scriptTemp;
            }
            else if (e.Button == this.CompileButton)
            {
                this.CompileScript();
            }

        }


        /// <summary>
        /// Compiling also commits the editor text to SCRIPT, even if the dialog is later cancelled.
        /// Results go into ErrorsList: one success row, one row per compiler message, or one row
        /// for an exception.
        /// </summary>
        private void CompileScript()
        {
            ScriptSite siteTemp;
            // Subroutines are compiled in their own site looked up by NAME; all other objects
            // share the service's default site.
            if (this._BO.TableMaster.TableName == "BOF__SUBROUTINE")
            {
                siteTemp = this._BO.TableMaster.Service.GetScriptSite((string)this._BO["NAME"].Value, TableMasterType.Subroutine);
            }
            else
            {
                siteTemp = this._BO.TableMaster.Service.GetScriptSite();
            }

            // A site already prepared is cleared so earlier scripts do not compile alongside this
            // one; these calls run outside the try, so their exceptions reach the toolbar handler.
            if (siteTemp.Prepared)
            {
                siteTemp.ClearScript();

            }
            else
            {
                siteTemp.PrepareScript();
            }
            try
            {
                ErrorsList.Items.Clear();

                this._BO.BeginEdit();
                this._BO["SCRIPT"].Value = this._VBScriptEditor.Text;

                // The script is registered under "_" plus the key value, the same name the
                // template uses for its module.
                if (this._BO["SCRIPT"].Value != null)
                    siteTemp.AddScript("_" + (string)this._BO[this._BO.TableMaster.ParseKeyFields()[0]].Value, (string)this._BO["SCRIPT"].Value);

                if (siteTemp != null)
                {
                    siteTemp.UpdateScript(false);
                }
                else
                {
                    siteTemp.UpdateScript();
                }

                // With no scripts in the site there is nothing to compile, so the stored compiled
                // output is cleared instead of being left stale.
                if (siteTemp.Script.Count == 0)
                {
                    this._BO["SCRIPT_PE"].Value = null;
                    this._BO["SCRIPT_PD"].Value = null;

                }
                else
                {
                    byte[] PE, PD;
                    // On success, both byte outputs are stored as base64 on the business object
                    // and on the site, so later users of the site see the new build.
                    if (siteTemp.Compile(out PE, out PD))
                    {
                        this._BO["SCRIPT_PE"].Value = Convert.ToBase64String(PE);
                        this._BO["SCRIPT_PD"].Value = Convert.ToBase64String(PD);
                        siteTemp.ScriptPE = (string)this._BO["SCRIPT_PE"].Value;
                        siteTemp.ScriptPD = (string)this._BO["SCRIPT_PD"].Value;

                        // Keeps the service's Subroutines list consistent: an existing entry with
                        // the same key gets the new script and outputs, otherwise the edited
                        // object itself is added.
                        if (this._BO.TableMaster.TableName == "BOF__SUBROUTINE")
                        {
                            BusinessObject bo = _Service.Subroutines.GetByKey(_BO[_BO.TableMaster.ParseKeyFields()[0]].Value);
                            if (bo != null)
                            {
                                bo["SCRIPT"].Value = _BO["SCRIPT"].Value;
                                bo["SCRIPT_PE"].Value = _BO["SCRIPT_PE"].Value;
                                bo["SCRIPT_PD"].Value = _BO["SCRIPT_PD"].Value;
                            }
                            else
                            {
                                _Service.Subroutines.Add(_BO);
                            }
                        }

                        // The success row uses the key value as its module text and leaves the
                        // line and type columns empty.
                        ListViewItem LVI = new ListViewItem();
                        LVI.Text = (string)this._BO[_BO.TableMaster.ParseKeyFields()[0]].Value;
                        LVI.SubItems.Add("Compiled Successfully. Please restart BA Architect to make the changes take effect.");
                        LVI.SubItems.Add("");
                        LVI.SubItems.Add("");

                        ErrorsList.Items.Add(LVI);
                    }
                    else
                    {
                        foreach (ScriptError error in siteTemp.CompilerErrors)
                        {
                            ListViewItem LVI = new ListViewItem();
                            // Compiler messages without a file name show "?" in the Module column.
                            LVI.Text = error.FileName == string.Empty ? "?" : error.FileName;
                            LVI.SubItems.Add(error.ErrorText);
                            LVI.SubItems.Add(error.Line.ToString());
                            LVI.SubItems.Add(error.IsWarning ? "Warning" : "Error");

                            ErrorsList.Items.Add(LVI);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions produce a two-column row holding the exception source and message;
                // the line and type columns stay blank.
                ListViewItem LVI = new ListViewItem();
                LVI.Text = ex.Source;
                LVI.SubItems.Add(ex.Message);

                ErrorsList.Items.Add(LVI);

            }
        }
        #endregion

    }
}
