/*
 * Shows a modal logon dialog that stores the chosen user name, password and authorization type in
 * the shared security information and then connects. Execute builds the form, fills it from the
 * current security settings and the active data source, shows it and reports whether the dialog
 * ended with OK. In create-repository mode the OK handler connects through the data provider, runs
 * repository creation and disconnects. Otherwise it connects the business service and offers an
 * upgrade when one is needed. The dialog stays open after a failed attempt, and any result other
 * than OK leaves the provider disconnected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using System.Security.Principal;

namespace CalnoDor.DMS.GUI
{
    /// <summary>
    /// Instances are built only by Execute, because the constructor is private.
    /// </summary>
    internal class LogonForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label userNameLabel;
        private System.Windows.Forms.TextBox userNameText;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox passwordText;
        private System.Windows.Forms.Label passwordLabel;
        /// <summary>
        /// Keeps the typed user name while trusted mode replaces it with the Windows account name,
        /// so clearing trusted mode can put it back.
        /// </summary>
        private string oldUserName;
        private System.Windows.Forms.GroupBox AuthorizationTypeGroupBox;
        private System.Windows.Forms.RadioButton trustedCheck;
        private System.Windows.Forms.RadioButton dbServerCheck;
        private System.Windows.Forms.RadioButton appServerCheck;
        private DMSGUIService _Service;	
        /// <summary>
        /// Set by Execute before the dialog is shown, and chooses which branch okButton_Click
        /// takes.
        /// </summary>
        private bool _CreateRepositoryMode;
        /// <summary>
        /// Written by CreateRepository and read straight after it in okButton_Click to decide
        /// whether the dialog may close with OK.
        /// </summary>
        private bool _RepositoryCreated;

        internal DMSGUIService Service
        {
            get
            {
                return this._Service;
            }
            set
            {
                this._Service = value;
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private LogonForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.userNameLabel = new System.Windows.Forms.Label();
            this.userNameText = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.passwordText = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.AuthorizationTypeGroupBox = new System.Windows.Forms.GroupBox();
            this.trustedCheck = new System.Windows.Forms.RadioButton();
            this.dbServerCheck = new System.Windows.Forms.RadioButton();
            this.appServerCheck = new System.Windows.Forms.RadioButton();
            this.AuthorizationTypeGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // userNameLabel
            // 
            this.userNameLabel.Location = new System.Drawing.Point(16, 24);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Size = new System.Drawing.Size(120, 23);
            this.userNameLabel.TabIndex = 0;
            this.userNameLabel.Text = "User name";
            // 
            // userNameText
            // 
            this.userNameText.Location = new System.Drawing.Point(136, 24);
            this.userNameText.Name = "userNameText";
            this.userNameText.Size = new System.Drawing.Size(232, 20);
            this.userNameText.TabIndex = 0;
            this.userNameText.Text = "";
            // 
            // okButton
            // 
            this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.okButton.Location = new System.Drawing.Point(208, 200);
            this.okButton.Name = "okButton";
            this.okButton.TabIndex = 3;
            this.okButton.Text = "Ok";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancelButton.Location = new System.Drawing.Point(304, 200);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            // 
            // passwordText
            // 
            this.passwordText.Font = new System.Drawing.Font("Marlett", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
            this.passwordText.Location = new System.Drawing.Point(137, 64);
            this.passwordText.Name = "passwordText";
            this.passwordText.PasswordChar = '\uF068';
            this.passwordText.Size = new System.Drawing.Size(232, 18);
            this.passwordText.TabIndex = 1;
            this.passwordText.Text = "";
            // 
            // passwordLabel
            // 
            this.passwordLabel.Location = new System.Drawing.Point(16, 64);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(120, 23);
            this.passwordLabel.TabIndex = 4;
            this.passwordLabel.Text = "Password";
            // 
            // AuthorizationTypeGroupBox
            // 
            this.AuthorizationTypeGroupBox.Controls.Add(this.trustedCheck);
            this.AuthorizationTypeGroupBox.Controls.Add(this.dbServerCheck);
            this.AuthorizationTypeGroupBox.Controls.Add(this.appServerCheck);
            this.AuthorizationTypeGroupBox.Location = new System.Drawing.Point(16, 96);
            this.AuthorizationTypeGroupBox.Name = "AuthorizationTypeGroupBox";
            this.AuthorizationTypeGroupBox.Size = new System.Drawing.Size(360, 96);
            this.AuthorizationTypeGroupBox.TabIndex = 5;
            this.AuthorizationTypeGroupBox.TabStop = false;
            this.AuthorizationTypeGroupBox.Text = "Authorization type";
            // 
            // trustedCheck
            // 
            this.trustedCheck.Location = new System.Drawing.Point(16, 64);
            this.trustedCheck.Name = "trustedCheck";
            this.trustedCheck.Size = new System.Drawing.Size(256, 24);
            this.trustedCheck.TabIndex = 2;
            this.trustedCheck.Text = "Trusted authorization";
            this.trustedCheck.CheckedChanged += new System.EventHandler(this.TrustedCheck_CheckedChanged);
            // 
            // dbServerCheck
            // 
            this.dbServerCheck.Location = new System.Drawing.Point(16, 40);
            this.dbServerCheck.Name = "dbServerCheck";
            this.dbServerCheck.Size = new System.Drawing.Size(256, 24);
            this.dbServerCheck.TabIndex = 1;
            this.dbServerCheck.Text = "Database server";
            this.dbServerCheck.CheckedChanged += new System.EventHandler(this.dbServerCheck_CheckedChanged);
            // 
            // appServerCheck
            // 
            this.appServerCheck.Checked = true;
            this.appServerCheck.Location = new System.Drawing.Point(16, 16);
            this.appServerCheck.Name = "appServerCheck";
            this.appServerCheck.Size = new System.Drawing.Size(256, 24);
            this.appServerCheck.TabIndex = 0;
            this.appServerCheck.TabStop = true;
            this.appServerCheck.Text = "Application server";
            this.appServerCheck.CheckedChanged += new System.EventHandler(this.appServerCheck_CheckedChanged);
            // 
            // LogonForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(394, 239);
            this.Controls.Add(this.AuthorizationTypeGroupBox);
            this.Controls.Add(this.passwordText);
            this.Controls.Add(this.userNameText);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.userNameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogonForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Logon";
            this.AuthorizationTypeGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #region UI
        /// <summary>
        /// Reads every caption from _Service, so Service must be assigned first, as Execute does.
        /// </summary>
        private void Localize()
        {
            this.Text = _Service.NLSManager["LogonForm.Text"];
            userNameLabel.Text = _Service.NLSManager["LogonForm.userNameLabel.Text"];
            passwordLabel.Text = _Service.NLSManager["LogonForm.passwordLabel.Text"];
            AuthorizationTypeGroupBox.Text = _Service.NLSManager["LogonForm.AuthorizationTypeGroupBox.Text"];
        }
        #endregion
        #region Methods
        /// <summary>
        /// Returns true only when okButton_Click has set DialogResult to OK. Cancel, Escape or a
        /// declined upgrade all return false, and the form is disposed on every path that reaches
        /// the end.
        /// </summary>
        internal static bool Execute(DMSGUIService service, bool createRepositoryMode)
        {
            LogonForm loginForm = new LogonForm();
            loginForm.Service = service;
            loginForm.Localize();
            // Pre-fills the user name from the security settings now in effect, so a repeated
            // logon starts from the previous user.
            string userName = service.DMSService.BOFService.SecurityInformation.UserName;
            loginForm.userNameText.Text = userName;
            loginForm._CreateRepositoryMode = createRepositoryMode;
            // Setting Checked raises the radio handlers. For trusted sources,
            // TrustedCheck_CheckedChanged saves the pre-filled name in oldUserName and shows the
            // Windows account name instead.
            switch(service.ActiveDataSource.AuthorizationType)
            {
                case AuthorizationType.ApplicationServer:
                    loginForm.appServerCheck.Checked = true;
                    // Repository creation cannot use application-server logon, so an
                    // application-server source falls back to the database-server option.
                    if(loginForm._CreateRepositoryMode)
                    {
                        loginForm.appServerCheck.Enabled = false;
                        loginForm.dbServerCheck.Checked = true;
                    }
                    break;

                case AuthorizationType.DatabaseServer:
                    loginForm.dbServerCheck.Checked = true;
                    break;

                default:
                    loginForm.trustedCheck.Checked = true;
                    break;
            }
            // Applies to every source type, so the application-server option stays unavailable
            // throughout create-repository mode.
            if(loginForm._CreateRepositoryMode)
            {
                loginForm.appServerCheck.Enabled = false;
            }

		    bool result = (loginForm.ShowDialog() == DialogResult.OK);
            loginForm.Dispose();
            return result;
        }
        #endregion


        #region Event handlers
        /// <summary>
        /// The OK button has no DialogResult of its own, so the dialog closes only where this
        /// handler assigns one. If creation fails, nothing is created, or an exception is thrown,
        /// the form stays open for another try.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                if(_CreateRepositoryMode)
                {
                    // Drops any existing connection first, so the Connect below uses the
                    // credentials entered here.
                    this._Service.DMSService.BOFService.DALProvider.Disconnect();
                    this._Service.DMSService.BOFService.SecurityInformation.UserName = userNameText.Text;
                    // Trusted logons send an empty password; the user name is then the Windows
                    // account name shown in the disabled box.
                    this._Service.DMSService.BOFService.SecurityInformation.Password = this.trustedCheck.Checked ? "" : passwordText.Text;
                    if(trustedCheck.Checked)
                    {
                        this._Service.DMSService.BOFService.SecurityInformation.AuthorizationType = AuthorizationType.Trusted;
                    }
                    else
                        if(this.appServerCheck.Checked)
                    {
                        // In this mode both non-trusted choices are stored as DatabaseServer,
                        // which matches the application-server option that Execute disabled.
                        this._Service.DMSService.BOFService.SecurityInformation.AuthorizationType = AuthorizationType.DatabaseServer;
                    }
                    else
                    {
                        this._Service.DMSService.BOFService.SecurityInformation.AuthorizationType = AuthorizationType.DatabaseServer;
                    }
                    // Connects the data provider directly instead of calling BOFService.Connect,
                    // so the repository upgrade check is not run before creation.
                    this._Service.DMSService.BOFService.DALProvider.Connect(this._Service.DMSService.BOFService.SecurityInformation);
                    CreateRepository();
                    // The connection is closed either way; the dialog reports OK only when the
                    // repository was created.
                    this._Service.DMSService.BOFService.DALProvider.Disconnect();
                    // If no repository was created, DialogResult stays unset and the dialog
                    // remains open.
                    if(_RepositoryCreated)
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                }
                else
                {


                    this._Service.DMSService.BOFService.SecurityInformation.UserName = userNameText.Text;
                    this._Service.DMSService.BOFService.SecurityInformation.Password = this.trustedCheck.Checked ? "" : passwordText.Text;
                    if(trustedCheck.Checked)
                    {
                        this._Service.DMSService.BOFService.SecurityInformation.AuthorizationType = AuthorizationType.Trusted;
                    }
                    else
                        if(this.appServerCheck.Checked)
                    {
                        this._Service.DMSService.BOFService.SecurityInformation.AuthorizationType = AuthorizationType.ApplicationServer;
                    }
                    else
                    {
                        this._Service.DMSService.BOFService.SecurityInformation.AuthorizationType = AuthorizationType.DatabaseServer;
                    }

                    // Connects only after all three security values above have been stored.
                    this._Service.DMSService.BOFService.Connect();
                    if(this._Service.DMSService.BOFService.RepositoryUpgradeNeeded())
                    {
                        // A declined or failed upgrade sets Cancel, which closes the dialog, and
                        // Execute then returns false.
                        this.DialogResult = UpgradeRepository() ? DialogResult.OK : DialogResult.Cancel;
                    }
                    else
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                }
                // Any outcome other than OK drops the connection. In create mode the provider has
                // already been disconnected just above.
                if(this.DialogResult != DialogResult.OK)
                {
                    this._Service.DMSService.BOFService.DALProvider.Disconnect();
                }
            }
            catch(Exception ex)
            {
                // The error is shown and the connection dropped, but DialogResult is left
                // untouched, so the user can correct the input and press OK again.
                ExceptionForm.ShowException(ex, this._Service.NLSManager["nls_Error"]);
                this._Service.DMSService.BOFService.DALProvider.Disconnect();
            }
        }

        /// <summary>
        /// Stores the creator form's result in _RepositoryCreated instead of returning it;
        /// okButton_Click reads the field right after this call.
        /// </summary>
        private void CreateRepository()
        {
            RepositoryCreatorForm repCreatorForm = new RepositoryCreatorForm();
            _RepositoryCreated = repCreatorForm.Execute(_Service, RepositoryOperation.Create);
        }

        /// <summary>
        /// Fills the prompt with the current repository version and the constant 3, with No as the
        /// default button. Only a Yes answer runs the upgrade, and its result is returned; No
        /// returns false.
        /// </summary>
        private bool UpgradeRepository()
        {
            string message = string.Format(_Service.NLSManager["nls_UpgradeRepositoryPrompt"], Service.DMSService.BOFService.DALProvider.RepositoryVersion, 3);
            if(MessageBox.Show(this, message, _Service.NLSManager["nls_UpgradeRepository"], MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                == DialogResult.Yes)
            {
                RepositoryCreatorForm repCreatorForm = new RepositoryCreatorForm();
                return repCreatorForm.Execute(_Service, RepositoryOperation.Upgrade);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Trusted logon shows the current Windows account name and locks both boxes. Clearing it
        /// restores the name saved in oldUserName and unlocks the boxes.
        /// </summary>
        private void TrustedCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            if(trustedCheck.Checked)
            {
                oldUserName = userNameText.Text;
                userNameText.Text = WindowsIdentity.GetCurrent().Name;
                userNameText.Enabled = false;
                passwordText.Enabled = false;
            }
            else
            {
                userNameText.Text = oldUserName;
                userNameText.Enabled = true;
                passwordText.Enabled = true;
            }
        }

        /// <summary>
        /// The two server options only move focus to the user name; enabling the boxes is left to
        /// TrustedCheck_CheckedChanged.
        /// </summary>
        private void appServerCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            if(appServerCheck.Checked)
            {

                userNameText.Focus();
            }
        }

        private void dbServerCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            if(dbServerCheck.Checked)
            {
                userNameText.Focus();
            }
        }
    
        #endregion

    }
}
