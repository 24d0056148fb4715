using System;
using System.Windows.Forms;

namespace CalnoDor.DMS.GUI.DMSClassExplorer
{
	/// <summary>
	/// The import schema wizard is the table page of the application wizard on its own: the
	/// catalog, the tables and views not yet in the repository and the catalog name option.
	/// </summary>
	public class ImportSchemaWizzardForm
	{
		/// <summary>
		/// Returns null when the wizard is cancelled.
		/// </summary>
		public static ImportTablesParameters Execute(DMSGUIService service)
		{
			ApplicationWizzardForm form = ApplicationWizzardForm.Execute(service, true);
			if (form.DialogResult != DialogResult.OK)
			{
				return null;
			}
			ImportTablesParameters importTablesParameters = new ImportTablesParameters();
			importTablesParameters.TableDescs = form.ImportedTables;
			importTablesParameters.UseFullTableNames = form.includeCatalogCheck.Checked;
			return importTablesParameters;
		}
	}
}
