/*
 * Converts fold-style parameters to and from their name for the designer. A non-empty string is
 * resolved through ScintillaEditor.GetPreDefinedFoldStyle, and null is shown as "(none)". For code
 * serialization the value is described as a call to that same static method with its name, so
 * generated code rebuilds it by looking the name up.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Talvoria.Scintilla
{
    public class IFoldingParametersConverter : TypeConverter 
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
        {
            return (sourceType == typeof(string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) 
        {
            // An empty string yields null; "(none)" gets no special case here and is passed to the
            // lookup like any other name.
            if(value.ToString().Length != 0)
            {
                return ScintillaEditor.GetPreDefinedFoldStyle((String)value);
            }

            return null;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
        {
            return (destinationType == typeof(string)) || (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) 
        {
            if(destinationType == typeof(string))
            {
                if(value != null)
                {
                    return ((IFoldingParameters)value).Name;
                }

                return "(none)";
            }
            if(destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                MethodInfo method = typeof(ScintillaEditor).GetMethod("GetPreDefinedFoldStyle",	BindingFlags.Static | BindingFlags.Public);
                // Only the name is recorded, so the value is rebuilt by looking the name up again
                // when the generated code runs.
                return new System.ComponentModel.Design.Serialization.InstanceDescriptor(method, new object[] {((IFoldingParameters)value).Name});
            }

            // Any other destination type returns null instead of deferring to the base converter.
            return null;
        }
    }
}
