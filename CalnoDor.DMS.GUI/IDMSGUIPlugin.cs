namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Summary description for IDMSGUIPlugin.
	/// </summary>
	public interface IDMSGUIPlugin
	{
		/// <summary>
		/// This hands the plugin the DMSGUIService instance it is to use.
		/// </summary>
		void Initialize(DMSGUIService service);
	}
}
