/*
 * Contract for a dialog with an IBOFService, run on a field and a caption, returning a bool.
 */
namespace CalnoDor.BOF.GUI
{
    public interface ISelectListItemDialog
    {
        IBOFService Service { get; set; }



        bool Execute(BusinessObjectField Field, string DialogCaption);
    }
}
