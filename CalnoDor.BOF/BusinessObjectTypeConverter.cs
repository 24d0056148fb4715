/*
 * Exposes a BusinessObject's table fields as bindable properties: GetProperties builds one
 * BusinessObjectFieldPropertyDescriptor per FieldMaster from TableMaster.GetFieldList, in that
 * order, and returns null when the object has no TableMaster. GetPropertiesSupported reports true,
 * so callers ask for these properties.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace CalnoDor.BOF
{
	public class BusinessObjectTypeConverter: TypeConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			BusinessObject boSource = (BusinessObject) value;
			if (boSource.TableMaster == null)
				return null;
			ArrayList fieldList = boSource.TableMaster.GetFieldList();

			PropertyDescriptor[] array = new PropertyDescriptor[fieldList.Count];

			for(int i = 0; i < fieldList.Count; i++)
			{
				BusinessObjectFieldPropertyDescriptor fieldPd =
					new BusinessObjectFieldPropertyDescriptor(
					((FieldMaster)fieldList[i]).FieldName, null);
				fieldPd.FieldMaster = (FieldMaster) fieldList[i];
				array[i] = fieldPd;
			}

			PropertyDescriptorCollection pdCollection =
				new PropertyDescriptorCollection(array);

			return pdCollection;

		}

		
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
