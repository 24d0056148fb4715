/*
 * Lets the user choose a schema file, confirm, and merge it into the repository through the BOF
 * service, then reload table masters. The parameterless Execute handles the dialogs, wait cursor
 * and error display, and Execute(object) performs only the merge from a path. Failures reset the
 * cursor, are shown, and yield false.
 */
using CalnoDor.BOF.GUI;
using System;
using System.IO;
using System.Windows.Forms;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Summary description for MergeSchema.
	/// </summary>
	public class MergeSchemaCommand : AbstractWinFormsCommand
	{
		private OpenFileDialog openFileDialog;

		/// <summary>
		/// Constructor.
		/// </summary>
		public MergeSchemaCommand()
		{
			this.openFileDialog = new OpenFileDialog();
			this.openFileDialog.DefaultExt = "schema";
			this.openFileDialog.Filter = "Schema files (*.schema)|*.schema";

			this.ShowOnToolbar = false;

			this.Name = "MergeConfiguration";
		}

		/// <summary>
		/// Executes the command
		/// </summary>
		/// <returns></returns>
		override public object Execute()
		{
			try
			{
			    // This runs inside the try, so a failure here is shown like any other error and no
			    // dialog opens.
			    CheckPermissions();
				openFileDialog.Title = Service.NLSManager["nls_MergeSchema"];
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					if (MessageBox.Show(Service.NLSManager["nls_MergeSchemaPrompt"], Service.NLSManager["nls_ImportSchema"], MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						(Service.ApplicationMainForm as Form).Cursor = Cursors.WaitCursor;
						object result = Execute(openFileDialog.FileName);
						// This and the success message are skipped if the merge throws.
						Service.DMSService.BOFService.ReloadTableMasters();
						(Service.ApplicationMainForm as Form).Cursor = Cursors.Default;
						MessageBox.Show(Service.NLSManager["nls_MergeSchemaOK"], Service.NLSManager["nls_ImportSchema"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return result;

					}
				}
				// Cancelling either dialog ends here without reading the file.
				return false;
			}

			catch(Exception e)
			{
				(Service.ApplicationMainForm as Form).Cursor = Cursors.Default;
				ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
				return false;
			}
		}

		/// <summary>
		/// Execute the command.
		/// </summary>
		/// <returns></returns>
		override public object Execute(object argument)
		{
			// The argument must be a string path, or the cast throws.
			string fileName = (string)argument;
			// The using closes the stream even when the merge throws, and that exception reaches
			// the caller.
			using(System.IO.Stream inStream = new System.IO.FileStream(fileName ,System.IO.FileMode.Open ,System.IO.FileAccess.Read ,System.IO.FileShare.Read))
			{
				Service.DMSService.BOFService.MergeRepository(inStream);
			}

			return true;
		}
	}
}
