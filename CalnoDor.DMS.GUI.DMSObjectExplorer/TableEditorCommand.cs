/*
 * Commands that open DMS windows from the object explorer or run a subroutine. Each Execute first
 * calls CheckPermissions and reads its Tag. Any exception is shown in an error dialog, and Execute
 * then returns false instead of rethrowing. The table editor and stored query commands pass a
 * TableItemDesc to a form that loads its own data, and they dispose that form if initialization
 * fails. The query builder and OLAP commands fetch a list first, hand it to a table editor, and
 * register a refresh handler that builds a new list when the editor asks for one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using CalnoDor.DMS ;
using CalnoDor.DMS.GUI;
using System.Collections;
using DevExpress.XtraTreeList;

namespace CalnoDor.DMS.GUI.DMSObjectExplorer
{
    #region TableEditor

    /// <summary>
    /// Table Editor Command: this one doesn't know how to get the Data
    /// </summary>
    public class TableEditorCommand : AbstractWinFormsCommand
    {
        public override object Execute()
        {
            try
            {
                CheckPermissions();

                // Tag must hold a TableItemDesc; any other type throws InvalidCastException, which
                // the catch turns into an error dialog and a false result.
                TableItemDesc dx = (TableItemDesc)this.Tag;
                DMSTableEditorForm te = new DMSTableEditorForm();
                te.Service = this.Service;
                // When Initialize returns false the form is never shown, so it is disposed here
                // because nothing else holds it.
                if (te.Initialize(dx))
                {
                    te.MdiParent = this.Service.ApplicationMainForm;
                    te.Show();
                    // Column fitting runs only after the form is shown; the stored query form gets
                    // no such call.
                    te.BestFitColumns();
                }
                else
                    te.Dispose();
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
                // Failures reach the caller as a false return value rather than as an exception.
                return false;
            }
            return true;
        }

   
    }
    #endregion // TableEditor

    #region StoredQuery
    public class StoredQueryCommand : AbstractWinFormsCommand
    {
        public override object Execute()
        {
            try
            {
                CheckPermissions();
                TableItemDesc dx = (TableItemDesc)this.Tag;
                DMSStoredQueryDisplayForm df = new DMSStoredQueryDisplayForm();
                df.Service = this.Service;
                if (df.Initialize(dx))
                {
                    df.MdiParent = this.Service.ApplicationMainForm;
                    df.Show();
                }
                else
                    df.Dispose();
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
                return false;
            }
            return true;
        }
    }
    #endregion // StoredQuery

    #region SubroutineMacroCommand
    public class SubroutineMacroCommand : AbstractWinFormsCommand
    {
        public override object Execute()
        {
            try
            {
                CheckPermissions();

                // Tag holds a business object whose NAME field gives the subroutine name; a
                // non-string value makes the cast throw.
                BOF.BusinessObject bo = (BOF.BusinessObject)Tag;
                Service.DMSService.BOFService.RunSubroutine((string)bo["NAME"].Value, "Run");
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
                return false;
            }
            return true;
        }
    }
    #endregion

    #region QueryBuilderCommand
    public class QueryBuilderCommand : AbstractWinFormsCommand
    {
        public override object Execute()
        {
            try
            {
                CheckPermissions();

                QueryBuilderForm qbf = new QueryBuilderForm();
                qbf.Service = Service;
                // The modal dialog is owned by the main form. If it is cancelled, or no list is
                // produced, no editor opens.
                DialogResult res = qbf.ShowDialog((_Service as DMSGUIService).ApplicationMainForm as Form);
                if (res == DialogResult.OK && qbf.BusinessObjectList != null)
                {
                    DMSTableEditorForm te = new DMSTableEditorForm();
                    te.Service = Service;
                    // The handler is attached before Initialize, so the editor can ask this
                    // command for fresh data.
                    te.OnRefreshList += new TERefreshListDelegate(te_OnRefreshList);
                    te.Initialize(qbf.BusinessObjectList, ListViewStyle.DataGrid, true, false);
                    te.MdiParent = Service.ApplicationMainForm;
                    te.Show();
                    // The query builder is kept on the editor's Tag so the refresh handler can
                    // reopen the same dialog instance.
                    te.Tag = qbf;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
                return false;
            }
        }

        /// <summary>
        /// Returns null to mean no new list: either the editor carries no query builder, or the
        /// user cancels the reopened dialog. Table selection is disabled, so only the query itself
        /// can change.
        /// </summary>
        private BusinessObjectList te_OnRefreshList(DMSTableEditorForm sender)
        {
            // Get the Query Builder

            if (sender.Tag == null)
                return null;

            QueryBuilderForm qbf = (QueryBuilderForm)sender.Tag;
            qbf.Service = Service;
            qbf.EnableTableSelect = false;

            DialogResult res = qbf.ShowDialog(Service.ApplicationMainForm);
            if (res != DialogResult.OK)
                return null;

            return qbf.BusinessObjectList;

        }
    }

    #endregion // QueryBuilderCommand

    #region OlapCommand
    /// <summary>
    /// OlapCommand displays a window with Business object tag panel, and when the 
    /// Refresh List is  clicked it returns the Business Object List
    /// </summary>
    public class OlapCommand : AbstractWinFormsCommand
    {
        /// <summary>
        /// Built from the table's query tag, then kept for this command instance, so later edit
        /// dialogs start from the values entered before.
        /// </summary>
        private BusinessObject queryTagObject = null; 
        public override object Execute()
        {
            try
            {
                CheckPermissions();

                TableItemDesc tid = (TableItemDesc)Tag;

                // Only tables with a query tag prompt for values; cancelling stops before any
                // editor is created.
                if (tid.queryTag != null)
                {
                    queryTagObject = new CalnoDor.BOF.BusinessObject(tid.queryTag);
                    if (!BOEditDialog.Execute(queryTagObject))
                        return false;
                }

                DMSTableEditorForm te = new DMSTableEditorForm();
                te.Service = Service;
                // The "DMSOLAP" module's plugin is cast to the OLAP service; a missing module or a
                // wrong type throws into the catch.
                IDMSOlapService olap = (IDMSOlapService)(Service.DMSService.Modules["DMSOLAP"].GetPlugin());
                // queryTagObject is null for tables without a query tag and is passed through
                // unchanged.
                BusinessObjectList bol =olap.GetData(tid.tableName,null, queryTagObject);
                te.Initialize(bol, tid.listViewStyle, tid.IsMasterDetail, true);
                te.MdiParent = Service.ApplicationMainForm;
                te.OnRefreshList += new TERefreshListDelegate(te_OnRefreshList);


                te._QueryTagObject = queryTagObject;
                te.IsCubeData = true;
                te.CubeName = tid.tableName;
                if (queryTagObject != null)
                {

                    string querytag = string.Empty;
                    ArrayList fields = queryTagObject.TableMaster.GetFieldList();
                    // Dropdown fields and null values are skipped. Example: fields A=1, B=null and
                    // a dropdown C give "Query Tag:  A: 1 ;   ".
                    foreach (FieldMaster fm in fields)
                    {
                        if (fm.EditStyle == FieldEditStyle.Dropdown) // remove Tag name etc.
                            continue;
                        if (queryTagObject[fm.FieldName].Value == null)
                            continue;
                        querytag += fm.DisplayName + ": " + queryTagObject[fm.FieldName].ToString() + " ;   ";
                    }

                    te.statusPanel1.Text = "Query Tag:  " + querytag;

                }


                te.Show();

            }
            catch (Exception ex)
            {
               ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
               return false ;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the cube data for the editor. It re-prompts for the query tag, where cancelling
        /// returns null, then fetches the data again and refreshes the editor's status text and tag
        /// object.
        /// </summary>
        private BusinessObjectList te_OnRefreshList(DMSTableEditorForm sender)
        {

            TableItemDesc tid = (TableItemDesc)Tag;
            // Creates the tag object here if Execute did not.
            if (tid.queryTag != null && queryTagObject == null)
            {
                queryTagObject = new CalnoDor.BOF.BusinessObject(tid.queryTag);
            }

            if (queryTagObject != null )
                if (!BOEditDialog.Execute(queryTagObject))
                    return null;

            IDMSOlapService olap = (IDMSOlapService)(Service.DMSService.Modules["DMSOLAP"].GetPlugin());
            BusinessObjectList bol= olap.GetData (tid.tableName , null, queryTagObject);

            if (queryTagObject != null)
            {
                string querytag = string.Empty;
                ArrayList fields = queryTagObject.TableMaster.GetFieldList();
                foreach (FieldMaster fm in fields)
                {
                    if (fm.EditStyle == FieldEditStyle.Dropdown) // remove Tag name etc.
                        continue;
                    if (queryTagObject[fm.FieldName].Value == null)
                        continue;
                    querytag += fm.DisplayName + ": " + queryTagObject[fm.FieldName].ToString() + " ;   ";
                }
                // The status text is rebuilt by the same rules as in Execute.
                sender.statusPanel1.Text = "Query Tag:  " + querytag;
                sender._QueryTagObject = queryTagObject;
                

            }
            // Tables without a query tag get the new list with their status text left unchanged.
            return bol;

        }


      
    }
    #endregion
}
