/*
 * Models a node in a tree of GUI commands. Each node carries display data (caption, description,
 * icon), state flags and a type that marks it as either a runnable command or a grouping category.
 * Setting most display or state properties raises Changed, so listeners can react. The Parent
 * setter keeps both ends of the tree link in step by moving the node between the parents' Children
 * lists. CheckPermissions asks the service's permission manager whether the current user may
 * execute this command's Id, and subclasses supply Execute.
 */
using System;
using System.Collections;
using System.Drawing;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Aliases share values: ClientSideMenu and Null equal Category, and Reference equals Command,
	/// so a comparison against Category also matches ClientSideMenu and Null.
	/// </summary>
	public enum CommandType{Category,Command,ClientSideMenu=Category,Reference=Command,Null=Category}
    
	public abstract class AbstractCommand
	{
		protected string _Name;
		protected string _UniqueName=string.Empty;
		protected string _Id=string.Empty;
		protected string _Caption;
		protected string _Description;
		protected bool _Enabled;
		protected bool _Visible;
		protected System.Drawing.Image _Icon;
		protected AbstractCommand _Parent;
		protected System.Collections.ArrayList _Children;
		protected CommandType _CommandType;
		protected object _Tag;
		protected bool _ShowOnToolbar;
		protected AbstractGUIService _Service; 
		public AbstractGUIService Service
		{
			get{return _Service;}
			set{_Service=value;}
		}
		public AbstractCommand()
		{
			_Visible=true;
			_Enabled=true;

			_Children=new ArrayList();
			_Parent=null;
			_CommandType=DMS.GUI.CommandType.Command;
			_ShowOnToolbar=false;
		}
		public bool ShowOnToolbar
		{
			get{return _ShowOnToolbar;}
			set{_ShowOnToolbar=value;}
		}
        
		public object Tag
		{
			get{return _Tag;}
			set{_Tag=value;}
		}
        
		public CommandType CommandType
		{
			get{return _CommandType;}
			set{_CommandType=value;}
		}
		public ArrayList Children
		{
			get{return _Children;}
		}

		public AbstractCommand Parent 
		{
			get{return _Parent;}
			// Detaches from the old parent's Children before attaching to the new one. Setting the
			// same parent again moves the node to the end of that list.
			set
			{
				if(_Parent!=null)
					_Parent.Children.Remove(this);
				if(value!=null)
					value.Children.Add(this);
				_Parent=value;
			}
		}
		public string Name 
		{
			get{return _Name;}
			// The first name assigned also becomes UniqueName and Id while they are still empty;
			// e.g. Name="Open" then Name="Save" leaves both at "Open".
			set
			{
				_Name = value;
				if(_UniqueName==string.Empty)
					_UniqueName=value;
				if(_Id==string.Empty)
					_Id = value;
				OnChange();
			}
		}
        
		public string UniqueName 
		{
			get{return _UniqueName;}
			set
			{
				_UniqueName = value;                
				OnChange();
			}
		}
		public string Id 
		{
			get{return _Id;}
			set
			{
				_Id = value;                
				OnChange();
			}
		}
		public string Caption{
			get{return _Caption;}
			set
			{
				_Caption = value;
				OnChange();
			}
		}
		public string Description
		{
			get{return _Description;}
			set
			{
				_Description = value;
				OnChange();
			}
		}
		public System.Drawing.Image Icon
		{
			get{return _Icon;}
			set
			{
				_Icon = value;
				OnChange();
			}
		}
        
		public bool Enabled
		{
			get{return _Enabled;}
			set
			{
				_Enabled = value;
				OnChange();
			}
		}
		public bool Visible
		{
			get{return _Visible;}
			set
			{
				_Visible = value;
				OnChange();
			}
		}
		public event System.EventHandler Changed;
		protected void OnChange()
		{
			if(Changed!=null)
			{
				Changed(this,EventArgs.Empty);
			}
		}
		/// <summary>
		/// Requires Service to be set; a denied permission is reported as an exception carrying the
		/// localized message and the command's Name.
		/// </summary>
		public void CheckPermissions()
		{
			string userName=Service.DMSService.BOFService.SecurityInformation.UserName;
			CalnoDor.BOF.BusinessObjectPermission permissionObj = 
				Service.DMSService.BOFService.PermissionManager.GetPermission("SYSTEM_FUNCTIONS",userName,Id);
			if(!permissionObj.CanExecute)
			{
				Exception ex=new Exception(Service.NLSManager["err_CommandPermissionDenied"]+": "+Name);
				throw ex;
			}
			
		}
        

		public virtual object Execute(object argument)
		{
			return Execute();
		}
		public abstract object Execute();

		public override string ToString()
		{
			return _Caption;
		}
		/// <summary>
		/// Built from UniqueName; the service XORs these values together to fingerprint the command
		/// tree the user can run.
		/// </summary>
		public override int GetHashCode()
		{
			return UniqueName.GetHashCode();
		}
	}
}
