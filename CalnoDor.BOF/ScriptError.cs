using System;

namespace CalnoDor.BOF
{
	/// <summary>
	/// One message of the script compiler.
	/// </summary>
	[Serializable]
	public class ScriptError
	{
		private string _FileName;
		private string _ErrorText;
		private int _Line;
		private bool _IsWarning;

		public ScriptError(string fileName, int line, string errorText, bool isWarning)
		{
			_FileName = fileName;
			_Line = line;
			_ErrorText = errorText;
			_IsWarning = isWarning;
		}

		/// <summary>
		/// Name of the module the message belongs to.
		/// </summary>
		public string FileName
		{
			get{return _FileName;}
		}

		public string ErrorText
		{
			get{return _ErrorText;}
		}

		/// <summary>
		/// Line within the module, counted from 1.
		/// </summary>
		public int Line
		{
			get{return _Line;}
		}

		public bool IsWarning
		{
			get{return _IsWarning;}
		}

		public override string ToString()
		{
			return _FileName + "(" + _Line.ToString() + "): " + _ErrorText;
		}
	}
}
