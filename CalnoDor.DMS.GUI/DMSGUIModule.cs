/*
 * Loads a plugin assembly from a file path and creates the first concrete type in it that
 * implements IDMSGUIPlugin. DMSGUIModuleList holds these modules and finds them by ModuleName.
 * AssemblyFileName must be set before any plugin call, because CreatePlugin loads the assembly
 * from that path on first use.
 */
using System;
using System.Reflection;
using CalnoDor.BOF.GUI;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// ”правл¤ющий класс дл¤ модул¤ подключени¤ GUI к системе
	/// </summary>
	public class DMSGUIModule
	{
		private DMSGUIService _DMSGUIService;
		string _ModuleName;
		private string _AssemblyFileName;
		private Assembly _AppAssembly;
		private IDMSGUIPlugin _DMSGUIPlugin = null; 
		private bool _AssemblyLoaded=false; 

		public DMSGUIModule(DMSGUIService service)
		{
			_DMSGUIService = service;
		}

        public DMSGUIService Service
        {
            get
            {
                return _DMSGUIService;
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
                _ModuleName = value;
            }
        }

		/// <summary>
		/// Runs at most once per module, because the flag stops later CreatePlugin calls from
		/// reloading. The assembly identity is read from the file and then loaded by name.
		/// </summary>
		private void LoadAssembly()
		{
			if (!_AssemblyLoaded)
			{
				AssemblyName AssemblyInfo = AssemblyName.GetAssemblyName(_AssemblyFileName);
				_AppAssembly = Assembly.Load(AssemblyInfo);
				_AssemblyLoaded = true;
			}
		}

        /// <summary>
        /// Lazy accessor. The lock on this instance keeps two threads from each creating a plugin,
        /// and after the first creation the cached plugin is returned.
        /// </summary>
        public IDMSGUIPlugin GetPlugin()
        {
            lock(this)
            {
                if (_DMSGUIPlugin==null)
                {
                    _DMSGUIPlugin = CreatePlugin();
                }
            }
            return _DMSGUIPlugin;
        }

		/// <summary>
		/// Matches the interface by its simple name and takes the first qualifying type in GetTypes
		/// order, which needs a public parameterless constructor. Every call overwrites the cached
		/// plugin, and the result is null when no type matches.
		/// </summary>
		public IDMSGUIPlugin CreatePlugin()
		{
			LoadAssembly();
    		foreach (Type pluginType in _AppAssembly.GetTypes())
    		{
				if ((pluginType.GetInterface("IDMSGUIPlugin") != null)&(!pluginType.IsInterface)&(!pluginType.IsAbstract))
				{
					_DMSGUIPlugin = (IDMSGUIPlugin)Activator.CreateInstance(pluginType);
					return _DMSGUIPlugin;
				}
    		}
			return null;
		}

		public IDMSGUIPlugin DMSGUIPlugin
		{
			get
			{
				return GetPlugin();
			}
			set
			{
				_DMSGUIPlugin = value;
			}
		}

		public string AssemblyFileName
		{
			get
			{
				return _AssemblyFileName;
			}
			set
			{
				_AssemblyFileName = value;
			}
		}
    }

    public class DMSGUIModuleList:System.Collections.ArrayList
    {
        public DMSGUIModule this[int i]
        {
            get
            {
                return (DMSGUIModule)base[i];
            }
            set
            {
                base[i] = value;
            }
        }

        /// <summary>
        /// Lookup goes by ModuleName and the first match wins. Reading a missing key gives null,
        /// and writing to a missing key is ignored rather than added.
        /// </summary>
        public DMSGUIModule this[string key]
        {
            get
            {
                int index = this.FindByKey(key);
                if (index != -1)
                {
                    return this[index];
                }
                return null;
            }
            set
            {
                int index = this.FindByKey(key);
                if (index != -1)
                {
                    this[index] = value;
                }
            }
        }

        public int FindByKey(string key)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].ModuleName == key)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
