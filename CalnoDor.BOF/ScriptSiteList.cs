/*
 * Typed wrapper over HashtableCollection that stores ScriptSite objects by string key and casts
 * them back on read.
 */
using System;

namespace	CalnoDor.BOF
{
	[Serializable] 
		public class ScriptSiteList:HashtableCollection
	{

		public void Add(string key, ScriptSite value )
		{
			base.Add(key, value);
		}


		public ScriptSite this[string key]
		{
			get
			{
				return (ScriptSite) base[key];
			}
			set
			{
				base[key] = value;
			}
		}
	}
}
