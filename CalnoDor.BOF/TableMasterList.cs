using System;
using System.Collections;
using System.Data;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Table masters keyed by table name.
	/// </summary>
	[Serializable]
	public class TableMasterList : HashtableCollection
	{
		public void Add(string key, TableMaster value)
		{
			base.Add(key, value);
		}

		public new TableMaster this[string key]
		{
			get
			{
				return (TableMaster) base[key];
			}
			set
			{
				base[key] = value;
			}
		}

		public DataSet GenerateDataSet()
		{
			return GenerateDataSet(false);
		}

		/// <summary>
		/// Describes the tables as an empty data set: one data table per table master, named after
		/// the table, with a column per field (Caption = display name), the key fields as primary
		/// key, and a relation for every link field whose table is in the list, from the first key
		/// field of the linked table.
		/// </summary>
		/// <param name="createConstraints">Whether the relations also create their constraints.</param>
		public DataSet GenerateDataSet(bool createConstraints)
		{
			DataSet dataSet = new DataSet();
			foreach (TableMaster tableMaster in Values)
			{
				DataTable table = dataSet.Tables.Add(tableMaster.TableName);
				foreach (FieldMaster fieldMaster in tableMaster.GetFieldList())
				{
					Type type = fieldMaster.GetValueType();
					DataColumn column = table.Columns.Add(fieldMaster.FieldName, type == null ? typeof(object) : type);
					column.Caption = fieldMaster.DisplayName;
				}
				ArrayList key = new ArrayList();
				foreach (string keyField in tableMaster.ParseKeyFields())
				{
					if (table.Columns.Contains(keyField))
						key.Add(table.Columns[keyField]);
				}
				table.PrimaryKey = (DataColumn[]) key.ToArray(typeof(DataColumn));
			}
			foreach (TableMaster tableMaster in Values)
			{
				foreach (FieldMaster fieldMaster in tableMaster.GetFieldList())
				{
					TableMaster linkTable = fieldMaster.LinkTable;
					if (linkTable == null || !dataSet.Tables.Contains(linkTable.TableName) || linkTable.ParseKeyFields().Count == 0)
						continue;
					DataColumn parent = dataSet.Tables[linkTable.TableName].Columns[linkTable.ParseKeyFields()[0]];
					DataColumn child = dataSet.Tables[tableMaster.TableName].Columns[fieldMaster.FieldName];
					// Link and key of different types cannot be related.
					if (parent == null || parent.DataType != child.DataType)
						continue;
					dataSet.Relations.Add(new DataRelation(tableMaster.TableName + "." + fieldMaster.FieldName, parent, child, createConstraints));
				}
			}
			return dataSet;
		}
	}
}
