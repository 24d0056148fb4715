/*
 * Orders BusinessObjects by one or more comma-separated field names: Compare tries each field in
 * turn, and the first nonzero result decides. CompareByField puts null values first, compares
 * linked rows of the same table by that table's display field through a nested comparer, and
 * otherwise compares by the field's declared data type, flipping the sign for descending order.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace CalnoDor.BOF
{
	public class BusinessObjectComparer: IComparer
	{
		public string SortField
		{
			get
			{
				return _SortFields[0];
			}
			// Split without trimming, so "NAME, CODE" yields " CODE" with a leading space. It must
			// be set before Compare, and the getter returns only the first name.
			set
			{
				_SortFields = value.Split(',');
			}
		}

		public ListSortDirection SortDirection = ListSortDirection.Ascending;
		public bool IgnoreCase = false;

		private string[] _SortFields;

		
		
		#region IComparer Members

		/// <summary>
		/// Nulls sort first in either direction, because they return before SortDirection is
		/// applied.
		/// </summary>
		public int Compare(object x, object y)
		{
			int result = 0;
			if ((x == null) && (y == null)) return 0;
			if (x == null) return -1;
			if (y == null) return 1;

			for(int i = 0; i < _SortFields.Length; i++)
			{
				result = CompareByField(x, y, _SortFields[i]);
				if (result != 0)
					break;
			}
			return result;
		}

		public int CompareByField(object x, object y, string sortField)
		{
			int result;
			BusinessObject boX = (BusinessObject) x;
			BusinessObject boY = (BusinessObject) y;
			
			if ((boX.Fields[sortField].Value == null) &&
				(boY.Fields[sortField].Value == null))
				return 0;
			if (boX.Fields[sortField].Value == null) return -1;
			if (boY.Fields[sortField].Value == null) return 1;

			// The nested comparer copies direction and case handling and returns directly, so the
			// sign is flipped once, inside it.
			if (boX.Fields[sortField].LinkObject != null &&
				boY.Fields[sortField].LinkObject != null &&
				(boX.Fields[sortField].LinkObject.TableMaster ==
				boY.Fields[sortField].LinkObject.TableMaster))
			{
				BusinessObjectComparer comparer = new BusinessObjectComparer();
				comparer.SortField =
					boX.Fields[sortField].LinkObject.TableMaster.DisplayField;
				comparer.SortDirection = SortDirection;
				comparer.IgnoreCase = IgnoreCase;
				return comparer.Compare(boX.Fields[sortField].LinkObject,
					boY.Fields[sortField].LinkObject);
			}

			// Integer and Identity go through Convert.ToInt32, so any convertible boxed number
			// works, while other types need an exact cast. Types not listed compare as equal.
			switch(boX.Fields[sortField].FieldMaster.DataType)
			{
				case FieldDataType.String:
				case FieldDataType.WideString:
				case FieldDataType.Char:
				case FieldDataType.WideChar:
				case FieldDataType.Text:
				case FieldDataType.WideText:
					result = string.Compare((string) boX.Fields[sortField].Value,
						(string) boY.Fields[sortField].Value, IgnoreCase);
					break;
				case FieldDataType.Date:
					result = DateTime.Compare((DateTime) boX.Fields[sortField].Value,
						(DateTime) boY.Fields[sortField].Value);
					break;
				case FieldDataType.Decimal:
					result = decimal.Compare((decimal) boX.Fields[sortField].Value,
						(decimal) boY.Fields[sortField].Value);
					break;
				case FieldDataType.Float:
					float valueFX = (float)boX.Fields[sortField].Value;
					float valueFY = (float)boY.Fields[sortField].Value;
					result = (valueFX > valueFY) ? 1 : (valueFX < valueFY) ? -1 : 0;
					break;
				case FieldDataType.Double:
					double valueDX = (double)boX.Fields[sortField].Value;
					double valueDY = (double)boY.Fields[sortField].Value;
					result = (valueDX > valueDY) ? 1 : (valueDX < valueDY) ? -1 : 0;
					break;
				case FieldDataType.Integer:
				case FieldDataType.Identity:
					Int32 valueNX = Convert.ToInt32(boX.Fields[sortField].Value);
					Int32 valueNY = Convert.ToInt32(boY.Fields[sortField].Value);
					result = (valueNX > valueNY) ? 1 : (valueNX < valueNY) ? -1 : 0;
					break;
				case FieldDataType.Bool:
					result = ((bool) boX.Fields[sortField].Value).CompareTo((bool) boY.Fields[sortField].Value);
					break;
				case FieldDataType.Guid:
					Guid valueGX = (Guid)boX.Fields[sortField].Value;
					Guid valueGY = (Guid)boY.Fields[sortField].Value;
					result = valueGX.CompareTo(valueGY);
					break;
				default:
					return 0;
				}
			// Descending reverses the sign, e.g. 1 becomes -1.
			if (SortDirection == ListSortDirection.Descending) result *= -1;
			return result;
		}

		#endregion
	}
}
