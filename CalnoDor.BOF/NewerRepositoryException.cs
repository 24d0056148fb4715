namespace CalnoDor.BOF
{
	using System;

/// <summary>
/// Repository stored procedure error has occurred
/// </summary>
 	public  class NewerRepositoryException :System.Exception
	{
		/// <summary>
		/// NewerRepositoryException Constructor
		/// </summary>
		public NewerRepositoryException( string message ) : base( message ) {;}
		/// <summary>
		/// NewerRepositoryException Constructor
		/// </summary>
		public NewerRepositoryException( string message, Exception innerException ) : base( message, innerException ) {;}
	}
}
