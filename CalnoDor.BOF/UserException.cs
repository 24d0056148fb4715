using System;

namespace CalnoDor.BOF
{
	/// <summary>
	/// User exceptions are thrown only and only by throw keyword advised in script files.
	/// Such exceptions are encapuslated as user exceptions and are shown to the user(s).
	/// Inducement of such exceptions is due to the condition when bussiness logic does not allow an operation.
	/// </summary>
	public class UserException : Exception
	{
		#region constructors & destructors
		/// <summary>
		/// Use for business-rule refusals whose message is meant to be shown to the user.
		/// </summary>
		public UserException(string message):base(message)
		{
		}

		public UserException(string message , Exception innerException):base(message , innerException)
		{
		
		}
		#endregion
	}
}
