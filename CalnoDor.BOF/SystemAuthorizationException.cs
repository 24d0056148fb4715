namespace CalnoDor.BOF
{
	using System;

	/// <summary>
	/// Current <see cref="IBOFService"/> has not permission to do insert/update Item
	/// </summary>
	public class SystemAuthorizationException : System.Exception 
	{
		/// <summary>
		/// Constructor of the Exception
		/// </summary>
		public SystemAuthorizationException( string message ) : base( message ) {;}
		/// <summary>
		/// Constructor of the Exception
		/// </summary>
		public SystemAuthorizationException( string message, Exception innerException ) : base( message, innerException ) {;}
	}
}
