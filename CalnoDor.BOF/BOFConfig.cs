using System;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Settings of a BOFService, filled from DMS.config and from the chosen data source.
	/// </summary>
	[Serializable]
	public class BOFConfig
	{
		private string _ConnectionString = string.Empty;
		private string _DALProviderFileName = string.Empty;
		private string _NLSFileName = string.Empty;
		private string _NLSLanguage = string.Empty;
		private string _ApplicationName = string.Empty;
		private int _CommandTimeout = 30;
		private int _MaxLinkedObjectsLoadCount = 1000;
		private bool _ForceScriptCompile = false;
		private bool _PermanentConnection = false;

		public string ConnectionString
		{
			get{return _ConnectionString;}
			set{_ConnectionString = value;}
		}

		/// <summary>
		/// Assembly file that holds the IDALProvider implementation.
		/// </summary>
		public string DALProviderFileName
		{
			get{return _DALProviderFileName;}
			set{_DALProviderFileName = value;}
		}

		public string NLSFileName
		{
			get{return _NLSFileName;}
			set{_NLSFileName = value;}
		}

		public string NLSLanguage
		{
			get{return _NLSLanguage;}
			set{_NLSLanguage = value;}
		}

		/// <summary>
		/// Name of the application (the data source description); user settings are kept under it.
		/// </summary>
		public string ApplicationName
		{
			get{return _ApplicationName;}
			set{_ApplicationName = value;}
		}

		/// <summary>
		/// Seconds a command may run.
		/// </summary>
		public int CommandTimeout
		{
			get{return _CommandTimeout;}
			set{_CommandTimeout = value;}
		}

		/// <summary>
		/// Most distinct keys of one link field whose linked objects are loaded with a list.
		/// </summary>
		public int MaxLinkedObjectsLoadCount
		{
			get{return _MaxLinkedObjectsLoadCount;}
			set{_MaxLinkedObjectsLoadCount = value;}
		}

		/// <summary>
		/// When set, scripts are always compiled from their source, and stored compiled images are
		/// not used.
		/// </summary>
		public bool ForceScriptCompile
		{
			get{return _ForceScriptCompile;}
			set{_ForceScriptCompile = value;}
		}

		public bool PermanentConnection
		{
			get{return _PermanentConnection;}
			set{_PermanentConnection = value;}
		}
	}
}
