/*
 * Shows a registration dialog that collects a name, organization, license type and key and passes
 * them to the business service for registration. If registration succeeds, the same four values
 * are written to a key file in the machine-wide application data folder and the dialog closes with
 * OK. The Evaluate button is the dialog's cancel button. On load the form closes at once with a
 * notice when the service's trial status is 0 or 4. A link label opens a purchase web page in the
 * default browser.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalnoDor.DMS.GUI
{
	internal class RegisterProductForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button registerButton;
		private System.Windows.Forms.Button evaluateButton;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.TextBox organizationTextBox;
		private System.Windows.Forms.TextBox keyTextBox;
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.Label organizationLabel;
		private System.Windows.Forms.Label keyLabel;
		private System.Windows.Forms.Label promptLabel;
		private System.Windows.Forms.LinkLabel getKeyLabel;
		private System.Windows.Forms.ComboBox licenseTypeCombo;
		private System.Windows.Forms.Label licTypeLabel;
		private System.Windows.Forms.PictureBox pictureBox1;
        private DMSGUIService _Service;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The service must be stored before Localize runs, because every caption is read from it.
		/// </summary>
		internal RegisterProductForm(DMSGUIService service)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            _Service = service;

            // Preselects the first license type, so licenseTypeCombo.Text is never empty when
            // registering.
            this.licenseTypeCombo.SelectedIndex = 0;

            this.Localize();
            // Added after Localize because the link covers the whole localized text, and its
            // length is known only once that text is set.
            this.getKeyLabel.Links.Add(0, this.getKeyLabel.Text.Length, "http://www.calnodor.com/purchase.aspx");
		}

        private void Localize()
        {
            this.Text = _Service.NLSManager["RegisterProductForm.Text"];
            promptLabel.Text = _Service.NLSManager["RegisterProductForm.promptLabel.Text"];
            nameLabel.Text = _Service.NLSManager["RegisterProductForm.nameLabel.Text"];
            organizationLabel.Text = _Service.NLSManager["RegisterProductForm.organizationLabel.Text"];
            keyLabel.Text = _Service.NLSManager["RegisterProductForm.keyLabel.Text"];
            getKeyLabel.Text = _Service.NLSManager["RegisterProductForm.getKeyLabel.Text"];
            registerButton.Text = _Service.NLSManager["RegisterProductForm.registerButton.Text"];
            evaluateButton.Text = _Service.NLSManager["RegisterProductForm.evaluateButton.Text"];
            licTypeLabel.Text = _Service.NLSManager["RegisterProductForm.licTypeLabel.Text"];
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RegisterProductForm));
            this.registerButton = new System.Windows.Forms.Button();
            this.evaluateButton = new System.Windows.Forms.Button();
            this.keyLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.organizationTextBox = new System.Windows.Forms.TextBox();
            this.keyTextBox = new System.Windows.Forms.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.organizationLabel = new System.Windows.Forms.Label();
            this.promptLabel = new System.Windows.Forms.Label();
            this.getKeyLabel = new System.Windows.Forms.LinkLabel();
            this.licTypeLabel = new System.Windows.Forms.Label();
            this.licenseTypeCombo = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // registerButton
            // 
            this.registerButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.registerButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.registerButton.Location = new System.Drawing.Point(336, 369);
            this.registerButton.Name = "registerButton";
            this.registerButton.Size = new System.Drawing.Size(96, 23);
            this.registerButton.TabIndex = 0;
            this.registerButton.Text = "Register";
            this.registerButton.Click += new System.EventHandler(this.registerButton_Click);
            // 
            // evaluateButton
            // 
            this.evaluateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.evaluateButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.evaluateButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.evaluateButton.Location = new System.Drawing.Point(456, 369);
            this.evaluateButton.Name = "evaluateButton";
            this.evaluateButton.Size = new System.Drawing.Size(80, 23);
            this.evaluateButton.TabIndex = 1;
            this.evaluateButton.Text = "Evaluate";
            // 
            // keyLabel
            // 
            this.keyLabel.Location = new System.Drawing.Point(176, 248);
            this.keyLabel.Name = "keyLabel";
            this.keyLabel.Size = new System.Drawing.Size(256, 24);
            this.keyLabel.TabIndex = 2;
            this.keyLabel.Text = "Registration key";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(176, 96);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(376, 20);
            this.nameTextBox.TabIndex = 3;
            this.nameTextBox.Text = "";
            // 
            // organizationTextBox
            // 
            this.organizationTextBox.Location = new System.Drawing.Point(176, 152);
            this.organizationTextBox.Name = "organizationTextBox";
            this.organizationTextBox.Size = new System.Drawing.Size(376, 20);
            this.organizationTextBox.TabIndex = 4;
            this.organizationTextBox.Text = "";
            // 
            // keyTextBox
            // 
            this.keyTextBox.AutoSize = false;
            this.keyTextBox.Location = new System.Drawing.Point(176, 272);
            this.keyTextBox.Multiline = true;
            this.keyTextBox.Name = "keyTextBox";
            this.keyTextBox.Size = new System.Drawing.Size(376, 48);
            this.keyTextBox.TabIndex = 6;
            this.keyTextBox.Text = "";
            // 
            // nameLabel
            // 
            this.nameLabel.Location = new System.Drawing.Point(176, 72);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(256, 23);
            this.nameLabel.TabIndex = 6;
            this.nameLabel.Text = "Name";
            // 
            // organizationLabel
            // 
            this.organizationLabel.Location = new System.Drawing.Point(176, 128);
            this.organizationLabel.Name = "organizationLabel";
            this.organizationLabel.Size = new System.Drawing.Size(256, 23);
            this.organizationLabel.TabIndex = 7;
            this.organizationLabel.Text = "Organization";
            // 
            // promptLabel
            // 
            this.promptLabel.BackColor = System.Drawing.SystemColors.Info;
            this.promptLabel.Location = new System.Drawing.Point(176, 16);
            this.promptLabel.Name = "promptLabel";
            this.promptLabel.Size = new System.Drawing.Size(376, 48);
            this.promptLabel.TabIndex = 8;
            this.promptLabel.Text = "Please, provide the following information and press \"Register\" button to register" +
                " the product";
            this.promptLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // getKeyLabel
            // 
            this.getKeyLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.getKeyLabel.Location = new System.Drawing.Point(176, 328);
            this.getKeyLabel.Name = "getKeyLabel";
            this.getKeyLabel.Size = new System.Drawing.Size(376, 40);
            this.getKeyLabel.TabIndex = 9;
            this.getKeyLabel.TabStop = true;
            this.getKeyLabel.Text = "Click here to register and obtain the registration key";
            this.getKeyLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.getKeyLabel_LinkClicked);
            // 
            // licTypeLabel
            // 
            this.licTypeLabel.Location = new System.Drawing.Point(176, 184);
            this.licTypeLabel.Name = "licTypeLabel";
            this.licTypeLabel.Size = new System.Drawing.Size(256, 23);
            this.licTypeLabel.TabIndex = 11;
            this.licTypeLabel.Text = "License Type";
            // 
            // licenseTypeCombo
            // 
            this.licenseTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.licenseTypeCombo.Items.AddRange(new object[] {
                                                                  "Standard",
                                                                  "Site"});
            this.licenseTypeCombo.Location = new System.Drawing.Point(176, 208);
            this.licenseTypeCombo.Name = "licenseTypeCombo";
            this.licenseTypeCombo.Size = new System.Drawing.Size(376, 21);
            this.licenseTypeCombo.TabIndex = 5;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(8, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(160, 352);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 12;
            this.pictureBox1.TabStop = false;
            // 
            // RegisterProductForm
            // 
            this.AcceptButton = this.registerButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.evaluateButton;
            this.ClientSize = new System.Drawing.Size(562, 416);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.licenseTypeCombo);
            this.Controls.Add(this.licTypeLabel);
            this.Controls.Add(this.getKeyLabel);
            this.Controls.Add(this.promptLabel);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.keyTextBox);
            this.Controls.Add(this.organizationTextBox);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.keyLabel);
            this.Controls.Add(this.evaluateButton);
            this.Controls.Add(this.registerButton);
            this.Controls.Add(this.organizationLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterProductForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Register Business Applications Architect";
            this.Load += new System.EventHandler(this.RegisterProductForm_Load);
            this.ResumeLayout(false);

        }
		#endregion

        private void getKeyLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                this.getKeyLabel.Links[this.getKeyLabel.Links.IndexOf(e.Link)].Visited = true;
                string url = e.Link.LinkData as string;
                if(url!=null)
                {
                    if(url.StartsWith("http://"))
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// For trial status 0 or 4 the user is told the product is already registered and the form
        /// closes before it is used.
        /// </summary>
        private void RegisterProductForm_Load(object sender, System.EventArgs e)
        {
            if(_Service.DMSService.BOFService.TrialStatus == 0 ||
                _Service.DMSService.BOFService.TrialStatus == 4)
            {
                MessageBox.Show(this, _Service.NLSManager["nls_AlreadyRegistered"], this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
            }
        }

        /// <summary>
        /// If RegisterProduct returns false or throws, the failure message is shown and the form
        /// stays open. On success the key file is written, and setting OK closes the dialog. An
        /// exception while writing the file is also reported as a failed registration.
        /// </summary>
        private void registerButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                bool res = _Service.DMSService.BOFService.RegisterProduct(nameTextBox.Text, organizationTextBox.Text, licenseTypeCombo.Text, keyTextBox.Text);
                if(!res)
                {
                    MessageBox.Show(this, _Service.NLSManager["nls_RegistrationFailed"], this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                else
                {
                    CreateRegistrationFile();
                    MessageBox.Show(this, _Service.NLSManager["nls_RegistrationOK"], this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.DialogResult = DialogResult.OK;
                }
            }
            catch
            {
                MessageBox.Show(this, _Service.NLSManager["nls_RegistrationFailed"], this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Creates the folder under the common application data path when it is missing. It then
        /// overwrites the key file in UTF-8 with four lines: name, organization, license type and
        /// key, in that order.
        /// </summary>
        private void CreateRegistrationFile()
        {
            string filePath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            filePath += "\\DM Automation\\Business Applications Architect";
            if(!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }
            using(System.IO.StreamWriter w = new System.IO.StreamWriter(filePath + "\\BAArchitect.key", false, System.Text.Encoding.UTF8))
            {
                w.WriteLine(nameTextBox.Text);
                w.WriteLine(organizationTextBox.Text);
                w.WriteLine(licenseTypeCombo.Text);
                w.WriteLine(keyTextBox.Text);
                w.Flush();
                w.Close();
            }
        }

	}
}
