/*
 * Lets the user pick a file and store it in a business-object field, either as the file's bytes
 * (Blob data type) or as its path, and shows the stored image when the field's edit type is File.
 * Setting FieldMaster arranges the layout of picture, toolbar and text panels. Setting Field
 * translates captions and calls UpdateValue to copy the field's value into the picture and text
 * box. Browse, menu, toolbar, double-click and key actions all lead to _BrowseButton_Click,
 * _ClearItem_Click or LoadFile, which call Field.Owner.BeginEdit before writing Field.Value. A
 * path typed by hand is tracked by _FieldTextBoxChanged and written only when EndEdit runs, which
 * happens when the text box loses focus.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NineRays.Basics;
using System.IO;

using DevExpress.XtraEditors;
using DevExpress.Utils;
using NineRays.Reporting;

namespace CalnoDor.BOF.GUI
{
    public class FileBrowseControl : System.Windows.Forms.UserControl, IBOInspectorControl
	{
		#region designer part
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.OpenFileDialog _OpenFileDialog;
        internal System.Windows.Forms.TextBox FieldTextBox;
        private System.Windows.Forms.Panel _PicturePanel;
        private System.Windows.Forms.Panel _TextPanel;
        internal System.Windows.Forms.Button _BrowseButton;
        /// <summary>
        /// Field being edited; while null, UpdateValue returns at once.
        /// </summary>
        private BusinessObjectField _Field;
        private System.Windows.Forms.ContextMenu _PictureMenu;
        private System.Windows.Forms.MenuItem _LoadItem;
        private System.Windows.Forms.MenuItem _SaveItem;
        private System.Windows.Forms.MenuItem _ZoomActPixelsItem;
        private System.Windows.Forms.MenuItem _ZoomBestFitItem;
        private System.Windows.Forms.MenuItem _ZoomItem;
        private System.Windows.Forms.SaveFileDialog _SaveFileDialog;
        private FieldMaster _FieldMaster;
		private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolBar _PictureToolbar;
        private System.Windows.Forms.ToolBarButton _LoadButton;
        private System.Windows.Forms.ToolBarButton _SaveButton;
        private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton _ZoomActPixelsButton;
        private System.Windows.Forms.ToolBarButton _ZoomBestFitButton;
        private DevExpress.XtraEditors.PictureEdit _PictureEdit;
        private System.Windows.Forms.MenuItem _ClearItem;
        internal System.Windows.Forms.Button _OpenFileButton;
        private System.Windows.Forms.ToolTip _ToolTip;
        /// <summary>
        /// Source of Service and the target of SetError in ValidateControl.
        /// </summary>
        private BusinessObjectInspector _BOInspector;

		public FileBrowseControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

        /// <summary>
        /// Reads through BusinessObjectInspector, so this throws NullReferenceException until that
        /// property has been set.
        /// </summary>
        public IBOFService Service
        {
            get { return BusinessObjectInspector.Service; }
        }

        /// <summary>
        /// Replaces the designer's default captions and tooltips with strings from the NLS manager;
        /// called on every Field assignment.
        /// </summary>
        private void Localize()
        {
            _LoadItem.Text = Service.NLSManager["FileBrowseControl.LoadItem.Text"];
            _SaveItem.Text = Service.NLSManager["FileBrowseControl.SaveItem.Text"];
            _ClearItem.Text = Service.NLSManager["FileBrowseControl.ClearItem.Text"];
            _ZoomItem.Text = Service.NLSManager["FileBrowseControl._ZoomItem.Text"];
            _ZoomActPixelsItem.Text = Service.NLSManager["FileBrowseControl._ZoomActPixelsItem.Text"];
            _ZoomBestFitItem.Text = Service.NLSManager["FileBrowseControl._ZoomBestFitItem.Text"];
            _ToolTip.SetToolTip(_OpenFileButton, Service.NLSManager["FileBrowseControl._OpenFileButton.ToolTip"]);
            _ToolTip.SetToolTip(_BrowseButton, Service.NLSManager["FileBrowseControl._BrowseButton.ToolTip"]);
        }
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FileBrowseControl));
            this._OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._PicturePanel = new System.Windows.Forms.Panel();
            this._PictureEdit = new DevExpress.XtraEditors.PictureEdit();
            this._PictureMenu = new System.Windows.Forms.ContextMenu();
            this._LoadItem = new System.Windows.Forms.MenuItem();
            this._SaveItem = new System.Windows.Forms.MenuItem();
            this._ClearItem = new System.Windows.Forms.MenuItem();
            this._ZoomItem = new System.Windows.Forms.MenuItem();
            this._ZoomActPixelsItem = new System.Windows.Forms.MenuItem();
            this._ZoomBestFitItem = new System.Windows.Forms.MenuItem();
            this._PictureToolbar = new System.Windows.Forms.ToolBar();
            this._LoadButton = new System.Windows.Forms.ToolBarButton();
            this._SaveButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this._ZoomActPixelsButton = new System.Windows.Forms.ToolBarButton();
            this._ZoomBestFitButton = new System.Windows.Forms.ToolBarButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this._TextPanel = new System.Windows.Forms.Panel();
            this._OpenFileButton = new System.Windows.Forms.Button();
            this._BrowseButton = new System.Windows.Forms.Button();
            this.FieldTextBox = new System.Windows.Forms.TextBox();
            this._SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this._PicturePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._PictureEdit.Properties)).BeginInit();
            this._TextPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _PicturePanel
            // 
            this._PicturePanel.Controls.Add(this._PictureEdit);
            this._PicturePanel.Controls.Add(this._PictureToolbar);
            this._PicturePanel.Dock = System.Windows.Forms.DockStyle.Left;
            this._PicturePanel.Location = new System.Drawing.Point(0, 0);
            this._PicturePanel.Name = "_PicturePanel";
            this._PicturePanel.Size = new System.Drawing.Size(112, 104);
            this._PicturePanel.TabIndex = 0;
            // 
            // _PictureEdit
            // 
            this._PictureEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._PictureEdit.Location = new System.Drawing.Point(8, 8);
            this._PictureEdit.Name = "_PictureEdit";
            this._PictureEdit.Properties.Appearance.Options.UseTextOptions = true;
            this._PictureEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this._PictureEdit.Properties.ContextMenu = this._PictureMenu;
            this._PictureEdit.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            this._PictureEdit.Size = new System.Drawing.Size(96, 88);
            this._PictureEdit.TabIndex = 3;
            this._PictureEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this._PictureEdit_KeyDown);
            this._PictureEdit.DoubleClick += new System.EventHandler(this._PictureEdit_DoubleClick);
            // 
            // _PictureMenu
            // 
            this._PictureMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._LoadItem,
            this._SaveItem,
            this._ClearItem,
            this._ZoomItem});
            // 
            // _LoadItem
            // 
            this._LoadItem.Index = 0;
            this._LoadItem.Text = "Load...";
            this._LoadItem.Click += new System.EventHandler(this._LoadItem_Click);
            // 
            // _SaveItem
            // 
            this._SaveItem.Index = 1;
            this._SaveItem.Text = "Save...";
            this._SaveItem.Click += new System.EventHandler(this._SaveItem_Click);
            // 
            // _ClearItem
            // 
            this._ClearItem.Index = 2;
            this._ClearItem.Text = "Clear";
            this._ClearItem.Click += new System.EventHandler(this._ClearItem_Click);
            // 
            // _ZoomItem
            // 
            this._ZoomItem.Index = 3;
            this._ZoomItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._ZoomActPixelsItem,
            this._ZoomBestFitItem});
            this._ZoomItem.Text = "Zoom";
            // 
            // _ZoomActPixelsItem
            // 
            this._ZoomActPixelsItem.Index = 0;
            this._ZoomActPixelsItem.RadioCheck = true;
            this._ZoomActPixelsItem.Text = "Actual Pixels";
            this._ZoomActPixelsItem.Click += new System.EventHandler(this._ZoomActPixelsItem_Click);
            // 
            // _ZoomBestFitItem
            // 
            this._ZoomBestFitItem.Checked = true;
            this._ZoomBestFitItem.Index = 1;
            this._ZoomBestFitItem.RadioCheck = true;
            this._ZoomBestFitItem.Text = "Best Fit";
            this._ZoomBestFitItem.Click += new System.EventHandler(this._ZoomBestFitItem_Click);
            // 
            // _PictureToolbar
            // 
            this._PictureToolbar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this._PictureToolbar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this._LoadButton,
            this._SaveButton,
            this.toolBarButton3,
            this._ZoomActPixelsButton,
            this._ZoomBestFitButton});
            this._PictureToolbar.DropDownArrows = true;
            this._PictureToolbar.ImageList = this.imageList1;
            this._PictureToolbar.Location = new System.Drawing.Point(0, 0);
            this._PictureToolbar.Name = "_PictureToolbar";
            this._PictureToolbar.ShowToolTips = true;
            this._PictureToolbar.Size = new System.Drawing.Size(112, 28);
            this._PictureToolbar.TabIndex = 2;
            this._PictureToolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this._PictureToolbar_ButtonClick);
            // 
            // _LoadButton
            // 
            this._LoadButton.ImageIndex = 0;
            // 
            // _SaveButton
            // 
            this._SaveButton.ImageIndex = 1;
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // _ZoomActPixelsButton
            // 
            this._ZoomActPixelsButton.ImageIndex = 2;
            this._ZoomActPixelsButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // _ZoomBestFitButton
            // 
            this._ZoomBestFitButton.ImageIndex = 3;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth4Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _TextPanel
            // 
            this._TextPanel.Controls.Add(this._OpenFileButton);
            this._TextPanel.Controls.Add(this._BrowseButton);
            this._TextPanel.Controls.Add(this.FieldTextBox);
            this._TextPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TextPanel.Location = new System.Drawing.Point(112, 0);
            this._TextPanel.Name = "_TextPanel";
            this._TextPanel.Size = new System.Drawing.Size(312, 104);
            this._TextPanel.TabIndex = 6;
            // 
            // _OpenFileButton
            // 
            this._OpenFileButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._OpenFileButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._OpenFileButton.Font = new System.Drawing.Font("Marlett", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
            this._OpenFileButton.Image = ((System.Drawing.Image)(resources.GetObject("_OpenFileButton.Image")));
            this._OpenFileButton.Location = new System.Drawing.Point(272, 44);
            this._OpenFileButton.Name = "_OpenFileButton";
            this._OpenFileButton.Size = new System.Drawing.Size(20, 20);
            this._OpenFileButton.TabIndex = 2;
            this._OpenFileButton.Text = "1";
            this._ToolTip.SetToolTip(this._OpenFileButton, "View file");
            this._OpenFileButton.Click += new System.EventHandler(this._OpenFileButton_Click);
            // 
            // _BrowseButton
            // 
            this._BrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._BrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._BrowseButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this._BrowseButton.Location = new System.Drawing.Point(292, 44);
            this._BrowseButton.Name = "_BrowseButton";
            this._BrowseButton.Size = new System.Drawing.Size(20, 20);
            this._BrowseButton.TabIndex = 3;
            this._BrowseButton.Text = "...";
            this._ToolTip.SetToolTip(this._BrowseButton, "Browse file...");
            this._BrowseButton.Click += new System.EventHandler(this._BrowseButton_Click);
            // 
            // FieldTextBox
            // 
            this.FieldTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.FieldTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.FieldTextBox.Location = new System.Drawing.Point(0, 44);
            this.FieldTextBox.Name = "FieldTextBox";
            this.FieldTextBox.Size = new System.Drawing.Size(272, 20);
            this.FieldTextBox.TabIndex = 1;
            this.FieldTextBox.Text = "";
            this.FieldTextBox.TextChanged += new System.EventHandler(this.FieldTextBox_TextChanged);
            this.FieldTextBox.Leave += new System.EventHandler(this.FieldTextBox_Leave);
            // 
            // FileBrowseControl
            // 
            this.Controls.Add(this._TextPanel);
            this.Controls.Add(this._PicturePanel);
            this.Name = "FileBrowseControl";
            this.Size = new System.Drawing.Size(424, 104);
            this._PicturePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._PictureEdit.Properties)).EndInit();
            this._TextPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Affects only the path text box, not the picture editor.
        /// </summary>
        public Color ControlBackColor
        {
            get
            {
                return FieldTextBox.BackColor;
            }
            set
            {
                FieldTextBox.BackColor = value;
            }
        }
        #endregion
        private bool _ReadOnly = false;
        /// <summary>
        /// Set by every TextChanged, programmatic ones included, so UpdateValue and the browse
        /// handler clear it after writing the text themselves; only typed edits stay marked for
        /// EndEdit.
        /// </summary>
        private bool _FieldTextBoxChanged = false;

        public BusinessObjectInspector BusinessObjectInspector
		{
			get
			{
				return _BOInspector;
			}
			set
			{

                _BOInspector = value;
			}
		}
		public FieldMaster FieldMaster
		{
			get
			{
				return _FieldMaster;
			}
			set
			{
				// The checks below read the FieldMaster getter, so the backing field is assigned
				// first; assigning null throws on the next line.
				_FieldMaster = value;
                SuspendLayout();
                // File edit type shows the picture panel; the layout then depends on
                // IsCategoryUnique and on whether the value is stored as Blob bytes or as a path.
                if(FieldMaster.FieldEditControlType == FieldEditControlType.File)
                {
                    _OpenFileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
                    _PicturePanel.Visible = true;
                    if (FieldMaster.IsCategoryUnique())
                    {
                        _PictureToolbar.Visible = true;
                        if (FieldMaster.DataType == FieldDataType.Blob)
                        {
                            // Blob values have no path to show, so the text panel is hidden and
                            // the picture fills the whole control.
                            _TextPanel.Visible = false;
                            _PicturePanel.Dock = DockStyle.None;
                            _PicturePanel.Dock = DockStyle.Fill;
                            _PictureEdit.Dock = DockStyle.Fill;
                        }
                        else
                        {
                            _TextPanel.Visible = true;
                            _TextPanel.Dock = DockStyle.None;
                            _PicturePanel.Dock = DockStyle.None;
                            // Path values: the path row sits at the bottom and the picture takes
                            // the remaining space.
                            _TextPanel.Dock = DockStyle.Bottom;
                            _PicturePanel.Dock = DockStyle.Fill;
                        }
                        Dock = DockStyle.Fill;
                         
                    }
                    else
                    {
                        // Compact form: no toolbar, and the picture panel is fixed at the designer
                        // size of 112 by 104.
                        _PictureToolbar.Visible = false;
                        if (FieldMaster.DataType == FieldDataType.Blob)
                        {
                            _TextPanel.Visible = false;
                            _PicturePanel.Dock = DockStyle.None;
                            _PicturePanel.Height = 104;
                            _PicturePanel.Width = 112;
                            _PicturePanel.Top = 0;
                            _PicturePanel.Left = 0;
                        }
                        else
                        {
                            _TextPanel.Visible = true;
                            _TextPanel.Dock = DockStyle.None;
                            _PicturePanel.Dock = DockStyle.None;
                            _PicturePanel.Dock = DockStyle.Left;
                            _TextPanel.Dock = DockStyle.Fill;
                        }
                        // Matches the designer height so the 104-pixel picture panel fits.
                        Height = 104;
                    }
                }
                else
                {
                    // Non-File edit type shows only the text box, and the control shrinks to a
                    // single 21-pixel row.
                    _OpenFileDialog.Filter = "All files (*.*)|*.*";
                    _PictureToolbar.Visible = false;
                    _PicturePanel.Visible = false;
                    _TextPanel.Visible = true;
                    _TextPanel.Dock = DockStyle.None;
                    _TextPanel.Dock = DockStyle.Fill;
                    Height = 21;
                }
                ResumeLayout();
			}
		}

        public BusinessObjectField Field
		{
			get
			{
				return _Field;
			}
			set
			{
				// Localize runs before UpdateValue, and both need Service, so
				// BusinessObjectInspector must be assigned before Field.
				_Field=value;
                Localize();
                UpdateValue();
			}
		}


        /// <summary>
        /// Disables the text box, browse button, Load and Clear menu items; Save, the open-file
        /// button and the toolbar stay enabled, but the toolbar's Load button goes through
        /// _BrowseButton_Click, which checks this flag.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return _ReadOnly;
            }
            set
            {
                _ReadOnly = value;
                FieldTextBox.Enabled = !value;
                _BrowseButton.Enabled = !value;
                _LoadItem.Enabled = !value;
                _ClearItem.Enabled = !value;
            }
        }

        /// <summary>
        /// Returns true and clears the error when Field is null or Validate returns no exception;
        /// otherwise shows that exception's message and returns false. An exception thrown by
        /// Validate or SetError is also shown as the error, with a false result.
        /// </summary>
        public bool ValidateControl()
        {
            try
            {
                BusinessObjectInspector inspector = BusinessObjectInspector;
                if (Field != null)
                {
                    Exception e = Field.Validate();
                    if (e != null)
                    {
                        inspector.SetError(this, e.Message);
                        return false;
                    }
                    else
                        inspector.SetError(this, "");
                }
                else
                    inspector.SetError(this, "");
                return true;
            }
            catch (Exception ex)
            {
                BusinessObjectInspector.SetError(this, ex.Message);
                return false;
            }
        }

		public void UpdateValue()
		{
			try
			{
                if (_Field == null)
					return;
                // Picture display only happens for the File edit type; other types only show a
                // placeholder text.
                if (Field.FieldMaster.FieldEditControlType == FieldEditControlType.File)
                {
                    if (Field.FieldMaster.DataType == FieldDataType.Blob)
                    {
                        if (Field.Value != null)
                            try
                            {
                                // Blob values are expected to be raw image file bytes.
                                byte[] image = (byte[])Field.Value;
                                // The stream is kept alive rather than disposed, since a Bitmap
                                // built from a stream needs that stream for the bitmap's lifetime.
                                MemoryStream stm = new MemoryStream(image);
                                Image img = new Bitmap(stm, true);
                                _PictureEdit.Image = img;
                            }
                            catch (Exception ex)
                            {
                                _PictureEdit.Image = null;
                                // Rethrown to the outer catch, which shows the error dialog; the
                                // picture is cleared first so no stale image remains.
                                throw ex;
                            }
                        else
                        {
                            _PictureEdit.Image = null;
                        }
                    }
                    else if (Field.FieldMaster.GetValueType() == typeof(string))
                    {
                        // A null or empty path clears both the picture and the text box instead of
                        // trying to load a file.
                        if (Field.Value != null && (Field.Value as string) != String.Empty)
                        {
                            FieldTextBox.Text = (string)Field.Value;
                            try
                            {
                                // The path is read as an image file from disk; a missing or
                                // non-image file throws and is reported through the outer catch.
                                _PictureEdit.Image = new Bitmap((string)Field.Value);
                            }
                            catch (Exception ex)
                            {
                                _PictureEdit.Image = null;
                                throw ex;

                            }
                        }
                        else
                        {
                            _PictureEdit.Image = null;
                            FieldTextBox.Text = "";
                        }
                    }
                }
                else
                {
                    // For non-File edit types the text box only tells whether a value exists, for
                    // example "(Blob Data)" for any non-null value.
                    FieldTextBox.Text = Field.Value == null ? "(null)" : "(Blob Data)";
                }

                // For string-typed fields the text box ends up holding the raw value whatever the
                // edit type, replacing the placeholder above.
                if (Field.FieldMaster.GetValueType() == typeof(string))
                    FieldTextBox.Text = (string)Field.Value;
                // Undoes the TextChanged flag raised by the assignments above; if an exception
                // skips this line, the flag stays set.
                _FieldTextBoxChanged = false;

			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex,Service.NLSManager["nls_Error"]);
			}
		}
		/// <summary>
		/// Called from browsing and from EndEdit; exceptions are not caught here, so callers show
		/// them.
		/// </summary>
		private void LoadFile(string fileName)
		{
            // Opens an edit on the owning object before the value changes.
            Field.Owner.BeginEdit();
            if (Field.FieldMaster.DataType == FieldDataType.Blob)
            {
                FileInfo fs = new FileInfo(fileName);
                // Buffer sized to the file length, so a 2048-byte file gives a 2048-byte array
                // stored as the field value.
                byte[] image = new byte[fs.Length];
                using (FileStream stm = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    stm.Read(image, 0, image.Length);
                    stm.Close();
                }
                Field.Value = image;
            }
            else
                this.Field.Value = fileName;

        }
		private void _BrowseButton_Click(object sender, System.EventArgs e)
		{
			try
			{
                // This guard makes every route that calls this handler respect ReadOnly: menu,
                // toolbar, double-click and Ctrl+O.
                if (ReadOnly) return;
                DialogResult r = _OpenFileDialog.ShowDialog();
                if (r == DialogResult.OK)
                {
                    LoadFile(_OpenFileDialog.FileName);
                    // Text is set after the value is stored, and the flag is cleared so the next
                    // Leave does not load the same file again.
                    FieldTextBox.Text = _OpenFileDialog.FileName;
                    _FieldTextBoxChanged = false;
                }
               
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex,Service.NLSManager["nls_Error"]);

			}
		}

        private void FieldTextBox_TextChanged(object sender, System.EventArgs e)
        {
            _FieldTextBoxChanged = true;
        }

        /// <summary>
        /// Writes a typed path into the field only if the text changed since the last programmatic
        /// update; for Blob fields the file at that path is read into bytes. If LoadFile throws,
        /// the flag stays set and the next call tries again.
        /// </summary>
        public void EndEdit()
        {
            if (_FieldTextBoxChanged)
            {
                LoadFile(FieldTextBox.Text);
                _FieldTextBoxChanged = false;
            }
        }
        /// <summary>
        /// Focus leaving the text box commits the typed path, with errors shown in a dialog instead
        /// of thrown.
        /// </summary>
        private void FieldTextBox_Leave(object sender, System.EventArgs e)
        {
            try
            {
                EndEdit();
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
            }
        }

        private void _LoadItem_Click(object sender, System.EventArgs e)
        {
            _BrowseButton_Click(sender, e);
        }

        /// <summary>
        /// Clip shows the image at actual size, cropped to the editor; the two zoom items act as a
        /// radio pair.
        /// </summary>
        private void _ZoomActPixelsItem_Click(object sender, System.EventArgs e)
        {
            _ZoomBestFitItem.Checked = false;
            _ZoomActPixelsItem.Checked = true ;
            _PictureEdit.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip;
        }

        /// <summary>
        /// Zoom scales the image to fit the editor; this is also the designer default.
        /// </summary>
        private void _ZoomBestFitItem_Click(object sender, System.EventArgs e)
        {
            _ZoomBestFitItem.Checked = true;
            _ZoomActPixelsItem.Checked = false ;
            _PictureEdit.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
        }

        /// <summary>
        /// Exports only Blob values that are present; the bytes are written unchanged, and
        /// FileMode.Create overwrites an existing file. The filter only shapes the dialog and does
        /// not convert the format.
        /// </summary>
        private void _SaveItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (FieldMaster.DataType != FieldDataType.Blob || Field.Value == null)
                    return;
                _SaveFileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
                if (_SaveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    byte[] image = (byte[])Field.Value;
                    using (FileStream fs = new FileStream(_SaveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        fs.Write(image, 0, image.Length);
                        fs.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
            }
        }

        private void _PictureEdit_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Requires Control alone, so Ctrl+Shift+O does not match.
            if (e.KeyCode == Keys.O && e.Modifiers == Keys.Control)
            {
                _BrowseButton_Click(sender, e);
                e.Handled = true;
                return;
            }
            // Delete is marked handled even when read-only, so the key does nothing further in
            // that case.
            if (e.KeyCode == Keys.Delete)
            {
                if (!ReadOnly)
                    _ClearItem_Click(sender, e);
                e.Handled = true;
                return;
            }

        }

        /// <summary>
        /// The separator button matches none of the checks and is ignored.
        /// </summary>
        private void _PictureToolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if (e.Button == _LoadButton)
            {
                _BrowseButton_Click(sender, e);
                return;
            }

            if (e.Button == _SaveButton)
            {
                _SaveItem_Click(sender, e);
                return;
            }

            // Toolbar zoom buttons reuse the menu handlers, then set their own pushed state so
            // only one zoom button shows as active.
            if (e.Button == _ZoomActPixelsButton)
            {
                _ZoomActPixelsItem_Click(sender, e);
                _ZoomActPixelsButton.Pushed = true;
                _ZoomBestFitButton.Pushed = false;
                return;
            }
            if (e.Button == _ZoomBestFitButton)
            {
                _ZoomBestFitItem_Click(sender, e);
                _ZoomActPixelsButton.Pushed = false;
                _ZoomBestFitButton.Pushed = true;
                return;
            }

        }

        /// <summary>
        /// Has no ReadOnly check of its own; the Delete key checks the flag, and ReadOnly disables
        /// the menu item.
        /// </summary>
        private void _ClearItem_Click(object sender, System.EventArgs e)
        {
            Field.Owner.BeginEdit();
            Field.Value = null;
        }

        private void _PictureEdit_DoubleClick(object sender, System.EventArgs e)
        {
            _BrowseButton_Click(sender, e);
        }

        /// <summary>
        /// Hands the text to the operating system shell, which opens the file with its associated
        /// program; empty text does nothing, and a start failure is not caught here.
        /// </summary>
        private void _OpenFileButton_Click(object sender, System.EventArgs e)
        {
            if (FieldTextBox.Text != String.Empty)
            {
                System.Diagnostics.ProcessStartInfo p = new System.Diagnostics.ProcessStartInfo(FieldTextBox.Text);
                p.UseShellExecute = true;
                System.Diagnostics.Process.Start(p);
            }
        }

	}
}
