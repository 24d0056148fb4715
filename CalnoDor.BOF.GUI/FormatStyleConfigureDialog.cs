/*
 * Edits a format-style business object in a modal dialog. ExecuteForm reads the object through a
 * FormatStyle into font, size, style, colour and alignment controls, and OkButton_Click writes the
 * controls back into the object's fields, saving them too when ExecuteWithSave was used. Each text
 * box and its list box follow each other through paired handlers guarded by flags. Every visual
 * change redraws a centred sample string into a bitmap that ExampleBox shows. Service must be set
 * before showing, since every error handler reads its NLSManager.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	public class FormatStyleConfigureDialog : System.Windows.Forms.Form, IConfigureDialog
	{
		private System.Windows.Forms.ListBox FontListBox;
		private System.Windows.Forms.TextBox FontTextBox;
		private System.Windows.Forms.TextBox SizeTextBox;
		private System.Windows.Forms.ListBox SizeListBox;
		private System.Windows.Forms.CheckBox BoldCheckBox;
		private System.Windows.Forms.CheckBox ItalicCheckBox;
		private System.Windows.Forms.CheckBox UnderlineCheckBox;
		private System.Windows.Forms.CheckBox StrikeOutCheckBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox ExampleBox;
		private System.Windows.Forms.Button DefaultButton;
		private System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Label label5;
		private IBOFService _Service;
		private BusinessObject _FormatStyle;
		private System.Windows.Forms.ComboBox HAlignmentCombo;
		private System.Windows.Forms.ComboBox VAlignmentCombo;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private DevExpress.XtraEditors.ColorEdit FontColorEdit;
		private DevExpress.XtraEditors.ColorEdit BackColorEdit;
		private Bitmap _SampleBitmap;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Only ExecuteWithSave sets this, and nothing resets it, so later Execute calls on the
		/// same instance also save.
		/// </summary>
		private bool _SaveObject = false;
		public FormatStyleConfigureDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// UpdateSample draws only when FontTextBox holds exactly one of these family names.
			System.Drawing.Text.InstalledFontCollection installedFonts = new System.Drawing.Text.InstalledFontCollection();
			foreach(System.Drawing.FontFamily fontFamily in installedFonts.Families)
			{
				FontListBox.Items.Add(fontFamily.Name);
			}
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.FontListBox = new System.Windows.Forms.ListBox();
			this.FontTextBox = new System.Windows.Forms.TextBox();
			this.SizeTextBox = new System.Windows.Forms.TextBox();
			this.SizeListBox = new System.Windows.Forms.ListBox();
			this.BoldCheckBox = new System.Windows.Forms.CheckBox();
			this.ItalicCheckBox = new System.Windows.Forms.CheckBox();
			this.UnderlineCheckBox = new System.Windows.Forms.CheckBox();
			this.StrikeOutCheckBox = new System.Windows.Forms.CheckBox();
			this.FontColorEdit = new DevExpress.XtraEditors.ColorEdit();
			this.BackColorEdit = new DevExpress.XtraEditors.ColorEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.ExampleBox = new System.Windows.Forms.PictureBox();
			this.DefaultButton = new System.Windows.Forms.Button();
			this.OkButton = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.HAlignmentCombo = new System.Windows.Forms.ComboBox();
			this.VAlignmentCombo = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.FontColorEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BackColorEdit.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// FontListBox
			// 
			this.FontListBox.Location = new System.Drawing.Point(24, 56);
			this.FontListBox.Name = "FontListBox";
			this.FontListBox.Size = new System.Drawing.Size(224, 108);
			this.FontListBox.TabIndex = 0;
			this.FontListBox.SelectedIndexChanged += new System.EventHandler(this.FontListBox_SelectedIndexChanged);
			// 
			// FontTextBox
			// 
			this.FontTextBox.Location = new System.Drawing.Point(24, 32);
			this.FontTextBox.Name = "FontTextBox";
			this.FontTextBox.Size = new System.Drawing.Size(224, 20);
			this.FontTextBox.TabIndex = 1;
			this.FontTextBox.Text = "";
			this.FontTextBox.TextChanged += new System.EventHandler(this.FontTextBox_TextChanged);
			// 
			// SizeTextBox
			// 
			this.SizeTextBox.Location = new System.Drawing.Point(264, 32);
			this.SizeTextBox.Name = "SizeTextBox";
			this.SizeTextBox.Size = new System.Drawing.Size(88, 20);
			this.SizeTextBox.TabIndex = 3;
			this.SizeTextBox.Text = "12";
			this.SizeTextBox.TextChanged += new System.EventHandler(this.SizeTextBox_TextChanged);
			// 
			// SizeListBox
			// 
			this.SizeListBox.Items.AddRange(new object[] {
															 "8",
															 "9",
															 "10",
															 "11",
															 "12",
															 "14",
															 "16",
															 "18",
															 "20",
															 "22",
															 "24",
															 "26",
															 "28",
															 "36",
															 "48",
															 "72"});
			this.SizeListBox.Location = new System.Drawing.Point(264, 56);
			this.SizeListBox.Name = "SizeListBox";
			this.SizeListBox.Size = new System.Drawing.Size(88, 108);
			this.SizeListBox.TabIndex = 2;
			this.SizeListBox.SelectedIndexChanged += new System.EventHandler(this.SizeListBox_SelectedIndexChanged);
			// 
			// BoldCheckBox
			// 
			this.BoldCheckBox.Location = new System.Drawing.Point(24, 176);
			this.BoldCheckBox.Name = "BoldCheckBox";
			this.BoldCheckBox.Size = new System.Drawing.Size(88, 24);
			this.BoldCheckBox.TabIndex = 4;
			this.BoldCheckBox.Text = "Bold";
			this.BoldCheckBox.CheckedChanged += new System.EventHandler(this.BoldCheckBox_CheckedChanged);
			// 
			// ItalicCheckBox
			// 
			this.ItalicCheckBox.Location = new System.Drawing.Point(112, 176);
			this.ItalicCheckBox.Name = "ItalicCheckBox";
			this.ItalicCheckBox.Size = new System.Drawing.Size(80, 24);
			this.ItalicCheckBox.TabIndex = 5;
			this.ItalicCheckBox.Text = "Italic";
			this.ItalicCheckBox.CheckedChanged += new System.EventHandler(this.BoldCheckBox_CheckedChanged);
			// 
			// UnderlineCheckBox
			// 
			this.UnderlineCheckBox.Location = new System.Drawing.Point(192, 176);
			this.UnderlineCheckBox.Name = "UnderlineCheckBox";
			this.UnderlineCheckBox.Size = new System.Drawing.Size(96, 24);
			this.UnderlineCheckBox.TabIndex = 6;
			this.UnderlineCheckBox.Text = "Underline";
			this.UnderlineCheckBox.CheckedChanged += new System.EventHandler(this.BoldCheckBox_CheckedChanged);
			// 
			// StrikeOutCheckBox
			// 
			this.StrikeOutCheckBox.Location = new System.Drawing.Point(288, 176);
			this.StrikeOutCheckBox.Name = "StrikeOutCheckBox";
			this.StrikeOutCheckBox.Size = new System.Drawing.Size(80, 24);
			this.StrikeOutCheckBox.TabIndex = 7;
			this.StrikeOutCheckBox.Text = "Strike Out";
			this.StrikeOutCheckBox.CheckedChanged += new System.EventHandler(this.BoldCheckBox_CheckedChanged);
			// 
			// FontColorEdit
			// 
			this.FontColorEdit.EditValue = System.Drawing.Color.Empty;
			this.FontColorEdit.Location = new System.Drawing.Point(24, 224);
			this.FontColorEdit.Name = "FontColorEdit";
			this.FontColorEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																												   new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.FontColorEdit.Size = new System.Drawing.Size(128, 22);
			this.FontColorEdit.TabIndex = 8;
			this.FontColorEdit.ColorChanged += new System.EventHandler(this.BoldCheckBox_CheckedChanged);
			// 
			// BackColorEdit
			// 
			this.BackColorEdit.EditValue = System.Drawing.Color.Empty;
			this.BackColorEdit.Location = new System.Drawing.Point(216, 224);
			this.BackColorEdit.Name = "BackColorEdit";
			this.BackColorEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																												  new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.BackColorEdit.Size = new System.Drawing.Size(120, 22);
			this.BackColorEdit.TabIndex = 9;
			this.BackColorEdit.ColorChanged += new System.EventHandler(this.BoldCheckBox_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 16);
			this.label1.Name = "label1";
			this.label1.TabIndex = 10;
			this.label1.Text = "Font";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(264, 16);
			this.label2.Name = "label2";
			this.label2.TabIndex = 11;
			this.label2.Text = "Size";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 208);
			this.label3.Name = "label3";
			this.label3.TabIndex = 12;
			this.label3.Text = "Font color";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(216, 208);
			this.label4.Name = "label4";
			this.label4.TabIndex = 13;
			this.label4.Text = "Back color";
			// 
			// ExampleBox
			// 
			this.ExampleBox.BackColor = System.Drawing.SystemColors.Window;
			this.ExampleBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ExampleBox.Location = new System.Drawing.Point(24, 320);
			this.ExampleBox.Name = "ExampleBox";
			this.ExampleBox.Size = new System.Drawing.Size(336, 80);
			this.ExampleBox.TabIndex = 14;
			this.ExampleBox.TabStop = false;
			// 
			// DefaultButton
			// 
			this.DefaultButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.DefaultButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.DefaultButton.Location = new System.Drawing.Point(24, 416);
			this.DefaultButton.Name = "DefaultButton";
			this.DefaultButton.TabIndex = 15;
			this.DefaultButton.Text = "Default";
			this.DefaultButton.Visible = false;
			// 
			// OkButton
			// 
			this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OkButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OkButton.Location = new System.Drawing.Point(192, 416);
			this.OkButton.Name = "OkButton";
			this.OkButton.TabIndex = 16;
			this.OkButton.Text = "Ok";
			this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(280, 416);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 17;
			this.CancelBtn.Text = "Cancel";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(24, 304);
			this.label5.Name = "label5";
			this.label5.TabIndex = 18;
			this.label5.Text = "Example";
			// 
			// HAlignmentCombo
			// 
			this.HAlignmentCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.HAlignmentCombo.Items.AddRange(new object[] {
																 "Left",
																 "Center",
																 "Right"});
			this.HAlignmentCombo.Location = new System.Drawing.Point(24, 272);
			this.HAlignmentCombo.Name = "HAlignmentCombo";
			this.HAlignmentCombo.Size = new System.Drawing.Size(128, 21);
			this.HAlignmentCombo.TabIndex = 19;
			this.HAlignmentCombo.SelectedIndexChanged += new System.EventHandler(this.BoldCheckBox_CheckedChanged);
			// 
			// VAlignmentCombo
			// 
			this.VAlignmentCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.VAlignmentCombo.Items.AddRange(new object[] {
																 "Top",
																 "Middle",
																 "Bottom"});
			this.VAlignmentCombo.Location = new System.Drawing.Point(216, 272);
			this.VAlignmentCombo.Name = "VAlignmentCombo";
			this.VAlignmentCombo.Size = new System.Drawing.Size(121, 21);
			this.VAlignmentCombo.TabIndex = 20;
			this.VAlignmentCombo.SelectedIndexChanged += new System.EventHandler(this.BoldCheckBox_CheckedChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(24, 256);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(152, 23);
			this.label6.TabIndex = 21;
			this.label6.Text = "Horizontal alignment";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(216, 256);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(136, 23);
			this.label7.TabIndex = 22;
			this.label7.Text = "Vertical alignment";
			// 
			// FormatStyleConfigureDialog
			// 
			this.AcceptButton = this.OkButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(378, 456);
			this.Controls.Add(this.VAlignmentCombo);
			this.Controls.Add(this.HAlignmentCombo);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.DefaultButton);
			this.Controls.Add(this.ExampleBox);
			this.Controls.Add(this.BackColorEdit);
			this.Controls.Add(this.FontColorEdit);
			this.Controls.Add(this.StrikeOutCheckBox);
			this.Controls.Add(this.UnderlineCheckBox);
			this.Controls.Add(this.ItalicCheckBox);
			this.Controls.Add(this.BoldCheckBox);
			this.Controls.Add(this.SizeTextBox);
			this.Controls.Add(this.SizeListBox);
			this.Controls.Add(this.FontTextBox);
			this.Controls.Add(this.FontListBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label7);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormatStyleConfigureDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Format Style";
			((System.ComponentModel.ISupportInitialize)(this.FontColorEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BackColorEdit.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region IConfigureDialog Members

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
		public bool Execute(BusinessObject businessObject, params object[] parameters)
		{
			return ExecuteForm(businessObject);
		}

		/// <summary>
		/// Setting the flag makes OkButton_Click also save through the service's BLL layer.
		/// </summary>
		public bool ExecuteWithSave(BusinessObject businessObject,params object[] parameters)
		{
			_SaveObject = true;
			return ExecuteForm(businessObject);
		}
		private bool ExecuteForm(BusinessObject businessObject)
		{
			// The bitmap must exist before the controls are filled below, because their change
			// handlers call UpdateSample, which draws into it.
			_SampleBitmap = new Bitmap(ExampleBox.Width,ExampleBox.Height);
			_FormatStyle = businessObject;
			FormatStyle _FSObject = new FormatStyle();
			_FSObject.AssignFromBusinessObject(_FormatStyle);
			FontTextBox.Text = _FSObject.Font;
			SizeTextBox.Text = _FSObject.FontSize.ToString();
			BoldCheckBox.Checked = _FSObject.Bold;
			ItalicCheckBox.Checked = _FSObject.Italic;
			UnderlineCheckBox.Checked = _FSObject.Underline;
			StrikeOutCheckBox.Checked = _FSObject.Strikeout;
			// Colours are stored as ARGB integers; OkButton_Click converts back with ToArgb.
			FontColorEdit.Color = Color.FromArgb(_FSObject.ForeColor);
			BackColorEdit.Color = Color.FromArgb(_FSObject.BackColor);
			// The stored alignment name is matched by case-insensitive prefix, e.g. "Center"
			// selects index 1; no match gives -1, leaving the combo empty.
			HAlignmentCombo.SelectedIndex = IndexOfCollection(HAlignmentCombo.Items,_FSObject.HAlignment.ToString());
			VAlignmentCombo.SelectedIndex = IndexOfCollection(VAlignmentCombo.Items,_FSObject.VAlignment.ToString());
			DialogResult result = this.ShowDialog();
			return result == DialogResult.OK;
		}
		#endregion

		private void OkButton_Click(object sender, System.EventArgs e)
		{
			// Old values are captured for all ten fields before any write, so if a later write,
			// parse or save throws, the catch restores every field.
			string[] fieldNames = {"BACK_COLOR","FORE_COLOR","FONT_BOLD","FONT_ITALIC","FONT_UNDERLINE","FONT_STRIKEOUT","FONT_SIZE","FONT","VALIGNMENT","HALIGNMENT"};
			object[] oldValues = new object[fieldNames.Length];
			int saved = 0;
			try
			{
				for(;saved < fieldNames.Length;saved ++)
					oldValues[saved] = _FormatStyle[fieldNames[saved]].Value;
				_FormatStyle["BACK_COLOR"].Value = BackColorEdit.Color.ToArgb();
				_FormatStyle["FORE_COLOR"].Value = FontColorEdit.Color.ToArgb();
				_FormatStyle["FONT_BOLD"].Value = BoldCheckBox.Checked;
				_FormatStyle["FONT_ITALIC"].Value = ItalicCheckBox.Checked;
				_FormatStyle["FONT_UNDERLINE"].Value = UnderlineCheckBox.Checked;
				_FormatStyle["FONT_STRIKEOUT"].Value = StrikeOutCheckBox.Checked;
				// The size must parse as an integer here, although UpdateSample accepts any
				// positive float; "10.5" throws and is rolled back.
				_FormatStyle["FONT_SIZE"].Value = int.Parse(SizeTextBox.Text);
				_FormatStyle["FONT"].Value = FontTextBox.Text;
				_FormatStyle["VALIGNMENT"].Value = VAlignmentCombo.SelectedItem.ToString();
				_FormatStyle["HALIGNMENT"].Value = HAlignmentCombo.SelectedItem.ToString();
                if (_SaveObject)
                {
                    // The BLL is picked by the object's table name; a save failure is handled like
                    // any other and the fields are restored.
                    IBusinessObjectBLL _BLL = Service.BLLayers[_FormatStyle.TableName];
                    _BLL.Save(_FormatStyle);
                }
				// Setting DialogResult closes the modal form, so ExecuteForm returns true.
				this.DialogResult = DialogResult.OK;
			}
			catch(Exception ex)
			{
				for(int i = 0;i < saved;i ++)
					_FormatStyle[fieldNames[i]].Value = oldValues[i];
				ExceptionForm.ShowException(ex,_Service.NLSManager["nls_Error"]);
				// None keeps the dialog open so the user can correct the input.
				this.DialogResult  = DialogResult.None;
			}
		}

		private void SizeListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The flag is false while SizeTextBox_TextChanged selects the matching item, so the
			// list does not overwrite partial typing: typing "1" selects "10", but the text stays
			// "1".
			if(_SizeTextBoxChangeFlag && SizeListBox.SelectedItem != null)
				SizeTextBox.Text = SizeListBox.SelectedItem.ToString();
		}

		private int IndexOfCollection(IList col, string s)
		{
			for(int i = 0;i < col.Count;i ++)
			{
				// Items are cast to string and matched by case-insensitive prefix; the first match
				// wins, and an empty s matches index 0.
				if(((string)col[i]).ToUpper().StartsWith(s.ToUpper()))
					return i;
			}
			// -1 means no item starts with s.
			return -1;
		}
		private bool _SizeTextBoxChangeFlag = true;
		private void SizeTextBox_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Suppresses SizeListBox_SelectedIndexChanged while the list follows the typed
				// text.
				_SizeTextBoxChangeFlag = false;
				int index;
				index = IndexOfCollection(SizeListBox.Items,SizeTextBox.Text);
				if(index != -1)
				{
					SizeListBox.SelectedIndex = index;
				}
				UpdateSample();
				_SizeTextBoxChangeFlag = true;
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex,_Service.NLSManager["nls_Error"]);
				this.DialogResult  = DialogResult.None;
			}
		}

		private void FontListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(_FontTextBoxChangeFlag && FontListBox.SelectedItem != null)
				FontTextBox.Text = FontListBox.SelectedItem.ToString();
		}
		private bool _FontTextBoxChangeFlag = true;
		private void FontTextBox_TextChanged(object sender, System.EventArgs e)
		{
			try{
				// Same guard as for size, here for FontListBox_SelectedIndexChanged.
				_FontTextBoxChangeFlag = false;
				int index;
				index = IndexOfCollection(FontListBox.Items,FontTextBox.Text);
				if(index != -1)
				{
					FontListBox.SelectedIndex = index;
				}
				UpdateSample();
				_FontTextBoxChangeFlag = true;
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex,_Service.NLSManager["nls_Error"]);
				this.DialogResult  = DialogResult.None;
			}
		}

		private void UpdateSample()
		{
			try
			{
				float fontSize;
				// IndexOf needs an exact, case-sensitive name match; if it fails or the size is
				// not positive, the previous image stays as it is.
				if(FontListBox.Items.IndexOf(FontTextBox.Text) > -1 && float.TryParse(SizeTextBox.Text, out fontSize) && fontSize > 0)
				{
					using(Graphics graphics = Graphics.FromImage(_SampleBitmap))
					{
						// An empty FontStyle is Regular; each checked box ORs in one flag.
						FontStyle style = new FontStyle();
						if(BoldCheckBox.Checked)
							style |= FontStyle.Bold;
						if(ItalicCheckBox.Checked)
							style |= FontStyle.Italic;
						if(StrikeOutCheckBox.Checked)
							style |= FontStyle.Strikeout;
						if(UnderlineCheckBox.Checked)
							style |= FontStyle.Underline;
						SolidBrush backgroundBrush = new SolidBrush(BackColorEdit.Color);
						SolidBrush foreGroundBrush = new SolidBrush(FontColorEdit.Color);
						Font fontObject = new Font(FontTextBox.Text,fontSize,style);
						graphics.FillRectangle(backgroundBrush,0,0,_SampleBitmap.Width,_SampleBitmap.Height);
						string sampleString = "Sample text";
						SizeF size = graphics.MeasureString(sampleString,fontObject);
						// Centres the text: Width/2 is integer division, e.g. a width of 336 and a
						// text width of 100 give 168 - 50 = 118.
						float xpos = (float)(_SampleBitmap.Width/2 - size.Width/2);
						float ypos = (float)(_SampleBitmap.Height/2 - size.Height/2);
						PointF pos = new PointF(xpos,ypos);
						graphics.DrawString(sampleString,fontObject,foreGroundBrush,pos);
						backgroundBrush.Dispose();
						foreGroundBrush.Dispose();
						fontObject.Dispose();
					}
					// The same bitmap object is assigned each time, so Invalidate forces the
					// repaint of the new content.
					ExampleBox.Image = _SampleBitmap;
					ExampleBox.Invalidate();
				}
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex,_Service.NLSManager["nls_Error"]);
				this.DialogResult  = DialogResult.None;
			}
		}

		/// <summary>
		/// Shared by the style boxes, both colour edits and both alignment combos; the alignment
		/// values do not take part in the drawing.
		/// </summary>
		private void BoldCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateSample();
		}
	}
}
