/*
 * Keeps an ordered list of business objects together with a hash index over their key fields, plus
 * a bindable view and a collection of child lists. BusinessObjectList stores the objects and
 * indexes each one by its key hash on Add and Insert. It also listens to each object's key fields
 * so the index follows key edits, and GetByKey reads that index. GetList hands binding code a
 * BusinessObjectDisplayList, which hides objects marked Deleted and passes adds and removals
 * through to the master list. BeginEdit snapshots the master as a clone that CancelEdit swaps back
 * in and EndEdit discards, while BusinessObjectListCollection holds one owner's child lists and
 * wires their ListChanged events to that owner.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;

namespace CalnoDor.BOF
{

	[Serializable]
	public class BusinessObjectList: IListSource, IList, ICollection, IEnumerable, ICloneable, IEditableObject, IXmlSerializable
	{
		/// <summary>
		/// Holds the objects in list order; every position, enumeration and count goes through it.
		/// </summary>
		internal ArrayList _InnerList;
		private TableMaster _TableMaster = null;
		/// <summary>
		/// Maps a nonzero key hash either to the one object with that hash or to an ArrayList of
		/// all objects sharing it; Add, Insert, Remove, RemoveAt and the key field handlers keep it
		/// in step.
		/// </summary>
		internal Hashtable _PrimaryKeys;
		/// <summary>
		/// Clone taken by BeginEdit; CancelEdit restores its list and key index, and EndEdit drops
		/// it.
		/// </summary>
		private BusinessObjectList _SaveList;
		/// <summary>
		/// Normal or Editing; decides whether BeginEdit takes a snapshot and whether CancelEdit
		/// restores one.
		/// </summary>
		internal BusinessObjectStatus _Status;

		public TableMaster TableMaster {
			get { return _TableMaster; }
			set { _TableMaster = value; }
		}

		public BusinessObjectList()
		{
			_InnerList = new ArrayList();
			_PrimaryKeys = new Hashtable();
			_Status = BusinessObjectStatus.Normal;
		}

		public BusinessObjectList(TableMaster tableMaster)
		{
			_InnerList = new ArrayList();
			_PrimaryKeys = new Hashtable();
			_Status = BusinessObjectStatus.Normal;
			this.TableMaster = tableMaster;
		}

		/// <summary>
		/// The getter casts the stored item; the setter writes straight to the inner list and does
		/// not touch the key index or the key field handlers.
		/// </summary>
		public new BusinessObject this[ int i ]
		{
			get
			{
				return (BusinessObject) _InnerList[i];
			}
			set
			{
				_InnerList[i] = value;
			}
		}

		/// <summary>
		/// Objects whose table has no key fields, and objects whose key hash is 0, are not indexed.
		/// The first object with a hash is stored as itself, a second with the same hash turns the
		/// entry into an ArrayList of both, and later ones are appended, so three objects hashing
		/// to 42 leave the entry as a, then [a, b], then [a, b, c].
		/// </summary>
		private void AddPrimaryKey(BusinessObject businessObject)
		{
			if(businessObject != null && businessObject.TableMaster.KeyFields != null && businessObject.TableMaster.KeyFields.Length > 0)
			{
				int hash = businessObject.GetKeyHashCode();
				if(hash != 0)
				{
					if(!_PrimaryKeys.ContainsKey(hash))
						_PrimaryKeys.Add(hash , businessObject);
					else if(_PrimaryKeys[hash] is ArrayList)
					{
						(_PrimaryKeys[hash] as ArrayList).Add(businessObject);
					}
					else
					{
						ArrayList newValue = new ArrayList(3);
						newValue.Add(_PrimaryKeys[hash]);
						newValue.Add(businessObject);
						_PrimaryKeys[hash] = newValue;
					}
				}
			}
		}

		/// <summary>
		/// Undoes AddPrimaryKey: the object is taken out of a shared ArrayList, which collapses
		/// back to a single stored object once one remains, so [a, b] minus b leaves a; an entry
		/// holding one object is removed outright. It must run while the key still has the value it
		/// was indexed under, or the old hash is not found.
		/// </summary>
		private void RemovePrimaryKey(BusinessObject businessObject)
		{
			if(businessObject != null && businessObject.TableMaster.KeyFields != null && businessObject.TableMaster.KeyFields.Length > 0)
			{
				int hash = businessObject.GetKeyHashCode();
				if(hash != 0)
				{
					if(_PrimaryKeys[hash] is ArrayList)
					{
						ArrayList values = _PrimaryKeys[hash] as ArrayList;
						values.Remove(businessObject);
						if(values.Count == 1)
						{
							_PrimaryKeys[hash] = values[0];
						}
					}
					else
					{
						_PrimaryKeys.Remove(hash);
					}
				}
			}
		}

		/// <summary>
		/// Subscribes the list to ValueChanging and ValueChanged of each key field the object
		/// actually has, so editing a key unindexes the object under its old hash and reindexes it
		/// under the new one.
		/// </summary>
		private void SetKeyFieldsEventHandlers(BusinessObject businessObject)
		{
			StringCollection parsedKeyFields = businessObject.TableMaster.ParseKeyFields();
			for(int i = 0 ; i < parsedKeyFields.Count ; i++)
			{
				if(businessObject.Fields.ContainsKey(parsedKeyFields[i]))
				{
					businessObject[parsedKeyFields[i]].ValueChanging += new EventHandler(BusinessObjectList_KeyFieldValueChanging);
					businessObject[parsedKeyFields[i]].ValueChanged += new EventHandler(BusinessObjectList_KeyFieldValueChanged);
				}
			}
		}

		/// <summary>
		/// Reverses SetKeyFieldsEventHandlers; unsubscribing with a freshly built delegate works
		/// because delegates to the same method on the same instance compare equal.
		/// </summary>
		private void ResetKeyFieldsEventHandlers(BusinessObject businessObject)
		{
			StringCollection parsedKeyFields = businessObject.TableMaster.ParseKeyFields();
			for(int i = 0 ; i < parsedKeyFields.Count ; i++)
			{
				if(businessObject.Fields.ContainsKey(parsedKeyFields[i]))
				{
					businessObject[parsedKeyFields[i]].ValueChanging -= new EventHandler(BusinessObjectList_KeyFieldValueChanging);
					businessObject[parsedKeyFields[i]].ValueChanged -= new EventHandler(BusinessObjectList_KeyFieldValueChanged);
				}
			}
		}

		/// <summary>
		/// Relies on ValueChanging being raised before the new value is stored, while
		/// GetKeyHashCode still returns the hash the object is filed under.
		/// </summary>
		private void BusinessObjectList_KeyFieldValueChanging(object sender, EventArgs e)
		{
			RemovePrimaryKey((sender as BusinessObjectField).Owner);
		}

		private void BusinessObjectList_KeyFieldValueChanged(object sender, EventArgs e)
		{
			AddPrimaryKey((sender as BusinessObjectField).Owner);
		}

		/// <summary>
		/// The object is indexed and hooked before it is appended, then ItemAdded is raised with
		/// the position ArrayList.Add returned.
		/// </summary>
		public virtual int Add(BusinessObject businessObject)
		{
			AddPrimaryKey(businessObject);
			SetKeyFieldsEventHandlers(businessObject);
			int index = _InnerList.Add(businessObject);
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
			return index;
		}

		public new void Insert(int index , BusinessObject value)
		{
			AddPrimaryKey(value);
			SetKeyFieldsEventHandlers(value);
			_InnerList.Insert(index , value);
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
		}

		/// <summary>
		/// Only marks the object Deleted; it stays in the list and in the key index, and views
		/// built by GetList leave it out.
		/// </summary>
		public virtual void Delete(int index)
		{
			this[index].State = BusinessObjectState.Deleted;
		}

		public virtual void Delete(BusinessObject businessObject)
		{
			// An object not in the list gives -1, and the indexer then throws
			// ArgumentOutOfRangeException.
			int index = _InnerList.IndexOf(businessObject);
			Delete(index);
		}

		/// <summary>
		/// Unindexes and unhooks the object before it leaves the inner list, then raises
		/// ItemDeleted with its former position.
		/// </summary>
		public virtual new void RemoveAt(int index)
		{
			RemovePrimaryKey(this[index]);
			ResetKeyFieldsEventHandlers(this[index]);
			_InnerList.RemoveAt(index);
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		}

		public virtual new void Remove(BusinessObject businessObject)
		{
			RemovePrimaryKey(businessObject);
			ResetKeyFieldsEventHandlers(businessObject);
			// The position is looked up after unindexing; an object not in the list gives -1 and
			// RemoveAt throws.
			int index = _InnerList.IndexOf(businessObject);
			_InnerList.RemoveAt(index);
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		}

		public virtual int IndexOf(BusinessObject businessObject)
		{
			return _InnerList.IndexOf(businessObject);
		}

		public virtual void Sort(string SortField)
		{
			Sort(SortField, ListSortDirection.Ascending);
		}

		/// <summary>
		/// Reorders the inner list in place with BusinessObjectComparer on one field; the key index
		/// stores no positions so it needs no update, and no ListChanged event is raised.
		/// </summary>
		public virtual void Sort(string SortField, ListSortDirection SortDirection)
		{
			BusinessObjectComparer comparer = new BusinessObjectComparer();
			comparer.SortField = SortField;
			comparer.SortDirection = SortDirection;

			_InnerList.Sort(comparer);
		}

		public int Find(PropertyDescriptor property, object key)
		{
			return Find(property.Name , key);
		}

		public int Find(string property, object key)
		{
			return Find(property , key , false);
		}

		/// <summary>
		/// Linear search returning the first matching position, or -1. The key is first converted
		/// to the field's value type; an unknown field or a failed conversion also yields -1, and a
		/// null key or null field value never matches. With PartialCompare the string forms are
		/// prefix-matched, so key "12" on an int field becomes 12 and then matches a value of 123.
		/// </summary>
		public int Find(string property , object key , bool PartialCompare)
		{
			if(!TableMaster.Fields.Contains(property)) return -1;
			Type type;
			try
			{
				type = TableMaster.Fields[property].GetValueType();
				if (key != null && !key.GetType().Equals(type))
				{
					key = Convert.ChangeType(key , type);
				}
			}
			catch
			{
				return -1;
			}
			for(int i = 0 ; i < Count ; i++)
			{
				if(key != null && this[i][property].Value != null)
				{
					if(PartialCompare)
					{
						if(this[i][property].Value.ToString().StartsWith(key.ToString())) return i;
					}
					else
					{
						if (this[i][property].Value.Equals(key)) return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Looks an object up by its key values, given in key field order. The lookup hash is the
		/// XOR of each value's hash after conversion to the matching key field's value type, with
		/// null counting as 0; for two int keys 5 and 3 it is 5 ^ 3 = 6. It finds an object only if
		/// this equals what GetKeyHashCode gave when the object was indexed, and returns null when
		/// the table has no key fields or nothing matches.
		/// </summary>
		public BusinessObject GetByKey(params Object[] Parameters)
		{
			if(TableMaster != null && TableMaster.KeyFields != null && TableMaster.KeyFields.Length > 0)
			{
				int keyHash = 0;
				StringCollection parsedKeyFields = TableMaster.ParseKeyFields();
				for(int i = 0 ; i < Parameters.Length ; i++)
				{
					Type type = (parsedKeyFields.Count > i && TableMaster.Fields.Contains(parsedKeyFields[i]))?TableMaster.Fields[parsedKeyFields[i]].GetValueType():Parameters[i].GetType();
					int valueHash = (Parameters[i] == null)?0:(Parameters[i].GetType().Equals(type)?Parameters[i].GetHashCode():Convert.ChangeType(Parameters[i] , type).GetHashCode());
					keyHash ^= valueHash;
				}
				if(_PrimaryKeys.ContainsKey(keyHash))
				{
					object result = _PrimaryKeys[keyHash];
					// Each candidate's key values are compared against Parameters, so an object
					// whose hash merely collides is not returned. A hash held by one object alone
					// keeps that object instead of a list.
					IList results = (result is ArrayList) ? (IList)result : new object[] { result };
					for(int i = 0 ; i < results.Count ; i++)
					{
						bool match = true;
						BusinessObject candidate = results[i] as BusinessObject;
						StringCollection foundParsedKeyFields = candidate.TableMaster.ParseKeyFields();
						// XOR ignores order, so keys (3, 5) and (5, 3) share a hash; comparing
						// position by position tells them apart. A candidate lacking a key field
						// ends the whole search with null.
						for(int j = 0 ; j < foundParsedKeyFields.Count ; j++)
						{
							if(candidate.Fields.ContainsKey(foundParsedKeyFields[j]))
							{
								match = match && object.Equals(candidate[foundParsedKeyFields[j]].Value, Parameters[j]);
							}
							else
								return null;
						}
						if(match)
							return candidate;
					}
					return null;
				}
				else
					return null;
			}
			else
				return null;
		}

		/// <summary>
		/// True as soon as one object is in any state other than Unchanged, Deleted included; an
		/// empty list gives false.
		/// </summary>
		public bool IsModified()
		{
			bool result = true;
			for(int i = 0 ; i < Count ; i++)
			{
				result &= this[i].State == BusinessObjectState.Unchanged;
				if(!result) break;
			}
			return !result;
		}

		#region IListSource

		public event ListChangedEventHandler ListChanged;

		public virtual void OnListChanged(ListChangedEventArgs ev)
		{
			if (ListChanged != null)
				ListChanged(this, ev);
		}

		/// <summary>
		/// Each call builds a new view holding the objects that are not Deleted at that moment;
		/// objects added later through this list directly do not appear in an existing view.
		/// </summary>
		public IList GetList()
		{
			BusinessObjectDisplayList returnValue = new BusinessObjectDisplayList(this);
			returnValue.TableMaster = TableMaster;
			return returnValue;
		}

		public bool ContainsListCollection
		{
			get{ return false; }
		}

		#endregion

		#region "IList specific"

		public new IEnumerator GetEnumerator()
		{
			return _InnerList.GetEnumerator();
		}

		public bool IsReadOnly
		{
			get{ return false; }
		}

		object IList.this[int index]
		{
			get 
			{
				return this[index];
			}
			set
			{
				this[index] = (BusinessObject) value;
			}
		}

		void IList.Insert(int index , object value)
		{
			Insert(index , (BusinessObject) value);
		}

		void IList.Remove(object value)
		{
			Remove((BusinessObject) value);
		}

		public new bool Contains(object value)
		{
			return _InnerList.Contains(value);
		}

		/// <summary>
		/// Empties both the list and the key index without raising ListChanged.
		/// </summary>
		public new void Clear()
		{
			_InnerList.Clear();
			_PrimaryKeys.Clear();
		}

		int IList.IndexOf(object value)
		{
			return IndexOf((BusinessObject) value);
		}

		int IList.Add(object value)
		{
			return Add((BusinessObject) value);
		}

		public bool IsFixedSize
		{
			get{ return false; }
		}

		#endregion

		#region "ICollection specific"
		public bool IsSynchronized
		{
			get{ return false; }
		}

		public new int Count
		{
			get
			{
				return _InnerList.Count;
			}
		}

		public new void CopyTo(Array array , int index)
		{
			_InnerList.CopyTo(array , index);
		}

		public object SyncRoot
		{
			get{ return this; }
		}
		#endregion



		public object Clone()
		{
			return Clone(false);
		}

		/// <summary>
		/// Deep copy: each object is cloned with the given flag and added through Add, so the copy
		/// builds its own key index and handlers; ListChanged subscribers are not carried over.
		/// </summary>
		public object Clone(bool useBrowseableRelationsOnly)
		{
			BusinessObjectList Clone = new BusinessObjectList();
			Clone.TableMaster = this.TableMaster;
			foreach(BusinessObject o in this)
				Clone.Add((BusinessObject) o.Clone(useBrowseableRelationsOnly));
			return Clone;
		}

		/// <summary>
		/// Ends editing on every object and drops the snapshot, whatever the current status.
		/// </summary>
		public void EndEdit()
		{
			foreach(BusinessObject o in _InnerList)
				o.EndEdit();
			_SaveList = null;
			_Status = BusinessObjectStatus.Normal;
		}

		/// <summary>
		/// Only while Editing: the snapshot's list and key index replace the current ones, so
		/// afterwards the list holds the clones taken at BeginEdit rather than the edited
		/// originals.
		/// </summary>
		public void CancelEdit()
		{
			if(_Status == BusinessObjectStatus.Editing)
			{
				_InnerList = _SaveList._InnerList;
				_PrimaryKeys = _SaveList._PrimaryKeys;
				_SaveList = null;
				_Status = BusinessObjectStatus.Normal;
			}
		}

		/// <summary>
		/// A second BeginEdit while Editing is ignored, so the first snapshot stays the one
		/// CancelEdit returns to.
		/// </summary>
		public void BeginEdit()
		{
			if(_Status == BusinessObjectStatus.Normal)
			{
				_SaveList = (BusinessObjectList) Clone();
				_Status = BusinessObjectStatus.Editing;
			}
		}

		/// <summary>
		/// XmlSerializer sees the IXmlSerializable implementation and writes through WriteXml.
		/// </summary>
		public void SaveToStream(Stream stream)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(BusinessObjectList));
			serializer.Serialize(stream , this);
		}

		/// <summary>
		/// Reads one serialized list from a stream that may hold several XML documents back to
		/// back. Bytes are copied one at a time into a buffer until a '&lt;?' appears after at
		/// least one tag has been seen; the stream is then moved back two bytes so the next call
		/// starts at that declaration, which needs a seekable stream. The document's own leading
		/// declaration is copied because no tag precedes it.
		/// </summary>
		public static BusinessObjectList LoadFromStream(Stream stream)
		{
			MemoryStream buffer = new MemoryStream();
			StreamReader reader = new StreamReader(stream, true);
			int lengthChar = 1;
			byte[] bufferRead = new byte[lengthChar];
			byte[] bufferRead1 = new byte[lengthChar];
			char[] bufferChar = new char[1];
			// Counts every '<' not followed by '?', closing tags included, so it only serves to
			// tell the leading declaration from a later one.
			int nestingLevel = 0;
			while(stream.Read(bufferRead , 0 , lengthChar) != 0)
			{
				// Decodes the single byte just read so it can be tested for '<' or '?'.
				reader.CurrentEncoding.GetChars(bufferRead , 0 , lengthChar , bufferChar , 0);
				if(bufferChar[0] == '<')
				{
					if(stream.Read(bufferRead1 , 0 , lengthChar) == 0) break;
					reader.CurrentEncoding.GetChars(bufferRead1 , 0 , lengthChar , bufferChar , 0);
					if(bufferChar[0] == '?' && nestingLevel >= 1)
					{
						stream.Seek(-2 * lengthChar , SeekOrigin.Current);
						break;
					}
					else
					{
						nestingLevel += 1;
						buffer.Write(bufferRead , 0 , lengthChar);
						buffer.Write(bufferRead1 , 0 , lengthChar);
					}
				}
				else
				{
					buffer.Write(bufferRead , 0 , lengthChar);
				}
			}
			buffer.Seek(0 , SeekOrigin.Begin);

			reader = new StreamReader(buffer, true);

			XmlTextReader xmlReader = new XmlTextReader(reader);
			// No resolver, so nothing the document references externally is fetched; whitespace
			// nodes are dropped so the NodeType check in ReadXml lands on markup.
			xmlReader.XmlResolver = null;
			xmlReader.WhitespaceHandling = WhitespaceHandling.None;
			BusinessObjectList clone = new BusinessObjectList();
			clone.ReadXml(xmlReader);
			xmlReader.ReadString();
			return clone;
		}

		#region IXmlSerializable Members

		/// <summary>
		/// Writes a BusinessObjectList element carrying the table name, empty when no TableMaster
		/// is set, and a fixed format version, with each object serialized inside it by
		/// XmlSerializer.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("BusinessObjectList");
			writer.WriteAttributeString("TableMaster" , (TableMaster == null)?"":TableMaster.TableName);
			writer.WriteAttributeString("FormatVersion" , "1.2");
			for(int i = 0 ; i < Count ; i++)
			{
				XmlSerializer serializer = new XmlSerializer(typeof(BusinessObject));
				serializer.Serialize(writer , this[i]);
			}
			writer.WriteEndElement();
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Replaces the contents: the list is cleared, the TableMaster is looked up by name among
		/// the default service's tables, and each BusinessObject element is read into a new object
		/// and added through Add, so it is indexed as it arrives. Empty BusinessObject elements are
		/// skipped.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			Clear();

			reader.ReadStartElement("BusinessObjectList");
			string tableMaster = reader["TableMaster"];
			TableMaster = TableMaster.DefaultService.Tables[tableMaster];
			if(reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			//read the start tag
			reader.Read();
			while(reader.IsStartElement("BusinessObject"))
			{
				if(reader.IsEmptyElement)
				{
					reader.Read();
					continue;
				}
				BusinessObject newlyRead = new BusinessObject();
				newlyRead.ReadXml(reader);
				Add(newlyRead);
				//read the end tag of BusinessObjects
				reader.ReadEndElement();
				if(reader.NodeType == XmlNodeType.EndElement)
					reader.ReadEndElement();
			}
			//read the end tag
			reader.ReadEndElement();
		}
		#endregion
	}

	/// <summary>
	/// Bindable view over a BusinessObjectList: it copies the master's non-Deleted objects into its
	/// own list, describes columns from the TableMaster's fields, and forwards adds, inserts,
	/// removals and edit transactions to the master.
	/// </summary>
	[Serializable]
	public class BusinessObjectDisplayList : ITypedList , IBindingList , IEditableObject , ICloneable
	{
		private ArrayList _InnerList;
		private TableMaster _TableMaster = null;
		/// <summary>
		/// The list this view was built from; may be null, in which case the view only changes its
		/// own list.
		/// </summary>
		private BusinessObjectList _MasterList;
		private PropertyDescriptor _SortProperty;
		private ListSortDirection _SortDirection;

		public TableMaster TableMaster {
			get { return _TableMaster; }
			set { _TableMaster = value; }
		}

		public BusinessObjectDisplayList(BusinessObjectList MasterList)
		{
			_InnerList = new ArrayList();
			_MasterList = MasterList;
			if(_MasterList != null)
			{
				foreach(BusinessObject bo in _MasterList)
				{
					if(bo.State != BusinessObjectState.Deleted) _InnerList.Add(bo);
				}
			}
		}

		public new BusinessObject this[ int i ]
		{
			get
			{
				return (BusinessObject) _InnerList[i];
			}
			set
			{
				_InnerList[i] = value;
			}
		}

		/// <summary>
		/// Adds to the master first, which indexes the object, then to the view, raising ItemAdded
		/// with the view position.
		/// </summary>
		public virtual int Add(BusinessObject businessObject)
		{
			if(_MasterList != null) _MasterList.Add(businessObject);
			int index = _InnerList.Add(businessObject);
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
			return index;
		}

		/// <summary>
		/// Objects still in state Created are taken out of the master entirely; any other object is
		/// marked Deleted and left in the master. Either way it leaves the view and ItemDeleted is
		/// raised.
		/// </summary>
		public virtual new void RemoveAt(int Index)
		{
			if(this[Index].State == BusinessObjectState.Created)
			{
				if(_MasterList != null)
				{
					BusinessObject existingBusinessObject = (_MasterList.IndexOf(this[Index]) >= 0) ? this[Index] : null;
					if(existingBusinessObject != null) _MasterList.Remove(existingBusinessObject);
				}				
			}
			else
			{
				this[Index].State = BusinessObjectState.Deleted;
			}
			_InnerList.RemoveAt(Index);
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, Index));
		}

		public virtual new void Remove(BusinessObject businessObject)
		{
			if(businessObject.State == BusinessObjectState.Created)
			{
				if(_MasterList != null) _MasterList.Remove(businessObject);
			}
			else
			{
				businessObject.State = BusinessObjectState.Deleted;
			}
			// The position is taken before removal so ItemDeleted reports where the object was.
			int index = IndexOf(businessObject);
			_InnerList.Remove(businessObject);
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		}

		public virtual int IndexOf(BusinessObject businessObject)
		{
			return _InnerList.IndexOf(businessObject);
		}

		#region IListSource Members

		public virtual void OnListChanged(ListChangedEventArgs ev)
		{
			if (ListChanged != null)
				ListChanged(this, ev);
		}

		#endregion

		public virtual void Sort(string SortField)
		{
			Sort(SortField, ListSortDirection.Ascending);
		}

		/// <summary>
		/// Sorts only the view, then raises Reset so bound controls reload; the master keeps its
		/// own order.
		/// </summary>
		public virtual void Sort(string SortField , ListSortDirection SortDirection)
		{
			BusinessObjectComparer comparer = new BusinessObjectComparer();
			comparer.SortField = SortField;
			comparer.SortDirection = SortDirection;
			_SortDirection = SortDirection;

			_InnerList.Sort(comparer);
		
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		public bool IsModified()
		{
			bool result = true;
			for(int i = 0 ; i < Count ; i++)
			{
				result &= this[i].State == BusinessObjectState.Unchanged;
				if(!result) break;
			}
			return !result;
		}

		#region IList specific

		public BusinessObjectList MasterList {
			get { return _MasterList; }
			set { _MasterList = value; }
		}

		public new IEnumerator GetEnumerator()
		{
			return _InnerList.GetEnumerator();
		}

		public bool IsReadOnly
		{
			get{ return false; }
		}

		object IList.this[int index]
		{
			get 
			{
				return this[index];
			}
			set
			{
				this[index] = (BusinessObject) value;
			}
		}

		public new void Insert(int index , object value)
		{
			if(_MasterList != null)
				_MasterList.Insert(index , (BusinessObject) value);
			_InnerList.Insert(index , value);
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
		}

		void IList.Remove(object value)
		{
			Remove((BusinessObject) value);
		}

		public new bool Contains(object value)
		{
			return _InnerList.Contains(value);
		}

		/// <summary>
		/// Raises Reset and then empties the view only; the master list is left as it is.
		/// </summary>
		public new void Clear()
		{
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
			_InnerList.Clear();
		}

		int IList.IndexOf(object value)
		{
			return IndexOf((BusinessObject) value);
		}

		int IList.Add(object value)
		{
			return Add((BusinessObject) value);
		}

		public bool IsFixedSize
		{
			get{ return false; }
		}

		#endregion

		#region ICollection specific
		public bool IsSynchronized
		{
			get{ return false; }
		}

		public new int Count
		{
			get
			{
				return _InnerList.Count;
			}
		}

		public new void CopyTo(Array array , int index)
		{
			_InnerList.CopyTo(array , index);
		}

		public object SyncRoot
		{
			get{ return this; }
		}
		#endregion

		#region ITypedList

		/// <summary>
		/// Returns one BusinessObjectFieldPropertyDescriptor per field from GetFieldList, in that
		/// order, each bound to its FieldMaster; null when no TableMaster is set.
		/// </summary>
		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			if(_TableMaster == null) return null;
			ArrayList oFieldArray = _TableMaster.GetFieldList();
			PropertyDescriptor[] properties = new PropertyDescriptor[oFieldArray.Count];
			for(int i = 0 ; i < oFieldArray.Count ; i++)
			{
				BusinessObjectFieldPropertyDescriptor PD = new BusinessObjectFieldPropertyDescriptor((oFieldArray[i] as FieldMaster).FieldName, null);
				PD.FieldMaster = (FieldMaster) oFieldArray[i];
		  
				properties[i] = PD;
			}

			return new PropertyDescriptorCollection(properties);
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			if(TableMaster != null)
				return TableMaster.TableName;
			else
				return "Business objects";
		}
		#endregion

		#region IBindingList

		public void AddIndex(PropertyDescriptor property)
		{
		}

		public bool AllowNew
		{
			get{ return false; }
		}

		/// <summary>
		/// Stores the property and direction for SortProperty and SortDirection, then sorts by the
		/// property's name.
		/// </summary>
		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			_SortProperty = property;
			_SortDirection = direction;
			Sort(property.Name , direction);
		}

		public PropertyDescriptor SortProperty
		{
			get{ return _SortProperty; }
		}

		public int Find(PropertyDescriptor property, object key)
		{
			return Find(property.Name , key);
		}

		public int Find(string property, object key)
		{
			return Find(property , key , false);
		}

		/// <summary>
		/// Same search as the master's Find, except that with no TableMaster the field check and
		/// key conversion are skipped and values are compared as given.
		/// </summary>
		public int Find(string property , object key , bool PartialCompare)
		{
			Type type = null;
			if (TableMaster != null) {
				if(!TableMaster.Fields.Contains(property)) return -1;
				try
				{
					type = TableMaster.Fields[property].GetValueType();
					if (key != null && !key.GetType().Equals(type))
					{
						key = Convert.ChangeType(key , type);
					}
				}
				catch
				{
					return -1;
				}
			}
			for(int i = 0 ; i < Count ; i++)
			{
				if(key != null && this[i][property].Value != null)
				{
					if(PartialCompare)
					{
						if(this[i][property].Value.ToString().StartsWith(key.ToString())) return i;
					}
					else
					{
						if (this[i][property].Value.Equals(key)) return i;
					}
				}
			}
			return -1;
		}

		public bool SupportsSorting
		{
			get{ return true; }
		}

		public bool IsSorted
		{
			get{ return true; }
		}

		public bool AllowRemove
		{
			get{ return true; }
		}

		public bool SupportsSearching
		{
			get{ return true; }
		}

		public ListSortDirection SortDirection
		{
			get { return _SortDirection; }
		}

		public event ListChangedEventHandler ListChanged;

		public bool SupportsChangeNotification
		{
			get{ return true; }
		}

		/// <summary>
		/// Does nothing; the view keeps its current order.
		/// </summary>
		public void RemoveSort()
		{
		}

		/// <summary>
		/// Creates an object for this view's TableMaster and adds it through Add, so it also goes
		/// into the master.
		/// </summary>
		public object AddNew()
		{
			BusinessObject bo = new BusinessObject(TableMaster , this);
			this.Add(bo);
			return bo;
		}

		public bool AllowEdit
		{
			get{ return true; }
		}

		public void RemoveIndex(PropertyDescriptor property)
		{
		}
		#endregion

		#region IEditableObject

		/// <summary>
		/// Editing state lives only on the master; the view forwards to it.
		/// </summary>
		public void EndEdit()
		{
			if(_MasterList != null)
				_MasterList.EndEdit();
		}

		/// <summary>
		/// Cancels the master and rebuilds the view from the restored master. This only happens
		/// while the master is in an editing state.
		/// </summary>
		public void CancelEdit()
		{
			if((_MasterList != null) && (_MasterList._Status == BusinessObjectStatus.Editing))
			{
				_MasterList.CancelEdit();
				_InnerList = new BusinessObjectDisplayList(_MasterList)._InnerList;
			}
		}

		public void BeginEdit()
		{
			// The master is put into editing; CancelEdit rebuilds the view from it.
			if(_MasterList != null && _MasterList._Status == BusinessObjectStatus.Normal)
			{
				_MasterList.BeginEdit();
			}
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Builds a fresh view from the same master, so it omits objects Deleted since and follows
		/// the master's order rather than this view's sort.
		/// </summary>
		public object Clone()
		{
			return new BusinessObjectDisplayList(_MasterList);
		}

		#endregion
	}

	/// <summary>
	/// List of child BusinessObjectLists of one owner object; while an owner is set, each child's
	/// ListChanged is wired to the owner's childrenListChanged handler, and adding, removing,
	/// clearing and changing the owner keep that wiring in step.
	/// </summary>
	[Serializable]
	public class BusinessObjectListCollection : ArrayList , IEditableObject
	{
		private BusinessObject _Owner;

		public BusinessObjectListCollection():base()
		{
		}

		public BusinessObjectListCollection(BusinessObject owner):base()
		{
			_Owner = owner;
		}

		[XmlIgnore]
		public BusinessObject Owner
		{
			get { return _Owner; }
			// Moves every child's subscription from the old owner to the new one; setting null
			// just unhooks them.
			set { 
				if(_Owner != null)
				{
					for(int i = 0 ; i < Count ; i++)
						this[i].ListChanged -= _Owner.childrenListChanged;
				}
				_Owner = value;
				if(value != null)
				{
					for(int i = 0 ; i < Count ; i++)
						this[i].ListChanged += _Owner.childrenListChanged;
				}
			}
		}

		public override int Add(object value)
		{
			if(_Owner != null)
				(value as BusinessObjectList).ListChanged += _Owner.childrenListChanged;
			return base.Add(value);
		}
		public override void Clear()
		{
			if(_Owner != null)
			{
				for(int i = 0 ; i < Count ; i++)
					this[i].ListChanged -= _Owner.childrenListChanged;
			}
			base.Clear ();
		}
		public override void Remove(object obj)
		{
			if(_Owner != null)
				(obj as BusinessObjectList).ListChanged -= _Owner.childrenListChanged;
			base.Remove (obj);
		}
		public override void RemoveAt(int index)
		{
			if(_Owner != null) this[index].ListChanged -= _Owner.childrenListChanged;
			base.RemoveAt (index);
		}

		[XmlIgnore]
		public new BusinessObjectList this[ int index ]
		{
			get{ return (BusinessObjectList) base[index]; }
			// With an owner set, the replaced list is unhooked, each object in the new list gets
			// the owner as both _Owner and Parent, and the new list is hooked.
			set
			{
				if(_Owner != null)
				{
					if(this[index] != null)
						this[index].ListChanged -= _Owner.childrenListChanged;
					if(value != null)
					{
						for(int i = 0 ; i < value.Count ; i++)
						{
							value[i]._Owner = _Owner;
							value[i].Parent = _Owner;
						}
					}
					value.ListChanged += _Owner.childrenListChanged;
				}
				base[index] = value;
			}
		}

		public override object Clone()
		{
			return Clone(false);
		}

		/// <summary>
		/// The copy has no owner, so the cloned lists are not wired to any handler until Owner is
		/// set.
		/// </summary>
		public object Clone(bool useBrowseableRelationsOnly)
		{
			BusinessObjectListCollection clone = new BusinessObjectListCollection();
			for(int i = 0 ; i < Count ; i++)
			{
				clone.Add((BusinessObjectList)this[i].Clone(useBrowseableRelationsOnly));
			}
			return clone;
		}

		/// <summary>
		/// EndEdit, CancelEdit and BeginEdit each forward to every child list, which applies the
		/// step to its own objects.
		/// </summary>
		public void EndEdit()
		{
			for(int i = 0 ; i < Count ; i++)
				this[i].EndEdit();
		}

		public void CancelEdit()
		{
			for(int i = 0 ; i < Count ; i++)
				this[i].CancelEdit();
		}

		public void BeginEdit()
		{
			for(int i = 0 ; i < Count ; i++)
				this[i].BeginEdit();
		}
	}

}
