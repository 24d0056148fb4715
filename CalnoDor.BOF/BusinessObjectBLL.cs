/*
 * Implements the business-logic layer for generic table-driven business objects. Before it reads,
 * saves or deletes, it checks the current user's permission through the service's
 * PermissionManager, then hands the data work to an IBusinessObjectDAL. Around those steps it runs
 * the table's event scripts (BeforeLoadList, AfterLoad, BeforeSave, AfterSave, BeforeDelete,
 * AfterDelete). Writes are bracketed by DALProvider StartTransaction/Commit/Rollback, and these
 * calls nest: for example, Save calls UpdateObjectList, which calls Save on each child. Child and
 * linked tables are handled through the BLL layer registered for each table in _Service.BLLayers,
 * so their own permission checks and scripts run too. The import helpers choose between insert and
 * update by probing whether a row with the same key already exists.
 */
using System;
using System.Data;
using System.Collections;
using CalnoDor.BOF;
using CalnoDor;

namespace CalnoDor.BOF
{
	[Serializable]
	public class BusinessObjectBLL :MarshalByRefObject, IBusinessObjectBLL
	{
		/// <summary>
		/// Data-access object that performs the actual queries. It is set by the constructor and
		/// can be replaced through the BusinessObjectDAL property.
		/// </summary>
		private IBusinessObjectDAL _BusinessObjectDAL;
		/// <summary>
		/// Shared service that supplies permissions, localized messages, table metadata, per-table
		/// BLL layers, configuration and the transaction provider.
		/// </summary>
		private BOFService _Service;

		public IBusinessObjectDAL BusinessObjectDAL 
		{
			get { return _BusinessObjectDAL; }
			set { _BusinessObjectDAL=value; }
		}

		#region ITableDAL Members
		/// <summary>
		/// Asks the service for a ScriptSite bound to the table. It is used to run list-level
		/// scripts that take the whole loaded list.
		/// </summary>
		private ScriptSite CreateScriptSite(TableMaster tableMaster)
		{
			return _Service.GetScriptSite(tableMaster);
		}

		/// <summary>
		/// Forwards to the four-argument overload with no joined tables, no filter and no
		/// parameters. That overload does the permission check and runs BeforeLoadList.
		/// </summary>
		public DataTable GetDataTable(TableMaster tableMaster)
		{
			return GetDataTable(tableMaster,null,null,null);
		}

		public DataTable GetDataTable(TableMaster tableMaster,string filterExpression,params object[] Parameters)
		{
			return GetDataTable(tableMaster,null,filterExpression,Parameters);
		}

		/// <summary>
		/// Checks permission by table name against the BOF__TABLE_MASTER permission set for the
		/// current user name. Unlike the TableMaster overloads, it runs no event scripts before
		/// delegating.
		/// </summary>
		public DataTable GetDataTable(string tableName,string filterExpression,params object[] Parameters)
		{
			#region 获取表对象 TableMaster

			if( !_Service.PermissionManager.GetPermission("BOF__TABLE_MASTER",_Service.SecurityInformation.UserName,tableName).CanSelect)
			{
				Exception ex = new Exception(string.Format(_Service.NLSManager["err_SelectPermissionDenied"],tableName));
				throw ex;
			}

			return _BusinessObjectDAL.GetDataTable(tableName,filterExpression,Parameters);

			#endregion
		}
        /// <summary>
        /// The script result from BeforeLoadList is ignored here, so the original joinedTables and
        /// Parameters go to the DAL unchanged. GetObjectList, by contrast, lets the script replace
        /// them.
        /// </summary>
        public virtual DataTable GetDataTable(TableMaster tableMaster, string[] joinedTables, string filterExpression, params object[] Parameters)
		{
			#region 获取表的元数据 TableMaster

			if( !_Service.PermissionManager.GetPermission(tableMaster).CanSelect)
			{
				Exception ex = new Exception(string.Format(_Service.NLSManager["err_SelectPermissionDenied"],tableMaster.TableName));
				throw ex;
			}

			tableMaster.RunEventScript("BeforeLoadList",Parameters);

			return _BusinessObjectDAL.GetDataTable(tableMaster,joinedTables,filterExpression,Parameters);

			#endregion
		}

		/// <summary>
		/// Resolves the TableMaster by name from the service's table collection. It then loads
		/// every row, including linked lookup objects.
		/// </summary>
		public BusinessObjectList GetObjectList(string tableMasterName)
		{
			TableMaster tableMaster;
			tableMaster = _Service.Tables[tableMasterName];
			return GetObjectList(tableMaster);
		}

        public BusinessObjectList GetObjectList(TableMaster tableMaster)
		{
			return this.GetObjectList(tableMaster,true,null,new object[0]);
		}

		public BusinessObjectList GetObjectList(TableMaster tableMaster,string filterExpression,params object[] Parameters)
		{
			return GetObjectList(tableMaster,true,filterExpression,Parameters);
		}

        public virtual BusinessObjectList GetObjectList(TableMaster tableMaster, bool loadLinkedObjects, string filterExpression, params object[] Parameters)
		{
			return this.GetObjectList(tableMaster,loadLinkedObjects,null,filterExpression,Parameters);
		}

        /// <summary>
        /// Central list loader; every other GetObjectList overload ends here. The steps are: select
        /// permission check, then the BeforeLoadList script (which may rewrite the arguments), then
        /// the DAL query, then a batch load of linked lookup objects, then the AfterLoadList and
        /// AfterLoad scripts.
        /// </summary>
        public virtual BusinessObjectList GetObjectList(TableMaster tableMaster, bool loadLinkedObjects, string[] joinedTables, string filterExpression, params object[] Parameters)
		{
			#region 获取表的元数据 TableMaster
			if(!_Service.PermissionManager.GetPermission(tableMaster).CanSelect)
			{
				Exception ex = new Exception(string.Format(_Service.NLSManager["err_SelectPermissionDenied"],tableMaster.TableName));
				throw ex;
			}

			object[] beforeLoadParams = (object[])tableMaster.RunEventScript("BeforeLoadList", Parameters);
			object[] newParams;
			// A null script result keeps the caller's parameters. If the first returned element is
			// an array, it becomes joinedTables and the rest become the parameters. Example: the
			// script returns {new string[]{"A","B"}, 5, "x"}, so joinedTables is {"A","B"} and the
			// parameters are {5,"x"}. Any other non-null result is used as the parameter array as
			// it stands.
			if(beforeLoadParams==null)
				beforeLoadParams=Parameters;
			else if(beforeLoadParams.Length>0&&beforeLoadParams[0]!=null&&beforeLoadParams[0].GetType().IsArray)
			{
                joinedTables = (string[])beforeLoadParams[0];
				newParams = new object[beforeLoadParams.Length-1];
				Array.Copy(beforeLoadParams, 1, newParams, 0, beforeLoadParams.Length-1);
				beforeLoadParams = newParams;
			}

            BusinessObjectList objList = _BusinessObjectDAL.GetObjectList(tableMaster, joinedTables, filterExpression, beforeLoadParams);
			// The list is tagged with its table metadata so later steps and callers can resolve
			// fields and keys.
			objList.TableMaster = tableMaster;
			#endregion

			#region 获取关联的 Lookup 对象

			// Linked objects are only resolved when the caller asks for them and the table
			// declares non-blank key fields.
			if(loadLinkedObjects&&
				tableMaster.KeyFields!=null&&tableMaster.KeyFields.Trim()!=string.Empty)
			{
				// Maps each linking field name to a Hashtable whose keys are the distinct values
				// of that field across the list; the table values are unused. Only fields whose
				// linked table has exactly one key field take part, because a single key lets one
				// IN clause match them.
				Hashtable linkedFields = new Hashtable();
				Hashtable linkedKeys;
                string linkedTableName;
				
				#region //解析关联字段
				foreach(BusinessObject obj in objList)
				{
					foreach(FieldMaster field in tableMaster.Fields.Values )
					{
						if(field.LinkTable!=null&&
							field.LinkTable.ParseKeyFields().Count==1)
						{
							linkedTableName = field.LinkTable.TableName;
							if(!linkedFields.ContainsKey(field.FieldName))
							{
								linkedKeys = new Hashtable();
								linkedFields.Add(field.FieldName,linkedKeys);
							}
							else
							{
								linkedKeys = (Hashtable)linkedFields[field.FieldName];
							}

							// Null values and duplicates are skipped, and collection stops once a
							// field has MaxLinkedObjectsLoadCount keys. Example: with a limit of 2
							// and values 7, 7, 9, 3, the keys are {7, 9}. Objects holding 3 then
							// receive whatever GetByKey returns for a key that is not in the
							// loaded list.
							if(obj[field.FieldName].Value!=null&&
								!linkedKeys.ContainsKey(obj[field.FieldName].Value)&&
								linkedKeys.Count<_Service.Configuration.MaxLinkedObjectsLoadCount)
								linkedKeys.Add(obj[field.FieldName].Value,null);
						}
					}
				}
				#endregion

				#region //加载关联的对象
				int i;
				object[] keyValues;
				string linkedFieldName,linkedKeysFilterExpression;
				TableMaster linkedTableMaster;
				BusinessObjectList linkedObjList;
				foreach(DictionaryEntry field in linkedFields)
				{
					linkedKeys = (Hashtable)field.Value;
					// A field whose values were all null produced no keys, so no query is issued
					// for it.
					if(linkedKeys.Count==0)
						continue;

					linkedFieldName = (string)field.Key;
					linkedTableName = tableMaster.Fields[linkedFieldName].LinkTable.TableName;
					keyValues = new object[linkedKeys.Count];
					linkedTableMaster = _Service.Tables[linkedTableName];
					// Builds a parameterized IN filter on the linked table's first key field, with
					// one "?" per collected key. The key values go into keyValues in the same
					// enumeration order. For example, three keys give " T.ID in (?,?,?)", where T
					// is the converted repository table name.
					linkedKeysFilterExpression = " "+ObjectSpacesRepository.ConvertRepositoryTableName(linkedTableMaster.TableName)+"."+ linkedTableMaster.ParseKeyFields()[0] +" in (";
					i=0;
					foreach(object key in linkedKeys.Keys) 
					{
						linkedKeysFilterExpression += "?,";
						keyValues[i] = key;
						i++;
					}
					// Drops the trailing comma left by the placeholder loop before closing the
					// parenthesis.
					linkedKeysFilterExpression = linkedKeysFilterExpression.Substring(0,linkedKeysFilterExpression.Length-1)+")";

					// Loads through the linked table's own BLL layer, so its permission check and
					// scripts apply. Passing false for loadLinkedObjects stops the lookups from
					// cascading further.
					linkedObjList = _Service.BLLayers[linkedTableName].GetObjectList(linkedTableMaster,false,linkedKeysFilterExpression,keyValues);
					// Every object gets a LinkObject assignment, including objects whose field
					// value was null or was not collected because of the limit.
					foreach(BusinessObject obj in objList)
					{
						obj[linkedFieldName].LinkObject = linkedObjList.GetByKey(obj[linkedFieldName].Value);
					}
				}
				#endregion
			}
			#endregion

			// The script text is searched case-insensitively. A match counts only when the name
			// appears after the first character of the script.
			if(tableMaster.Script!=null&&tableMaster.Script.Trim()!=string.Empty&&
				tableMaster.Script.ToUpper().IndexOf("AfterLoadList".ToUpper())>0)
			{
				ScriptSite scriptSite = CreateScriptSite(tableMaster);
				scriptSite.Run(objList,"AfterLoadList");
			}

			// The search for "AFTERLOAD" also matches "AFTERLOADLIST", so a script that mentions
			// only AfterLoadList still causes AfterLoad to be run on every object.
			if(tableMaster.Script!=null&&tableMaster.Script.Trim()!=string.Empty&&
				tableMaster.Script.ToUpper().IndexOf("AfterLoad".ToUpper())>0)
			{
				for(int i=0;i<objList.Count;i++)
				{
					objList[i].RunEventScript("AfterLoad");
				}
			}
			return objList;
		}

        /// <summary>
        /// Returns null when the DAL finds no row. A found object is marked Unchanged before
        /// AfterLoad runs, so changes the script makes to it start from a clean state.
        /// </summary>
        public virtual BusinessObject Load(TableMaster tableMaster, params object[] KeyFields)
		{
			if(!_Service.PermissionManager.GetPermission(tableMaster).CanSelect)
			{
				Exception ex = new Exception(string.Format(_Service.NLSManager["err_SelectPermissionDenied"],tableMaster.TableName));
				throw ex;
			}

			#region 加载表对象的相关定义,及数据
			BusinessObject obj = _BusinessObjectDAL.Load(tableMaster,KeyFields);
			if(obj!=null)
			{
				obj.State = BusinessObjectState.Unchanged;
				obj.RunEventScript("AfterLoad");
			}
			return obj;

			#endregion
		}

		public virtual void Save(BusinessObject businessObject)
		{
			this.Save(businessObject,true);
		}

        /// <summary>
        /// The update permission is checked before the state test, so even an object with nothing
        /// to save needs update permission. An object in any state other than Modified or Created
        /// returns without touching the database.
        /// </summary>
        public virtual void Save(BusinessObject businessObject, bool saveChildren)
		{
			#region //判断权限

			if(!_Service.PermissionManager.GetPermission(businessObject.TableMaster).CanUpdate)
			{
				Exception ex = new Exception(string.Format(_Service.NLSManager["err_UpdatePermissionDenied"],businessObject.TableName));
				throw ex;
			}
			#endregion

            if(businessObject.State!=BusinessObjectState.Modified&&
                businessObject.State!=BusinessObjectState.Created)
                return;

            // Refresh runs before the transaction starts, so a failure here leaves no transaction
            // open.
            businessObject.Refresh();

			#region //以事务方式保存相关信息, 保存关联对象
			TableMaster tm = businessObject.TableMaster;
			_Service.DALProvider.StartTransaction();

			#region //保存事件前调用的脚本 //保存事件后调用的脚本

			// BeforeSave runs after the transaction starts but before the try block, so an
			// exception from it is not wrapped by the catch below; it only rolls the transaction back.
			try
			{
				businessObject.RunEventScript("BeforeSave");
			}
			catch
			{
				_Service.DALProvider.RollbackTransaction();
				throw;
			}
				

			#endregion

			// The main row, the child lists, AfterSave and the reset to Unchanged all share one
			// transaction. A failure anywhere rolls all of them back and is rethrown with a
			// localized message plus the object's display field value, keeping the original
			// exception as the inner exception.
			try
			{
				#region //主表更新
                //保存对象
				_BusinessObjectDAL.Save(businessObject);

                #region //判断是否递归更新子对象

                    if(saveChildren)
                    {
                        //1.2.2	递归更新列表
                        for(int i=0;i<businessObject.Relationships.Count;i++)
                        {
                            // Each relationship list is saved through UpdateObjectList, which
                            // opens its own transaction inside this one and in turn calls Save on
                            // each child.
                            UpdateObjectList(businessObject.Relationships[i]);
                        }
                    }
				#endregion

				#region //保存事件前调用的脚本 //保存事件后调用的脚本

				businessObject.RunEventScript("AfterSave");
                #endregion

                // The state is reset only after the children and AfterSave succeed. After a
                // rollback the object keeps its Modified or Created state, so it can be saved
                // again.
                businessObject.State = BusinessObjectState.Unchanged;
				#endregion

				#region //事务提交

				_Service.DALProvider.CommitTransaction();

				#endregion
			}
			catch(Exception ex)
			{
				#region //事务回滚

				_Service.DALProvider.RollbackTransaction();

				#endregion

				Exception ex2 = new Exception(_Service.NLSManager["err_BLLSaveObject"]+businessObject[businessObject.TableMaster.DisplayField].ToString() ,ex);
				throw ex2;
			}
			#endregion
		}
		#endregion

        /// <summary>
        /// Applies a child list's pending changes. Deleted items are removed from the database
        /// first, then the remaining items are saved, each through its own table's BLL layer.
        /// Finally the deleted items are dropped from the in-memory list.
        /// </summary>
        public virtual void UpdateObjectList(BusinessObjectList objectList)
        {
            
            //逐个更新对象列表
            _Service.DALProvider.StartTransaction();

            try
            {
                #region //删除本列表中标记为删除的对象.

                foreach (BusinessObject childItem in objectList)
                {
                    if (childItem.State == BusinessObjectState.Deleted)
                    {
                        IBusinessObjectBLL businessObjectDAL = _Service.BLLayers[childItem.TableName];

                        businessObjectDAL.Delete(childItem);//可递归删除对象的子对象
                    }
                }

                #endregion

                #region //保存增加或者修改的对象.

                foreach (BusinessObject childItem in objectList)
                {
                    // Items that are not Deleted are passed to Save, which skips those that are
                    // neither Modified nor Created.
                    if (childItem.State != BusinessObjectState.Deleted)
                    {
                        IBusinessObjectBLL businessObjectDAL = _Service.BLLayers[childItem.TableName];

                        businessObjectDAL.Save(childItem);
                    }
                }

                #endregion

                #region //删除删除了的对象.

                // The index advances only when nothing is removed, so no item is skipped after a
                // shift. Example: states [Deleted, Modified, Deleted] leave only [Modified].
                for (int i = 0; i < objectList.Count; )
                {
                    if (objectList[i].State == BusinessObjectState.Deleted)
                    {
                        objectList.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
                #endregion

                _Service.DALProvider.CommitTransaction();

            }
            catch (Exception ex)
            {
                _Service.DALProvider.RollbackTransaction();

                throw ex;
            }



        }

		#region IBusinessObjectBLL 成员

		#region //对象删除		
        /// <summary>
        /// Uses the table's CascadeDeleteChildren setting to decide whether child rows are deleted
        /// first.
        /// </summary>
        public virtual void Delete(BusinessObject businessObject)
		{
			this.Delete(businessObject,businessObject.TableMaster.CascadeDeleteChildren);
		}

        /// <summary>
        /// Child rows are deleted before BeforeDelete runs and before the object's own row is
        /// deleted, all inside one transaction. AfterDelete runs only after the commit and outside
        /// the try, so an exception from it does not undo the delete.
        /// </summary>
        public virtual void Delete(BusinessObject businessObject, bool cascadeDeleteChildren)
		{
			#region //判断删除权限

			if(!_Service.PermissionManager.GetPermission(businessObject.TableMaster).CanDelete)
			{
				Exception ex = new Exception(string.Format(_Service.NLSManager["err_DeletePermissionDenied"],businessObject.TableName));

				throw ex;
			}

			#endregion

			TableMaster tm = businessObject.TableMaster;		
			_Service.DALProvider.StartTransaction();

			try
			{				

				#region //关联对象

                //删除相关对象//如果数据库约束需要先删除子对象则要在这个地方删除特定子对象
                if (cascadeDeleteChildren)
                {
                    DeleteChildrenCascade(businessObject);

                }
                #endregion

                #region //保存对象删除前脚本
                businessObject.RunEventScript("BeforeDelete");

				#endregion

				#region //删除数据实体	BusinessObject

				_BusinessObjectDAL.Delete(businessObject);
				// The in-memory object is marked Deleted only after the DAL delete succeeds.
				businessObject.State = BusinessObjectState.Deleted;

				#endregion

				#region 事务提交

				_Service.DALProvider.CommitTransaction();

                #endregion
			}
			catch (Exception ex)
			{
				#region 事务回滚

				_Service.DALProvider.RollbackTransaction();

				#endregion

				Exception ex2 = new Exception(_Service.NLSManager["err_BLLDeleteObject"]+businessObject[businessObject.TableMaster.DisplayField].ToString(),ex);
				throw ex2;
			}

			businessObject.RunEventScript("AfterDelete");
		}

        public virtual void Delete(TableMaster tableMaster, string filterExpression, params object[] Parameters)
        {
            this.Delete(tableMaster, filterExpression, tableMaster.CascadeDeleteChildren, Parameters);
        }

        /// <summary>
        /// Deletes every row matching the filter with one DAL call. When per-row work is needed, it
        /// first loads the matching rows.
        /// </summary>
        public virtual void Delete(TableMaster tableMaster, string filterExpression, bool cascadeDeleteChildren, params object[] Parameters)
		{
			#region //判断删除权限

			if(!_Service.PermissionManager.GetPermission(tableMaster).CanDelete)
			{
				Exception ex = new Exception(string.Format(_Service.NLSManager["err_DeletePermissionDenied"],tableMaster.TableName));

				throw ex;
			}

			#endregion
			BusinessObjectList objList = null;
			_Service.DALProvider.StartTransaction();

			try
			{				

				#region //关联对象
				// The matching rows are loaded (without linked objects, and subject to the select
				// permission) only when cascading is requested or the table script mentions
				// BEFOREDELETE. Otherwise objList stays null, and neither BeforeDelete nor
				// AfterDelete runs for the rows.
				if ( cascadeDeleteChildren || (tableMaster.Script!=null&&tableMaster.Script.Trim()!=""&&
					tableMaster.Script.ToUpper().IndexOf("BEFOREDELETE")>0))//存在对象级脚本时,需要获取所有删除对象的列表
				{
					objList = GetObjectList(tableMaster,false,filterExpression,Parameters);
					// For each row, its children are deleted first when cascading, then
					// BeforeDelete runs and the in-memory object is marked Deleted, all before the
					// bulk delete below.
					for(int i=0;i<objList.Count;i++)
					{
						if(cascadeDeleteChildren)
						{
							DeleteChildrenCascade(objList[i]);

						}
						objList[i].RunEventScript("BeforeDelete");
						objList[i].State = BusinessObjectState.Deleted;
					}
				}
				#endregion

				#region //删除数据实体	BusinessObject

				_BusinessObjectDAL.Delete(tableMaster,filterExpression,Parameters);

				#endregion

				#region //事务提交

				_Service.DALProvider.CommitTransaction();

				#endregion
			}
			catch (Exception ex)
			{
				#region //事务回滚

				_Service.DALProvider.RollbackTransaction();

				#endregion

				Exception ex2 = new Exception(_Service.NLSManager["err_BLLDeleteObjectGroup"]+tableMaster.DisplayName , ex);
				throw ex2;
			}

			// AfterDelete runs after the commit, and only for rows loaded before the delete.
			if(objList!=null)
			{
				for(int i=0;i<objList.Count;i++)
				{
					objList[i].RunEventScript("AfterDelete");
				}
			}
		}

        /// <summary>
        /// Removes every child row of every child table linked to the parent, and the children's
        /// own children in turn.
        /// </summary>
        public virtual void DeleteChildrenCascade(BusinessObject parentObject)
        {
            DeleteChildren(parentObject, true, true);
        }
		#endregion	

        public BOFService Service
		{
			get{return _Service;}
		}
        public BusinessObjectBLL(IBusinessObjectDAL businessObjectDAL,BOFService service)
        {
            _BusinessObjectDAL = businessObjectDAL;
            _Service = service;
        }

        /// <summary>
        /// Checks update permission on the table named by the DataTable, through the
        /// BOF__TABLE_MASTER permission set, before the DAL writes the table back.
        /// </summary>
        public virtual void UpdateDataTable(DataTable dataTable)
        {
            #region //判断权限

            if (!_Service.PermissionManager.GetPermission("BOF__TABLE_MASTER", _Service.SecurityInformation.UserName, dataTable.TableName).CanUpdate)
            {
                Exception ex = new Exception(string.Format(_Service.NLSManager["err_SelectPermissionDenied"], dataTable.TableName));
                throw ex;
            }

            #endregion

            _BusinessObjectDAL.UpdateDataTable(dataTable);
        }

		#endregion

		#region //对象联级载入和删除

		/// <summary>
		/// Returns the first field of the child table whose LinkTable equals the parent table, or
		/// null if there is none. The LINK_TABLE field of BOF__FIELD_MASTER is skipped. When
		/// several fields link to the parent, the Hashtable enumeration order decides which one is
		/// returned.
		/// </summary>
		private FieldMaster GetChildrenFK(TableMaster ParentTableMaster,TableMaster ChildrenTableMaster)
		{
			foreach(DictionaryEntry fm1 in ChildrenTableMaster.Fields)
			{
				FieldMaster fm = (FieldMaster)fm1.Value;
				if (fm.LinkTable == ParentTableMaster)
				{
					if (fm.Owner.TableName == "BOF__FIELD_MASTER" && fm.FieldName == "LINK_TABLE")
						continue;

					return fm;
				}
			}
			return null;
		}


        #region //实体加载

        /// <summary>
        /// Fills parentObject.Relationships with every child list, then recurses into each child
        /// through that child table's BLL layer. This loads the whole descendant tree.
        /// </summary>
        public void LoadChildrenRecursively(BusinessObject parentObject)
        {
			LoadChildren(parentObject,true);
			for (int i=0;i<parentObject.Relationships.Count;i++)
			{
				for(int j=0;j<parentObject.Relationships[i].Count;j++)
				{
					_Service.BLLayers[parentObject.Relationships[i][j].TableName].LoadChildrenRecursively(parentObject.Relationships[i][j]);
				}
			}
        }

        public virtual void LoadChildren(BusinessObject ParentObject)
        {
            LoadChildren(ParentObject, false);
        }

        /// <summary>
        /// With loadAllChildren, Relationships is cleared and one list is added for each linking
        /// field of each child table. Without it, only the single relation named by the object's
        /// own GetChildrenFK is loaded, into parentObject.Children.
        /// </summary>
        public virtual void LoadChildren(BusinessObject parentObject,bool loadAllChildren)
        {
            if (loadAllChildren)
            {
                #region get children TableMasters

                TableMaster[] ChildrenTableMasters = parentObject.TableMaster.GetChildren(false);
                // Relationships is cleared before the null check, so a table with no child tables
                // ends up with an empty Relationships collection.
                parentObject.Relationships.Clear();

                if (ChildrenTableMasters != null)
                {
                    for (int i = 0; i < ChildrenTableMasters.Length; i++)
                    {
                        #region //通过FK关联子表对象

                        foreach (DictionaryEntry kv in ChildrenTableMasters[i].Fields)
                        {
                            FieldMaster childrenFK = (FieldMaster)kv.Value;
                            if (childrenFK.LinkTable == parentObject.TableMaster)
                            {
                                if (childrenFK.Owner.TableName == "BOF__FIELD_MASTER" && childrenFK.FieldName == "LINK_TABLE")
                                    continue;

                                parentObject.Relationships.Add(GetChildren(parentObject, ChildrenTableMasters[i], childrenFK));
                            }
                        }
                        #endregion
                    }
                    return;
                }
                #endregion
            }
            else
            {
                FieldMaster fm = parentObject.GetChildrenFK();
                if (fm == null)
                    return ;

                LoadChildren(parentObject, fm.Owner, fm);
            }
        }

        public virtual void LoadChildren(BusinessObject ParentObject, TableMaster ChildrenTableMaster)
        {
            FieldMaster childrenFK = GetChildrenFK(ParentObject.TableMaster, ChildrenTableMaster);
            if (childrenFK == null)
                return;

            LoadChildren(ParentObject, ChildrenTableMaster, childrenFK);
        }

        public virtual void LoadChildren(BusinessObject parentObject, TableMaster childrenTableMaster, FieldMaster childrenFK)
        {
            parentObject.Children = GetChildren(parentObject, childrenTableMaster, childrenFK);

        }

        /// <summary>
        /// The filter matches children whose foreign key equals the parent's first key field value.
        /// In a self-referencing table it also excludes rows that point to themselves. Example: a
        /// NODE table with PARENT_ID and parent ID 5 gives "NODE.PARENT_ID = ? and NODE.ID &lt;&gt;
        /// NODE.PARENT_ID", so row 5 is not returned as its own child.
        /// </summary>
        public virtual BusinessObjectList GetChildren(BusinessObject parentObject, TableMaster childrenTableMaster ,FieldMaster childrenFK)
        {
            string filterExpression = ObjectSpacesRepository.ConvertRepositoryTableName(childrenFK.Owner.TableName) + "." + childrenFK.FieldName + " = ?";
            if (parentObject.TableMaster == childrenTableMaster)
            {
                filterExpression = filterExpression + " and " + ObjectSpacesRepository.ConvertRepositoryTableName(parentObject.TableName) + "." + parentObject.TableMaster.ParseKeyFields()[0] + " <> " +ObjectSpacesRepository.ConvertRepositoryTableName(childrenFK.Owner.TableName)+ "."+childrenFK.FieldName;
            }

            return _Service.BLLayers[childrenTableMaster.TableName].GetObjectList(childrenTableMaster, filterExpression, parentObject[parentObject.TableMaster.ParseKeyFields()[0]].Value);
        }

        #endregion

        #region // 子对象和依赖对象的删除

        public virtual void DeleteChildren(BusinessObject parentObject)
        {
            this.DeleteChildren(parentObject,false,false);
        }

        /// <summary>
        /// With deleteAllChildren, children are deleted from the database by filter for every
        /// linking field. Children already held in Relationships are then marked Deleted in memory.
        /// Otherwise only the relation from the object's GetChildrenFK is deleted.
        /// </summary>
        public virtual void DeleteChildren(BusinessObject parentObject,bool deleteAllChildren,bool cascadeDeleteChildren)
        {
            if (deleteAllChildren )
            {
                #region //指示全部删除还是部分删除
                TableMaster[] ChildrenTableMasters = parentObject.TableMaster.GetChildren(false);

                for (int i = 0; i < ChildrenTableMasters.Length; i++)
                {


                    #region //通过FK关联子表对象

                    foreach (DictionaryEntry kv in ChildrenTableMasters[i].Fields)
                    {
                        FieldMaster childrenFK = (FieldMaster)kv.Value;
                        if (childrenFK.LinkTable == parentObject.TableMaster)
                        {
                            if (childrenFK.Owner.TableName == "BOF__FIELD_MASTER" && childrenFK.FieldName == "LINK_TABLE")
                                continue;

                            DeleteChildren(parentObject, ChildrenTableMasters[i], childrenFK, cascadeDeleteChildren, false);
                        }
                    }
                    #endregion
                }
                #endregion
                #region //修改删除的方式

                for (int i = 0; i < parentObject.Relationships.Count; i++)
                {
                    for (int j = 0; j < parentObject.Relationships[i].Count; j++)
                    {
                        parentObject.Relationships[i][j].State = BusinessObjectState.Deleted;
                    }
                }

                #endregion

                return;
            }
            else
            {
                #region //FK由外部传入
                FieldMaster fm = parentObject.GetChildrenFK();
                if (fm == null)
                    return;

                DeleteChildren(parentObject, fm.Owner, fm,cascadeDeleteChildren);
                #endregion

            }

        }

        public virtual void DeleteChildren(BusinessObject parentObject,TableMaster childrenTableMaster)
        {
            this.DeleteChildren(parentObject, childrenTableMaster,false);
        }

        public virtual void DeleteChildren(BusinessObject ParentObject, TableMaster ChildrenTableMaster,bool cascadeDeleteChildren)
        {
            FieldMaster childrenFK = GetChildrenFK(ParentObject.TableMaster, ChildrenTableMaster);
            if (childrenFK == null)
                return;

            DeleteChildren(ParentObject, ChildrenTableMaster, childrenFK,cascadeDeleteChildren);
        }

        public virtual void DeleteChildren(BusinessObject parentObject, TableMaster childrenTableMaster, FieldMaster childrenFK,bool cascadeDeleteChildren)
        {
            this.DeleteChildren(parentObject, childrenTableMaster, childrenFK, cascadeDeleteChildren,false);
        }

        /// <summary>
        /// Deletes children by filter through the child table's BLL layer, using the same
        /// foreign-key and self-reference rules as GetChildren. When clearChildrenProp is set,
        /// parentObject.Children is also emptied.
        /// </summary>
        public virtual void DeleteChildren(BusinessObject parentObject, TableMaster childrenTableMaster, FieldMaster childrenFK,bool cascadeDeleteChildren,bool clearChildrenProp)
        {
            string filterExpression = ObjectSpacesRepository.ConvertRepositoryTableName(childrenFK.Owner.TableName) + "." + childrenFK.FieldName + " = ?";
            if (parentObject.TableMaster == childrenTableMaster)
            {
                filterExpression = filterExpression + " and " +ObjectSpacesRepository.ConvertRepositoryTableName(parentObject.TableName)+"."+ parentObject.TableMaster.ParseKeyFields()[0] + " <> " + ObjectSpacesRepository.ConvertRepositoryTableName(childrenFK.Owner.TableName) + "." + childrenFK.FieldName;
            }
            _Service.BLLayers[childrenTableMaster.TableName].Delete(childrenTableMaster, filterExpression, cascadeDeleteChildren, parentObject[parentObject.TableMaster.ParseKeyFields()[0]].Value);

            if(clearChildrenProp)
                if(parentObject.Children!=null)
                    parentObject.Children.Clear();
        }

        #endregion

		#endregion

        #region //Objects-Import

        /// <summary>
        /// Probes the DAL directly by the object's key values, so no permission check or script
        /// runs. Any non-null result counts as existing.
        /// </summary>
        public bool BusinessObjectExists(BusinessObject businessObject)
        {
            BusinessObject checkObject = _BusinessObjectDAL.Load(businessObject.TableMaster, businessObject.KeyFieldValues);
            return checkObject != null;
        }

        /// <summary>
        /// Walks the Children tree and marks each object Modified if its key already exists and
        /// Created if it does not, so a later Save chooses update or insert for each one.
        /// </summary>
        private void SetListExistsStatus(BusinessObjectList list)
        {
            if (list == null)
                return;
            for (int i = 0; i < list.Count; i++)
            {
                if (BusinessObjectExists(list[i]))
                    list[i].SetModified();
                else
                    list[i].SetCreated();
                SetListExistsStatus(list[i].Children);

            }

        }

        //检查对象是否存在
        public void InsertOrUpdate(BusinessObject businessObject)
        {
            if (BusinessObjectExists(businessObject))
                businessObject.SetModified();
            else
                businessObject.SetCreated();

            SetListExistsStatus(businessObject.Children);

            // The state set above decides whether Save updates or inserts. An object with any
            // other state would have been skipped by Save.
            Save(businessObject);//不导入关联对象

        }

        //强制替换对象
        public void ReplaceObject(BusinessObject businessObject)
        {
            _Service.DALProvider.StartTransaction();

            try
            {

                // For an existing object, its stored children are deleted first, so the saved
                // object's children replace them rather than merging with them.
                if (BusinessObjectExists(businessObject))
                {
                    DeleteChildrenCascade(businessObject);
                    businessObject.SetCreated(true);
                    businessObject.SetModified();
                }
                else
                    businessObject.SetCreated(true);

                Save(businessObject, true);//不导入关联对象


                _Service.DALProvider.CommitTransaction();

            }
            catch (Exception ex)
            {
                _Service.DALProvider.RollbackTransaction();

                throw ex;

            }


        }

         //检查列表成员对象是否存在
        public void InsertOrUpdateObjectList(BusinessObjectList objectList)
        {
            // Wraps all the items in one transaction, so an exception from any item rolls back the
            // items before it as well.
            _Service.DALProvider.StartTransaction();

            try
            {
                for (int i = 0; i < objectList.Count; i++)
                {
                    InsertOrUpdate(objectList[i]);
                }
                _Service.DALProvider.CommitTransaction();
            }
            catch (Exception ex)
            {
                _Service.DALProvider.RollbackTransaction();

                throw ex;
            }


        }

        //强制替换列表成员对象
        public void ReplaceObjectList(BusinessObjectList objectList)
        {
            // Each ReplaceObject opens its own transaction inside this outer one. A failure on any
            // item rolls back the outer transaction and rethrows.
            _Service.DALProvider.StartTransaction();

            try
            {
                for (int i = 0; i < objectList.Count; i++)
                {
                    ReplaceObject(objectList[i]);
                }

                _Service.DALProvider.CommitTransaction();


            }
            catch (Exception ex)
            {
                _Service.DALProvider.RollbackTransaction();

                throw ex;
            }

        }

        #endregion

        #region IBusinessObjectBLL Members

        /// <summary>
        /// Explicit interface implementation that exposes the same service instance typed as
        /// IBOFService.
        /// </summary>
        IBOFService IBusinessObjectBLL.Service
        {
            get { return _Service; }
        }

        #endregion
    }
}
