/*
 * Holds a set of script modules for one owner and routes calls into them based on the kind of
 * object that triggered them. Run derives a module name from the object's table or field name,
 * packs the object and any arguments into one array, and passes them to the engine-specific Run
 * overload. Setting TableMaster resets the engine and copies its ScriptPD and ScriptPE, but only
 * when the table name or either script differs. Dispose resets the engine and empties the script
 * table, then closes the engine.
 */
using System;
using System.Collections;

namespace CalnoDor.BOF
{
	[Serializable]
		public abstract class AbstractScriptSite : IDisposable
	{
		#region fields
		protected ArrayList _CompilerErrors;
		IBOFService _Service;
		protected string _ScriptPD;
		protected string _ScriptPE;
		TableMaster _TableMaster;
		protected Hashtable _Script;
		private bool disposed = false;
		protected bool _Prepared = false;
		protected string _ScriptSiteName;
		protected bool _IsDirty = false;
		/// <summary>
		/// Name of the object which has created this script context.
		/// For business objects this is business object name for Table Masters this is table name.
		/// </summary>
		protected string _SiteOwnerName;


		#endregion
		#region constructors and distructor
		public AbstractScriptSite()
		{
			_CompilerErrors = new ArrayList();
			_Script = new Hashtable();
		}
		#endregion
		#region properties
		public string SiteOwnerName
		{
			get{return _SiteOwnerName;}
			set{_SiteOwnerName =  value;}
		}
		public bool Prepared{get{return _Prepared;}}
		/// <summary>
		/// Setting this property rerefreshes scripts of the parameter only when there is a change from previouse
		/// table master setting.
		/// </summary>
		public TableMaster TableMaster
		{
			get{return _TableMaster;}
			set
			{
				//  if TableMaster is null then do not do anything.
				if (value == null)
				{
					return;
				}
				// A non-null value that matches the current table name and both script strings
				// leaves the engine untouched, so assigning the same table master again costs
				// nothing.
				if ((_TableMaster == null) || 
					(_TableMaster.TableName != value.TableName) ||
					(this.ScriptPD != value.ScriptPD) || 
					(this.ScriptPE != value.ScriptPE))
				{
					ResetEngine();
					_TableMaster = value;
					this.ScriptPD = _TableMaster.ScriptPD;
					this.ScriptPE = _TableMaster.ScriptPE;
				}
			}
		}
		#endregion
		#region methods

		public virtual void UpdateScript()
		{
			UpdateScript(true);
		}

		public static string ConvertToModuleName(string objectName)
		{
			string name = objectName.Replace(" ", "_");
			// The name is built in three passes. "_[Order Lines].Total" becomes
			// "_[Order_Lines].Total", then "_Order_Lines.Total", then "_Order_Lines_Total".
			name = name.Replace("[", "").Replace("]", "").Replace(".", "_").Replace("\"", "");
			return name;
		}
		public object Run(object activeObject, string MethodName)
		{
			return this.Run(activeObject, MethodName, null);
		}

		public object Run (object  activeObject , string methodName, object [] Params)
		{
			return Run (activeObject , methodName , Params , true);
		}

		public object Run(object activeObject, string methodName, object[] Params, bool boxParamsArray)
		{
			string name = "";
			// Checks run in this order and the first match wins. A null or unrecognised object
			// leaves the name empty.
			if (activeObject is BusinessObject)
			{
				name = "_" + (activeObject as BusinessObject).TableName;

			}
			else if (activeObject is TableMaster)
			{
				name = "_" + (activeObject as TableMaster).TableName;
			}
			else if(activeObject is BusinessObjectField)
			{
				// Field objects get a "_Field" suffix so their module names stay apart from
				// table-level names. For example, the field "Unit Price" gives
				// "_Unit_Price_Field".
				name = "_" + (activeObject as BusinessObjectField).FieldName + "_Field";
			}
			else if(activeObject is FieldMaster)
			{
				name = "_" + (activeObject as FieldMaster).FieldName + "_Field";
			}
			else if(activeObject is BusinessObjectList)
			{
				// list operation event.
				name = "_" + (activeObject as BusinessObjectList).TableMaster.TableName;
			}
			name = ConvertToModuleName(name);
			// If no scripts are loaded, the call returns null without ever reaching the engine.
			if (_Script != null && _Script.Count > 0)
			{
				object[] parameters;
				if (Params == null)
				{
					// Slot 0 is always the active object. With no Params, the array holds only
					// that object.
					parameters = new object[1];
				}
				else if(boxParamsArray)
				{
					// Boxing passes the whole Params array as a single argument: {a,b} becomes
					// {obj,{a,b}}. An empty Params becomes a null second argument.
					parameters = new object[2];
					if (Params.Length > 0)
					{
						parameters[1] = Params;
					}
					else
					{
						parameters[1] = null;
					}
				}
				else
				{
					// Without boxing, the arguments are flattened after the active object: {a,b}
					// becomes {obj,a,b}.
					parameters = new object[Params.Length + 1];
					for (int i = 0; i < Params.Length; i++)
					{
						parameters[i + 1] = Params[i];
					}
				}
				parameters[0] = activeObject;
				return Run (name, methodName, parameters);
			}
			return null;
		}


		public Hashtable Script{get{return _Script;}}
		public virtual string ScriptPE{get{return _ScriptPE; }set{_ScriptPE = value;}}
		public virtual string ScriptPD{get{return _ScriptPD;}set{_ScriptPD = value;}}
		public IBOFService Service{get{return _Service;}set{_Service=value;}}
		public ArrayList CompilerErrors{get{return _CompilerErrors;}}
		public abstract void ResetEngine();
		public abstract void PrepareScript();
		public abstract void UpdateScript(bool resetEngine);
		public abstract void AddScript(string moduleName, string code);
		public abstract void ClearScript();
		public abstract void CloseEngine();
		public abstract bool Compile(out byte[] pe, out byte[] pd);
		public abstract object Run(string moduleName, string methodName, params object[] Params);
		public abstract bool IsRunning{get;}

		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (this.disposed == false)
			{
				if (disposing)
				{
					try
					{
						ResetEngine();
						_Script.Clear();
					}
					finally
					{
						// CloseEngine still runs if ResetEngine or Clear throws.
						CloseEngine();
					}
				}
			}
			// This is set on every path, so a second Dispose call does nothing.
			disposed = true;
		}
		#endregion
	}
}
