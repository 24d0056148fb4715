using System;
using System.Windows.Forms;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Shown at start when the trial period is over. It closes with OK only after a registration
	/// the service accepted; Exit closes it with Cancel.
	/// </summary>
	internal class TrialOverForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label promptLabel;
		private System.Windows.Forms.Button registerButton;
		private System.Windows.Forms.Button exitButton;
		private DMSGUIService _Service;

		public TrialOverForm(DMSGUIService service)
		{
			InitializeComponent();
			_Service = service;
		}

		private void InitializeComponent()
		{
			this.promptLabel = new System.Windows.Forms.Label();
			this.registerButton = new System.Windows.Forms.Button();
			this.exitButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// promptLabel
			// 
			this.promptLabel.Location = new System.Drawing.Point(16, 16);
			this.promptLabel.Name = "promptLabel";
			this.promptLabel.Size = new System.Drawing.Size(360, 56);
			this.promptLabel.TabIndex = 0;
			this.promptLabel.Text = "The trial period of Business Applications Architect is over. Click \"Register\" to " +
				"enter your registration key or \"Exit\" to close the program.";
			// 
			// registerButton
			// 
			this.registerButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.registerButton.Location = new System.Drawing.Point(200, 88);
			this.registerButton.Name = "registerButton";
			this.registerButton.TabIndex = 1;
			this.registerButton.Text = "Register";
			this.registerButton.Click += new System.EventHandler(this.registerButton_Click);
			// 
			// exitButton
			// 
			this.exitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.exitButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.exitButton.Location = new System.Drawing.Point(296, 88);
			this.exitButton.Name = "exitButton";
			this.exitButton.TabIndex = 2;
			this.exitButton.Text = "Exit";
			// 
			// TrialOverForm
			// 
			this.AcceptButton = this.registerButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.exitButton;
			this.ClientSize = new System.Drawing.Size(392, 126);
			this.Controls.Add(this.exitButton);
			this.Controls.Add(this.registerButton);
			this.Controls.Add(this.promptLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TrialOverForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Trial period is over";
			this.ResumeLayout(false);
		}

		private void registerButton_Click(object sender, System.EventArgs e)
		{
			RegisterProductForm f = new RegisterProductForm(_Service);
			// Setting DialogResult closes this modal form with OK. If the registration is
			// cancelled, this form stays open so the user can retry or exit.
			if(f.ShowDialog(this) == DialogResult.OK)
			{
				this.DialogResult = DialogResult.OK;
			}
		}
	}
}
