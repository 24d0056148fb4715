using System;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Carries the registration key of the application class it is set on.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterKeyAttribute : Attribute
	{
		private string _Key;

		public RegisterKeyAttribute(string key)
		{
			_Key = key;
		}
	}
}
