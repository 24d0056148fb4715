/*
 * Declares how permissions are looked up: access-control lists per table and object, mapping a
 * BusinessObject to a BusinessObjectPermission, and authorizing a SecurityInfo.
 */
using System.Collections;

namespace CalnoDor.BOF
{
	public interface IPermissionManager
	{
		Hashtable SystemCommands{get;set;}
		BusinessObjectList GetACL(string tableName, string objectName);
		BusinessObjectPermission MapPermission(BusinessObject permissionObject);
		BusinessObjectPermission GetPermission(string tableName, string userName, string objectName);
		BusinessObjectPermission GetPermission(TableMaster tableMaster);
		void Initialize();
		void AuthorizeUser(SecurityInfo si);

	}
}
