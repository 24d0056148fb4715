using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// One validation error of the inspector: the control that shows the bad value and the
	/// message its ErrorProvider displays.
	/// </summary>
	internal class ControlErrorContainer
	{
		private Control _ErrorControl;
		private string _ErrorDescription;

		public ControlErrorContainer(Control errorControl, string errorDescription)
		{
			_ErrorControl = errorControl;
			_ErrorDescription = errorDescription;
		}

		public Control ErrorControl
		{
			get { return _ErrorControl; }
		}

		public string ErrorDescription
		{
			get { return _ErrorDescription; }
		}
	}
}
