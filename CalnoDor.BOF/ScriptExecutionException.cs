/*
 * Exception type that passes its message, and optionally an inner exception, straight to the base
 * Exception.
 */
using System;

namespace CalnoDor.BOF
{
	public class ScriptExecutionException : Exception
	{
		#region constructors & destructors
		public ScriptExecutionException(string message):base(message)
		{
		}
		
		public ScriptExecutionException(string message , Exception innerException):base(message , innerException)
		{
		
		}
		#endregion
	}
}
