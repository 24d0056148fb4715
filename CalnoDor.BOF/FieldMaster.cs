/*
 * Describes one column of a table definition: its data type, display and edit settings, link table
 * or value list, default value and event script. BusinessObjectField instances hand their format,
 * standard value and type decisions to it. Assigning Owner keeps the owning TableMaster's Fields
 * collection, keyed by FieldName, in step. Standard values come from the GetStandardValues script,
 * then the link table's object list, then the named list in BOF__LIST_ENTRY, and are cached only
 * for calls without a running context. Static helpers map OLE DB column metadata, type names and
 * CLR types to FieldDataType, map FieldDataType back to names, and map CLR types to DbType.
 */
using System;
using System.Data;
using CalnoDor.BOF;

namespace CalnoDor.BOF
{
	[Serializable()]
	public class FieldMaster
	{
		private string _ChangedBy;
		private DateTime _ChangedOn;
		private FieldDataType _DataType;
		private string _DisplayName;
		private string _FieldName;
		private FieldType _FieldType;
		private bool _Hidden;
		private int _Length;
		private TableMaster _LinkTable;
		private bool _Mandatory;
		private int _OrderNumber;
		private int _Precision;
		private TableMaster _Owner;
		private string _Script;
		private string _ScriptPE;
		private string _ScriptPD;
		private string _Description;
		private string _QueryField;
		private string _QueryOperation;
		private FieldEditStyle _FieldEditStyle;
		private string _DefaultValue;
		private bool _AutoCalculate;
		private string _Category;
		private int _ColumnWidth;
		private string _Formula;
		private string _Format;
		private FieldEditControlType _FieldEditControlType;
		private string _FormatStyleName;
		private string _ListName;
		private bool _EditableListValue=false;
		/// <summary>
		/// Last standard values fetched without a running context; null means the next such call
		/// fetches again.
		/// </summary>
		private object _StandardValues=null;
		private bool _MultiSelect=false;
		public string Category
		{
			get
			{
				// HTML, OLE and RTF edit controls fall back to DisplayName when no category is
				// set; other control types return the stored value, which may be null or empty.
				if ( FieldEditControlType == FieldEditControlType.HTML
					|| this.FieldEditControlType == FieldEditControlType.OLE
					||this.FieldEditControlType == FieldEditControlType.RTF)
					
					if (_Category == string.Empty || _Category == null)
						return DisplayName;
				
				return _Category;
				
			}
			set{_Category = value;}
		}

		/// <summary>
		/// Counts the owning table's fields whose Category equals this one, this field included,
		/// and stops at the second match. Two fields that both have a null category count as a
		/// match; an Owner is required.
		/// </summary>
		public bool IsCategoryUnique()
		{
			int i = 0;
			foreach(FieldMaster field in Owner.Fields.Values)
			{
				if (field.Category == Category) i++;
				if (i > 1) return false;
			}
			return true;
					
		}

		public string DefaultValue
		{
			get{return _DefaultValue;}
			set{_DefaultValue = value;}
		}

		public bool AutoCalculate
		{
			get{return _AutoCalculate;}
			set{_AutoCalculate=value;}
		}
		
		public bool ReadOnly
		{
			get
			{
				// Editable only for a Normal field type with Normal edit style, and never for
				// Identity or AutoIncrement data types.
				return (FieldType != FieldType.Normal || EditStyle != FieldEditStyle.Normal
					|| DataType == FieldDataType.Identity || DataType == FieldDataType.AutoIncrement);
			}
		}
		
		public string ChangedBy
		{
			get{return _ChangedBy;}
			set{_ChangedBy = value;}
		}

		public DateTime ChangedOn
		{
			get{return _ChangedOn;}
			set{_ChangedOn = value;}
		}

		public FieldDataType DataType
		{
			get{return _DataType;}
			set{_DataType = value;}
		}

		public string DisplayName
		{
			get{return _DisplayName;}
			set{_DisplayName = value;}
		}

		public string FieldName
		{
			get{return _FieldName;}
			set{_FieldName = value;}
		}

		public FieldType FieldType
		{
			get{return _FieldType;}
			set{_FieldType = value;}
		}

		public bool Hidden
		{
			get{return _Hidden;}
			set{_Hidden = value;}
		}

		public int Length
		{
			get{return _Length;}
			set{_Length = value;}
		}

		public TableMaster LinkTable
		{
			get{return _LinkTable;}
			set{_LinkTable = value;}
		}

		public bool Mandatory
		{
			get{return _Mandatory;}
			set{_Mandatory = value;}
		}

		public int OrderNumber
		{
			get{return _OrderNumber;}
			set{_OrderNumber = value;}
		}

		public TableMaster Owner
		{
			get{return _Owner;}
			set
			{
				// The key is read from FieldName at the moment of assignment, so set FieldName
				// before Owner. The field is removed from the old owner under that name and added
				// to the new one.
				if(_Owner!=null) _Owner.Fields.Remove(FieldName);
				_Owner = value;
				if(_Owner!=null) _Owner.Fields.Add(FieldName, this);
			}
		}

		public int Precision
		{
			get{return _Precision;}
			set{_Precision = value;}
		}

		public string Script
		{
			get{return _Script;}
			set{_Script = value;}
		}

		public string ScriptPD
		{
			get{return _ScriptPD;}
			set{_ScriptPD = value;}
		}

		public string ScriptPE
		{
			get{return _ScriptPE;}
			set{_ScriptPE = value;}
		}

		public bool UsesListDialog
		{
			get
			{
				return FieldEditControlType == FieldEditControlType.ListDialog;
			}
			// A boolean view over FieldEditControlType: setting false resets it to Normal even
			// when another control, such as HTML, was chosen.
			set { FieldEditControlType = value ? FieldEditControlType.ListDialog : FieldEditControlType.Normal; }
		}

		public bool EditableListValue
		{
			get{return _EditableListValue;}
			set{_EditableListValue=value;}
		}

		public string Description
		{
			get{return _Description;}
			set{_Description=value;}
		}

		public string QueryField
		{
			get{return _QueryField;}
			set{_QueryField = value;}
		}

		public string QueryOperation
		{
			get{return _QueryOperation;}
			set{_QueryOperation = value;}
		}

		public FieldEditStyle EditStyle
		{
			get{return _FieldEditStyle;}
			set{_FieldEditStyle = value;}
		}

		public int ColumnWidth
		{
			get{return _ColumnWidth;}
			set{_ColumnWidth = value;}
		}

		public string Formula
		{
			get{return _Formula;}
			set{_Formula=value;}
		}

		public string Format
		{
			get{return _Format;}
			set{_Format=value;}
		}

		public string FormatStyleName
		{
			get{return _FormatStyleName;}
			set{_FormatStyleName = value;}
		}

		public FormatStyle GetFormatStyle(BusinessObjectField field)
		{
			// The GetFormatStyle script may pick a style for this particular field, and a result
			// that is not a FormatStyle is ignored. Otherwise the named style is taken from the
			// service's FormatStyles, giving null when no name is set or the name is not
			// registered.
			if (Script != null && Script.Trim()!="" && Script.ToUpper().IndexOf("GETFORMATSTYLE") > 0)
			{
				object result = RunEventScript("GetFormatStyle", field);
				if (result is FormatStyle && result != null)
					return (FormatStyle)result;
			}
			if (FormatStyleName==null || FormatStyleName==string.Empty)
				return null;
			else
				return (!Owner.Service.FormatStyles.Contains(FormatStyleName)) ? null : Owner.Service.FormatStyles[FormatStyleName];
		}

		
		public string ListName
		{
			get{return _ListName;}
			set{_ListName=value;}
		}
		
		public bool MultiSelect
		{
			get{return _MultiSelect;}
			set{_MultiSelect=value;}
		}
		public FieldEditControlType FieldEditControlType
		{
			get{return _FieldEditControlType;}
			set{_FieldEditControlType=value;}
		}

		public virtual Type GetValueType()
		{
			// Multi-select fields hold object arrays whatever their DataType; DataType values not
			// listed below return null.
			if (MultiSelect) return typeof(object[]);

			switch(DataType)
			{
				case FieldDataType.String:
				case FieldDataType.WideString:
				case FieldDataType.Char:
				case FieldDataType.WideChar:
				case FieldDataType.Text:
				case FieldDataType.WideText:
					return typeof(string);
				case FieldDataType.Decimal:
					return typeof(decimal);
				case FieldDataType.Float:
					return typeof(float);
				case FieldDataType.Double:
					return typeof(double);
				case FieldDataType.Integer:
				case FieldDataType.Identity:
				case FieldDataType.AutoIncrement:
					return typeof(int);
				case FieldDataType.Date:
					return typeof(DateTime);
				case FieldDataType.Bool:
					return typeof(bool);
				case FieldDataType.Guid:
					return typeof(Guid);
				case FieldDataType.Binary:
					return typeof(byte[]);
			}
			return null;
		}
		
		public static FieldDataType GetFieldDataType(DBTYPEENUM type, DBCOLUMNFLAGSENUM flags, int columnSize)
		{
			// The identity flag is checked before the type, so an I4 identity column gives
			// Identity, not Integer.
			if ((flags & DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_IDENTITY) == DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_IDENTITY)
				return FieldDataType.Identity;
			
			FieldDataType retVal;
			
			switch(type)
			{
				case DBTYPEENUM.DBTYPE_I1:
				case DBTYPEENUM.DBTYPE_UI1:
				case DBTYPEENUM.DBTYPE_UI2:
				case DBTYPEENUM.DBTYPE_I2:
				case DBTYPEENUM.DBTYPE_I4:
					retVal = FieldDataType.Integer;
					break;
				case DBTYPEENUM.DBTYPE_BOOL:
					retVal = FieldDataType.Bool;
					break;
				case DBTYPEENUM.DBTYPE_VARIANT:
					retVal = FieldDataType.WideString;
					break;
				case DBTYPEENUM.DBTYPE_R4:
				case DBTYPEENUM.DBTYPE_CY:
					retVal = FieldDataType.Float;
					break;
				case DBTYPEENUM.DBTYPE_R8:
					retVal = FieldDataType.Double;
					break;
				// UI4, I8 and UI8 go to Decimal because GetValueType gives Integer a 32-bit int,
				// which cannot hold their full range.
				case DBTYPEENUM.DBTYPE_NUMERIC:
				case DBTYPEENUM.DBTYPE_VARNUMERIC:
				case DBTYPEENUM.DBTYPE_DECIMAL:
				case DBTYPEENUM.DBTYPE_UI4:
				case DBTYPEENUM.DBTYPE_I8:
				case DBTYPEENUM.DBTYPE_UI8:
					retVal = FieldDataType.Decimal;
					break;
				case DBTYPEENUM.DBTYPE_DATE:
				case DBTYPEENUM.DBTYPE_DBDATE:
				case DBTYPEENUM.DBTYPE_DBTIME:
				case DBTYPEENUM.DBTYPE_DBTIMESTAMP:
					retVal = FieldDataType.Date;
					break;
				case DBTYPEENUM.DBTYPE_STR:
				case DBTYPEENUM.DBTYPE_VARCHAR:
					// Fixed-length columns become Char. Variable ones become Text when longer than
					// 4000 or flagged long, and String otherwise; e.g. size 100 gives String and
					// size 5000 gives Text.
					if ((flags & DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISFIXEDLENGTH) == DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISFIXEDLENGTH)
						retVal = FieldDataType.Char;
					else
						retVal = ((columnSize > 4000) || ((flags & DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISLONG) == DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISLONG)) ? FieldDataType.Text : FieldDataType.String;
					break;
				case DBTYPEENUM.DBTYPE_BSTR:
				case DBTYPEENUM.DBTYPE_WSTR:
				case DBTYPEENUM.DBTYPE_NVARCHAR:
					// Same rule as the narrow strings, giving WideChar, WideText or WideString.
					if ((flags & DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISFIXEDLENGTH) == DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISFIXEDLENGTH)
						retVal = FieldDataType.WideChar;
					else
						retVal = ((columnSize > 4000) || ((flags & DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISLONG) == DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISLONG)) ? FieldDataType.WideText : FieldDataType.WideString;
					break;
				case DBTYPEENUM.DBTYPE_GUID:
					retVal = FieldDataType.Guid;
					break;
				case DBTYPEENUM.DBTYPE_BYTES:
					//Hack: For sql server, if the column is of type binary(8), then OLEDB returns type DBTYPE_BYTES although it is really system.DateTime
					if ((flags & DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISFIXEDLENGTH) == DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISFIXEDLENGTH && ((flags & DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISROWVER) == DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISROWVER && columnSize == 8))
						retVal = FieldDataType.Date;
					else
						retVal = FieldDataType.Binary;
					break;
				// Large binary, vector and array columns are all stored as Binary, which
				// GetValueType reads as byte[].
				case DBTYPEENUM.DBTYPE_BLOB:
				case DBTYPEENUM.DBTYPE_VECTOR:
				case DBTYPEENUM.DBTYPE_ARRAY:
					retVal = FieldDataType.Binary;
					break;
				case DBTYPEENUM.DBTYPE_UDT:
				case DBTYPEENUM.DBTYPE_BYREF:
				case DBTYPEENUM.DBTYPE_RESERVED:
				case DBTYPEENUM.DBTYPE_IDISPATCH:
				case DBTYPEENUM.DBTYPE_PROPVARIANT:
				case DBTYPEENUM.DBTYPE_IUNKNOWN:
				case DBTYPEENUM.DBTYPE_ERROR:
				case DBTYPEENUM.DBTYPE_EMPTY:
				case DBTYPEENUM.DBTYPE_NULL:
				case DBTYPEENUM.DBTYPE_HCHAPTER:
				// Types with no mapping, including those listed here, throw NotSupportedException.
				default:
					throw new NotSupportedException("This field type is not supported");
			}

			return retVal;
		}
		
		public static FieldDataType GetFieldDataType(string type)
		{
			// The match ignores case through ToUpper. Unknown names, such as VARBINARY, fall back
			// to Text instead of failing, and a null name throws.
			string retVal = type.ToUpper();
			
			switch(retVal)
			{
				//Integer
				case "INT":
				case "INTEGER":
				case "LONG":
                case "INT32":
					return FieldDataType.Integer;
				//Wide String
				case "NVARCHAR":
					return FieldDataType.WideString;
				//String
				case"STRING":
                case "VARCHAR":
					return FieldDataType.String;
				//Wide Char
				case"NCHAR":
					return FieldDataType.WideChar;
				//Char
				case "CHAR":
					return FieldDataType.Char;
				//Decimal
				case "NUMERIC":
				case "DECIMAL":
					return FieldDataType.Decimal;
				//Float
				case "FLOAT":
					return FieldDataType.Float;
				//Double
				case "DOUBLE":
					return FieldDataType.Double;
				//Text
				case "TEXT":
					return FieldDataType.Text;
				//Wide Text
				case "NTEXT":
					return FieldDataType.WideText;
				//Autoincrement
				case "AUTOINC":
				case "AUTOINCREMENT":
					return FieldDataType.AutoIncrement;
				//Identity
				case "IDENTITY":
					return FieldDataType.Identity;
				//DateTime
				case "DATE":
				case "DATETIME":
					return FieldDataType.Date;
				//Bool
				case "BOOL":
				case "BOOLEAN":
					return FieldDataType.Bool;
				//Guid
				case "GUID":
					return FieldDataType.Guid;
				//Binary
				case "BLOB":
					return FieldDataType.Binary;
			}
			return FieldDataType.Text;
		}

		public static FieldDataType GetFieldDataType(Type type)
		{
			// Strings and chars map to the wide variants. long, short, byte and other types not
			// listed fall back to String.
			if (type == typeof(string)) return FieldDataType.WideString;
			if (type == typeof(char)) return FieldDataType.WideChar;
				
			if (type == typeof(int)) return FieldDataType.Integer;
			if (type == typeof(float)) return FieldDataType.Float;
			if (type == typeof(double)) return FieldDataType.Double;
			if (type == typeof(decimal)) return FieldDataType.Decimal;
				
			if (type == typeof(Guid)) return FieldDataType.Guid;
			if (type == typeof(DateTime)) return FieldDataType.Date;
			if (type == typeof(bool)) return FieldDataType.Bool;
			if (type == typeof(byte[])) return FieldDataType.Binary;
				
			return FieldDataType.String;
		}
		public static string GetFieldDataTypeString(FieldDataType type)
		{
			// For every type listed, the name produced maps back to the same FieldDataType through
			// GetFieldDataType(string); other values give TEXT.
			string retVal = "TEXT";
				
			switch(type)
			{
				case FieldDataType.Integer:
					retVal = "INTEGER";
					break;
				case FieldDataType.Identity:
					retVal = "IDENTITY";
					break;
				case FieldDataType.AutoIncrement:
					retVal = "AUTOINCREMENT";
					break;
				case FieldDataType.String:
					retVal = "VARCHAR";
					break;
				case FieldDataType.WideString:
					retVal = "NVARCHAR";
					break;
				case FieldDataType.Date:
					retVal = "DATE";
					break;
				case FieldDataType.Decimal:
					retVal = "DECIMAL";
					break;
				case FieldDataType.Float:
					retVal = "FLOAT";
					break;
				case FieldDataType.Double:
					retVal = "DOUBLE";
					break;
				case FieldDataType.Char:
					retVal = "CHAR";
					break;
				case FieldDataType.WideChar:
					retVal = "NCHAR";
					break;
				case FieldDataType.Text:
					retVal = "TEXT";
					break;
				case FieldDataType.WideText:
					retVal = "NTEXT";
					break;
				case FieldDataType.Bool:
					retVal = "BOOL";
					break;
				case FieldDataType.Guid:
					retVal = "GUID";
					break;
				case FieldDataType.Binary:
					retVal = "BLOB";
					break;
			}
			return retVal;
		}
		public override string ToString()
		{
			return DisplayName;
		}

		public bool HasStandardValues()
		{
			// True for the same three sources that GetStandardValues draws on: a named list, a
			// link table, or a script that mentions GetStandardValues.
			if (ListName!= null && ListName!=string.Empty)
				return true;
			else if (LinkTable != null)
				return true;
			else 
				return (Script != null && Script.Trim()!="" && Script.ToUpper().IndexOf("GETSTANDARDVALUES") > 0);
			
		}

		public object GetStandardValues(object runningContext)
		{
			object result = null;

			//if we have cached values, then return them
			if (_StandardValues != null && runningContext == null)
				return _StandardValues;

			//else we fetch to standard values, (also during a field export, we always fetch the
			//standard value during every export.

			if (Script != null && Script.Trim()!="" && Script.ToUpper().IndexOf("GETSTANDARDVALUES") > 0)
			{
				result = RunEventScript("GetStandardValues", runningContext);
				// A DataTable from the script gets its first column as primary key when it has
				// none, so BusinessObjectField.ToString can look values up with Rows.Find. Any
				// other non-null result is returned as is.
				if (result is DataTable)
				{
					DataTable standardValues = result as DataTable;
					if (standardValues.PrimaryKey == null || standardValues.PrimaryKey.Length == 0)
						standardValues.PrimaryKey = new DataColumn[] { standardValues.Columns[0] };
				}
			}

			// With no script, or a null script result, the link table's object list comes from the
			// business layer registered under its table name; failing that, the named list is
			// used.
			if (result == null)
			{
				//is a link to another field
				if (LinkTable != null)
				{
					result = Owner.Service.BLLayers[LinkTable.TableName].GetObjectList(LinkTable, null);
				}
				else
				{
					//grab any list values
					if (ListName != null && ListName != string.Empty)
					{
						IDALProvider dal = Owner.Service.DALProvider;
						// Selects NAME then ITEM_VALUE in ORDER_NUMBER order, binding ListName to
						// the positional parameter. NAME becomes the key, so a field value is
						// matched against NAME and ToString shows ITEM_VALUE.
						System.Data.DataTable fieldValues = dal.ExecuteDataSet("select NAME, ITEM_VALUE from BOF__LIST_ENTRY where LIST_NAME=? order by ORDER_NUMBER", ListName).Tables[0];
						if (fieldValues.PrimaryKey== null || fieldValues.PrimaryKey.Length == 0)
							fieldValues.PrimaryKey = new DataColumn[] { fieldValues.Columns[0] };
						result = fieldValues;
					}
				}
			}
			// Only context-free results are cached, and a null result leaves the cache empty so
			// the next call tries again.
			_StandardValues = (runningContext == null) ? result : null;
			return result;
		}
		
		public object RunEventScript(string eventName)
		{
			return RunEventScript(eventName, null);
		}
		
		/// <summary>
		/// Unlike the field-level version, the running object given to the script is this
		/// definition, and there is no boxing flag. It runs only with an owner table whose script
		/// text contains the event name.
		/// </summary>
		public object RunEventScript(string eventName, params object[] Parameters)
		{
			if (Script != null && Script.Trim()!="" && Script.ToUpper().IndexOf(eventName.ToUpper()) > 0 && Owner!=null)
			{
				ScriptSite scriptSite = Owner.Service.GetScriptSite(Owner);
				return scriptSite.Run(this, eventName, Parameters);
			}
			else
				return null;
		}
		
		public static System.Data.DbType GetParameterTypeFromType(Type type)
		{
			System.Data.DbType paramType;
			// float is sent as Double and bool as Int32; types not listed here fall back to
			// AnsiString.
			if (type == typeof(string))
				paramType = DbType.String;
			else if (type == typeof(decimal))
				paramType = DbType.Decimal;
			else if (type == typeof(float))
				paramType = DbType.Double;
			else if (type == typeof(int))
				paramType = DbType.Int32;
			else if (type == typeof(DateTime))
				paramType = DbType.DateTime;
			else if (type == typeof(bool))
				paramType = DbType.Int32;
			else if (type == typeof(Guid))
				paramType = DbType.Guid;
			else
				paramType = DbType.AnsiString;
			return paramType;
		}
	}
}
