using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.VisualBasic;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Runs the VB.NET modules of one table (table script and field scripts), of one subroutine, or
	/// of a temporary site. All modules of a site are compiled into one in-memory assembly; a VB
	/// Module becomes a type of the module's name whose methods are called by Run.
	/// </summary>
	[Serializable]
	public class ScriptSite : AbstractScriptSite
	{
		[NonSerialized]
		private Assembly _Assembly;
		private int _RunningCount = 0;

		public ScriptSite(string siteName)
		{
			_ScriptSiteName = siteName;
			_SiteOwnerName = siteName;
		}

		#region engine
		public override void ResetEngine()
		{
			_Assembly = null;
			_Prepared = false;
		}

		public override void CloseEngine()
		{
			ResetEngine();
		}

		/// <summary>
		/// Loads the stored image (ScriptPE/ScriptPD) when it holds every module of the site and
		/// ForceScriptCompile is off; otherwise compiles the modules. Compiler errors are kept in
		/// CompilerErrors and reported when the site is run.
		/// </summary>
		public override void PrepareScript()
		{
			_Assembly = null;
			bool forceCompile = Service != null && Service.Configuration.ForceScriptCompile;
			if (!forceCompile && _ScriptPE != null && _ScriptPE.Length > 0)
			{
				_Assembly = LoadAssembly(Convert.FromBase64String(_ScriptPE),
					(_ScriptPD == null || _ScriptPD.Length == 0) ? null : Convert.FromBase64String(_ScriptPD));
				foreach (string moduleName in _Script.Keys)
				{
					if (_Assembly.GetType(moduleName, false, true) == null)
					{
						_Assembly = null;
						break;
					}
				}
			}
			if (_Assembly == null && _Script.Count > 0)
			{
				byte[] pe, pd;
				if (Compile(out pe, out pd))
					_Assembly = LoadAssembly(pe, pd);
			}
			_Prepared = true;
		}

		public override void UpdateScript(bool resetEngine)
		{
			if (resetEngine)
				ResetEngine();
			if (!_Prepared)
				PrepareScript();
		}

		public override void AddScript(string moduleName, string code)
		{
			_Script[moduleName] = code;
		}

		public override void ClearScript()
		{
			_Script.Clear();
		}

		/// <summary>
		/// Compiles every module of the site into one library. On success pe holds the image and pd
		/// its symbols; otherwise both are null and CompilerErrors lists the errors.
		/// </summary>
		public override bool Compile(out byte[] pe, out byte[] pd)
		{
			pe = null;
			pd = null;
			_CompilerErrors.Clear();

			List<SyntaxTree> trees = new List<SyntaxTree>();
			foreach (DictionaryEntry module in _Script)
			{
				trees.Add(VisualBasicSyntaxTree.ParseText((string)module.Value, null, (string)module.Key, System.Text.Encoding.UTF8));
			}
			VisualBasicCompilation compilation = VisualBasicCompilation.Create(
				"Script_" + ConvertToModuleName(_ScriptSiteName) + "_" + Guid.NewGuid().ToString("N"),
				trees,
				GetReferences(),
				new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

			using (MemoryStream peStream = new MemoryStream())
			using (MemoryStream pdStream = new MemoryStream())
			{
				EmitResult result = compilation.Emit(peStream, pdStream,
					options: new EmitOptions(debugInformationFormat: DebugInformationFormat.PortablePdb));
				foreach (Diagnostic diagnostic in result.Diagnostics)
				{
					if (diagnostic.Severity != DiagnosticSeverity.Error && diagnostic.Severity != DiagnosticSeverity.Warning)
						continue;
					FileLinePositionSpan position = diagnostic.Location.GetLineSpan();
					_CompilerErrors.Add(new ScriptError(
						position.Path == null ? string.Empty : position.Path,
						position.StartLinePosition.Line + 1,
						diagnostic.GetMessage(),
						diagnostic.Severity == DiagnosticSeverity.Warning));
				}
				if (!result.Success)
					return false;
				pe = peStream.ToArray();
				pd = pdStream.ToArray();
				return true;
			}
		}

		/// <summary>
		/// The framework assemblies scripts commonly use and every loaded assembly of the program.
		/// </summary>
		private static List<MetadataReference> GetReferences()
		{
			List<MetadataReference> references = new List<MetadataReference>();
			Hashtable added = new Hashtable();
			Assembly[] assemblies = new Assembly[] {
				typeof(object).Assembly,
				typeof(System.ComponentModel.Component).Assembly,
				typeof(System.Linq.Enumerable).Assembly,
				typeof(System.Data.DataSet).Assembly,
				typeof(System.Xml.XmlDocument).Assembly,
				typeof(System.Drawing.Color).Assembly,
				typeof(System.Windows.Forms.Form).Assembly,
				typeof(Microsoft.VisualBasic.Strings).Assembly,
				typeof(ScriptSite).Assembly};
			foreach (Assembly assembly in assemblies)
				AddReference(references, added, assembly);
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.GetName().Name.StartsWith("CalnoDor."))
					AddReference(references, added, assembly);
			}
			return references;
		}

		private static void AddReference(List<MetadataReference> references, Hashtable added, Assembly assembly)
		{
			if (assembly.IsDynamic || assembly.Location.Length == 0 || added.Contains(assembly.Location))
				return;
			added.Add(assembly.Location, null);
			references.Add(MetadataReference.CreateFromFile(assembly.Location));
		}

		/// <summary>
		/// Symbols that cannot be read (e.g. from another platform) are left out.
		/// </summary>
		private static Assembly LoadAssembly(byte[] pe, byte[] pd)
		{
			if (pd != null)
			{
				try
				{
					return Assembly.Load(pe, pd);
				}
				catch (Exception)
				{
				}
			}
			return Assembly.Load(pe);
		}
		#endregion

		/// <summary>
		/// Calls a method of a module; VB names are matched without regard to case. A module or
		/// method that does not exist gives null. An exception of the script comes out as a
		/// UserException when the script threw one, else as a ScriptExecutionException.
		/// </summary>
		public override object Run(string moduleName, string methodName, params object[] Params)
		{
			if (!_Prepared)
				PrepareScript();
			if (_Assembly == null)
			{
				foreach (ScriptError error in _CompilerErrors)
				{
					if (!error.IsWarning)
						throw new ScriptExecutionException(error.ToString());
				}
				return null;
			}
			Type module = _Assembly.GetType(moduleName, false, true);
			if (module == null)
				return null;
			object[] arguments = (Params == null) ? new object[0] : Params;
			MethodInfo method = null;
			foreach (MethodInfo candidate in module.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
			{
				if (string.Compare(candidate.Name, methodName, true) != 0)
					continue;
				if (method == null || candidate.GetParameters().Length == arguments.Length)
					method = candidate;
			}
			if (method == null)
				return null;

			_RunningCount++;
			try
			{
				return method.Invoke(null, arguments);
			}
			catch (TargetInvocationException ex)
			{
				if (ex.InnerException is UserException)
					throw ex.InnerException;
				throw new ScriptExecutionException(moduleName + "." + methodName + ": " + ex.InnerException.Message, ex.InnerException);
			}
			finally
			{
				_RunningCount--;
			}
		}

		public override bool IsRunning
		{
			get{return _RunningCount > 0;}
		}
	}
}
