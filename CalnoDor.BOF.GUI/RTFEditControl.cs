/*
 * Provides a rich-text editor for one business-object field, with a formatting toolbar above a
 * RichTextBox. Setting Field loads the field's value into the box, and leaving the box writes the
 * box's RTF back through EndEdit. Image-typed fields are stored as bytes in the default encoding,
 * and other fields are stored as strings. Toolbar buttons, Ctrl shortcuts and the context menu
 * call the same box operations, and the SelectionChanged handler keeps the toggle buttons matched
 * to the selection. Loading, saving and error reporting read FieldMaster and the inspector's
 * Service, so the inspector and FieldMaster are expected to be set before Field.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using CalnoDor.BOF;

namespace CalnoDor.BOF.GUI
{
	public class RTFEditControl : System.Windows.Forms.UserControl, IBOInspectorControl
	{
		private System.Windows.Forms.ToolBar _RTFToolbar;
		private System.Windows.Forms.RichTextBox _RTFBox;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.OpenFileDialog _OpenFileDialog;
		private System.Windows.Forms.SaveFileDialog _SaveFileDialog;
		private System.Windows.Forms.FontDialog _FontDialog;
		private System.Windows.Forms.ColorDialog _ColorDialog;
		private System.Windows.Forms.ToolBarButton _OpenButton;
		private System.Windows.Forms.ToolBarButton _SaveAsButton;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton _CopyButton;
		private System.Windows.Forms.ToolBarButton _PasteButton;
		private System.Windows.Forms.ToolBarButton toolBarButton6;
		private System.Windows.Forms.ToolBarButton _FontButton;
		private System.Windows.Forms.ToolBarButton _ColorButton;
		private System.Windows.Forms.ToolBarButton _BoldButton;
		private System.Windows.Forms.ToolBarButton _ItalicButton;
		private System.Windows.Forms.ToolBarButton _UnderlineButton;
		private System.Windows.Forms.ToolBarButton _CutButton;
    	private System.ComponentModel.IContainer components;

		private BusinessObjectInspector  _BOInspector;
		private FieldMaster _FieldMaster;
		private BusinessObjectField _Field;
        private System.Windows.Forms.ToolBarButton _WordWrapButton;
        private System.Windows.Forms.ToolBarButton _AlignLeftButton;
        private System.Windows.Forms.ToolBarButton _AlignCenterButton;
        private System.Windows.Forms.ToolBarButton _AlignRightButton;
        private System.Windows.Forms.ToolBarButton _BulletButton;
        private System.Windows.Forms.ToolBarButton toolBarButton7;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem _CutItem;
        private System.Windows.Forms.MenuItem _CopyItem;
        private System.Windows.Forms.MenuItem _PasteItem;
        private System.Windows.Forms.MenuItem _DeleteItem;
		/// <summary>
		/// Backing value for ReadOnly, which applies it to both the box and the toolbar.
		/// </summary>
		private bool _ReadOnly = false;
		private const int WM_CUT = 0x300;
		private const int WM_COPY = 0x301;
		private const int WM_PASTE = 0x302;
		private const int WM_CLEAR = 0x303;
		private const int WM_UNDO = 0x304;

		public RTFEditControl()
		{
			InitializeComponent();
		}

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
		
		#region Localization
		private void Localize()
		{
		}
		#endregion

		/// <summary>
		/// Delegates to the inspector, so the error handlers below throw if BusinessObjectInspector
		/// was never set.
		/// </summary>
		public CalnoDor.BOF.IBOFService Service
		{
			get { return this.BusinessObjectInspector.Service; }
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RTFEditControl));
            this._RTFToolbar = new System.Windows.Forms.ToolBar();
            this._OpenButton = new System.Windows.Forms.ToolBarButton();
            this._SaveAsButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this._CutButton = new System.Windows.Forms.ToolBarButton();
            this._CopyButton = new System.Windows.Forms.ToolBarButton();
            this._PasteButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
            this._AlignLeftButton = new System.Windows.Forms.ToolBarButton();
            this._AlignCenterButton = new System.Windows.Forms.ToolBarButton();
            this._AlignRightButton = new System.Windows.Forms.ToolBarButton();
            this._WordWrapButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton7 = new System.Windows.Forms.ToolBarButton();
            this._BoldButton = new System.Windows.Forms.ToolBarButton();
            this._ItalicButton = new System.Windows.Forms.ToolBarButton();
            this._UnderlineButton = new System.Windows.Forms.ToolBarButton();
            this._BulletButton = new System.Windows.Forms.ToolBarButton();
            this._FontButton = new System.Windows.Forms.ToolBarButton();
            this._ColorButton = new System.Windows.Forms.ToolBarButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this._RTFBox = new System.Windows.Forms.RichTextBox();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this._CutItem = new System.Windows.Forms.MenuItem();
            this._CopyItem = new System.Windows.Forms.MenuItem();
            this._PasteItem = new System.Windows.Forms.MenuItem();
            this._DeleteItem = new System.Windows.Forms.MenuItem();
            this._OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._FontDialog = new System.Windows.Forms.FontDialog();
            this._ColorDialog = new System.Windows.Forms.ColorDialog();
            this.SuspendLayout();
            // 
            // _RTFToolbar
            // 
            this._RTFToolbar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this._RTFToolbar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this._OpenButton,
            this._SaveAsButton,
            this.toolBarButton3,
            this._CutButton,
            this._CopyButton,
            this._PasteButton,
            this.toolBarButton6,
            this._AlignLeftButton,
            this._AlignCenterButton,
            this._AlignRightButton,
            this._WordWrapButton,
            this.toolBarButton7,
            this._BoldButton,
            this._ItalicButton,
            this._UnderlineButton,
            this._BulletButton,
            this._FontButton,
            this._ColorButton});
            this._RTFToolbar.DropDownArrows = true;
            this._RTFToolbar.ImageList = this.imageList1;
            this._RTFToolbar.Location = new System.Drawing.Point(0, 0);
            this._RTFToolbar.Name = "_RTFToolbar";
            this._RTFToolbar.ShowToolTips = true;
            this._RTFToolbar.Size = new System.Drawing.Size(312, 72);
            this._RTFToolbar.TabIndex = 0;
            this._RTFToolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this._RTFToolbar_ButtonClick);
            // 
            // _OpenButton
            // 
            this._OpenButton.ImageIndex = 0;
            this._OpenButton.ToolTipText = "Open";
            // 
            // _SaveAsButton
            // 
            this._SaveAsButton.ImageIndex = 1;
            this._SaveAsButton.ToolTipText = "Save as";
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // _CutButton
            // 
            this._CutButton.ImageIndex = 2;
            this._CutButton.ToolTipText = "Cut";
            // 
            // _CopyButton
            // 
            this._CopyButton.ImageIndex = 3;
            this._CopyButton.ToolTipText = "Copy";
            // 
            // _PasteButton
            // 
            this._PasteButton.ImageIndex = 4;
            this._PasteButton.ToolTipText = "Paste";
            // 
            // toolBarButton6
            // 
            this.toolBarButton6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // _AlignLeftButton
            // 
            this._AlignLeftButton.ImageIndex = 11;
            this._AlignLeftButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // _AlignCenterButton
            // 
            this._AlignCenterButton.ImageIndex = 14;
            this._AlignCenterButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // _AlignRightButton
            // 
            this._AlignRightButton.ImageIndex = 12;
            this._AlignRightButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // _WordWrapButton
            // 
            this._WordWrapButton.ImageIndex = 10;
            this._WordWrapButton.Pushed = true;
            this._WordWrapButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // toolBarButton7
            // 
            this.toolBarButton7.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // _BoldButton
            // 
            this._BoldButton.ImageIndex = 5;
            this._BoldButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this._BoldButton.ToolTipText = "Bold";
            // 
            // _ItalicButton
            // 
            this._ItalicButton.ImageIndex = 6;
            this._ItalicButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this._ItalicButton.ToolTipText = "Italic";
            // 
            // _UnderlineButton
            // 
            this._UnderlineButton.ImageIndex = 7;
            this._UnderlineButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this._UnderlineButton.ToolTipText = "Underline";
            // 
            // _BulletButton
            // 
            this._BulletButton.ImageIndex = 13;
            this._BulletButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // _FontButton
            // 
            this._FontButton.ImageIndex = 8;
            this._FontButton.ToolTipText = "Select Font";
            // 
            // _ColorButton
            // 
            this._ColorButton.ImageIndex = 9;
            this._ColorButton.ToolTipText = "Select Color";
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _RTFBox
            // 
            this._RTFBox.AcceptsTab = true;
            this._RTFBox.BulletIndent = 2;
            this._RTFBox.ContextMenu = this.contextMenu1;
            this._RTFBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._RTFBox.Location = new System.Drawing.Point(0, 72);
            this._RTFBox.Name = "_RTFBox";
            this._RTFBox.Size = new System.Drawing.Size(312, 160);
            this._RTFBox.TabIndex = 1;
            this._RTFBox.Text = "";
            this._RTFBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._RTFBox_KeyDown);
            this._RTFBox.Leave += new System.EventHandler(this._RTFBox_Leave);
            this._RTFBox.SelectionChanged += new System.EventHandler(this._RTFBox_SelectionChanged);
            this._RTFBox.Enter += new System.EventHandler(this._RTFBox_Enter);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._CutItem,
            this._CopyItem,
            this._PasteItem,
            this._DeleteItem});
            // 
            // _CutItem
            // 
            this._CutItem.Index = 0;
            this._CutItem.Text = "Cut";
            this._CutItem.Click += new System.EventHandler(this._CutItem_Click);
            // 
            // _CopyItem
            // 
            this._CopyItem.Index = 1;
            this._CopyItem.Text = "Copy";
            this._CopyItem.Click += new System.EventHandler(this._CopyItem_Click);
            // 
            // _PasteItem
            // 
            this._PasteItem.Index = 2;
            this._PasteItem.Text = "Paste";
            this._PasteItem.Click += new System.EventHandler(this._PasteItem_Click);
            // 
            // _DeleteItem
            // 
            this._DeleteItem.Index = 3;
            this._DeleteItem.Text = "Delete";
            this._DeleteItem.Click += new System.EventHandler(this._DeleteItem_Click);
            // 
            // _OpenFileDialog
            // 
            this._OpenFileDialog.Filter = "Rich Text (*.rtf)|*.rtf|All files (*.*)|*.*";
            // 
            // RTFEditControl
            // 
            this.Controls.Add(this._RTFBox);
            this.Controls.Add(this._RTFToolbar);
            this.Name = "RTFEditControl";
            this.Size = new System.Drawing.Size(312, 232);
            this.ResumeLayout(false);
        }
		#endregion

		/// <summary>
		/// Commits the box's content whenever focus leaves it; a failure is shown to the user
		/// rather than rethrown, so focus still moves on.
		/// </summary>
		private void _RTFBox_Leave(object sender, System.EventArgs e)
		{
			try
			{
				EndEdit();
			}
			catch(Exception exc)
			{
				ExceptionForm.ShowException(exc, Service.NLSManager["nls_Error"]);
			}
		}

		private void _RTFBox_Enter(object sender, System.EventArgs e)
		{
			// Sets the inspector's WantsEnter flag when the box gains focus; the Leave handler
			// does not clear it.
			this.BusinessObjectInspector.WantsEnter = true;		
		}
		
		private void _RTFToolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			try
			{
				// Buttons are matched by reference; separator buttons match no branch and do
				// nothing.
				if(e.Button == _OpenButton)
					OpenFile();
				else if(e.Button == _SaveAsButton)
					SaveAs();		
				else if(e.Button == _CutButton)
					_RTFBox.Cut();
				else if(e.Button == _CopyButton)
					_RTFBox.Copy();				
				else if(e.Button == _PasteButton)
					_RTFBox.Paste();				
				else if(e.Button == _WordWrapButton)
					_RTFBox.WordWrap = _WordWrapButton.Pushed;				
				else if(e.Button == _BoldButton)
				{
					// XOR flips only the bold bit and keeps the other styles, e.g. Bold|Italic ^
					// Bold gives Italic. SelectionFont is null when the selection mixes fonts, and
					// the resulting exception is caught and shown below.
					SetSelectionFontStyle(_RTFBox.SelectionFont.Style ^ FontStyle.Bold);
					// The button state is read back from the new font rather than toggled, so it
					// always shows the box's actual style.
					_BoldButton.Pushed = _RTFBox.SelectionFont.Bold;
				}
				else if(e.Button == _ItalicButton)
				{
					SetSelectionFontStyle(_RTFBox.SelectionFont.Style ^ FontStyle.Italic);
					_ItalicButton.Pushed = _RTFBox.SelectionFont.Italic;
				}
				else if(e.Button == _UnderlineButton)
				{
					SetSelectionFontStyle(_RTFBox.SelectionFont.Style ^ FontStyle.Underline);
					_UnderlineButton.Pushed = _RTFBox.SelectionFont.Underline;
				}
				else if(e.Button == _FontButton)
					SelectFont();
				else if(e.Button == _ColorButton)
					SelectColor();
				else if(e.Button == _AlignLeftButton)
				{
					_RTFBox.SelectionAlignment = HorizontalAlignment.Left;
					// Re-syncs all three alignment buttons, because a clicked toggle button flips
					// only itself; without this, clicking Center while Left is pushed would leave
					// both pushed.
					_RTFBox_SelectionChanged(sender, EventArgs.Empty);
				}
				else if(e.Button == _AlignCenterButton)
				{
					_RTFBox.SelectionAlignment = HorizontalAlignment.Center;
					_RTFBox_SelectionChanged(sender, EventArgs.Empty);
				}
				else if(e.Button == _AlignRightButton)
				{
					_RTFBox.SelectionAlignment = HorizontalAlignment.Right;
					_RTFBox_SelectionChanged(sender, EventArgs.Empty);
				}
				else if(e.Button == _BulletButton)
				{
					// Flips bullets for the selected paragraphs, then re-syncs the button like the
					// alignment cases.
					_RTFBox.SelectionBullet = !_RTFBox.SelectionBullet;
					_RTFBox_SelectionChanged(sender, EventArgs.Empty);
				}
			}
			catch(Exception exc)
			{
				ExceptionForm.ShowException(exc, Service.NLSManager["nls_Error"]);
			}
		}

		private void _RTFBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			try
			{
				// Modifiers must equal Control exactly, so Ctrl+Shift+B is not handled. Setting
				// Handled keeps the box from processing the key itself.
				if(e.KeyCode == Keys.B && e.Modifiers == Keys.Control)
				{
					SetSelectionFontStyle(_RTFBox.SelectionFont.Style ^ FontStyle.Bold);
					_BoldButton.Pushed = _RTFBox.SelectionFont.Bold;
					e.Handled = true;
				}
				else if(e.KeyCode == Keys.I && e.Modifiers == Keys.Control)
				{
					SetSelectionFontStyle(_RTFBox.SelectionFont.Style ^ FontStyle.Italic);
					_ItalicButton.Pushed = _RTFBox.SelectionFont.Italic;
					e.Handled = true;
				}
				else if(e.KeyCode == Keys.U && e.Modifiers == Keys.Control)
				{
					SetSelectionFontStyle(_RTFBox.SelectionFont.Style ^ FontStyle.Underline);
					_UnderlineButton.Pushed = _RTFBox.SelectionFont.Underline;
					e.Handled = true;
				}
				else if(e.KeyCode == Keys.O && e.Modifiers == Keys.Control)
				{
					OpenFile();
					e.Handled = true;
				}
				else if(e.KeyCode == Keys.S && e.Modifiers == Keys.Control)
				{
					SaveAs();
					e.Handled = true;
				}
			}
			catch(Exception exc)
			{
				ExceptionForm.ShowException(exc, Service.NLSManager["nls_Error"]);
			}			
		}

		/// <summary>
		/// The new Font copies the family and size of the current selection font and applies only
		/// the given style.
		/// </summary>
		private void SetSelectionFontStyle(FontStyle style)
		{
			_RTFBox.SelectionFont = new Font(_RTFBox.SelectionFont, style);
		}

		private void SelectFont()
		{
			if(_FontDialog.ShowDialog() == DialogResult.OK)
				_RTFBox.SelectionFont = _FontDialog.Font;
		}

		private void SelectColor()
		{
			if(_ColorDialog.ShowDialog() == DialogResult.OK)
				_RTFBox.SelectionColor = _ColorDialog.Color;		
		}

		/// <summary>
		/// LoadFile with a path expects RTF content; a non-RTF file raises an exception that the
		/// calling handler shows.
		/// </summary>
		private void OpenFile()
		{
			if(_OpenFileDialog.ShowDialog() == DialogResult.OK)
				_RTFBox.LoadFile(_OpenFileDialog.FileName);
		}

		private void SaveAs()
		{
			// SaveFile writes the box's content as RTF to the chosen path.
			if(_SaveFileDialog.ShowDialog() == DialogResult.OK)
				_RTFBox.SaveFile(_SaveFileDialog.FileName);
		}
		
		/// <summary>
		/// With a mixed-font selection SelectionFont is null and the bold, italic and underline
		/// buttons keep their previous state. Any alignment other than Left or Right lights Center.
		/// </summary>
		private void _RTFBox_SelectionChanged(object sender, System.EventArgs e)
		{
			if(_RTFBox.SelectionFont != null)
			{
				_UnderlineButton.Pushed = _RTFBox.SelectionFont.Underline;
				_BoldButton.Pushed = _RTFBox.SelectionFont.Bold;
				_ItalicButton.Pushed = _RTFBox.SelectionFont.Italic;
			}
			_BulletButton.Pushed = _RTFBox.SelectionBullet;
			if(_RTFBox.SelectionAlignment == HorizontalAlignment.Left)
			{
				_AlignCenterButton.Pushed = false;
				_AlignLeftButton.Pushed = true;
				_AlignRightButton.Pushed = false;
			}
			else if(_RTFBox.SelectionAlignment == HorizontalAlignment.Right)
			{
				_AlignCenterButton.Pushed = false;
				_AlignLeftButton.Pushed = false;
				_AlignRightButton.Pushed = true;
			}
			else
			{
				_AlignCenterButton.Pushed = true;
				_AlignLeftButton.Pushed = false;
				_AlignRightButton.Pushed = false;
			}
		}

		private void _CutItem_Click(object sender, System.EventArgs e)
		{
			_RTFBox.Cut();		
		}

		private void _CopyItem_Click(object sender, System.EventArgs e)
		{
			_RTFBox.Copy();
		}

		private void _PasteItem_Click(object sender, System.EventArgs e)
		{
			_RTFBox.Paste();
		}

		private void _DeleteItem_Click(object sender, System.EventArgs e)
		{
			// Assigning an empty string removes the selection without touching the clipboard,
			// unlike Cut.
			_RTFBox.SelectedText = "";
		}

		#region IBOInspectorControl Members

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

		public BusinessObjectField Field
		{
			get
			{
				return _Field;
			}
			set
			{
				_Field = value;
				Localize();
				// Replacing the field reloads the box immediately, discarding unsaved edits to the
				// previous field.
				UpdateValue();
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
				_FieldMaster = value;
				// The control fills its parent only when IsCategoryUnique returns true.
				if(this._FieldMaster.IsCategoryUnique())
					this.Dock = DockStyle.Fill;
				else
					this.Dock = DockStyle.None;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return _ReadOnly;
			}
			set
			{
				_ReadOnly = value;
				_RTFBox.ReadOnly = value;
				// Disabling the toolbar also blocks Open and Save as, not only formatting.
				_RTFToolbar.Enabled = !value;
			}
		}

		/// <summary>
		/// Returns false and shows the field's validation message on the control. An empty string
		/// clears the error, and a missing field counts as valid.
		/// </summary>
		public bool ValidateControl()
		{
			try
			{
				BusinessObjectInspector objectInspector = this.BusinessObjectInspector;
				if(this.Field != null)
				{
					Exception validationException = this.Field.Validate();
					if(validationException != null)
					{
						objectInspector.SetError(this, validationException.Message);
						return false;
					}
					else
						objectInspector.SetError(this, "");
				}
				else
					objectInspector.SetError(this, "");
				return true;
			}
			catch(Exception exc)
			{
				// Any failure during validation is reported as an error text on the control
				// instead of being thrown.
				this.BusinessObjectInspector.SetError(this, exc.Message);
				return false;
			}
		}

		public void UpdateValue()
		{
			try
			{
				string textValue;
				// Image-typed values are raw bytes decoded with the system default encoding;
				// EndEdit encodes them the same way, so the round trip stays consistent.
				if(this._FieldMaster.DataType == FieldDataType.Image)
					textValue = (_Field == null || _Field.Value == null ?
						string.Empty : System.Text.Encoding.Default.GetString((byte[])_Field.Value));
				else
					textValue = (_Field == null || _Field.Value == null ?
						string.Empty : (string)_Field.Value);
				// Only the prefix decides the format, e.g. "Hello" is loaded as plain Text and
				// "{\rtf1..." is parsed as Rtf.
				if(textValue.StartsWith(@"{\rtf"))
					_RTFBox.Rtf = textValue;
				else
					_RTFBox.Text = textValue;
			}
			catch(Exception exc)
			{
				ExceptionForm.ShowException(exc, Service.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// Opens an edit on the field's owner before assigning. The value is always written as RTF,
		/// even when it was loaded as plain text and even when nothing changed. A null Field throws
		/// here, which the Leave handler catches.
		/// </summary>
		public void EndEdit()
		{
			_Field.Owner.BeginEdit();
			if(this._FieldMaster.DataType == FieldDataType.Image)
				_Field.Value = System.Text.Encoding.Default.GetBytes(_RTFBox.Rtf);
			else
				_Field.Value = _RTFBox.Rtf;
		}

		/// <summary>
		/// Affects only the box's background, not the toolbar's.
		/// </summary>
		public Color ControlBackColor
		{
			get
			{
				return _RTFBox.BackColor;
			}
			set
			{
				_RTFBox.BackColor = value;
			}
		}

		#endregion
	}
}
