namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// The type of database operation.
	/// </summary>
	internal enum RepositoryOperation
	{
		/// <summary>
		/// Create builds a new repository; Upgrade works on an existing one.
		/// </summary>
		Create,

		Upgrade
	}


}
