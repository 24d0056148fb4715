/*
 * A modal one-line text prompt. The static Show method builds a new dialog, fills in its caption,
 * label and starting text, and shows it modally. It returns whether OK closed the dialog. The
 * buttons close the dialog through their DialogResult values, and Enter and Escape trigger them
 * through AcceptButton and CancelButton.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	public class InputBox : System.Windows.Forms.Form
	{
    #region Controls
    private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Label InputLabel;
		private System.Windows.Forms.TextBox InputTextBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
    #endregion

    private System.ComponentModel.Container components = null;
		#region public InputBox() 
		public InputBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
					components.Dispose();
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
		private void InitializeComponent() {
			this.CancelBtn = new System.Windows.Forms.Button();
			this.OKBtn = new System.Windows.Forms.Button();
			this.InputLabel = new System.Windows.Forms.Label();
			this.InputTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(296, 72);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 3;
			this.CancelBtn.Text = "Cancel";
			// 
			// OKBtn
			// 
			this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKBtn.Location = new System.Drawing.Point(200, 72);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.TabIndex = 2;
			this.OKBtn.Text = "OK";
			// 
			// InputLabel
			// 
			this.InputLabel.Location = new System.Drawing.Point(8, 8);
			this.InputLabel.Name = "InputLabel";
			this.InputLabel.Size = new System.Drawing.Size(352, 23);
			this.InputLabel.TabIndex = 15;
			this.InputLabel.Text = "Please, enter the value";
			// 
			// InputTextBox
			// 
			this.InputTextBox.Location = new System.Drawing.Point(8, 32);
			this.InputTextBox.Name = "InputTextBox";
			this.InputTextBox.Size = new System.Drawing.Size(360, 20);
			this.InputTextBox.TabIndex = 1;
			this.InputTextBox.Text = "";
			// 
			// InputBox
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(378, 111);
			this.Controls.Add(this.InputTextBox);
			this.Controls.Add(this.InputLabel);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "InputBox";
			this.ResumeLayout(false);
		}
		#endregion
    #endregion

    #region public static bool Show(string caption,string labelText,string defaultValue,out string value) 
    /// <summary>
    /// Returns true only when the dialog result is OK. On Cancel, Escape or closing the window, it
    /// returns false.
    /// </summary>
    static public bool Show(string caption,string labelText,string defaultValue,out string value)
		{
			InputBox box = new InputBox();
			box.Text = caption;
			box.InputLabel.Text = labelText;
			box.InputTextBox.Text = defaultValue;

			bool	ReturnValue = box.ShowDialog() == DialogResult.OK;
			// On any result other than OK, value is the untouched defaultValue. For example, with
			// default "10", typing "25" and pressing Escape gives false and "10".
			value = ReturnValue?box.InputTextBox.Text:defaultValue;
			return ReturnValue;
		}
    #endregion
  }
}
