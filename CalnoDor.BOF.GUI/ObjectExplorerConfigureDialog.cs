/*
 * Lets a user attach a query tag to a menu business object and, on success, marks that object
 * modified. Execute(businessObject) stores the object in a field that the parameterless Execute
 * then reads, so the parameterless form needs an earlier call that set it. Service must also be
 * assigned beforehand. For OBJECT_TYPE DBObject or 2 a builder form edits and saves a tag; for any
 * other type the user picks an existing tag from a list.
 */
using System;
using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
    public class ObjectExplorerConfigureDialog:IConfigureDialog
    {
        private IBOFService _Service;
        private BusinessObject _MenuItem;
        public ObjectExplorerConfigureDialog()
        {

        }
        public IBOFService Service
        {
            get { return _Service; }
            set { _Service = value; }

        }
        #region IConfigureDialog Members

        public bool Execute(BusinessObject businessObject, params object[] parameters)
        {
            // The parameterless Execute works only on this field, so it must be set before that
            // call.
            _MenuItem = businessObject;
            return Execute();
        }

        public bool ExecuteWithSave(BusinessObject businessObject, params object[] parameters)
        {
            bool result=Execute( businessObject, parameters);
            if (result)
            {
                // Saving happens only when the dialog returned true, and the BLL is chosen by the
                // menu item's own table name.
                IBusinessObjectBLL bll = _Service.BLLayers[_MenuItem.TableMaster.TableName];
                bll.Save(_MenuItem,true);
            }
            return result;
        }
        public bool Execute()
        {
            // Without an object name no tag can be built, so nothing changes and false is
            // returned.
            if (_MenuItem["OBJECT_NAME"].Value == null || (string)_MenuItem["OBJECT_NAME"].Value == string.Empty)
            {
                MessageBox.Show("Object name is not specified", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (Convert.ToInt32(_MenuItem["OBJECT_TYPE"].Value) == (int)OBJECT_TYPE.DBObject || Convert.ToInt32(_MenuItem["OBJECT_TYPE"].Value) == 2)
            {
                TableMaster queryTagTable = _Service.Tables["BOF__QUERY_TAGS"];
                IBusinessObjectBLL queryTagBll = _Service.BLLayers["BOF__QUERY_TAGS"];
                // DBObject maps to a plain table, and the only other value that reaches here, 2,
                // maps to a join table.
                TableMasterType tableMasterType = Convert.ToInt32(_MenuItem["OBJECT_TYPE"].Value) == (int)OBJECT_TYPE.DBObject ? TableMasterType.Table : TableMasterType.JoinTable;
                // A null QUERY_TAG gives null, so the builder starts with no tag. Otherwise the
                // cached LinkObject is reused, or, if none is cached, the tag is loaded using the
                // QUERY_TAG value as its key.
                BusinessObject queryTag = _MenuItem["QUERY_TAG"].Value == null 
                    ? null
                    : _MenuItem["QUERY_TAG"].LinkObject == null 
                        ? queryTagBll.Load(queryTagTable, new object[] { _MenuItem["QUERY_TAG"].Value }) 
                        : _MenuItem["QUERY_TAG"].LinkObject;
                QueryTagBuilderForm form = new QueryTagBuilderForm(Service, (string)_MenuItem["OBJECT_NAME"].Value,
                    tableMasterType, queryTag);             
                bool result = form.Execute();
                if(result)
                {
                    if (form.QueryTag["DISPLAY_NAME"].Value == null || form.QueryTag["DISPLAY_NAME"].Value.ToString()==string.Empty)
                    {
                        // The fallback caption is the OBJECT_NAME field's ToString text, then a
                        // colon and a space, then the localized nls_QueryTagCaption text.
                        form.QueryTag["DISPLAY_NAME"].Value = _MenuItem["OBJECT_NAME"].ToString() + ": " + Service.NLSManager["nls_QueryTagCaption"];
                        
                    }
                    queryTagBll.Save(form.QueryTag);
                    // The field keeps the tag's TABLE_NAME as its key, while LinkObject caches the
                    // saved object, so a later run reuses it instead of loading it again.
                    _MenuItem["QUERY_TAG"].Value = form.QueryTag["TABLE_NAME"].Value;
                    _MenuItem["QUERY_TAG"].LinkObject = form.QueryTag;
                    _MenuItem.State = BusinessObjectState.Modified;
                }
                return result;
            }
            else
            {
                SelectListItemForm selectForm = new SelectListItemForm();
                if (selectForm.Execute(Service.Tables["BOF__QUERY_TAGS"], _MenuItem["QUERY_TAG"].Value, Service.NLSManager["SelectListItemForm.Text"], string.Empty))
                {
                    // A null selection clears both the key and the link.
                    _MenuItem["QUERY_TAG"].Value = selectForm.Value == null ? null : (selectForm.Value as BusinessObject)["TABLE_NAME"].Value;
                    _MenuItem["QUERY_TAG"].LinkObject = (BusinessObject)selectForm.Value;
                    _MenuItem.State = BusinessObjectState.Modified;
                    return true;
                }
                
            }
            // Reached only when the list selection is declined, and the menu item is left
            // unchanged.
            return false;
        }
        #endregion
    }
}
