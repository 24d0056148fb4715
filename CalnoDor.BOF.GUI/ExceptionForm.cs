using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// Modal error box: the message of the exception and of every inner exception, and below it the
	/// full details with the stack traces. It is called from catch blocks, so it never throws.
	/// </summary>
	public class ExceptionForm : System.Windows.Forms.Form
	{
		#region Controls
		private System.Windows.Forms.PictureBox IconBox;
		private System.Windows.Forms.TextBox MessageTextBox;
		private System.Windows.Forms.TextBox DetailsTextBox;
		private System.Windows.Forms.Button OKBtn;
		#endregion

		public ExceptionForm()
		{
			InitializeComponent();
		}

		#region private void InitializeComponent()
		private void InitializeComponent()
		{
			this.IconBox = new System.Windows.Forms.PictureBox();
			this.MessageTextBox = new System.Windows.Forms.TextBox();
			this.DetailsTextBox = new System.Windows.Forms.TextBox();
			this.OKBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// IconBox
			// 
			this.IconBox.Image = SystemIcons.Error.ToBitmap();
			this.IconBox.Location = new System.Drawing.Point(8, 8);
			this.IconBox.Name = "IconBox";
			this.IconBox.Size = new System.Drawing.Size(32, 32);
			// 
			// MessageTextBox
			// 
			this.MessageTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.MessageTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.MessageTextBox.Location = new System.Drawing.Point(48, 8);
			this.MessageTextBox.Multiline = true;
			this.MessageTextBox.Name = "MessageTextBox";
			this.MessageTextBox.ReadOnly = true;
			this.MessageTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.MessageTextBox.Size = new System.Drawing.Size(440, 80);
			this.MessageTextBox.TabIndex = 1;
			// 
			// DetailsTextBox
			// 
			this.DetailsTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.DetailsTextBox.Location = new System.Drawing.Point(8, 96);
			this.DetailsTextBox.Multiline = true;
			this.DetailsTextBox.Name = "DetailsTextBox";
			this.DetailsTextBox.ReadOnly = true;
			this.DetailsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.DetailsTextBox.Size = new System.Drawing.Size(480, 160);
			this.DetailsTextBox.TabIndex = 2;
			this.DetailsTextBox.WordWrap = false;
			// 
			// OKBtn
			// 
			this.OKBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKBtn.Location = new System.Drawing.Point(413, 264);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.TabIndex = 0;
			this.OKBtn.Text = "OK";
			// 
			// ExceptionForm
			// 
			this.AcceptButton = this.OKBtn;
			this.CancelButton = this.OKBtn;
			this.ClientSize = new System.Drawing.Size(496, 295);
			this.Controls.Add(this.IconBox);
			this.Controls.Add(this.MessageTextBox);
			this.Controls.Add(this.DetailsTextBox);
			this.Controls.Add(this.OKBtn);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExceptionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Error";
			this.ResumeLayout(false);
		}
		#endregion

		#region public static void ShowException(Exception ex, string caption)
		/// <summary>
		/// Shows the exception modally. If the form itself cannot be shown, a plain message box
		/// is tried instead, and any failure of that is swallowed as well.
		/// </summary>
		public static void ShowException(Exception ex, string caption)
		{
			try
			{
				ExceptionForm form = new ExceptionForm();
				form.Text = caption;
				form.MessageTextBox.Text = GetMessages(ex);
				form.DetailsTextBox.Text = ex == null ? string.Empty : ex.ToString();
				form.ShowDialog();
				form.Dispose();
			}
			catch
			{
				try
				{
					MessageBox.Show(GetMessages(ex), caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				catch
				{
				}
			}
		}
		#endregion

		/// <summary>
		/// The messages of the exception and of its inner exceptions, outermost first, one
		/// paragraph each.
		/// </summary>
		private static string GetMessages(Exception ex)
		{
			string text = string.Empty;
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				if (text.Length > 0)
					text += "\r\n\r\n";
				text += e.Message;
			}
			return text;
		}
	}
}
