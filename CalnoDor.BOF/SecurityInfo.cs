using System;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Logon state of the service: the credentials given by the user, how they are checked, and
	/// what the check found out about the user.
	/// </summary>
	[Serializable]
	public class SecurityInfo
	{
		private string _UserName = string.Empty;
		private string _Password = string.Empty;
		private AuthorizationType _AuthorizationType = AuthorizationType.ApplicationServer;
		private bool _AnonymousLogon = false;
		private BOFUserType _UserType = BOFUserType.BusinessLogicOnly;

		public string UserName
		{
			get{return _UserName;}
			set{_UserName = value;}
		}

		/// <summary>
		/// Clear text; hashed only where it is compared with BOF__SYSTEM_USERS.
		/// </summary>
		public string Password
		{
			get{return _Password;}
			set{_Password = value;}
		}

		public AuthorizationType AuthorizationType
		{
			get{return _AuthorizationType;}
			set{_AuthorizationType = value;}
		}

		/// <summary>
		/// Set by PermissionManager.AuthorizeUser when the user logged on as "Anonymous".
		/// </summary>
		public bool AnonymousLogon
		{
			get{return _AnonymousLogon;}
			set{_AnonymousLogon = value;}
		}

		/// <summary>
		/// Set by PermissionManager.AuthorizeUser from the user's IS_ROLE value.
		/// </summary>
		public BOFUserType UserType
		{
			get{return _UserType;}
			set{_UserType = value;}
		}
	}
}
