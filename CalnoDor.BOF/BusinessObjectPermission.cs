using System;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Rights of a user on one object of a table. A new permission allows everything;
	/// PermissionManager narrows it with the rows of BOF__OBJECT_PERMISSIONS.
	/// </summary>
	[Serializable]
	public class BusinessObjectPermission
	{
		private string _UserName;
		private string _ObjectName;
		private string _TableName;
		private bool _CanSelect = true;
		private bool _CanInsert = true;
		private bool _CanUpdate = true;
		private bool _CanExecute = true;
		private bool _CanDelete = true;

		public string UserName
		{
			get{return _UserName;}
			set{_UserName = value;}
		}

		public string ObjectName
		{
			get{return _ObjectName;}
			set{_ObjectName = value;}
		}

		public string TableName
		{
			get{return _TableName;}
			set{_TableName = value;}
		}

		public bool CanSelect
		{
			get{return _CanSelect;}
			set{_CanSelect = value;}
		}

		public bool CanInsert
		{
			get{return _CanInsert;}
			set{_CanInsert = value;}
		}

		public bool CanUpdate
		{
			get{return _CanUpdate;}
			set{_CanUpdate = value;}
		}

		public bool CanExecute
		{
			get{return _CanExecute;}
			set{_CanExecute = value;}
		}

		public bool CanDelete
		{
			get{return _CanDelete;}
			set{_CanDelete = value;}
		}
	}
}
