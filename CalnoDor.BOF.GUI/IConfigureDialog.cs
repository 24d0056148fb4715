/*
 * Contract for a dialog that holds an IBOFService and runs on a business object with extra
 * parameters, in a plain or a saving variant.
 */
namespace CalnoDor.BOF.GUI
{
    public interface IConfigureDialog
    {
        IBOFService Service { get; set; }

        bool Execute(BusinessObject businessObject, params object[] parameters);

        bool ExecuteWithSave(BusinessObject businessObject, params object[] parameters);
    }
}
