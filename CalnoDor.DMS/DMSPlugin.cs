/*
 * Base class that the module loader requires of plugin types; the creating module passes itself to
 * Initialize right after construction, and Module returns it.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace CalnoDor.DMS
{
	[Serializable]
	public abstract class DMSPlugin: MarshalByRefObject,IDMSPlugin
	{
		public DMSPlugin()
		{
		}
		private IDMSModule _DMSModule;
		
		public IDMSModule Module
		{							  
			get
			{
				return _DMSModule;
			}
		}
		public virtual void Initialize(IDMSModule module)
		{
			_DMSModule=module;
		}
	}
}
