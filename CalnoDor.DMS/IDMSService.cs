/*
 * Service contract exposing a module list, a settable base directory and a BOF service, plus Load
 * and Initialize.
 */
using CalnoDor.DMS;
namespace CalnoDor.DMS
{
    public interface IDMSService
    {
        void Load();
        void Initialize();
        DMSModuleList Modules { get; }
        CalnoDor.BOF.IBOFService BOFService { get; }
        string ServiceBaseDirectory { get; set; }
    }
}
