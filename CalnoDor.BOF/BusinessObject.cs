/*
 * Holds one row of a table described by a TableMaster. Assigning the TableMaster rebuilds one
 * BusinessObjectField per field master and a table of key names, then runs the "AfterCreate"
 * script. Child rows live in Relationships, a collection of BusinessObjectList whose first list
 * doubles as Children; a child that changes marks its owner Modified, and so on up the chain.
 * Editing follows IEditableObject: BeginEdit snapshots fields, state and relationships, CancelEdit
 * restores them, and EndEdit drops the snapshot after ending every child's edit. Table scripts are
 * called by event name at these points, and the object writes and reads its own XML through
 * IXmlSerializable.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using System.Reflection;
using System.Reflection.Emit;
using DM = CalnoDor;
namespace CalnoDor.BOF
{
	[Serializable()]
	[TypeConverter(typeof(BusinessObjectTypeConverter))]
	public class BusinessObject: IEditableObject,
								ICloneable,
								IXmlSerializable,
								ICustomTypeDescriptor
	{
		public BusinessObject()
		{
			// Initialize must come first, because the TableMaster setter calls CreateFields, which
			// clears the field list and key table created there.
			Initialize();
		}

		public BusinessObject(TableMaster tableMaster)
		{
			Initialize();
			this.TableMaster = tableMaster;
		}

		internal BusinessObject(TableMaster tableMaster, BusinessObjectDisplayList displayList)
		{
			Initialize();
			this.TableMaster = tableMaster;
			_DisplayList = displayList;
		}

		/// <summary>
		/// Every object starts as Created with Normal status and one empty list in Relationships,
		/// so Children is not null right after construction.
		/// </summary>
		protected virtual void Initialize()
		{
			_Fields = new BusinessObjectFieldList();
			_State = BusinessObjectState.Created;
			BusinessObjectList boList = new BusinessObjectList();
			_Status = BusinessObjectStatus.Normal;
			_KeyFields = new Hashtable();

			_Relationships = new BusinessObjectListCollection(this);
			_Relationships.Add(boList);
			childrenListChanged = new ListChangedEventHandler(_Children_ListChanged);
		}

		/// <summary>
		/// Reads TableMaster without a null check, so it must be assigned first. Key names are
		/// stored with null values until UpdateKeyFields fills them, and _KeyFieldValues gets one
		/// slot per key, e.g. two key fields give a two-slot array; with no keys the array is not
		/// created.
		/// </summary>
		protected void CreateFields()
		{
			_Fields.Clear();
			_KeyFields.Clear();
			foreach (DictionaryEntry entry in this.TableMaster.Fields)
			{
				FieldMaster fm = (FieldMaster)entry.Value;
				BusinessObjectField newField = new BusinessObjectField(fm, this);
				_Fields.Add(fm.FieldName, newField);
			}
			foreach (string field in this.TableMaster.ParseKeyFields())
			{
				_KeyFields.Add(field, null);
			}
			if (_KeyFields.Count > 0)
			{
				_KeyFieldValues = new object[_KeyFields.Count];
			}
			// Runs on every TableMaster assignment, including the one in ReadXml.
			RunEventScript("AfterCreate");
		}

		public BusinessObjectState State
		{
			get { return _State; }
			// Transition rules: Created never becomes Modified and Modified never falls back to
			// Created; any other state accepts the new value. An unknown current state ignores
			// the assignment.
			set
			{
				switch(_State)
				{
				    case BusinessObjectState.Unchanged:
					    _State = value;
					    break;
				    case BusinessObjectState.Created:
					    if (value == BusinessObjectState.Modified) return;
					    _State = value;
					    break;
				    case BusinessObjectState.Modified:
					    if (value == BusinessObjectState.Created) return;
					    _State = value;
					    break;
				    case BusinessObjectState.Deleted:
					    _State = value;
					    break;
				    default:
					    return;
				}
				// Only a change that passed the rules above reaches here. Any new state other than
				// Unchanged asks the owner to become Modified, which recurses up the owner chain,
				// though a Created owner stays Created.
				if (Owner != null && value != BusinessObjectState.Unchanged)
					Owner.State = BusinessObjectState.Modified;
				// Reaching Unchanged resets every field to Unchanged as well, so the row and its
				// fields agree.
				if (_State == BusinessObjectState.Unchanged)
				{
					foreach (DictionaryEntry fieldEntry in Fields)
					{
						BusinessObjectField @field = (BusinessObjectField) fieldEntry.Value;
						@field.State = BusinessObjectFieldState.Unchanged;
					}					
				}
			}
		}

		public TableMaster TableMaster
		{
			get
			{
				return _TableMaster;
			}
			set
			{
				_TableMaster = value;
				CreateFields();
			}
		}

		public BusinessObjectField this[string FieldName]
		{
			get
			{
				return _Fields[FieldName];
			}
		}

		public BusinessObjectFieldList Fields
		{
			get
			{
				return _Fields;
			}
		}

		/// <summary>
		/// Children is simply the first entry of Relationships and is null only when that
		/// collection is empty.
		/// </summary>
		public BusinessObjectList Children
		{
			get
			{
				if (_Relationships.Count == 0)
					return null;
				else
					return _Relationships[0];
			}
			set
			{
				if (_Relationships.Count == 0)
				{
					_Relationships.Add(value);
				}
				else
				{
					_Relationships[0] = value;
				}
			}
		}

		public BusinessObjectListCollection Relationships
		{
			get { return _Relationships; }
			// The old collection is detached by clearing its owner before the new one is attached,
			// so the value must not be null.
			set
			{
				if (_Relationships != null)
				{
					_Relationships.Owner = null;
				}
				_Relationships = value;
				value.Owner = this;
			}
		}

		public BusinessObject Owner
		{
			get
			{
				return _Owner;
			}

			// Also sets Parent. The object is added to the first of the owner's relationship lists
			// with the same TableMaster, or to the owner's Children when none matches. Setting
			// null only clears the references and leaves the object in its former owner's list.
			set
			{
				this._Owner = value;
				Parent = value;
				if (_Owner != null)
				{
					for(int i = 0; i < Owner.Relationships.Count; i++)
					{
						if (Owner.Relationships[i].TableMaster == TableMaster)
						{
							Owner.Relationships[i].Add(this);
							return;
						}
					}
					_Owner.Children.Add(this);
				}
			}
		}

		/// <summary>
		/// Written directly by the list-changed handler and by Clone to link an owner without the
		/// adding done by the Owner setter.
		/// </summary>
		internal BusinessObject _Owner;
		
		public BusinessObject Parent
		{
			get
			{
				return _Parent;
			}
			set
			{
				_Parent = value;
			}
		}

		public Hashtable KeyFields
		{
			get
			{
				return _KeyFields;
			}
		}

		/// <summary>
		/// Refills the cached array from the current field values on every read, in ParseKeyFields
		/// order; with no key fields it returns null.
		/// </summary>
		public object[] KeyFieldValues
		{
			get
			{
				StringCollection keys = _TableMaster.ParseKeyFields();
				for(int i = 0; i < keys.Count; i++)
				{
					_KeyFieldValues[i] = this[keys[i]].Value;
				}
				return _KeyFieldValues;
			}
		}

		public object Clone()
		{
			return Clone(false);
		}

		/// <summary>
		/// Builds a fresh object of the same table, which also runs its AfterCreate script, then
		/// copies field values, field states, link objects, the edit snapshot and the status. When
		/// useBrowseableRelationsOnly is true, relationship lists whose table is not Browseable are
		/// left out.
		/// </summary>
		public object Clone(bool useBrowseableRelationsOnly)
		{
			BusinessObject newBo = new BusinessObject(TableMaster);
			foreach (DictionaryEntry fieldEntry in newBo.Fields)
			{
				BusinessObjectField field = (BusinessObjectField) fieldEntry.Value;
				field.Value = this[field.FieldName].Value;
				field.State = this[field.FieldName].State;
				field.LinkObject = this[field.FieldName].LinkObject;
			}				
			// Passes through the State rules: the new object is Created, so a Modified source
			// yields a clone that stays Created.
			newBo.State = this.State;
			if (_SaveFields != null)
			{
				newBo._SaveFields = (BusinessObjectFieldList) _SaveFields.Clone();
			}

			if (_SaveRelationships != null)
			{
				newBo._SaveRelationships =
					(BusinessObjectListCollection) _SaveRelationships.Clone(useBrowseableRelationsOnly);
			}

			newBo._SaveState = _SaveState;
			newBo._Status = _Status;
			newBo.Relationships.Clear();
			for(int i = 0; i < Relationships.Count; i++)
			{
				if (!useBrowseableRelationsOnly || Relationships[i].TableMaster.Browseable)
				{
					newBo.Relationships.Add(Relationships[i].Clone(useBrowseableRelationsOnly));
				}
			}
			// Every copied child is marked Created and reparented to the copy, so the children
			// count as new rows of the copy.
			for(int i = 0; i < newBo.Relationships.Count; i++)
			{
				for(int j = 0; j < newBo.Relationships[i].Count; j++)
				{
					newBo.Relationships[i][j].SetCreated();
					newBo.Relationships[i][j].Parent = newBo;
				}
			}
			StringCollection keyFields = TableMaster.ParseKeyFields();
			for(int i = 0; i < keyFields.Count; i++)
				newBo.KeyFields[keyFields[i]] = this.KeyFields[keyFields[i]];

			// Set through the field so the clone is not added to the owner's lists.
			newBo._Owner = _Owner;
			newBo.Parent = this.Parent;
			// Copies the clone's first key value into its children's foreign keys.
			newBo.UpdateChildrenFK();
			return newBo;
		}

		/// <summary>
		/// OnEndEdit runs only when Status is Normal. Child edits end before the snapshot is
		/// dropped; clearing the display list means a later CancelEdit no longer removes the object
		/// from it.
		/// </summary>
		public void EndEdit()
		{
			if (Status == BusinessObjectStatus.Normal)
			{
				RunEventScript("OnEndEdit");
			}
			
			for(int i = 0; i < Relationships.Count; i++)
			{
				for(int j = 0; j < Relationships[i].Count; j++)
				{
					Relationships[i][j].EndEdit();
				}
			}

			_SaveFields = null;
			_Status = BusinessObjectStatus.Normal;
			_SaveRelationships = null;
			_DisplayList = null;
		}

		public void CancelChildrenEdit()
		{
			if (Status == BusinessObjectStatus.Normal)
			{
				RunEventScript("OnCancelEdit");
			}
			// While the flag is set, RunEventScript runs nothing, so child rollbacks fire no
			// scripts; the finally block clears it even if a child throws.
			_InCancelEdit = true;
			try
			{
				Relationships.CancelEdit();
			}
			finally
			{
                _InCancelEdit = false;
			}
		}

		public void EndChildrenEdit()
		{
			Relationships.EndEdit();
		}

		public void BeginChildrenEdit()
		{
			// The object and its owners enter edit mode before any child does.
			BeginEdit();
			Relationships.BeginEdit();
		}

		/// <summary>
		/// Restores only when BeginEdit took a snapshot. _State is restored through the field, so
		/// the transition rules and the owner update are skipped; e.g. an object that moved from
		/// Unchanged to Modified during the edit goes back to Unchanged.
		/// </summary>
		public void CancelEdit()
		{
			_InCancelEdit = true;
			try
			{
				if (_SaveFields != null)
				{
					foreach (DictionaryEntry entry in Fields)
					{
						BusinessObjectField field = (BusinessObjectField) entry.Value;
						field.Value = _SaveFields[field.FieldMaster.FieldName].Value;
						field.State = _SaveFields[field.FieldMaster.FieldName].State;
						field.LinkObject = _SaveFields[field.FieldMaster.FieldName].LinkObject;
					}
					// The setter detaches the collection that was edited, and the saved copy
					// becomes the live one.
					Relationships = _SaveRelationships;
					Relationships.Owner = this;
					_SaveRelationships = null;
					_SaveFields = null;
					_State = _SaveState;
				}
				// An object given a display list by the internal constructor is removed from that
				// list when its edit is cancelled before EndEdit.
				if (_DisplayList != null)
				{
					_DisplayList.Remove(this);
					_DisplayList = null;
				}
				_Status = BusinessObjectStatus.Normal;
			}
			finally
			{
				_InCancelEdit = false;
			}
		}

		public void BeginEdit()
		{
			// Only the first BeginEdit takes a snapshot; nested calls while Editing keep the
			// original one.
			if (_Status == BusinessObjectStatus.Normal)
			{
				RunEventScript("OnBeginEdit");
				if (Owner != null)
				{
					// Editing a child puts each of its owners into edit mode first, so their
					// snapshots come before the child's changes.
					Owner.BeginEdit();
				}
				_Status = BusinessObjectStatus.Editing;
				_SaveFields = (BusinessObjectFieldList) Fields.Clone();
				_SaveState = State;
				_SaveRelationships = (BusinessObjectListCollection) Relationships.Clone();
				_SaveRelationships2 = _SaveRelationships;
			}
		}

		/// <summary>
		/// Snapshot taken by BeginEdit; _SaveFields and _SaveRelationships are null whenever no
		/// edit is open.
		/// </summary>
		internal BusinessObjectFieldList _SaveFields;
		internal BusinessObjectState _SaveState;
		internal BusinessObjectListCollection _SaveRelationships;
		internal BusinessObjectListCollection _SaveRelationships2;

		public string TableName
		{
			get
			{
				if (TableMaster != null)
					return TableMaster.TableName;
				else return ToString();
			}
		}

		/// <summary>
		/// Shows the display field's text, an empty string when the table's display field is not
		/// among the fields, or the base text when no table is set.
		/// </summary>
		public override string ToString()
		{
			if (TableMaster == null) return base.ToString();
			if (Fields.Contains(TableMaster.DisplayField))
				return Fields[TableMaster.DisplayField].ToString();
			return string.Empty;
		}

		public BusinessObjectStatus Status
		{
			get
			{
				return _Status;
			}
		}

		public void SetCreated()
		{
			SetCreated(false);
		}


		/// <summary>
		/// Sets _State directly, skipping the transition rules and the owner update. Every field is
		/// marked Modified so all values count as changed, and processChildren applies the same to
		/// every descendant.
		/// </summary>
		public void SetCreated(bool processChildren)
		{
			_State = BusinessObjectState.Created;
			foreach (DictionaryEntry fieldEntry in Fields)
			{
				BusinessObjectField field = (BusinessObjectField) fieldEntry.Value;
				field.State = BusinessObjectFieldState.Modified;
			}					
			if (processChildren)
			{
				for(int i = 0; i < _Relationships.Count; i++)
				{
					for(int j = 0; j < _Relationships[i].Count; j++)
					{
						_Relationships[i][j].SetCreated(processChildren);
					}
				}
			}
		}

		/// <summary>
		/// Also bypasses the rules, so even a Created object becomes Modified, and the owner is not
		/// notified.
		/// </summary>
		public void SetModified()
		{
			_State = BusinessObjectState.Modified;
		}

		/// <summary>
		/// A non-null script result wins and must be a FieldMaster. Otherwise it returns the first
		/// field in a child table that links back to this table, skipping the LINK_TABLE field of
		/// BOF__FIELD_MASTER, or null.
		/// </summary>
		public FieldMaster GetChildrenFK()
		{
			object result = RunEventScript("GetChildrenFK");
			if (result != null) return (FieldMaster)result;
			TableMaster[] childrenTables = this.TableMaster.GetChildren(false);
			if (childrenTables == null) return null;
			for(int i = 0; i < childrenTables.Length; i++)
				foreach (DictionaryEntry fieldEntry in childrenTables[i].Fields)
				{
					FieldMaster fieldMaster = (FieldMaster) fieldEntry.Value;
					if (fieldMaster.LinkTable == TableMaster && 
						!(fieldMaster.Owner.TableName == "BOF__FIELD_MASTER" && fieldMaster.FieldName == "LINK_TABLE")) return fieldMaster;
				}
			return null;
		}

		public object RunEventScript(string eventName)
		{
			return RunEventScript(eventName, null);
		}

		/// <summary>
		/// The event name is found by a case-insensitive substring search in the script text, so
		/// any occurrence counts. Nothing runs during a cancel, and null is returned when no script
		/// ran.
		/// </summary>
		public object RunEventScript(string eventName, params object[] Parameters)
		{
			if(_TableMaster.Script != null && _TableMaster.Script.Trim() != "" &&
				_TableMaster.Script.ToUpper().IndexOf(eventName.ToUpper()) > 0 &&
				!_InCancelEdit)
			{
				ScriptSite script = TableMaster.Service.GetScriptSite(TableMaster);
				return script.Run(this, eventName, Parameters);
			}
			return null;
		}

		/// <summary>
		/// Copies the current values of the key fields into _KeyFields, skipping names the table
		/// does not define.
		/// </summary>
		public void UpdateKeyFields()
		{
			StringCollection keys = TableMaster.ParseKeyFields();
			for(int i = 0; i < keys.Count; i++)
			{
				if (TableMaster.Fields.ContainsKey(keys[i]))
					_KeyFields[keys[i]] = this[keys[i]].Value;
			}
		}

		/// <summary>
		/// XORs the hash codes of the key field objects; the result is 0 when there are no keys or
		/// any key name is not a field, and two equal hash codes cancel each other.
		/// </summary>
		public int GetKeyHashCode()
		{
			int result = 0;
			StringCollection keys = TableMaster.ParseKeyFields();
			for (int i = 0; i < keys.Count; i++)
			{
				if (Fields.ContainsKey(keys[i]))
					result ^= this[keys[i]].GetHashCode();
				else
					return 0;
			}
			return result;
		}


		internal System.ComponentModel.ListChangedEventHandler childrenListChanged;
		/// <summary>
		/// An added item gets its owner set through the field, which avoids the Owner setter adding
		/// it again. Adds and deletes mark this object Modified only outside an edit, through the
		/// State rules.
		/// </summary>
		private void _Children_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemAdded)
				(sender as BusinessObjectList)[e.NewIndex]._Owner = this;
			if (Status == BusinessObjectStatus.Normal)
				if (e.ListChangedType == ListChangedType.ItemAdded ||
					e.ListChangedType == ListChangedType.ItemDeleted)
					State = BusinessObjectState.Modified;
		}

		public void Refresh()
		{
			foreach(BusinessObjectField field in _Fields.Values)
			{
				field.Refresh();
			}
		}

		public void RefreshCalculatedFields()
		{
			RefreshCalculatedFields(false);
		}

		/// <summary>
		/// Only Calculated fields are refreshed: those flagged AutoCalculate, or all of them when
		/// refreshAll is true.
		/// </summary>
		public void RefreshCalculatedFields(bool refreshAll)
		{
			foreach(BusinessObjectField field in _Fields.Values)
			{
				if (field.FieldMaster.FieldType == FieldType.Calculated)
				{
					if (field.FieldMaster.AutoCalculate || refreshAll)
						field.Refresh();
				}
			}
		}

		/// <summary>
		/// Only the first key field is propagated. Each child's foreign key is written only when it
		/// differs, and its LinkObject is cleared; e.g. parent key 7 sets a null child key to 7,
		/// while a child already holding 7 is left alone.
		/// </summary>
		public void UpdateChildrenFK()
		{
			foreach (BusinessObjectList childrenList in Relationships)
			if (childrenList != null && childrenList.Count > 0 &&
				_TableMaster.ParseKeyFields().Count > 0)
			{
				BusinessObjectField keyField =
					this[TableMaster.ParseKeyFields()[0]];
				for(int i = 0; i < childrenList.Count; i++)
				{
					FieldMaster foreignKeyField = childrenList[i].TableMaster.GetForeignKey(TableMaster);
					if (childrenList[i][foreignKeyField.FieldName].Value == null ||
						!childrenList[i][foreignKeyField.FieldName].Value.Equals(keyField.Value))
					{
						childrenList[i][foreignKeyField.FieldName].Value = keyField.Value;
						childrenList[i][foreignKeyField.FieldName].LinkObject = null;
					}
				}
			}
		}

		/// <summary>
		/// Because the class implements IXmlSerializable, XmlSerializer delegates to WriteXml and
		/// ReadXml.
		/// </summary>
		public void SaveToStream(Stream stream)
		{
			XmlSerializer xser = new XmlSerializer(typeof(BusinessObject));
			xser.Serialize(stream, this);
		}

		public static BusinessObject LoadFromStream(Stream stream)
		{
			XmlSerializer xser = new XmlSerializer(typeof(BusinessObject));
			return (BusinessObject) xser.Deserialize(stream);
		}

		/// <summary>
		/// Layout: a BusinessObject element with TableMaster and FormatVersion attributes, then
		/// Fields with one Field per field holding its value serialized as the field's value type,
		/// then Relationships.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("BusinessObject");
			writer.WriteAttributeString("TableMaster", TableMaster.TableName);
			writer.WriteAttributeString("FormatVersion", "1.2");
			writer.WriteStartElement("Fields");
			foreach (BusinessObjectField field in Fields.Values)
			{
				writer.WriteStartElement("Field");
				writer.WriteAttributeString("FieldMaster", field.FieldMaster.FieldName);
				XmlSerializer xser = new XmlSerializer(field.FieldMaster.GetValueType());
				xser.Serialize(writer, field.Value);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			if (Relationships != null)
			{
				writer.WriteStartElement("Relationships");
				XmlSerializer xser =
					new XmlSerializer(typeof(BusinessObjectListCollection));
				xser.Serialize(writer, Relationships);
				writer.WriteEndElement();
			}				
			writer.WriteEndElement();
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// The table is looked up by name in TableMaster.DefaultService, which rebuilds the fields.
		/// A Field whose name the table lacks is skipped whole, a value that fails to deserialize
		/// becomes null, and child rows are read from either a Children or a Relationships element.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			if (Status == BusinessObjectStatus.Normal)
			{
				CancelEdit();
			}
			reader.ReadStartElement("BusinessObject");
			string tableName = reader["TableMaster"];
			TableMaster = TableMaster.DefaultService.Tables[tableName];
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			reader.Read();
			reader.ReadStartElement("Fields");
			if (!reader.IsEmptyElement)
			{
				while(reader.IsStartElement("Field"))
				{
					if (reader.IsEmptyElement)
					{
						reader.Read();
					}
					else
					{
						string fieldName = reader["FieldMaster"];
						reader.Read();
						if (TableMaster.Fields.ContainsKey(fieldName))
						{
							XmlSerializer xser = new XmlSerializer(
								TableMaster.Fields[fieldName].GetValueType());
							object fieldValue;
							try
							{
								fieldValue = xser.Deserialize(reader);
							}
							catch
							{
								fieldValue = null;
							}
							this[fieldName].Value = fieldValue;
						}
						else
						{
							reader.ReadOuterXml();
						}
						reader.ReadEndElement();
					}
				}
				reader.ReadEndElement();
			}
			if (reader.IsStartElement("Children"))
			{
				reader.Read();
				XmlSerializer xser = new XmlSerializer(typeof(BusinessObjectList));
				Children = (BusinessObjectList) xser.Deserialize(reader);
				reader.ReadEndElement();
			}
			else if (reader.IsStartElement("Relationships"))
			{
				reader.Read();
				XmlSerializer xser = new XmlSerializer(typeof(BusinessObjectListCollection));
				Relationships = (BusinessObjectListCollection) xser.Deserialize(reader);
				reader.ReadEndElement();
			}
			reader.ReadEndElement();
			// Fills the key table from the values just read.
			UpdateKeyFields();
		}

		public AttributeCollection GetAttributes()
		{
			return null;
		}

		public string GetClassName()
		{
			return TableName;
		}

		public string GetComponentName()
		{
			return ToString();
		}

		public TypeConverter GetConverter()
		{
			return new BusinessObjectTypeConverter();
		}

		public EventDescriptor GetDefaultEvent()
		{
			return null;
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return null;
		}

		public object GetEditor(Type editorBaseType)
		{
			return null;
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return null;
		}

		public EventDescriptorCollection GetEvents()
		{
			return GetEvents(null);
		}

		/// <summary>
		/// Data binding sees one property per table field, supplied by BusinessObjectTypeConverter;
		/// most other descriptor members return null.
		/// </summary>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			BusinessObjectTypeConverter c = new BusinessObjectTypeConverter();
			return c.GetProperties(null, this, attributes);
		}

		public PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(null);
		}


		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		private TableMaster _TableMaster = null;
		private BusinessObjectFieldList _Fields = null;
		private BusinessObjectDisplayList _DisplayList = null;
		internal BusinessObjectState _State;
		private BusinessObjectListCollection _Relationships;
		private BusinessObject _Parent = null;
		internal BusinessObjectStatus _Status;
		internal Hashtable _KeyFields = null;

		/// <summary>
		/// True while CancelEdit or CancelChildrenEdit runs; it suppresses every script.
		/// </summary>
		internal bool _InCancelEdit = false;

		
		/// <summary>
		/// Sized by CreateFields and refilled on each read of KeyFieldValues.
		/// </summary>
		internal object[] _KeyFieldValues = null;
		
	}

	/// <summary>
	/// The aliases share values with the four base members, so New equals Created and Changed
	/// equals Modified in any comparison or switch.
	/// </summary>
	public enum BusinessObjectState
	{
		Unchanged,
		Created,
		Modified,
		Deleted,

		New = Created,
		Changed = Modified,
		UnChanged = Unchanged,
		NotModified = Unchanged,
		Actual = Unchanged
	}

	/// <summary>
	/// Editing lasts from BeginEdit until EndEdit or CancelEdit.
	/// </summary>
	public enum BusinessObjectStatus
	{
		Normal,
		Editing
	}
}
