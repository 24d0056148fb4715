/*
 * Shows a tabbed dialog that edits one user's role memberships, function permissions and password
 * on a BusinessObject. Execute loads the user's child rows if needed and splits them into role
 * rows and function permission rows. It fills the available lists, then runs the dialog inside a
 * children edit that is committed on OK and cancelled otherwise. The add and remove handlers first
 * collect the chosen items, then call AddRole/RemoveRole or AddFunction/RemoveFunction. Those
 * change the user's Children through the two assigned display lists and keep the available lists
 * in step. The OK button closes the dialog only when ProcessPasswordChange accepts the password
 * boxes.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
    /// <summary>
    /// Each Execute call stores the edited user in _BO, and every add, remove and password method
    /// works on that object until the dialog closes.
    /// </summary>
    public class UserConfigureDialog : Form, IConfigureDialog
    {

		#region Designer generated controls

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage rolesPage;
		private System.Windows.Forms.TabPage functionsPage;
		private System.Windows.Forms.Button addRoleButton;
		private System.Windows.Forms.Button addAllRolesButton;
		private System.Windows.Forms.Button removeRoleButton;
		private System.Windows.Forms.Button removeAllRolesButton;
		private System.Windows.Forms.Label availableRolesLabel;
		private System.Windows.Forms.Label assignedRolesLabel;
		private System.Windows.Forms.ListBox availableRolesListBox;
		private System.Windows.Forms.ListBox assignedRolesListBox;
		private System.Windows.Forms.ListBox assignedFunctionsListBox;
		private System.Windows.Forms.Button removeAllFunctionsButton;
		private System.Windows.Forms.Button removeFunctionButton;
		private System.Windows.Forms.Button addAllFunctionsButton;
		private System.Windows.Forms.Button addFunctionButton;
		private System.Windows.Forms.ListBox availableFunctionsListBox;
		private System.Windows.Forms.Label availableFunctionsLabel;
		private System.Windows.Forms.Label assignedFunctionsLabel;
		#endregion

		#region Variable declaration and definition


		private IBOFService _Service;
		/// <summary>
		/// Role users not yet assigned, loaded with IS_ROLE=1; assigned roles are taken out of it
		/// in Execute and added back by RemoveRole.
		/// </summary>
		private BusinessObjectList _AvailableRoles;
		/// <summary>
		/// Display list over the user's Children that, after Execute, holds only
		/// BOF__SYSTEM_USER_ROLES rows.
		/// </summary>
		private BusinessObjectDisplayList _AssignedRoles;
		/// <summary>
		/// Display list holding the user's permission rows for system functions, split out of the
		/// same Children list as the roles.
		/// </summary>
		private BusinessObjectDisplayList _AssignedFunctions;
		private BusinessObject _BO;
		/// <summary>
		/// Role names and function ids as loaded, used by AddRole and AddFunction to mark a
		/// re-added row Modified instead of New.
		/// </summary>
		private StringCollection originalRoles;
		private StringCollection originalFunctions;
		private System.Windows.Forms.TabPage passwordPage;
		private System.Windows.Forms.Label passwordPageLabel;
		private System.Windows.Forms.TextBox passwordTextBox1;
		private System.Windows.Forms.Label passwordPromptLabel1;
		private System.Windows.Forms.Label passwordPromptLabel2;
		private System.Windows.Forms.TextBox passwordTextBox2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Placeholder put in both password boxes; while both still hold it, ProcessPasswordChange
		/// leaves the stored password untouched.
		/// </summary>
		const string PasswordNotSetString = "************";
		/// <summary>
		/// System commands not assigned to the user, keyed by command id with the display text as
		/// value; being sorted by key, list box index i maps to GetKey(i).
		/// </summary>
		private SortedList _AvailableFunctions;
		/// <summary>
		/// Assigned commands in the same key-to-text form, rebuilt by GetAssignedFunctionsList so
		/// assigned list box indices map to its keys.
		/// </summary>
		private SortedList _AssignedFunctionsList;
		#endregion


        public UserConfigureDialog()
        {
            InitializeComponent();
		}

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

		#region Localize strings

        /// <summary>
        /// Reads every caption through Service.NLSManager, so Service must be set before Execute
        /// calls this.
        /// </summary>
        private void Localize()
        {
            this.Text = Service.NLSManager["UserConfigureDialog.Text"];
            this.rolesPage.Text = Service.NLSManager["UserConfigureDialog.rolesPage.Text"];
            this.functionsPage.Text = Service.NLSManager["UserConfigureDialog.functionsPage.Text"];
            this.availableRolesLabel.Text = Service.NLSManager["UserConfigureDialog.availableRolesLabel.Text"];
            this.assignedRolesLabel.Text = Service.NLSManager["UserConfigureDialog.assignedRolesLabel.Text"];
            this.addRoleButton.Text = Service.NLSManager["UserConfigureDialog.addRoleButton.Text"];
            this.addFunctionButton.Text = Service.NLSManager["UserConfigureDialog.addFunctionButton.Text"];
            this.removeRoleButton.Text = Service.NLSManager["UserConfigureDialog.removeRoleButton.Text"];
            this.removeFunctionButton.Text = Service.NLSManager["UserConfigureDialog.removeFunctionButton.Text"];
            this.addAllRolesButton.Text = Service.NLSManager["UserConfigureDialog.addAllRolesButton.Text"];
            this.addAllFunctionsButton.Text = Service.NLSManager["UserConfigureDialog.addAllFunctionsButton.Text"];
            this.removeAllRolesButton.Text = Service.NLSManager["UserConfigureDialog.removeAllRolesButton.Text"];
            this.removeAllFunctionsButton.Text = Service.NLSManager["UserConfigureDialog.removeAllFunctionsButton.Text"];
            this.passwordPage.Text = Service.NLSManager["UserConfigureDialog.passwordPage.Text"];
            this.passwordPageLabel.Text = Service.NLSManager["UserConfigureDialog.passwordPageLabel.Text"];
            this.passwordPromptLabel1.Text = Service.NLSManager["UserConfigureDialog.passwordPromptLabel1.Text"];
            this.passwordPromptLabel2.Text = Service.NLSManager["UserConfigureDialog.passwordPromptLabel2.Text"];
        }

		#endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// The list boxes' DoubleClick events reuse the single add and remove button handlers. The
        /// cancel button returns Cancel by itself, while the OK button has no DialogResult, so
        /// okButton_Click decides whether the dialog closes.
        /// </summary>
        private void InitializeComponent()
        {
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.rolesPage = new System.Windows.Forms.TabPage();
			this.assignedRolesListBox = new System.Windows.Forms.ListBox();
			this.removeAllRolesButton = new System.Windows.Forms.Button();
			this.removeRoleButton = new System.Windows.Forms.Button();
			this.addAllRolesButton = new System.Windows.Forms.Button();
			this.addRoleButton = new System.Windows.Forms.Button();
			this.availableRolesListBox = new System.Windows.Forms.ListBox();
			this.availableRolesLabel = new System.Windows.Forms.Label();
			this.assignedRolesLabel = new System.Windows.Forms.Label();
			this.functionsPage = new System.Windows.Forms.TabPage();
			this.assignedFunctionsListBox = new System.Windows.Forms.ListBox();
			this.removeAllFunctionsButton = new System.Windows.Forms.Button();
			this.removeFunctionButton = new System.Windows.Forms.Button();
			this.addAllFunctionsButton = new System.Windows.Forms.Button();
			this.addFunctionButton = new System.Windows.Forms.Button();
			this.availableFunctionsListBox = new System.Windows.Forms.ListBox();
			this.availableFunctionsLabel = new System.Windows.Forms.Label();
			this.assignedFunctionsLabel = new System.Windows.Forms.Label();
			this.passwordPage = new System.Windows.Forms.TabPage();
			this.passwordPromptLabel2 = new System.Windows.Forms.Label();
			this.passwordTextBox2 = new System.Windows.Forms.TextBox();
			this.passwordPromptLabel1 = new System.Windows.Forms.Label();
			this.passwordTextBox1 = new System.Windows.Forms.TextBox();
			this.passwordPageLabel = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.rolesPage.SuspendLayout();
			this.functionsPage.SuspendLayout();
			this.passwordPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.okButton.Location = new System.Drawing.Point(312, 328);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 0;
			this.okButton.Text = "Ok";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelButton.Location = new System.Drawing.Point(400, 328);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.rolesPage,
																					  this.functionsPage,
																					  this.passwordPage});
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(488, 312);
			this.tabControl1.TabIndex = 2;
			// 
			// rolesPage
			// 
			this.rolesPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.assignedRolesListBox,
																					this.removeAllRolesButton,
																					this.removeRoleButton,
																					this.addAllRolesButton,
																					this.addRoleButton,
																					this.availableRolesListBox,
																					this.availableRolesLabel,
																					this.assignedRolesLabel});
			this.rolesPage.Location = new System.Drawing.Point(4, 22);
			this.rolesPage.Name = "rolesPage";
			this.rolesPage.Size = new System.Drawing.Size(480, 286);
			this.rolesPage.TabIndex = 0;
			this.rolesPage.Text = "Roles";
			// 
			// assignedRolesListBox
			// 
			this.assignedRolesListBox.Location = new System.Drawing.Point(296, 32);
			this.assignedRolesListBox.Name = "assignedRolesListBox";
			this.assignedRolesListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.assignedRolesListBox.Size = new System.Drawing.Size(176, 225);
			this.assignedRolesListBox.TabIndex = 5;
			this.assignedRolesListBox.DoubleClick += new System.EventHandler(this.removeRoleButton_Click);
			// 
			// removeAllRolesButton
			// 
			this.removeAllRolesButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.removeAllRolesButton.Location = new System.Drawing.Point(184, 160);
			this.removeAllRolesButton.Name = "removeAllRolesButton";
			this.removeAllRolesButton.Size = new System.Drawing.Size(104, 23);
			this.removeAllRolesButton.TabIndex = 4;
			this.removeAllRolesButton.Text = "<<- Remove all";
			this.removeAllRolesButton.Click += new System.EventHandler(this.removeAllRolesButton_Click);
			// 
			// removeRoleButton
			// 
			this.removeRoleButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.removeRoleButton.Location = new System.Drawing.Point(184, 120);
			this.removeRoleButton.Name = "removeRoleButton";
			this.removeRoleButton.Size = new System.Drawing.Size(104, 23);
			this.removeRoleButton.TabIndex = 3;
			this.removeRoleButton.Text = "<- Remove";
			this.removeRoleButton.Click += new System.EventHandler(this.removeRoleButton_Click);
			// 
			// addAllRolesButton
			// 
			this.addAllRolesButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.addAllRolesButton.Location = new System.Drawing.Point(184, 80);
			this.addAllRolesButton.Name = "addAllRolesButton";
			this.addAllRolesButton.Size = new System.Drawing.Size(104, 23);
			this.addAllRolesButton.TabIndex = 2;
			this.addAllRolesButton.Text = "Add All ->>";
			this.addAllRolesButton.Click += new System.EventHandler(this.addAllRolesButton_Click);
			// 
			// addRoleButton
			// 
			this.addRoleButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.addRoleButton.Location = new System.Drawing.Point(184, 40);
			this.addRoleButton.Name = "addRoleButton";
			this.addRoleButton.Size = new System.Drawing.Size(104, 23);
			this.addRoleButton.TabIndex = 1;
			this.addRoleButton.Text = "Add ->";
			this.addRoleButton.Click += new System.EventHandler(this.addRoleButton_Click);
			// 
			// availableRolesListBox
			// 
			this.availableRolesListBox.Location = new System.Drawing.Point(16, 32);
			this.availableRolesListBox.Name = "availableRolesListBox";
			this.availableRolesListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.availableRolesListBox.Size = new System.Drawing.Size(160, 225);
			this.availableRolesListBox.TabIndex = 0;
			this.availableRolesListBox.DoubleClick += new System.EventHandler(this.addRoleButton_Click);
			// 
			// availableRolesLabel
			// 
			this.availableRolesLabel.AutoSize = true;
			this.availableRolesLabel.Location = new System.Drawing.Point(24, 16);
			this.availableRolesLabel.Name = "availableRolesLabel";
			this.availableRolesLabel.Size = new System.Drawing.Size(81, 16);
			this.availableRolesLabel.TabIndex = 6;
			this.availableRolesLabel.Text = "Roles available";
			// 
			// assignedRolesLabel
			// 
			this.assignedRolesLabel.AutoSize = true;
			this.assignedRolesLabel.Location = new System.Drawing.Point(304, 16);
			this.assignedRolesLabel.Name = "assignedRolesLabel";
			this.assignedRolesLabel.Size = new System.Drawing.Size(82, 16);
			this.assignedRolesLabel.TabIndex = 7;
			this.assignedRolesLabel.Text = "Roles assigned";
			// 
			// functionsPage
			// 
			this.functionsPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.assignedFunctionsListBox,
																						this.removeAllFunctionsButton,
																						this.removeFunctionButton,
																						this.addAllFunctionsButton,
																						this.addFunctionButton,
																						this.availableFunctionsListBox,
																						this.availableFunctionsLabel,
																						this.assignedFunctionsLabel});
			this.functionsPage.Location = new System.Drawing.Point(4, 22);
			this.functionsPage.Name = "functionsPage";
			this.functionsPage.Size = new System.Drawing.Size(480, 286);
			this.functionsPage.TabIndex = 1;
			this.functionsPage.Text = "Functions";
			// 
			// assignedFunctionsListBox
			// 
			this.assignedFunctionsListBox.Location = new System.Drawing.Point(296, 32);
			this.assignedFunctionsListBox.Name = "assignedFunctionsListBox";
			this.assignedFunctionsListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.assignedFunctionsListBox.Size = new System.Drawing.Size(176, 225);
			this.assignedFunctionsListBox.TabIndex = 13;
			this.assignedFunctionsListBox.DoubleClick += new System.EventHandler(this.removeFunctionButton_Click);
			// 
			// removeAllFunctionsButton
			// 
			this.removeAllFunctionsButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.removeAllFunctionsButton.Location = new System.Drawing.Point(184, 160);
			this.removeAllFunctionsButton.Name = "removeAllFunctionsButton";
			this.removeAllFunctionsButton.Size = new System.Drawing.Size(104, 23);
			this.removeAllFunctionsButton.TabIndex = 12;
			this.removeAllFunctionsButton.Text = "<<- Remove all";
			this.removeAllFunctionsButton.Click += new System.EventHandler(this.removeAllFunctionsButton_Click);
			// 
			// removeFunctionButton
			// 
			this.removeFunctionButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.removeFunctionButton.Location = new System.Drawing.Point(184, 120);
			this.removeFunctionButton.Name = "removeFunctionButton";
			this.removeFunctionButton.Size = new System.Drawing.Size(104, 23);
			this.removeFunctionButton.TabIndex = 11;
			this.removeFunctionButton.Text = "<- Remove";
			this.removeFunctionButton.Click += new System.EventHandler(this.removeFunctionButton_Click);
			// 
			// addAllFunctionsButton
			// 
			this.addAllFunctionsButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.addAllFunctionsButton.Location = new System.Drawing.Point(184, 80);
			this.addAllFunctionsButton.Name = "addAllFunctionsButton";
			this.addAllFunctionsButton.Size = new System.Drawing.Size(104, 23);
			this.addAllFunctionsButton.TabIndex = 10;
			this.addAllFunctionsButton.Text = "Add All ->>";
			this.addAllFunctionsButton.Click += new System.EventHandler(this.addAllFunctionsButton_Click);
			// 
			// addFunctionButton
			// 
			this.addFunctionButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.addFunctionButton.Location = new System.Drawing.Point(184, 40);
			this.addFunctionButton.Name = "addFunctionButton";
			this.addFunctionButton.Size = new System.Drawing.Size(104, 23);
			this.addFunctionButton.TabIndex = 9;
			this.addFunctionButton.Text = "Add ->";
			this.addFunctionButton.Click += new System.EventHandler(this.addFunctionButton_Click);
			// 
			// availableFunctionsListBox
			// 
			this.availableFunctionsListBox.Location = new System.Drawing.Point(16, 32);
			this.availableFunctionsListBox.Name = "availableFunctionsListBox";
			this.availableFunctionsListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.availableFunctionsListBox.Size = new System.Drawing.Size(160, 225);
			this.availableFunctionsListBox.TabIndex = 8;
			this.availableFunctionsListBox.DoubleClick += new System.EventHandler(this.addFunctionButton_Click);
			// 
			// availableFunctionsLabel
			// 
			this.availableFunctionsLabel.AutoSize = true;
			this.availableFunctionsLabel.Location = new System.Drawing.Point(24, 16);
			this.availableFunctionsLabel.Name = "availableFunctionsLabel";
			this.availableFunctionsLabel.Size = new System.Drawing.Size(101, 16);
			this.availableFunctionsLabel.TabIndex = 14;
			this.availableFunctionsLabel.Text = "Functions available";
			// 
			// assignedFunctionsLabel
			// 
			this.assignedFunctionsLabel.AutoSize = true;
			this.assignedFunctionsLabel.Location = new System.Drawing.Point(304, 16);
			this.assignedFunctionsLabel.Name = "assignedFunctionsLabel";
			this.assignedFunctionsLabel.Size = new System.Drawing.Size(102, 16);
			this.assignedFunctionsLabel.TabIndex = 15;
			this.assignedFunctionsLabel.Text = "Functions assigned";
			// 
			// passwordPage
			// 
			this.passwordPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.passwordPromptLabel2,
																					   this.passwordTextBox2,
																					   this.passwordPromptLabel1,
																					   this.passwordTextBox1,
																					   this.passwordPageLabel});
			this.passwordPage.Location = new System.Drawing.Point(4, 22);
			this.passwordPage.Name = "passwordPage";
			this.passwordPage.Size = new System.Drawing.Size(480, 286);
			this.passwordPage.TabIndex = 2;
			this.passwordPage.Text = "Password";
			// 
			// passwordPromptLabel2
			// 
			this.passwordPromptLabel2.AutoSize = true;
			this.passwordPromptLabel2.Location = new System.Drawing.Point(16, 128);
			this.passwordPromptLabel2.Name = "passwordPromptLabel2";
			this.passwordPromptLabel2.Size = new System.Drawing.Size(115, 16);
			this.passwordPromptLabel2.TabIndex = 4;
			this.passwordPromptLabel2.Text = "Retype new password";
			// 
			// passwordTextBox2
			// 
			this.passwordTextBox2.Font = new System.Drawing.Font("Marlett", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
			this.passwordTextBox2.Location = new System.Drawing.Point(16, 152);
			this.passwordTextBox2.Name = "passwordTextBox2";
			this.passwordTextBox2.PasswordChar = 'h';
			this.passwordTextBox2.Size = new System.Drawing.Size(256, 18);
			this.passwordTextBox2.TabIndex = 3;
			this.passwordTextBox2.Text = "";
			// 
			// passwordPromptLabel1
			// 
			this.passwordPromptLabel1.AutoSize = true;
			this.passwordPromptLabel1.Location = new System.Drawing.Point(16, 64);
			this.passwordPromptLabel1.Name = "passwordPromptLabel1";
			this.passwordPromptLabel1.Size = new System.Drawing.Size(105, 16);
			this.passwordPromptLabel1.TabIndex = 2;
			this.passwordPromptLabel1.Text = "Type new password";
			// 
			// passwordTextBox1
			// 
			this.passwordTextBox1.Font = new System.Drawing.Font("Marlett", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
			this.passwordTextBox1.Location = new System.Drawing.Point(16, 88);
			this.passwordTextBox1.Name = "passwordTextBox1";
			this.passwordTextBox1.PasswordChar = 'h';
			this.passwordTextBox1.Size = new System.Drawing.Size(256, 18);
			this.passwordTextBox1.TabIndex = 1;
			this.passwordTextBox1.Text = "";
			// 
			// passwordPageLabel
			// 
			this.passwordPageLabel.BackColor = System.Drawing.SystemColors.Info;
			this.passwordPageLabel.Location = new System.Drawing.Point(8, 8);
			this.passwordPageLabel.Name = "passwordPageLabel";
			this.passwordPageLabel.Size = new System.Drawing.Size(464, 48);
			this.passwordPageLabel.TabIndex = 0;
			this.passwordPageLabel.Text = "Passwords are applicable only in case of application server authorization mode s" +
				"et in the logon dialog. Otherwise database server or trusted authorization will" +
				" be performed";
			this.passwordPageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// UserConfigureDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(490, 367);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserConfigureDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "UserConfigureDialog";
			this.tabControl1.ResumeLayout(false);
			this.rolesPage.ResumeLayout(false);
			this.functionsPage.ResumeLayout(false);
			this.passwordPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region BOF configure dialog methods

        /// <summary>
        /// Must be assigned before Execute: localization, loading, the object factories and the
        /// permission manager are all reached through it.
        /// </summary>
        public IBOFService Service
        {
            get{return _Service;}
			set{_Service = value;}
        }

		/// <summary>
		/// Runs the same path as Execute; any saving is left to whoever commits the children edit.
		/// </summary>
		public bool ExecuteWithSave(BusinessObject businessObject, params object[] Parameters)
		{
			return Execute( businessObject, Parameters );
		}

        public bool Execute(BusinessObject businessObject, params object[] Parameters)
        {
            try
            {
				Localize();
                _BO = businessObject;
				// Kept so that loading and splitting the children below cannot leave the user's
				// state changed; it is written back just before the edit begins.
				BusinessObjectState state = businessObject.State;

				originalRoles = new StringCollection();
				originalFunctions = new StringCollection();

				// Children are fetched only for a stored user whose list is still empty; a New
				// user, or one whose children are already present, goes straight to the split.
				if( businessObject.Children == null || businessObject.Children.Count == 0 )
				{
					if( businessObject.State != BusinessObjectState.New )
					{
						IBusinessObjectBLL BLL = Service.BLLayers[ businessObject.TableName ];
						BLL.LoadChildren( businessObject, Service.Tables[ "BOF__SYSTEM_USER_ROLES" ],
							Service.Tables[ "BOF__SYSTEM_USER_ROLES" ].Fields[ "USER_NAME" ] );

						// Function permissions are stored as BOF__OBJECT_PERMISSIONS rows with
						// TABLE_NAME SYSTEM_FUNCTIONS and are appended to the same Children list
						// as the role rows.
						BLL = Service.BLLayers[ "BOF__OBJECT_PERMISSIONS" ];
						BusinessObjectList list = BLL.GetObjectList(
							Service.Tables[ "BOF__OBJECT_PERMISSIONS" ],
							"TABLE_NAME=? and USER_NAME=?", "SYSTEM_FUNCTIONS", businessObject[ "USER_NAME" ].Value );

						for( int i = 0; i < list.Count; i ++ )
						{
							businessObject.Children.Add( list[ i ] );
						}
					}
				}

				_AssignedRoles = (BusinessObjectDisplayList) businessObject.Children.GetList();
				_AssignedFunctions = new BusinessObjectDisplayList( (BusinessObjectList) null );
				// The role display list is detached from Children for the split below and linked
				// back afterwards, together with the function list.
				_AssignedRoles.MasterList = null;

				// Rows that are not user-role rows move to _AssignedFunctions; i is not advanced
				// after RemoveAt because the next row slides into index i. The state read before
				// removal is written back, so the move leaves the row's state as it was.
				for( int i = 0; i < _AssignedRoles.Count; )
				{
					if( _AssignedRoles[ i ].TableName != "BOF__SYSTEM_USER_ROLES" )
					{
						BusinessObject bo = _AssignedRoles[ i ];
						_AssignedFunctions.Add( bo );
						originalFunctions.Add( (string) bo[ "OBJECT_NAME" ].Value );
						BusinessObjectState boState = bo.State;
						_AssignedRoles.RemoveAt( i );
						bo.State = boState;
					}
					else
					{
						originalRoles.Add( (string) _AssignedRoles[ i ][ "ROLE_NAME" ].Value );
						i ++;
					}
				}
					
				_AssignedRoles.MasterList = businessObject.Children;
				_AssignedFunctions.MasterList = businessObject.Children;

				passwordTextBox1.Text = PasswordNotSetString;
				passwordTextBox2.Text = PasswordNotSetString;

				// IS_ROLE holds the user type as a number; a role gets neither the password nor
				// the roles tab, and only an application server user keeps the password tab.
				BOFUserType userType = (BOFUserType) Convert.ToInt32( businessObject[ "IS_ROLE" ].Value );

				if( userType != BOFUserType.Role )
				{
					if( userType != BOFUserType.ApplicationServerUser )
					{
						// Setting Parent to null takes the tab page out of the tab control.
						passwordPage.Parent = null;
					}

					IBusinessObjectBLL BLL = Service.BLLayers[ "BOF__SYSTEM_USERS" ];
					_AvailableRoles = BLL.GetObjectList( Service.Tables[ "BOF__SYSTEM_USERS" ], "IS_ROLE=1" );

					// When an assigned role is found in the available list it is removed and i
					// stays put. The next pass then finds nothing for that role and advances, so
					// each assigned role is checked until it is gone.
					for( int i = 0; i < _AssignedRoles.Count; )
					{
						BusinessObject bo = _AvailableRoles.GetByKey( _AssignedRoles[ i ][ "ROLE_NAME" ].Value );
						
						if( bo != null )
						{
							_AvailableRoles.Remove( bo );
						}
						else
						{
							i ++;
						}
					}

					availableRolesListBox.DataSource = _AvailableRoles.GetList();
					assignedRolesListBox.DataSource = _AssignedRoles;
				}
				else
				{
					passwordPage.Parent = null;
					rolesPage.Parent = null;
				}

				// functions
				
				_AvailableFunctions = new SortedList();

				// A command is offered only if no assigned permission row has its key as
				// OBJECT_NAME.
				foreach( DictionaryEntry entry in this._Service.PermissionManager.SystemCommands )
				{
					string value = (string)entry.Value;
					string key = (string)entry.Key;

					if( !_AvailableFunctions.Contains( value ) && _AssignedFunctions.Find( "OBJECT_NAME", key ) == -1 )
					{
						_AvailableFunctions.Add( key, value );
					}
				}

				this.availableFunctionsListBox.DataSource = this.GetAvailableFunctionsList().GetValueList();
				_AssignedFunctionsList = this.GetAssignedFunctionsList();
				this.assignedFunctionsListBox.DataSource = _AssignedFunctionsList.GetValueList();

				businessObject.State = state;
				// Changes made while the dialog is open are kept only on OK; Cancel, closing or an
				// exception cancels the children edit.
				businessObject.BeginChildrenEdit();
				try
				{
					if( this.ShowDialog() == DialogResult.OK )
					{
						businessObject.EndChildrenEdit();
						return true;
					}
					else
					{
						businessObject.CancelChildrenEdit();
						return false;
					}
				}
				catch( Exception e )
				{
					businessObject.CancelChildrenEdit();
					// Rethrown to the outer catch, which shows the error and returns false.
					throw e;
				}
			}
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex,Service.NLSManager["nls_Error"]);
				return false;
			}
		}

		#endregion

		#region Add/remove functions

		/// <summary>
		/// Keeps only assigned rows whose OBJECT_NAME is a known system command, so a permission
		/// for a command that no longer exists is still assigned but not shown.
		/// </summary>
		private SortedList GetAssignedFunctionsList()
		{
			SortedList list = new SortedList();

			for( int i = 0; i < _AssignedFunctions.Count; i ++ )
			{
				if( this._Service.PermissionManager.SystemCommands.ContainsKey( _AssignedFunctions[ i ][ "OBJECT_NAME" ].Value ) )
				{
					list.Add( _AssignedFunctions[ i ][ "OBJECT_NAME" ].Value,
						(string) this._Service.PermissionManager.SystemCommands[ _AssignedFunctions[ i ][ "OBJECT_NAME" ].Value ] );
				}
			}

			return list;
		}

		private SortedList GetAvailableFunctionsList()
		{
			return _AvailableFunctions;
		}

		private void RefreshFunctionsLists()
		{
			// Clearing the data source first makes the list box take the new list as a fresh
			// binding.
			this.availableFunctionsListBox.DataSource = null;
			// A new list each time: bound again to the same list, the list box keeps its old position,
			// which is past the end once the list has shrunk.
			this.availableFunctionsListBox.DataSource = new ArrayList( this.GetAvailableFunctionsList().GetValueList() );
			// Rebuilt from _AssignedFunctions after every add or remove so the keys line up with
			// the new list box order.
			_AssignedFunctionsList = this.GetAssignedFunctionsList();
			this.assignedFunctionsListBox.DataSource = null;
			this.assignedFunctionsListBox.DataSource = _AssignedFunctionsList.GetValueList();
		}

		#endregion

		#region Change password

		private bool ProcessPasswordChange()
		{
			// Either box differing from the placeholder counts as a change. For example, clearing
			// both boxes gives two equal empty strings, and the MD5 hash of the empty string is
			// stored.
			if( passwordTextBox1.Text != UserConfigureDialog.PasswordNotSetString ||
				passwordTextBox2.Text != UserConfigureDialog.PasswordNotSetString )
			{
				if( passwordTextBox1.Text != passwordTextBox2.Text )
				{
					MessageBox.Show( this, _Service.NLSManager[ "err_PasswordsNotMatch" ],
						_Service.NLSManager[ "nls_Error" ], MessageBoxButtons.OK, MessageBoxIcon.Error );
					return false;
				}
				else
				{
					MD5CryptoServiceProvider md5CryptoService = new MD5CryptoServiceProvider();
					byte[] buffer = Encoding.UTF8.GetBytes( this.passwordTextBox1.Text );
					byte[] result = md5CryptoService.ComputeHash( buffer );
					// The password is kept as the Base64 text of the MD5 hash of its UTF-8 bytes.
					_BO[ "USER_PASSWORD" ].Value = Convert.ToBase64String( result );

					return true;
				}
			}
			else
			{
				return true;
			}
		}

		#endregion

		#region Add/remove roles

		private void AddRole( string role )
		{
			// Role rows are keyed by user name and role name; a row still present here is one
			// already assigned or one marked Deleted by an earlier removal.
			BusinessObject membershipBO = _BO.Children.GetByKey( _BO[ "USER_NAME" ].Value, role );
			bool isNewMembership = false;

			if( membershipBO != null )
			{
				isNewMembership = membershipBO.State == BusinessObjectState.Deleted;
				_BO.Children.Remove( membershipBO );
			}

			membershipBO = Service.BusinessObjectFactories[ "BOF__SYSTEM_USER_ROLES" ].CreateBusinessObject(
				Service.Tables[ "BOF__SYSTEM_USER_ROLES" ] );
			membershipBO[ "USER_NAME" ].Value = _BO[ "USER_NAME" ].Value;
			membershipBO[ "ROLE_NAME" ].Value = role;

			// Example: role A was loaded, removed and added again; originalRoles holds A, so the
			// new row is Modified rather than New and will not be inserted a second time.
			if( originalRoles.Contains( role ) || isNewMembership )
			{
				membershipBO.State = BusinessObjectState.Modified;
			}
			else
			{
				membershipBO.State = BusinessObjectState.New;
			}

			_AssignedRoles.Add( membershipBO );
			_BO.State = BusinessObjectState.Modified;

			// The available list is searched by USER_NAME because its entries are role users whose
			// name is the role.
			int index = ( availableRolesListBox.DataSource as BusinessObjectDisplayList ).Find( "USER_NAME", role );

			if( index != -1 )
			{
				( availableRolesListBox.DataSource as BusinessObjectDisplayList ).RemoveAt( index );
			}
		}

		private void RemoveRole( string role )
		{
			BusinessObject bo = _BO.Children.GetByKey( _BO[ "USER_NAME" ].Value, role );
            
			if( bo == null )
				return;

			( assignedRolesListBox.DataSource as BusinessObjectDisplayList ).Remove( bo );
			_BO.State = BusinessObjectState.Modified;

			// A fresh role user is built from the role name so the role shows up again in the
			// available list, without reloading the users table.
			BusinessObject roleUser = Service.BusinessObjectFactories[ "BOF__SYSTEM_USERS" ].CreateBusinessObject(
				Service.Tables[ "BOF__SYSTEM_USERS" ] );
			roleUser[ "USER_NAME" ].Value = role;
			roleUser[ "IS_ROLE" ].Value = true;
			roleUser[ "USER_ENABLED" ].Value = true;
			( availableRolesListBox.DataSource as BusinessObjectDisplayList ).Add( roleUser );
		}

		private void addRoleButton_Click(object sender, System.EventArgs e)
		{
			BusinessObject bo;
			System.Collections.ArrayList al = new System.Collections.ArrayList();

			// Selected items are gathered first because each AddRole removes an entry from the
			// available list and shifts the indices. For example, with indices 1 and 3 selected,
			// removing 1 would move the old 3 to index 2.
			for( int i = 0; i < availableRolesListBox.SelectedIndices.Count; i ++ )
			{
				bo = ( availableRolesListBox.DataSource as BusinessObjectDisplayList )[ availableRolesListBox.SelectedIndices[ i ] ];
				al.Add( bo );
			}

			for( int i = 0; i < al.Count; i ++ )
			{
				AddRole( (string) ( al[ i ] as BusinessObject )[ "USER_NAME" ].Value );
			}
		}

		private void addAllRolesButton_Click(object sender, System.EventArgs e)
		{
			BusinessObject bo;
			System.Collections.ArrayList al = new System.Collections.ArrayList();

			// Every item is collected before any is added, since each AddRole shrinks the list
			// being read.
			for( int i = 0; i < availableRolesListBox.Items.Count; i ++ )
			{
				bo = ( availableRolesListBox.DataSource as BusinessObjectDisplayList )[ i ];
				al.Add( bo );
			}

			for( int i = 0; i < al.Count; i ++ )
			{
				AddRole( (string) ( al[ i ] as BusinessObject )[ "USER_NAME" ].Value );
			}
		}

		private void removeRoleButton_Click(object sender, System.EventArgs e)
		{
			BusinessObject bo;
			System.Collections.ArrayList al = new System.Collections.ArrayList();

			// Collected first for the same reason as adding: each RemoveRole takes an entry out of
			// the assigned list.
			for( int i = 0; i < assignedRolesListBox.SelectedIndices.Count; i ++ )
			{
				bo = ( assignedRolesListBox.DataSource as BusinessObjectDisplayList )[ assignedRolesListBox.SelectedIndices[ i ] ];
				al.Add( bo );
			}

			for( int i = 0; i < al.Count; i ++ )
			{
				RemoveRole( (string) ( al[ i ] as BusinessObject )[ "ROLE_NAME" ].Value );
			}
		}

		private void removeAllRolesButton_Click(object sender, System.EventArgs e)
		{
			BusinessObject bo;
			System.Collections.ArrayList al = new System.Collections.ArrayList();

			for( int i = 0; i < assignedRolesListBox.Items.Count; i ++ )
			{
				bo = ( assignedRolesListBox.DataSource as BusinessObjectDisplayList )[ i ];
				al.Add( bo );
			}

			for( int i = 0; i < al.Count; i ++ )
			{
				RemoveRole( (string) ( al[ i ] as BusinessObject )[ "ROLE_NAME" ].Value );
			}
		}

		#endregion

		#region Add/remove functions

		private void AddFunction( string functionId )
		{
			// Permission rows are keyed by object name, table name and user name, with
			// SYSTEM_FUNCTIONS as the table.
			BusinessObject membershipBO = _BO.Children.GetByKey( functionId, "SYSTEM_FUNCTIONS", _BO[ "USER_NAME" ].Value );
			bool isNewMembership = false;

			if( membershipBO != null )
			{
				isNewMembership = membershipBO.State == BusinessObjectState.Deleted;
				_BO.Children.Remove( membershipBO );
			}

			membershipBO = Service.BusinessObjectFactories[ "BOF__OBJECT_PERMISSIONS" ].CreateBusinessObject(
				Service.Tables[ "BOF__OBJECT_PERMISSIONS" ] );
			membershipBO[ "TABLE_NAME" ].Value = "SYSTEM_FUNCTIONS";
			membershipBO[ "USER_NAME" ].Value = _BO[ "USER_NAME" ].Value;
			membershipBO[ "OBJECT_NAME" ].Value = functionId;
			membershipBO[ "EXECUTE_PERM" ].Value = true;

			// As with roles, a function that was loaded, or whose row was marked Deleted, is
			// re-added as Modified rather than New.
			if( originalFunctions.Contains( functionId ) || isNewMembership )
			{
				membershipBO.State = BusinessObjectState.Modified;
			}
			else
			{
				membershipBO.State = BusinessObjectState.New;
			}

			_AssignedFunctions.Add( membershipBO );
			_BO.State = BusinessObjectState.Modified;

			if( this._AvailableFunctions.ContainsKey( functionId ) )
			{
				// If the last available item is selected, the selection moves up one before that
				// item is removed. Example: 5 items with index 4 selected become 4 items with
				// index 3 selected.
				if( this.availableFunctionsListBox.SelectedIndex == this._AvailableFunctions.Count - 1 )
				{
					this.availableFunctionsListBox.SelectedIndex = this.availableFunctionsListBox.SelectedIndex - 1;
				}

				this._AvailableFunctions.Remove( functionId );
			}
		}

		private void RemoveFunction( string functionId )
		{
			BusinessObject bo = _BO.Children.GetByKey( functionId, "SYSTEM_FUNCTIONS", _BO[ "USER_NAME" ].Value );
            
			if( bo == null )
				return;

			_AssignedFunctions.Remove( bo );
			_BO.State = BusinessObjectState.Modified;

			// SortedList.Add throws on a key already present, so the function must not already be
			// in the available list; its display text comes from SystemCommands again.
			this._AvailableFunctions.Add( functionId, this._Service.PermissionManager.SystemCommands[ functionId ] );
		}

		private void addFunctionButton_Click(object sender, System.EventArgs e)
		{
			string functionId;
			System.Collections.ArrayList al = new System.Collections.ArrayList();

			for( int i = 0; i < availableFunctionsListBox.SelectedIndices.Count; i ++ )
			{
				// The available list box shows _AvailableFunctions values in key order, so a
				// selected index is turned into a command id with GetKey.
				functionId = (string) _AvailableFunctions.GetKey( availableFunctionsListBox.SelectedIndices[ i ] );
				al.Add( functionId );
			}

			for( int i = 0; i < al.Count; i ++ )
			{
				AddFunction( (string) al[ i ] );
			}

			this.RefreshFunctionsLists();
		}

		private void addAllFunctionsButton_Click(object sender, System.EventArgs e)
		{
			string functionId;
			System.Collections.ArrayList al = new System.Collections.ArrayList();

			// Ids are copied out first because AddFunction removes each one from
			// _AvailableFunctions while the loop would still be indexing it.
			for( int i = 0; i < _AvailableFunctions.Count; i ++ )
			{
				functionId = (string) _AvailableFunctions.GetKey( i );
				al.Add( functionId );
			}

			for( int i = 0; i < al.Count; i ++ )
			{
				AddFunction( (string) al[ i ] );
			}

			this.RefreshFunctionsLists();
		}

		private void removeFunctionButton_Click(object sender, System.EventArgs e)
		{
			string functionId;
			BusinessObject functionRow;
			System.Collections.ArrayList al = new System.Collections.ArrayList();

			for( int i = 0; i < assignedFunctionsListBox.SelectedIndices.Count; i ++ )
			{
				// An assigned list index maps to a command id through _AssignedFunctionsList, and
				// the id is then looked up in _AssignedFunctions to find its permission row.
				functionId = ( string ) _AssignedFunctionsList.GetKey( assignedFunctionsListBox.SelectedIndices[ i ] );

				int index = _AssignedFunctions.Find( "OBJECT_NAME", functionId );
				if( index != -1 )
				{
					functionRow = _AssignedFunctions[ index ];
					al.Add( functionRow );
				}
			}

			for( int i = 0; i < al.Count; i ++ )
			{
				RemoveFunction( (string) ( al[ i ] as BusinessObject )[ "OBJECT_NAME" ].Value );
			}

			this.RefreshFunctionsLists();
		}

		private void removeAllFunctionsButton_Click(object sender, System.EventArgs e)
		{
			string functionId;
			BusinessObject functionRow;
			System.Collections.ArrayList al = new System.Collections.ArrayList();

			// Reads every assigned entry before removing any, since RemoveFunction changes
			// _AssignedFunctions and _AvailableFunctions.
			for( int i = 0; i < assignedFunctionsListBox.Items.Count; i ++ )
			{
				functionId = (string) _AssignedFunctionsList.GetKey( i );

				int index = _AssignedFunctions.Find( "OBJECT_NAME", functionId );
				if( index != -1 )
				{
					functionRow = _AssignedFunctions[ index ];
					al.Add( functionRow );
				}
			}

			for( int i = 0; i < al.Count; i ++ )
			{
				RemoveFunction( (string) ( al[ i ] as BusinessObject )[ "OBJECT_NAME" ].Value );
			}

			this.RefreshFunctionsLists();
		}
		#endregion

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// DialogResult None keeps the dialog open after a password mismatch so the user can
			// correct the boxes.
			this.DialogResult = this.ProcessPasswordChange() ? DialogResult.OK : DialogResult.None;
		}
    }
}
