/*
 * Describes VB syntax to a Scintilla-based editor through ILanguage: the VB lexer, a few colored
 * text styles and one keyword list. The constructor builds the styles and keywords once, and
 * Styles and GetKeyWords return those same instances. The block, statement and preprocessor
 * members return fresh placeholder values on every call, each holding only a single space.
 */
using System.Collections.Specialized;
using System.Drawing;

using Talvoria.Scintilla;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// Represents VBScript language definition
	/// </summary>
	public class VBLanguage : ILanguage
	{
		/// <summary>
		/// Style ids
		/// </summary>
		public const int STYLE_DEFAULT = 32;
		/// <summary>
		/// 32 and 33 are the editor-wide default and line-number style numbers.
		/// </summary>
		public const int STYLE_LINENUMBER = 33;
		/// <summary>
		/// The SCE_B_ values are the token style numbers the Basic lexer emits; a TextStyle colors
		/// a kind of token only when its Number equals one of them.
		/// </summary>
		public const int SCE_B_DEFAULT = 0;
		public const int SCE_B_COMMENT = 1;
		public const int SCE_B_NUMBER = 2;
		public const int SCE_B_KEYWORD = 3;
		public const int SCE_B_STRING = 4;
		public const int SCE_B_PREPROCESSOR = 5;
		public const int SCE_B_OPERATOR = 6;
		public const int SCE_B_IDENTIFIER = 7;
		public const int SCE_B_DATE = 8;
		public const int SCE_B_STRINGEOL = 9;
		public const int SCE_B_KEYWORD2 = 10;
		public const int SCE_B_KEYWORD3 = 11;
		public const int SCE_B_KEYWORD4 = 12;
		public const int SCE_B_CONSTANT = 13;
		public const int SCE_B_ASM = 14;
		

		/// <summary>
		/// One StringCollection per keyword set, but the constructor fills only set 0.
		/// </summary>
		private StringCollection[]      _KeyWords;
		/// <summary>
		/// Built once in the constructor and returned as-is by Styles, so changes made through that
		/// property last for this instance.
		/// </summary>
		private TextStyleCollection     _TextStyleCollection;

		/// <summary>
		/// Initializes the VBScript language definition
		/// </summary>
		public VBLanguage()
		{
			// Initialize Text Styles
			this._TextStyleCollection = new TextStyleCollection();
			
            // Six styles are defined: the two defaults in black on white, plus keywords, strings,
            // comments and numbers. Each style gets its own Courier New 10 Font object. Operator,
            // identifier and the other SCE_B_ ids get no TextStyle here.
            _TextStyleCollection.Add(new TextStyle { Number = STYLE_DEFAULT, Font = new Font("Courier New", 10), ForeColor = Color.Black, BackColor = Color.White });
            _TextStyleCollection.Add(new TextStyle { Number = SCE_B_DEFAULT, Font = new Font("Courier New", 10), ForeColor = Color.Black, BackColor = Color.White });
            // Keywords from set 0 are drawn in blue.
            _TextStyleCollection.Add(new TextStyle { Number = SCE_B_KEYWORD, Font = new Font("Courier New", 10), ForeColor = Color.Blue, BackColor = Color.White });
            // Strings and numbers share the color (0,170,170); comments use gray (170,170,170).
            _TextStyleCollection.Add(new TextStyle { Number = SCE_B_STRING, Font = new Font("Courier New", 10), ForeColor = Color.FromArgb(0, 170, 170), BackColor = Color.White });
            _TextStyleCollection.Add(new TextStyle { Number = SCE_B_COMMENT, Font = new Font("Courier New", 10), ForeColor = Color.FromArgb(170, 170, 170), BackColor = Color.White });
            _TextStyleCollection.Add(new TextStyle { Number = SCE_B_NUMBER, Font = new Font("Courier New", 10), ForeColor = Color.FromArgb(0, 170, 170), BackColor = Color.White });

			// Initialize Keyword
			this._KeyWords    = new StringCollection[1];

            // Every word here is lowercase and all of them sit in the single list the editor gets
            // from GetKeyWords as keyword set 0. Each word therefore takes the SCE_B_KEYWORD style
            // and shows in blue.
            this._KeyWords[0] = new StringCollection();
            this._KeyWords[0].Add("and");
            this._KeyWords[0].Add("alias");
            this._KeyWords[0].Add("as");
            this._KeyWords[0].Add("byref");
            this._KeyWords[0].Add("byval");
            this._KeyWords[0].Add("case");
            this._KeyWords[0].Add("call");
            this._KeyWords[0].Add("const");
            this._KeyWords[0].Add("continue");
            this._KeyWords[0].Add("dim");
            this._KeyWords[0].Add("declare");
            this._KeyWords[0].Add("do");
            this._KeyWords[0].Add("each");
            this._KeyWords[0].Add("else");
            this._KeyWords[0].Add("elseif");
            this._KeyWords[0].Add("end");
            this._KeyWords[0].Add("error");
            this._KeyWords[0].Add("exit");
            this._KeyWords[0].Add("false");
            this._KeyWords[0].Add("for");
            this._KeyWords[0].Add("function");
            this._KeyWords[0].Add("global");
            this._KeyWords[0].Add("goto");
            this._KeyWords[0].Add("if");
            this._KeyWords[0].Add("in");
            this._KeyWords[0].Add("loop");
            this._KeyWords[0].Add("me");
            this._KeyWords[0].Add("module");
            this._KeyWords[0].Add("new");
            this._KeyWords[0].Add("next");
            this._KeyWords[0].Add("not");
            this._KeyWords[0].Add("nothing");
            this._KeyWords[0].Add("on");
            this._KeyWords[0].Add("optional");
            this._KeyWords[0].Add("option");
            this._KeyWords[0].Add("or");
            this._KeyWords[0].Add("public");
            this._KeyWords[0].Add("public");
            this._KeyWords[0].Add("redim");
            this._KeyWords[0].Add("rem");
            this._KeyWords[0].Add("resume");
            this._KeyWords[0].Add("select");
            this._KeyWords[0].Add("set");
            this._KeyWords[0].Add("sub");
            this._KeyWords[0].Add("then");
            this._KeyWords[0].Add("to");
            this._KeyWords[0].Add("true");
            this._KeyWords[0].Add("type");
            this._KeyWords[0].Add("while");
            this._KeyWords[0].Add("with");
            // Type names follow the statement keywords in the same list, so they share the keyword
            // style rather than a second keyword set.
            this._KeyWords[0].Add("boolean");
            this._KeyWords[0].Add("byte");
            this._KeyWords[0].Add("currency");
            this._KeyWords[0].Add("date");
            this._KeyWords[0].Add("double");
            this._KeyWords[0].Add("integer");
            this._KeyWords[0].Add("long");
            this._KeyWords[0].Add("object");
            this._KeyWords[0].Add("single");
            this._KeyWords[0].Add("string");
            this._KeyWords[0].Add("type");
            this._KeyWords[0].Add("variant");
            this._KeyWords[0].Add("is");
            // Conversion functions and VB.NET declaration and exception-handling words sit
            // alongside the VBScript words, in line with the VB.NET name the class reports.
            this._KeyWords[0].Add("ctype");
            this._KeyWords[0].Add("cstr");
            this._KeyWords[0].Add("cdbl");
            this._KeyWords[0].Add("cint");
            this._KeyWords[0].Add("cdate");
            this._KeyWords[0].Add("friend");
            this._KeyWords[0].Add("class");
            this._KeyWords[0].Add("delegate");
            this._KeyWords[0].Add("event");
            this._KeyWords[0].Add("namespace");
            this._KeyWords[0].Add("return");
            this._KeyWords[0].Add("shared");
            this._KeyWords[0].Add("mustinherit");
            this._KeyWords[0].Add("assembly");
            this._KeyWords[0].Add("mustoverride");
            this._KeyWords[0].Add("enum");
            this._KeyWords[0].Add("implements");
            this._KeyWords[0].Add("lib");
            this._KeyWords[0].Add("imports");
            this._KeyWords[0].Add("try");
            this._KeyWords[0].Add("removehandler");
            this._KeyWords[0].Add("addhandler");
            this._KeyWords[0].Add("handles");
            this._KeyWords[0].Add("finally");
            this._KeyWords[0].Add("catch");
            this._KeyWords[0].Add("typeof");
            this._KeyWords[0].Add("throw");
            this._KeyWords[0].Add("overloads");
            this._KeyWords[0].Add("overridable");
            this._KeyWords[0].Add("overrides");
            this._KeyWords[0].Add("gettype");
            this._KeyWords[0].Add("paramarray");
            this._KeyWords[0].Add("private");

		}

		/// <summary>
		/// Specifies that this language support soft indentation
		/// </summary>
		public StyleAndWords StatementIndent
		{
			// Each StyleAndWords member returns a new instance with style 0 and a single space as
			// its only word.
			get { return new StyleAndWords(0, new string[] {" "}); }
		}

		/// <summary>
		/// Retrieves the lists of keywords
		/// </summary>
		public StringCollection[] GetKeyWords()
		{
			// Returns the internal array itself, so callers share the constructor's lists.
			return this._KeyWords;
		}

		/// <summary>
		/// Retrieves conditional preprocessor block end keywords
		/// </summary>
		public StringCollection PreprocessorConditionEnd
		{
			get
			{
				// A new one-word list on every call, so adding to it has no effect on later calls.
				StringCollection words = new StringCollection();
				words.Add(" ");
				return words;
			}
		}

		/// <summary>
		/// Retrieves conditional preprocessor block middle keywords 
		/// (keywords that are begined not new preprocessor block for example endif) 
		/// </summary>
		public StringCollection PreprocessorConditionMiddle
		{
			get
			{
				StringCollection words = new StringCollection();
				words.Add(" ");
				return words;
			}
		}

		/// <summary>
		/// Retrieves the preprocessor block symbol
		/// </summary>
		public char PreprocessorSymbol
		{
			// Returns the null character rather than a printable preprocessor symbol.
			get { return '\0'; }
		}

		/// <summary>
		/// Retrieves statement end token characters
		/// </summary>
		public StyleAndWords StatementEnd
		{
			get { return new StyleAndWords(0, new string[] {" "}); }
		}

		/// <summary>
		/// Retrieves block end (Collapsable section end) token characters
		/// </summary>
		public StyleAndWords BlockEnd
		{
			get { return new StyleAndWords(0, new string[] {" "}); }
		}

		/// <summary>
		/// Retrieves extended properties collection
		/// </summary>
		public NameValueCollection ExtendedProperties
		{
			// A new empty collection on every call, so anything added to it is discarded.
			get { return new NameValueCollection(); }
		}

		/// <summary>
		/// Retrieves text styles that corresponds to this language
		/// </summary>
		public TextStyleCollection Styles        
		{
			// The same collection on every call; the constructor fills it.
			get { return this._TextStyleCollection; }
		}

		/// <summary>
		/// Retrieves block (Collapsable section) start token
		/// </summary>
		public StyleAndWords BlockStart
		{
			get { return new StyleAndWords(0, new string[] {" "}); }
		}

		/// <summary>
		/// Retrieves language name/title
		/// </summary>
		public string Name
		{
			get { return "VB.NET"; }
		}

		/// <summary>
		/// Retrieves conditional preprocessor block start keywords collection
		/// (keywords that are begined new preprocessor block for example define)
		/// </summary>
		public StringCollection PreprocessorConditionStart
		{
			get
			{
				StringCollection words = new StringCollection();
				words.Add(" ");
				return words;
			}
		}

		/// <summary>
		/// Retrieves current (default) lexer that conrol syntax highlighting
		/// </summary>
		public SciLexer Lexer
		{
			// Same lexer value that VBScriptEditor also assigns directly.
			get { return SciLexer.VB; }
		}
	}
}
