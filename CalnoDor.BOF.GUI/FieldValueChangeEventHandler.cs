/*
 * Defines a handler signature that receives the sender and a business object field.
 */
namespace CalnoDor.BOF.GUI
{
    public delegate void FieldValueChangeEventHandler(object sender, BusinessObjectField Field);

}
