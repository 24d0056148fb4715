/*
 * Wraps the base keyed collection with a string indexer that casts each stored entry to
 * IDMSModule.
 */
using System;
namespace CalnoDor.DMS
{
    [Serializable]
    public class DMSModuleList : CalnoDor.BOF.HashtableCollection
    {
        public IDMSModule this[string key]
        {
            get { return (IDMSModule) base[key]; }
            set { base[key] = value; }
        }
    }
}
