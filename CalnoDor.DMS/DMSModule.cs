/*
 * Binds one plugin assembly file to its owning service. The assembly is loaded once, on first use,
 * and its types are scanned for a concrete DMSPlugin subclass that implements IDMSPlugin. That
 * instance is created, initialized with this module and kept, and GetPlugin returns the kept
 * instance, creating it under a lock if there is none yet.
 */
using System;
using System.Reflection;

namespace CalnoDor.DMS
{
	[Serializable]
	public class DMSModule : MarshalByRefObject,IDMSModule
	{
		private DMSService            _DMSService;
		private string                _ModuleName;
		private string                _AssemblyFileName;
		private bool                  _AssemblyLoaded=false;
		private DMSPlugin			  _DMSPlugin;
		private Assembly              _AppAssembly;

		public DMSModule(DMSService service)
		{
			_DMSService=service;
		}
		
		public IDMSService Service
		{
			get
			{
				return _DMSService;
			}
		}

		public string ModuleName
		{
			get
			{
				return _ModuleName;
			}
			set
			{
				_ModuleName=value;
			}
		}
	
		private void LoadAssembly()
		{
			if (!_AssemblyLoaded)
			{
				// The assembly is loaded by the identity read from the file's metadata rather than
				// by its path, and the flag keeps later calls from loading it again.
				AssemblyName assemblyName=AssemblyName.GetAssemblyName(_AssemblyFileName);
				_AppAssembly=Assembly.Load(assemblyName);
				_AssemblyLoaded=true;
			}
		}

		public IDMSPlugin GetPlugin()
		{
			lock(this)
			{
				if (_DMSPlugin==null)
				{
					_DMSPlugin=(DMSPlugin)CreatePlugin();
				}
			}
			return _DMSPlugin;
		}

		public IDMSPlugin CreatePlugin()
		{
			LoadAssembly();
			// The first matching type in GetTypes order wins, and the method returns null when no
			// type matches.
			foreach(System.Type type in _AppAssembly.GetTypes())
			{
				if ((type.GetInterface("IDMSPlugin")!=null)&&(!type.IsInterface)&&(!type.IsAbstract)&&(type.IsSubclassOf(typeof(DMSPlugin))))
				{
					_DMSPlugin=(DMSPlugin)System.Activator.CreateInstance(type);
					_DMSPlugin.Initialize(this);
					return _DMSPlugin;
				}
			}
			return null;
		}

		public string AssemblyFileName
		{
			get
			{
				return _AssemblyFileName;
			}
			set
			{
				_AssemblyFileName=value;
			}
		}
	}
}
