namespace CalnoDor.BOF
{
	using System;
	using System.Threading;
	using System.Security.Principal;
	using System.Collections;
	using System.Data;
	using System.Security.Cryptography;
	using System.Text;
	using System.Xml.Xsl;
	using System.Xml.XPath;

	/// <summary>
	/// Provides a permission manager that helps to control access to the
	/// Business Objects Framework (BOF) subsystems.
	/// </summary>
	[Serializable]
	public class PermissionManager : IPermissionManager
	{
		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="service">An instance of the BOF service to operate with.</param>
		public PermissionManager(IBOFService service)
		{
			_Service = service;
			// Use Windows principals for threads of the current application domain.
			Thread.GetDomain()
				.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
		}

		/// <summary>
		/// Caches the permission list.
		/// </summary>
		public void Initialize()
		{
			_UserRoles = null;
			_Users = null;
			_ObjectPermissions = null;
			TableMaster tm;
			IBusinessObjectBLL bll;

			tm = _Service.Tables["BOF__SYSTEM_USERS"];
			bll = _Service.BLLayers["BOF__SYSTEM_USERS"];
			_Users = bll.GetObjectList(tm);
			for (int i=0; i<_Users.Count; i++)
			{
				_Users[i]["USER_NAME"].Value = ((string)_Users[i]["USER_NAME"].Value).ToUpper();
			}
			tm = _Service.Tables["BOF__SYSTEM_USER_ROLES"];
			bll = _Service.BLLayers["BOF__SYSTEM_USER_ROLES"];
			_UserRoles = bll.GetObjectList(tm);
			for (int i=0; i<_UserRoles.Count; i++)
			{
				_UserRoles[i]["USER_NAME"].Value = ((string)_UserRoles[i]["USER_NAME"].Value).ToUpper();
			}
			tm = _Service.Tables["BOF__OBJECT_PERMISSIONS"];
			bll = _Service.BLLayers["BOF__OBJECT_PERMISSIONS"];
			_ObjectPermissions = bll.GetObjectList(tm);
			for (int i=0; i<_ObjectPermissions.Count; i++)
			{
				_ObjectPermissions[i]["USER_NAME"].Value = ((string)_ObjectPermissions[i]["USER_NAME"].Value).ToUpper();
			}
		}

		/// <summary>
		/// Gets or sets a list of system commands.
		/// </summary>
		public Hashtable SystemCommands
		{
			get
			{
				return _SystemCommands;
			}
			set
			{
				_SystemCommands = value;
			}
		}

		/// <summary>
		/// Gets an access control list for a BOF object.
		/// </summary>
		/// <param name="tableName">A name of the table that is associated with the object.</param>
		/// <param name="objectName">A name of the object.</param>
		/// <returns>An instance of the business object list. Each business object from this list
		/// contains the USER_NAME, SELECT_PERM, UPDATE_PERM, INSERT_PERM, EXECUTE_PERM, and DELETE_PERM fields.</returns>
		public BusinessObjectList GetACL(string tableName, string objectName)
		{
			TableMaster tm = _Service.Tables["BOF__OBJECT_PERMISSIONS"];
			IBusinessObjectBLL bll = _Service.BLLayers["BOF__OBJECT_PERMISSIONS"];
			return bll.GetObjectList(tm,"TABLE_NAME=? and OBJECT_NAME=?",
				tableName, objectName);
		}

		/// <summary>
		/// Internaly searches a user name in the data table.
		/// </summary>
		/// <param name="users">A data table taht contains a list of users.</param>
		/// <param name="userName">A name of the required user.</param>
		/// <returns>A data row containing required user name, if the user name is not found, null.</returns>
		private static DataRow FindUser(DataTable users, string userName)
		{
			foreach(DataRow user in users.Rows)
			{
				if (((string)(user["USER_NAME"])).ToUpper() == userName.ToUpper())
					return user;
			}
			return null;
		}

		/// <summary>
		/// Verifies user password.
		/// </summary>
		/// <param name="si">A security information that identifies the user credentials.</param>
		public void AuthorizeUser(SecurityInfo si)
		{
			DataSet dataset = _Service.DALProvider.ExecuteDataSet(
				"SELECT USER_NAME,USER_PASSWORD,USER_ENABLED,IS_ROLE FROM BOF__SYSTEM_USERS");
			object userPassword = null;
			BOFUserType type = BOFUserType.BusinessLogicOnly;
			int userEnabled = 0;

			DataRow user = FindUser(dataset.Tables[0],si.UserName);
			if (user!=null)
			{
				userPassword = user["USER_PASSWORD"];
				userEnabled = Convert.ToInt32(user["USER_ENABLED"]);
				int isRole = Convert.ToInt32(user["IS_ROLE"]);
				type = (BOFUserType)isRole;
			}

			bool result = false;
			if (si.AuthorizationType == AuthorizationType.ApplicationServer)
			{
				// User is authorized only if his password and type match credentials
				if (user != null && userPassword != null && userPassword != DBNull.Value && userPassword is string && userEnabled != 0 && type == BOFUserType.ApplicationServerUser)
				{
					// Verify the user credentials.
					string encodedPassword = (string)userPassword;
					// Hash the user password.
					MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
					byte[] unencodedBytes = Encoding.UTF8.GetBytes(_Service.SecurityInformation.Password);
					byte[] encodedBytes = provider.ComputeHash(unencodedBytes);
					string encodedResult = Convert.ToBase64String(encodedBytes);
					result = (encodedPassword == encodedResult);
				} 
				else 
				{
					result = false;
				}
				si.AnonymousLogon = false;
			}
			else 
			if (user == null) 
			{
				if (si.AuthorizationType == AuthorizationType.Trusted) 
				{
					// Try to determine user type through role membership
					WindowsPrincipal p = (WindowsPrincipal)Thread.CurrentPrincipal;
					DataSet roles = _Service.DALProvider
						.ExecuteDataSet("SELECT USER_NAME,USER_PASSWORD,USER_ENABLED,IS_ROLE FROM BOF__SYSTEM_USERS WHERE IS_ROLE=3"); // 3 means windows security role
					foreach(DataRow r in roles.Tables[0].Rows)
					{
						result = p.IsInRole((string)r["USER_NAME"]);
						if (!result)
							continue;
						user = r;
						int isRole = Convert.ToInt32(user["IS_ROLE"]);
						type = (BOFUserType)isRole;
						if (result)
							break;
					}
				}
				if (user == null) 
				{
					// Try to logon as an anonymous user
					user = FindUser(dataset.Tables[0],"Anonymous");
					if (user != null)
					{
						int isRole = Convert.ToInt32(user["IS_ROLE"]);
						type = (BOFUserType)isRole;
					}
					si.AnonymousLogon = true;
				}
				if (user != null) 
				{
					userEnabled = Convert.ToInt32(user["USER_ENABLED"]);
					result = true;
				} 
				else 
				{
					result = false;
				}
			} else 
			{
				si.AnonymousLogon = false;
				result = (si.AuthorizationType == AuthorizationType.DatabaseServer && type == BOFUserType.System) ||
					(si.AuthorizationType == AuthorizationType.Trusted && type == BOFUserType.BusinessLogicOnly);
			}
			result = result && userEnabled != 0;
			if (!result)
				throw new SystemAuthorizationException(_Service.NLSManager["err_AuthorizationError"]); 
			
			si.UserType = type;
		}

		internal BusinessObject GetPermissionInternal(string tableName, string userName, string objectName)
		{
			return _ObjectPermissions.GetByKey(objectName,tableName,userName.ToUpper());
		}

		/// <summary>
		/// Maps permission business object to permission object.
		/// </summary>
		/// <param name="permissionObject">A business object containing permission rights for a BOF object.</param>
		/// <returns>An instance of the BusinessObjectPermission structure.</returns>
		public BusinessObjectPermission MapPermission(BusinessObject permissionObject)
		{	
			BusinessObjectPermission result = new BusinessObjectPermission();
			if (permissionObject != null)
			{
				result.ObjectName = (string)permissionObject[permissionObject.TableMaster.ParseKeyFields()[0]].Value;
				result.TableName = permissionObject.TableName;
				result.CanSelect = (bool)permissionObject["SELECT_PERM"].Value;
				result.CanInsert = (bool)permissionObject["INSERT_PERM"].Value;
				result.CanUpdate = (bool)permissionObject["UPDATE_PERM"].Value;
				result.CanExecute = (bool)permissionObject["EXECUTE_PERM"].Value;
				result.CanDelete = (bool)permissionObject["DELETE_PERM"].Value;
			}else
			// If no permission is defined for a given object, assume no permissions.
			if (!_Service.SecurityInformation.AnonymousLogon)
			{
				result.CanSelect = false;
				result.CanInsert = false;
				result.CanUpdate = false;
				result.CanExecute = false;
				result.CanDelete = false;
			}
			return result;
		}

		/// <summary>
		/// Gets permission for a given object.
		/// </summary>
		/// <param name="tableName">A name of the table.</param>
		/// <param name="userName">A name of the user.</param>
		/// <param name="objectName">A name of the object.</param>
		/// <returns>An object holding objects CRUD permissions.</returns>
		public BusinessObjectPermission GetPermission(string tableName, string userName, string objectName)
		{
			if (_Service.SecurityInformation.AnonymousLogon)
				userName = "Anonymous";
			string upUserName = userName.ToUpper();
			BusinessObject user;
			if (_Users != null && _UserRoles != null && _ObjectPermissions != null)
				user = _Users.GetByKey(upUserName);
			else
				user = null;

			BusinessObjectPermission result;
			if (user == null) 
			{
				result = new BusinessObjectPermission();
				result.UserName = userName;
				result.ObjectName = objectName;
				result.TableName = tableName;
			}
			else 
			{
				BusinessObject bop = GetPermissionInternal(tableName, userName, objectName);
				result = MapPermission(bop);
				result.UserName = userName;
				result.ObjectName = objectName;
				result.TableName = tableName;
				for(int r=0; r<_UserRoles.Count; r++)
				{
					if (((string)_UserRoles[r]["USER_NAME"].Value).ToUpper() == upUserName)
					{
						BusinessObjectPermission obp = MapPermission(GetPermissionInternal(tableName,
							(string)_UserRoles[r]["ROLE_NAME"].Value, objectName));
						result.CanSelect |= obp.CanSelect;
						result.CanUpdate |= obp.CanUpdate;
						result.CanInsert |= obp.CanInsert;
						result.CanDelete |= obp.CanDelete;
						result.CanExecute |= obp.CanExecute;
					}
				}
			}
			if (_Service.SecurityInformation.UserType == BOFUserType.AuthenticatedUser && _Users != null && _ObjectPermissions != null)
			{
				// Find permission according to user role.
				WindowsPrincipal p = (WindowsPrincipal)Thread.CurrentPrincipal;
				foreach(BusinessObject u in _Users)
				{
					if ((int)u["IS_ROLE"].Value == (int)BOFUserType.AuthenticatedUser &&
						p.IsInRole((string)u["USER_NAME"].Value))
					{
						BusinessObjectPermission obp = MapPermission(
							GetPermissionInternal(tableName,(string)u["USER_NAME"].Value, objectName));
						result.CanSelect |= obp.CanSelect;
						result.CanUpdate |= obp.CanUpdate;
						result.CanInsert |= obp.CanInsert;
						result.CanDelete |= obp.CanDelete;
						result.CanExecute |= obp.CanExecute;
						for(int r=0; r<_UserRoles.Count; r++)
						{
							if (((string)_UserRoles[r]["USER_NAME"].Value).ToUpper() == ((string)u["USER_NAME"].Value).ToUpper())
							{
								obp = MapPermission(GetPermissionInternal(tableName,
									(string)_UserRoles[r]["ROLE_NAME"].Value, objectName));
								result.CanSelect |= obp.CanSelect;
								result.CanUpdate |= obp.CanUpdate;
								result.CanInsert |= obp.CanInsert;
								result.CanDelete |= obp.CanDelete;
								result.CanExecute |= obp.CanExecute;
							}
						}
					}
				}
			}
			// For system tables always allow SELECT permission
			if (tableName == "BOF__TABLE_MASTER")
			{
				if (objectName == "BOF__SYSTEM_USERS" || objectName == "BOF__SYSTEM_USER_ROLES" || objectName == "BOF__OBJECT_PERMISSIONS")
				{
					result.CanSelect = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Gets a permission on a given table master object.
		/// </summary>
		/// <param name="tableMaster">An instance of the TableMaster class that represents a table metadata.</param>
		/// <returns>An object holding a permission on a given table.</returns>
		public BusinessObjectPermission GetPermission(TableMaster tableMaster)
		{
			return GetPermission("BOF__TABLE_MASTER",_Service.SecurityInformation.UserName, tableMaster.TableName);
		}

		private IBOFService _Service;
		private Hashtable _SystemCommands;
		private BusinessObjectList _Users;
		private BusinessObjectList _UserRoles;
		private BusinessObjectList _ObjectPermissions;
	}
}
