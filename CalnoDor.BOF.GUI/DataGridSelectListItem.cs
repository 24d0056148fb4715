/*
 * A grid cell editor that lets the user pick a value for a BusinessObjectField. It shows a
 * read-only text box with a button that opens SelectListItemForm. Setting Field stores it and
 * refreshes the shown text at once. Typing a printable character opens the picker, seeded with
 * that character, and Backspace or Delete clears both the value and the link object. ReadOnly has
 * no field of its own: it is held as the select button's enabled state, and each editing path
 * checks it first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	/// <summary> 
	/// Grid cell editor that selects a field value from a list.
	/// </summary>
	public class DataGridSelectListItem : System.Windows.Forms.UserControl
	{
		internal System.Windows.Forms.Button SelectButton;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private BusinessObjectField _Field = null;
		internal DataGridSelectListItem()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SelectButton = new System.Windows.Forms.Button();
            this.FieldTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // SelectButton
            // 
            this.SelectButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.SelectButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SelectButton.Font = new System.Drawing.Font("Marlett", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.SelectButton.Location = new System.Drawing.Point(211, 0);
            this.SelectButton.Name = "SelectButton";
            this.SelectButton.Size = new System.Drawing.Size(21, 21);
            this.SelectButton.TabIndex = 1;
            this.SelectButton.Text = "\uF073";
            this.SelectButton.Click += new System.EventHandler(this.SelectButton_Click);
            // 
            // FieldTextBox
            // 
            this.FieldTextBox.AutoSize = false;
            this.FieldTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.FieldTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.FieldTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FieldTextBox.Location = new System.Drawing.Point(0, 0);
            this.FieldTextBox.Name = "FieldTextBox";
            this.FieldTextBox.ReadOnly = true;
            this.FieldTextBox.Size = new System.Drawing.Size(211, 21);
            this.FieldTextBox.TabIndex = 0;
            this.FieldTextBox.Text = "";
            this.FieldTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FieldTextBox_KeyDown);
            this.FieldTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FieldTextBox_KeyPress);
            // 
            // DataGridSelectListItem
            // 
            this.Controls.Add(this.FieldTextBox);
            this.Controls.Add(this.SelectButton);
            this.Name = "DataGridSelectListItem";
            this.Size = new System.Drawing.Size(232, 21);
            this.ResumeLayout(false);

        }
		#endregion
		internal System.Windows.Forms.TextBox FieldTextBox;
		public new bool Focused
		{
            // The control counts as focused when either child control has focus.
            get { return FieldTextBox.Focused || SelectButton.Focused;}
		}
        public new void Focus()
        {
            FieldTextBox.Focus();
        }
        public BusinessObjectField Field
		{
			set 
			{
				_Field = value;
				UpdateValue();
			}
			get {return _Field;}
		}
        public IBOFService Service
		{
			get 
			{ 
				// Reached through the field's master and owner; with no field set this returns
				// null.
				if(_Field != null) return _Field.FieldMaster.Owner.Service; 
				return null;
			}
		}
        public void UpdateValue()
        {
            string strVal = "";
            // With no field, or a null value, the text box is set to an empty string.
            if (_Field != null && _Field.Value != null)
            {
                if (_Field.FieldMaster.LinkTable != null)
                {
                    // A cached LinkObject is used when present. Otherwise the linked record is
                    // loaded through the service layer named by the link table, with the field
                    // value as its single key. A null result shows as empty text.
                    BusinessObject obj = (_Field.LinkObject != null ? _Field.LinkObject : Service.BLLayers[_Field.FieldMaster.LinkTable.TableName].Load(_Field.FieldMaster.LinkTable, new object[] { _Field.Value }));
                    strVal = (obj == null ? "" : obj[obj.TableMaster.DisplayField].Value.ToString());
                }
                else strVal = _Field.ToString();
            }
            UpdateValue(strVal);
         }
         public void UpdateValue(string DisplayValue)
        {
            // ReadOnly is lifted only for the assignment and then set back to its earlier state.
            bool wasReadOnly = FieldTextBox.ReadOnly;
            FieldTextBox.ReadOnly = false;
            FieldTextBox.Text = DisplayValue;
            FieldTextBox.ReadOnly = wasReadOnly;
		}

		private void ExecuteListItemDialog(string InitialText)
		{
			if(ReadOnly) return;
			if( Field != null)
			{
				string Title;
				object o=null;
				SelectListItemForm f = new SelectListItemForm();

				// A linked field gives the dialog its table metadata and the table's display name
				// as title. Any other field gives its standard values and a localized title.
				if (Field.FieldMaster.LinkTable != null)
				{
					o = Field.FieldMaster.LinkTable;
					Title = Field.FieldMaster.LinkTable.DisplayName;
				}
				else 
				{
					Title = Service.NLSManager["SelectListItemForm.Text"];
					o = Field.GetStandardValues();
				}
				// Only a confirmed choice reaches this block, which calls BeginEdit on the owner
				// before changing the field.
				if (f.Execute(o,Field.Value,Title,InitialText))
				{
					Field.Owner.BeginEdit();
					if (f.Value is BusinessObject)
					{
						Field.LinkObject = f.Value as BusinessObject;
						// A chosen record is kept as the link object, and the field takes that
						// record's first key value.
						Field.Value = ((BusinessObject)f.Value).KeyFieldValues[0];
					}
					else 
					{
						Field.LinkObject = null;
						Field.Value = f.Value;
					}
					UpdateValue();
				}
			}
		}

		private void SelectButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				ExecuteListItemDialog(string.Empty);
			}
			catch(Exception ex)
			{
				// Exceptions from the dialog are shown in an error form rather than passed on.
				ExceptionForm.ShowException(ex,Service.NLSManager["nls_Error"]);
			}
		}

		private void FieldTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(ReadOnly) return;
			// KeyData includes modifier keys, so only unmodified Backspace or Delete match.
			if(e.KeyData == Keys.Back || e.KeyData == Keys.Delete)
			{
				Field.Owner.BeginEdit();
				Field.LinkObject = null;
				Field.Value = null;
				e.Handled = true;
				UpdateValue();
			}
		}

		private void FieldTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(ReadOnly) return;
			if ((e.KeyChar >= 'a' && e.KeyChar <= 'z') || (e.KeyChar >= 'A' && e.KeyChar <= 'Z')
				|| (e.KeyChar >= '\u0430' && e.KeyChar <= '\u044F') || (e.KeyChar >= '\u0410' && e.KeyChar <= '\u042F')
				|| (e.KeyChar >= '0' && e.KeyChar <= '9')
				|| " _~!@#$%^&*()-+=\\|{}[]:;':\",./?><".IndexOf(e.KeyChar) != -1)
			{
				// The typed character becomes the dialog's initial text.
				ExecuteListItemDialog(e.KeyChar.ToString());
			}
		}


		public bool ReadOnly
		{
			get { return !SelectButton.Enabled; }
			set
			{
                SelectButton.Enabled = !value;
            }
		}
	}
}
