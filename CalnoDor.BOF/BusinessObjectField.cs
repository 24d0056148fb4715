/*
 * Holds one value of a business object together with its FieldMaster definition, and sends value
 * reads, writes, validation and display text through the definition's event script. Assigning
 * FieldMaster seeds the value from the definition's default. Calculated fields get their value
 * lazily from the OnCalculate script and keep it until Refresh clears the flag. Writing Value
 * raises ValueChanging, runs OnChanging while the owner is editing, stores the value, and marks
 * this field and its owner modified. It then calls Refresh and asks the owner to recalculate its
 * calculated fields.
 */
using System;
using System.Data;

namespace CalnoDor.BOF
{
	[Serializable()]
	public class BusinessObjectField : ICloneable
	{
		private FieldMaster _FieldMaster;
		private BusinessObject _Owner;
		private object _Value;
		private object _Tag;
		private BusinessObjectFieldState _State;
		private BusinessObject _LinkObject;
		/// <summary>
		/// True once OnCalculate has filled _Value for a calculated field; Refresh resets it so the
		/// next read recomputes.
		/// </summary>
		private bool _ValueCalculated=false;

        //Events
        public event EventHandler ValueChanging;
        public event EventHandler ValueChanged;
		
        //Constructors
		public BusinessObjectField()
		{
			
		}

		/// <summary>
		/// Goes through the FieldMaster property so the default is applied before _Owner is set.
		/// With no default, a Bool field therefore stores false and is marked Modified while it
		/// still has no owner.
		/// </summary>
		public BusinessObjectField(FieldMaster fieldMaster, BusinessObject owner)
		{
			this.FieldMaster	= fieldMaster;
			_Owner				= owner;
		}

		public FieldMaster FieldMaster
		{
			get{ return _FieldMaster; }
			set
			{
				_FieldMaster	= value;
				// A non-empty default is written straight into _Value, bypassing the setter, so no
				// events fire and State is unchanged. Dates must match yyyy/MM/dd HH:mm:ss, tried
				// in the invariant culture first and then the current culture. Other types go
				// through Convert.ChangeType, e.g. "12" for an Integer field gives 12.
				if (_FieldMaster.DefaultValue != null && _FieldMaster.DefaultValue.Length > 0)
				{
					if (_FieldMaster.DataType == FieldDataType.Date)
					{
						try
						{
							_Value = DateTime.ParseExact(_FieldMaster.DefaultValue, "yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
						}
						catch
						{
							_Value = DateTime.ParseExact(_FieldMaster.DefaultValue, "yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
						}
					}
					else
						_Value = Convert.ChangeType(_FieldMaster.DefaultValue, _FieldMaster.GetValueType());
				}
				else
					Value = (_FieldMaster.DataType == FieldDataType.Bool) ? false : null;
			}
		}

		public BusinessObject Owner
		{
			get{ return _Owner; }
			set{ _Owner = value; }
		}

		public string FieldName
		{
			get{ return FieldMaster.FieldName; }
		}

		
		public bool Enabled
		{
			get
			{
				// A null result (no owner, no matching script, or the script returned null) means
				// enabled; any other result is cast to bool.
				object result = RunEventScript("Enabled");
				return result==null || (bool)result;
			}
		}

		public object Value
		{
			get
			{
				// Calculated fields compute once through OnCalculate and reuse the result until
				// Refresh; other fields return the stored value as is.
				if (FieldMaster.FieldType == FieldType.Calculated)
				{
					if (!_ValueCalculated)
						_Value = RunOnCalculate();		
					_ValueCalculated = true;
				}
				return _Value;
			}

			set
			{
				// DBNull is turned into null so database nulls and unset values compare equal
				// below.
				if (value == DBNull.Value) 
					value = null;

                // Writing an equal value (by Equals), or null over null, returns before any event,
                // script or state change, e.g. setting 5 over a stored 5.
                if ((_Value == null && value == null) || (_Value != null && _Value.Equals(value)))
                    return;

                if (ValueChanging != null)
                    ValueChanging(this, EventArgs.Empty);

				// The OnChanging script runs only while the owner is in an edit, with boxParamArray
				// false, and before the new value is stored.
				if (Owner != null && Owner.Status == BusinessObjectStatus.Editing)
					RunEventScript("OnChanging", false, value);

				_Value = value;
				_State = BusinessObjectFieldState.Modified;
				if (Owner != null)
				{
					Owner.State = BusinessObjectState.Modified;
					// When this field is one of the owner table's key fields, the owner's
					// UpdateChildrenFK is called after the new value is stored.
					if (FieldMaster.Owner.ParseKeyFields().Contains(FieldName))
						Owner.UpdateChildrenFK();
				}
				// The cached linked object belongs to the old value, so it is dropped and ToString
				// no longer shows it.
				if (_LinkObject != null) _LinkObject = null;

				// Refresh runs before RefreshCalculatedFields, so OnChange and ValueChanged see
				// the new value first.
				Refresh();

				if (Owner != null)
					Owner.RefreshCalculatedFields();
			}
		}

		public object Tag
		{
			get{ return _Tag; }
			set{ _Tag = value; }
		}

		/// <summary>
		/// Can also be called alone to make a calculated field recompute on its next read. OnChange
		/// runs only while the owner is editing, but ValueChanged is raised in every status.
		/// </summary>
		public void Refresh()
		{
			_ValueCalculated = false;
            if (Owner != null && Owner.Status == BusinessObjectStatus.Editing)
                RunOnChangeScript();
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Returns the error instead of throwing, and null means valid. The OnValidate script may
		/// return an Exception to reject the value. Otherwise a null or empty-string value on a
		/// mandatory field gives the localized err_MandatoryField text with the display name,
		/// except for AutoIncrement and Identity fields.
		/// </summary>
		public Exception Validate()
		{
			try
			{
				object result = RunEventScript("OnValidate");
				if(result!=null && result is Exception) return (Exception)result;

				Exception resultEx=null;
				
				if(Value == null || ((Value is string) && ((string)Value == string.Empty)))
                    if(FieldMaster.Mandatory && 
                        FieldMaster.DataType != FieldDataType.AutoIncrement && FieldMaster.DataType != FieldDataType.Identity)
                        resultEx = new Exception(string.Format(FieldMaster.Owner.Service.NLSManager["err_MandatoryField"], FieldMaster.DisplayName));

				return resultEx;
			}
			catch(Exception ex)
			{
				return ex;
			}
		}

		public object Clone()
		{
			// The copy has no owner, so setting Value skips scripts and owner bookkeeping. State
			// is copied afterwards, replacing the Modified that the setter assigns. Tag and event
			// handlers are not copied.
			BusinessObjectField field		= new BusinessObjectField(FieldMaster, null);
			field.Value						= Value;
			field._ValueCalculated			= _ValueCalculated;
			field.State						= State;
			field.LinkObject				= LinkObject;
			return field;
		}

		public BusinessObjectFieldState State
		{
			get{return _State;}
			set{_State=value;}
		}

		public BusinessObject LinkObject
		{
			get{return _LinkObject;}
			set{_LinkObject = value;}
		}

		public FormatStyle FormatStyle
		{
			get{return FieldMaster.GetFormatStyle(this);}
		}

		/// <summary>
		/// Returns the first text that applies: a string from the ToString script, then the linked
		/// object's text, then the matching standard value for fields with no link table and no
		/// list name. After that come "" for null, a quoted list for multi-select, numeric formats,
		/// and finally Format or plain ToString.
		/// </summary>
		public override string ToString()
		{
			object result = RunEventScript("ToString");
			if (result != null && result is string) return (string)result;
			
			if (FieldMaster.LinkTable != null && LinkObject != null)
				return LinkObject.ToString();

			result = (FieldMaster.LinkTable == null && (FieldMaster.ListName == null || FieldMaster.ListName == string.Empty)) ? GetStandardValues() : null;
			
			if(result != null)
			{
				if(result is DataTable) 
				{
					DataTable fieldValue = (DataTable)result;
					try 
					{
						DataRow row			= fieldValue.Rows.Find(Value);
						// Rows.Find searches the table's primary key; the second column is shown
						// when there is one, else the first. E.g. row (3, "Red") shows "Red" for
						// Value 3; with no matching row the raw value is shown, and an error
						// returns its message.
						return (row==null) ? Convert.ToString(Value) : Convert.ToString(row[fieldValue.Columns.Count>1?1:0]);
					}
					catch(Exception ex) 
					{
						return ex.Message;
					}
				}
				else if(result is BusinessObjectList)
				{
					BusinessObjectList list	= (BusinessObjectList)result;
					// Matches on the list's first key field; with no match (-1) formatting
					// continues below.
					int index				= list.Find(list.TableMaster.ParseKeyFields()[0], Value);
					if(index!=-1) return list[index].ToString();
				}
			}
			
			if (Value == null) return "";
			
			if (FieldMaster.MultiSelect)
			{
				// Multi-select values are object arrays; each element is quoted and the elements
				// are comma-joined, e.g. {1, 2} gives '1','2'.
				object[] values = (object[])Value;
				string val      = string.Empty;
				for (int i=0; i<values.Length; i++)
					val += "'"+values[i].ToString()+"',";

				if (val.Length > 0)
					val = val.Substring(0, val.Length-1); //remove last ","
				return val;
			}
			
			if (FieldMaster.DataType == FieldDataType.Float)
			{
				double value = System.Convert.ToDouble(Value);
				// Without a Format, Float shows up to Precision optional decimals, and Precision 0
				// means 4. E.g. Precision 2 gives 0.## and shows 3.14159 as 3.14, with the current
				// culture's separator.
				int decimals= (FieldMaster.Precision == 0) ? 4 : FieldMaster.Precision;
				string format= (FieldMaster.Format == null || FieldMaster.Format==string.Empty) ? "0." + new string('#',decimals) : FieldMaster.Format;
				return(value.ToString(format));
			}

			if (FieldMaster.DataType == FieldDataType.Decimal)
			{
				decimal value = System.Convert.ToDecimal(Value);
				// Unlike Float, Decimal uses Precision as given: with Precision 2, 1.256 shows as
				// 1.26 and 1.5 as 1.5.
				string format= (FieldMaster.Format == null || FieldMaster.Format==string.Empty) ? "0." + new string('#',FieldMaster.Precision) : FieldMaster.Format;
				return(value.ToString(format));
			}
			

			// A Format here is a composite format string with the value as argument 0, e.g. {0:d}.
			if (FieldMaster.Format == null || FieldMaster.Format==string.Empty)
				return Value.ToString();
			else
				return string.Format(FieldMaster.Format, Value);
		}
		
		internal object RunOnCalculate()
		{
			return RunEventScript("OnCalculate");
		}

		internal void RunOnChangeScript()
		{
			RunEventScript("OnChange");
		}

		public object RunEventScript(string eventName)
		{
			// Passing null to the params overload gives a null parameter array, not an array that
			// holds null.
			return RunEventScript(eventName, null);
		}

		public object RunEventScript(string eventName, params object[] Parameters)
		{
			// The params form always boxes; only the three-argument form lets a caller such as the
			// Value setter pass false.
			return RunEventScript( eventName, true, Parameters);
		}

		public object RunEventScript(string eventName, bool boxParamArray, params object[] Parameters)
		{

			// A script runs only when the definition's script text contains the event name,
			// case-insensitively, and the field has an owner object. The ScriptSite comes from the
			// owner table's service.
			if (FieldMaster.Script != null && FieldMaster.Script.Trim()!="" && FieldMaster.Script.ToUpper().IndexOf(eventName.ToUpper()) > 0 && Owner!=null)
			{
				ScriptSite scriptSite = FieldMaster.Owner.Service.GetScriptSite(FieldMaster.Owner);
				return scriptSite.Run(this, eventName, Parameters, boxParamArray);
			}
			else
				return null;
		}

		public object GetStandardValues()
		{
			// Passing this field as the running context makes the definition fetch again on every
			// call and clear the cache it holds.
			return _FieldMaster.GetStandardValues(this);

		}

		public override int GetHashCode()
		{
			// The hash follows the current value, so it changes whenever Value changes, and null
			// gives 0. For calculated fields, reading Value may run OnCalculate.
			if (Value!=null)
				return Value.GetHashCode();
			else
				return 0;
		}


	}
}
