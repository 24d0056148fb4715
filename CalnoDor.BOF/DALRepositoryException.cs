namespace CalnoDor.BOF
{
	using System;

	/// <summary>
	/// General exception occurred while would execute Repository sp( stored procedure )		
	/// </summary>
	public class DALRepositoryException : System.Exception 
	{
		/// <summary>
		/// DALRepositoryException Constructor
		/// </summary>
		public DALRepositoryException( string message ) : base( message ) {;}
		/// <summary>
		/// DALRepositoryException Constructor
		/// </summary>
		public DALRepositoryException( string message, Exception innerException ) : base( message, innerException ) {;}
	}
}
