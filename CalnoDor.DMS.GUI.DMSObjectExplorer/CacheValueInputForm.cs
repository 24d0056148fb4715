/*
 * A modal dialog for picking a date used as a cache key value. The picker starts at today, and the
 * OK and Cancel buttons close the form with the matching DialogResult. The caption and prompt are
 * replaced by localized strings from the service passed to the constructor, and Value returns the
 * chosen date.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalnoDor.DMS.GUI.DMSObjectExplorer
{
	/// <summary>
	/// Summary description for CacheValueInputForm.
	/// </summary>
	public class CacheValueInputForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.DateTimePicker cacheValuePicker;
		private System.Windows.Forms.Label promptLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CacheValueInputForm(DMSGUIService Service)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Starts the picker at today with a zero time part, so the default key is a whole day.
			cacheValuePicker.Value = DateTime.Today;
			// localize
			Text = Service.NLSManager["CacheValueInputForm.Text"];
			promptLabel.Text = Service.NLSManager["CacheValueInputForm.promptLabel.Text"];			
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

		/// <summary>
		/// Returns the picker's DateTime boxed as object, so callers get a date rather than text.
		/// Callers read it after ShowDialog returns OK.
		/// </summary>
		public object Value
		{
			get {return cacheValuePicker.Value;}
		}

		private void InitializeComponent()
		{
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.promptLabel = new System.Windows.Forms.Label();
			this.cacheValuePicker = new System.Windows.Forms.DateTimePicker();
			this.SuspendLayout();
			// 
			// OKBtn
			// 
			this.OKBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.OKBtn.Location = new System.Drawing.Point(128, 80);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.TabIndex = 2;
			this.OKBtn.Text = "Ok";
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CancelBtn.Location = new System.Drawing.Point(224, 80);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 3;
			this.CancelBtn.Text = "Cancel";
			// 
			// promptLabel
			// 
			this.promptLabel.Location = new System.Drawing.Point(8, 8);
			this.promptLabel.Name = "promptLabel";
			this.promptLabel.Size = new System.Drawing.Size(296, 23);
			this.promptLabel.TabIndex = 4;
			this.promptLabel.Text = "Select cache key value";
			// 
			// cacheValuePicker
			// 
			this.cacheValuePicker.Location = new System.Drawing.Point(8, 32);
			this.cacheValuePicker.Name = "cacheValuePicker";
			this.cacheValuePicker.Size = new System.Drawing.Size(296, 20);
			this.cacheValuePicker.TabIndex = 5;
			// 
			// CacheValueInputForm
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(314, 119);
			this.Controls.Add(this.cacheValuePicker);
			this.Controls.Add(this.promptLabel);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.CancelBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CacheValueInputForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Input cache key value";
			this.ResumeLayout(false);

		}
	}
}
