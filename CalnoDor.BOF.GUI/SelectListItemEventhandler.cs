/*
 * Defines a handler that takes the sender and a field and returns an ISelectListItemDialog.
 */
namespace CalnoDor.BOF.GUI
{
    public delegate ISelectListItemDialog SelectListItemEventHandler(object sender, BusinessObjectField Field);
}
