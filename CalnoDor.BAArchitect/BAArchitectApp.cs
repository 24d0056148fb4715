using System;
using CalnoDor.DMS;
using CalnoDor.DMS.GUI;

using NineRays.Reporting;

namespace CalnoDor.BAArchitect
{
    #region Application

	/// <summary>
	/// GUI application for business process analysis and design.
	/// </summary>
	[RegisterKeyAttribute("REGISTRATION_KEY_PLACEHOLDER")]
	public class BAArchitectApp
	{
        static DMSGUIService guisrv;

		/// <summary>
		/// The application main entry point.
		/// </summary>
		[STAThread]
		static void Main() 
		{
            #region guisrv
            // Held in a static field so the service stays referenced for the whole message loop.
            guisrv = new DMSGUIService();
            if (guisrv.Initialize())
            {

                // Runs only when Initialize returns true; otherwise Main returns without showing a
                // window. Application.Run blocks until the main form closes, so the process lives
                // as long as that form.
                System.Windows.Forms.Application.Run(guisrv.ApplicationMainForm);
            }
            #endregion
        }
	}
	#endregion
}
