using System.Collections;
using CalnoDor.BOF;
namespace CalnoDor.DMS
{
    /// <summary>
    /// Cube queries and cube caches, served by the DMSOLAP module.
    /// </summary>
    public interface IDMSOlapService
    {
        BusinessObjectList GetData(string cubeName, string[] fields, BusinessObject cubeQueryTag);
        ArrayList GetCubeCacheKeys(string cubeName);
        void RebuildCache(string cubeName, object cacheValue);
        void DropCache(string cubeName, object cacheValue);
    }
}
