namespace CalnoDor.BOF
{
	using System;

	/// <summary>
	/// General Exception occourred while would connect to Database
	/// </summary>
	public class DALConnectException : System.Exception 
	{
		/// <summary>
		/// DALConnectException Constructor
		/// </summary>
		public DALConnectException( string message ) : base( message ) {;}
		/// <summary>
		/// DALConnectException Constructor
		/// </summary>
		public DALConnectException( string message, Exception innerException ) : base( message, innerException ) {;}
	}
}
