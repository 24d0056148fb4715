namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Licence states as the licence check reports them in BOFService.TrialStatus. The service
	/// switches on the numbers: 1 unregistered, 2 beta, 3 trial over.
	/// </summary>
	public enum TrialStatus
	{
		RegisteredProduct = 0
	}
}
