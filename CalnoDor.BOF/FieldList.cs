/*
 * Typed wrapper over HashtableCollection that stores FieldMaster objects by name and casts them
 * back on read.
 */
using System;

namespace	CalnoDor.BOF
{
	[Serializable] 
		public class FieldList : HashtableCollection
	{

		public void Add(string key, FieldMaster value )
		{
			base.Add(key, value);
		}


		public FieldMaster this[string key]
		{
			get
			{
				return (FieldMaster) base[key];
			}
			set
			{
				base[key] = value;
			}
		}
	}
}
