/*
 * Contract for a module exposing its assembly file, name, owning service and plugin instances.
 */
using CalnoDor.DMS;
namespace CalnoDor.DMS
{
    public interface IDMSModule
    {
        string AssemblyFileName { get; }
        IDMSPlugin GetPlugin();
        IDMSPlugin CreatePlugin();
        string ModuleName { get; }
        IDMSService Service { get; }
    }
}
