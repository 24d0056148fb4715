/*
 * Checks permissions, then opens the cube cache manager form as an MDI child of the main form;
 * returns true, or shows any exception and returns false.
 */
using System;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;

namespace CalnoDor.DMS.GUI.DMSObjectExplorer
{
	public class CubeManagerCommand : AbstractWinFormsCommand
	{
		public override object Execute()
		{
            try
            {
                CheckPermissions();

                CubeCacheManagerForm form = new CubeCacheManagerForm();
                form.Service = Service;
                form.Initialize();
                // The cast requires the main form object to be a WinForms Form.
                form.MdiParent = (System.Windows.Forms.Form)Service.ApplicationMainForm;
                form.Show();
            }
            catch (Exception ex)
            {
                BOF.GUI.ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
                return false;
            }
            return true;
		}
	}
}
