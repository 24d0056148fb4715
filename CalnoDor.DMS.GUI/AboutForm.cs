/*
 * Fills in the About dialog from the running assembly and the service's licensing data, then shows
 * it modally over the given owner. Execute overwrites the designer's placeholder texts. It uses
 * TrialStatus to choose between showing the registered name, organization and license type, or an
 * unregistered notice with the owner lines cleared or hidden.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using CalnoDor.BOF.GUI;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Summary description for AboutForm.
	/// </summary>
	internal partial class AboutForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AboutForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public void Execute(IWin32Window owner, DMSGUIService service)
		{
			// Combines the version of the assembly running this code with the repository version
			// reported by the data-access provider.
			versionLabel.Text = "Business Applications Architect " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + 
				". Repository version " + service.DMSService.BOFService .DALProvider.RepositoryVersion .ToString() ;

			
			// Only a TrialStatus of zero shows registration details; any other value takes the
			// unregistered branch.
			if(service.TrialStatus == 0) //Customer license
			{
				RegNameLabel.Text = service.DMSService.BOFService.RegisteredName;
				RegOrganizationLabel.Text = service.DMSService.BOFService.RegisteredOrganization;
				licTypeLabel.Text = "License type: " + service.DMSService.BOFService.RegisteredLicenseType;
			}
			else //Trial
			{
				licLabel.Text = "The product is unregistered";
				int days = service.DMSService.BOFService .TrialExpireDate.Subtract(DateTime.Now).Days;
				RegNameLabel.Text = string.Empty ;
				RegOrganizationLabel.Visible = false ;
				licTypeLabel.Visible = false;
			}
		
			ShowDialog(owner);
		}


	}
}
