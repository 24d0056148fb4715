using System;
using System.Xml;

namespace CalnoDor.BOF
{
	/// <summary>
	/// National language texts by key. The files have the form
	/// &lt;NLS&gt;&lt;Text Key="err_DMSLoadConfig"&gt;The configuration file {0} could not be loaded.&lt;/Text&gt;&lt;/NLS&gt;;
	/// a later file overrides keys of an earlier one.
	/// </summary>
	[Serializable]
	public class NLSManager : HashtableCollection
	{
		public void AddNLSFile(string fileName)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fileName);
			foreach (XmlElement text in document.SelectNodes("/NLS/Text"))
			{
				innerHash[text.GetAttribute("Key")] = text.InnerText;
			}
		}

		/// <summary>
		/// A key without text returns the key itself, so a missing text shows up without failing.
		/// </summary>
		public new string this[string key]
		{
			get
			{
				string text = (string)innerHash[key];
				return (text == null) ? key : text;
			}
		}

		/// <summary>
		/// The copy takes further files without changing this manager.
		/// </summary>
		public override HashtableCollection Clone()
		{
			NLSManager manager = new NLSManager();
			manager.innerHash = (System.Collections.Hashtable)innerHash.Clone();
			return manager;
		}
	}
}
