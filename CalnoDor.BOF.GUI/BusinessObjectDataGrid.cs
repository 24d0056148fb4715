using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// The DataGrid Class is overloaded to provide built-in conversion between the Business Object system and the grid.
	/// </summary>
	/// <remarks>	
	/// When the BusinessObjectDataGrid is in PlainText format, ComboBoxes and ListSelectorBoxes are given for fields 
	/// with StandardValues. If the Master object overrides GetStandardValues so it returns a Generic List or Array of Strings,
	/// a ComboBox will be displayed. If the GetStandardValues returns a Generic List of Objects, the built-in
	/// SelectListItemColumn is used. It shows only the DisplayName property of the object in the Grid, and uses
	/// the SelectListItemDialog to let the user create a new object. (Selecting the "[New...]" item in the dropdown
	/// list to display the SelectListItemDialog.)  Use the SelectListItem class to create DataGridx that let the user 
	/// select from a list of options.
	/// </remarks>
	public class BusinessObjectDataGrid: DataGrid
	{
		#region CallProtectedMethods
		// These are here only for testing in the TestFramework
		public virtual void CallColumnStartedEditing(Rectangle bounds)
		{
			ColumnStartedEditing (bounds);
		}

		public virtual void CallCancelEditing()
		{
			CancelEditing ();
		}
		#endregion

		#region public Members

        public bool ConfirmDelete
        {
            get { return _ConfirmDelete; }
            set { _ConfirmDelete = value; }
        }
        private bool _ConfirmDelete = true;

        protected override DataGridColumnStyle CreateGridColumn(PropertyDescriptor prop, bool isDefault)
		{
			if (DataSource == null)
			{
				return base.CreateGridColumn (prop, isDefault);
			}
			BusinessObjectDisplayList bol = (BusinessObjectDisplayList) DataSource;
			FieldMaster fieldMaster = bol.TableMaster.Fields[prop.Name];
			
			object CurrentObject=this.BindingContext [DataSource].Position>-1 ? this.BindingContext [DataSource].Current : null;
			object objStandardValues = fieldMaster.GetStandardValues(CurrentObject); 
			if ( objStandardValues != null)
			{
                //Fill the combo Box with standard values
                if (fieldMaster.UsesListDialog)
                {
                    return new SelectListItemColumn(fieldMaster);
                }
                else
                {
                    return new DataGridComboBoxColumn(fieldMaster, objStandardValues);
                }
			}
			return base.CreateGridColumn (prop, isDefault);
		}

		// There does not appear to be any way to respond to the DataSource property being set, so I've put this into a
		// method that should be called in the DataSource property set.
		protected virtual void CreateGridTableStyle()
		{
			if (DataSource == null)
			{
				return;
			}
			TableMaster tm = ((BusinessObjectDisplayList) DataSource).TableMaster;

			if(base.TableStyles.Contains(tm.TableName))
			{
				return;
			}
			
			// Create table style
			DataGridTableStyle tableStyle = new DataGridTableStyle(false);
			tableStyle.GridColumnStyles.Clear();
			tableStyle.MappingName = tm.TableName;

			//Get the field list for this table
			ArrayList listFields = tm.GetFieldList();
			CurrencyManager cmGuide = (CurrencyManager)this.BindingContext[DataSource];
			PropertyDescriptorCollection pdc = cmGuide.GetItemProperties();
			// Loop through the list of FieldMaster objects
			for(int i = 0; i < listFields.Count; i++)
			{
				FieldMaster fieldMaster = (FieldMaster) listFields[i];
				if (fieldMaster.Hidden == false)
				{
					// Create a new column
					DataGridColumnStyle tempColumn = CreateGridColumn(pdc[fieldMaster.FieldName], false);
                    tempColumn.MappingName = fieldMaster.FieldName;
                    tempColumn.HeaderText = fieldMaster.DisplayName;
                    tableStyle.GridColumnStyles.Add(tempColumn);
                    tableStyle.ReadOnly = ReadOnly;
                    if(fieldMaster.ColumnWidth > -1)
					{
						tempColumn.Width = fieldMaster.ColumnWidth;
					}
				}
			}
		
			// Add the tableStyle to the DataGrid
			this.TableStyles.Add(tableStyle);
		}

		
        public new object DataSource
        {
            get { return base.DataSource; }
            set 
            { 
                base.DataSource = value; 
                CreateGridTableStyle();
            }
        }


		
		#endregion

	}
}
