/*
 * A plugin receives its module through Initialize and exposes it through Module.
 */
using CalnoDor.DMS;
namespace CalnoDor.DMS
{
    public interface IDMSPlugin
    {
        IDMSModule Module { get; }
        void Initialize(IDMSModule module);
    }
}
