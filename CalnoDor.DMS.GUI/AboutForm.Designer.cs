namespace CalnoDor.DMS.GUI
{
	partial class AboutForm
	{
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
			this.okButton = new System.Windows.Forms.Button();
			this.remarksTextBox = new System.Windows.Forms.TextBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.versionLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.licLabel = new System.Windows.Forms.Label();
			this.RegNameLabel = new System.Windows.Forms.Label();
			this.RegOrganizationLabel = new System.Windows.Forms.Label();
			this.licTypeLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.okButton.Location = new System.Drawing.Point(362, 352);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 0;
			this.okButton.Text = "Ok";			
			// 
			// remarksTextBox
			// 
			this.remarksTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.remarksTextBox.Location = new System.Drawing.Point(16, 264);
			this.remarksTextBox.Multiline = true;
			this.remarksTextBox.Name = "remarksTextBox";
			this.remarksTextBox.ReadOnly = true;
			this.remarksTextBox.Size = new System.Drawing.Size(424, 72);
			this.remarksTextBox.TabIndex = 1;
			this.remarksTextBox.Text = "BA Architect uses Scintilla control Copyright 1998-2003 by Jon Sample, Scintill" +
				"aEditor control copyright TALVORIA Team (www.talvoria.ru)";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image) (resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(460, 112); 
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// versionLabel
			// 
			this.versionLabel.Location = new System.Drawing.Point(16, 120);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(424, 23);
			this.versionLabel.TabIndex = 3;
			this.versionLabel.Text = "Business Application Architect version 1.1 revision 2";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 144);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(304, 23);
			this.label2.TabIndex = 4;
			this.label2.Text = "Copyright DM Automation, 2005 - 2006";
			// 
			// licLabel
			// 
			this.licLabel.Location = new System.Drawing.Point(16, 168);
			this.licLabel.Name = "licLabel";
			this.licLabel.Size = new System.Drawing.Size(304, 23);
			this.licLabel.TabIndex = 5;
			this.licLabel.Text = "The product is licenced to";
			// 
			// RegNameLabel
			// 
			this.RegNameLabel.Location = new System.Drawing.Point(64, 192);
			this.RegNameLabel.Name = "RegNameLabel";
			this.RegNameLabel.Size = new System.Drawing.Size(336, 23);
			this.RegNameLabel.TabIndex = 6;
			this.RegNameLabel.Text = "label4";
			// 
			// RegOrganizationLabel
			// 
			this.RegOrganizationLabel.Location = new System.Drawing.Point(64, 216);
			this.RegOrganizationLabel.Name = "RegOrganizationLabel";
			this.RegOrganizationLabel.Size = new System.Drawing.Size(336, 23);
			this.RegOrganizationLabel.TabIndex = 7;
			this.RegOrganizationLabel.Text = "label5";
			// 
			// licTypeLabel
			// 
			this.licTypeLabel.Location = new System.Drawing.Point(16, 240);
			this.licTypeLabel.Name = "licTypeLabel";
			this.licTypeLabel.Size = new System.Drawing.Size(304, 23);
			this.licTypeLabel.TabIndex = 8;
			this.licTypeLabel.Text = "License Type";
			// 
			// AboutForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(458, 389);
			this.Controls.Add(this.licTypeLabel);
			this.Controls.Add(this.RegOrganizationLabel);
			this.Controls.Add(this.RegNameLabel);
			this.Controls.Add(this.licLabel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.remarksTextBox);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Business Applications Architect";
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.TextBox remarksTextBox;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label RegNameLabel;
		private System.Windows.Forms.Label RegOrganizationLabel;
		private System.Windows.Forms.Label licLabel;
		private System.Windows.Forms.Label licTypeLabel;
		private System.Windows.Forms.Label versionLabel;
	}
}
