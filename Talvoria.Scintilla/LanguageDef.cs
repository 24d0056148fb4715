/*
 * Builds a language definition from a properties resource embedded in an assembly. The constructor
 * parses the stream with PropertiesReader, then reads the lexer and name, up to five keyword
 * lists, the indent and block markers, optional preprocessor words, styles numbered 0 to 31, and
 * every property whose key starts with "fold". All state is filled once in the constructor and
 * afterwards only exposed through read-only virtual members. Keyword and preprocessor lists are
 * lowercased when the caseseInsensitive property equals "true".
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Collections;
using System.Drawing;
using System.Globalization;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// Represent a "configuration" file in the scintilla sense. 
    /// </summary>
    public class LanguageDef : ILanguage
    {

        private SciLexer m_Lexer;
        /// <summary>
        /// Styles read from style.0 to style.31, added in number order.
        /// </summary>
        private TextStyleCollection m_Coll = new TextStyleCollection();
        private String m_Name;
        /// <summary>
        /// One entry per non-empty keyword set, kept in key order.
        /// </summary>
        private StringCollection[] m_Keywords;

        private StyleAndWords m_StatementIndent;
        private StyleAndWords m_StatementEnd;
        private StyleAndWords m_BlockStart;
        private StyleAndWords m_BlockEnd;
        private char m_PreprocessorChar;
        private StringCollection m_PreProcCondStart;
        private StringCollection m_PreProcCondMiddle;
        private StringCollection m_PreProcCondEnd;

        /// <summary>
        /// Properties whose key starts with "fold", kept as raw strings.
        /// </summary>
        private NameValueCollection m_Properties = null;

        #region Properties names
        // ----------------------------------------------
        private const string s_PropName = "name";
        /// <summary>
        /// Key names in the resource; keywords takes a set number 1 to 5 as suffix and style. takes
        /// a style number 0 to 31.
        /// </summary>
        private const string s_PropLexer = "lexer";
        private const string s_PropKeywords = "keywords";
        private const string s_PropCaseInsense = "caseseInsensitive";
        private const string s_PropStyle = "style.";
        private const string s_PropIndent = "statement.indent";
        private const string s_PropIndentEnd= "statement.end";
        private const string s_PropBlockStart= "block.start";
        private const string s_PropBlockEnd= "block.end";
        private const string s_PropPreProcChar= "preprocessor.symbol";
        private const string s_PropPreProcStart= "preprocessor.start";
        private const string s_PropPreProcMid= "preprocessor.middle";
        private const string s_PropPreProcEnd= "preprocessor.end";
        #endregion

        #region Style properties names
        // Style fields names
        private const string s_PropValSize = "size";
        private const string s_PropValFore = "fore";
        private const string s_PropValBack = "back";
        private const string s_PropValFont = "font";
        private const string s_PropValEol = "eolFilled";
        private const string s_PropValCase = "CaseMode";
        private const string s_PropValVisibility = "visible";
        private const string s_PropValHot = "hotSpot";
        private const string s_PropValDefStyle = "DefStyle";
        #endregion


        /// <summary>
        /// ':' separates a key from its value, ';' separates font parts and ',' separates the pairs
        /// of a style.
        /// </summary>
        private static char s_PropValSep = ':';
        private static char s_FontValSep = ';';
        private static char s_ValuesSep = ',';

        private const string s_FoldingCategory = "fold";

        // ----------------------------------------------
        #region "Fixtures"
        /// <summary>
        /// Creates a new LanguageDef
        /// </summary>
        /// <param name="resAssembly">Assembly containing the resource file</param>
        /// <param name="resourceId">Full Resource pathname</param>
        public LanguageDef(Assembly resAssembly, String resourceId)
        {
            PropertiesReader reader = new PropertiesReader(resAssembly.GetManifestResourceStream(resourceId));
            // Only the exact lowercase text "true" turns case folding on; "True" or a missing key
            // leaves it off.
            bool isCaseInsensitive = reader[s_PropCaseInsense] == bool.TrueString.ToLower();

            // The lexer name is parsed ignoring case; a missing or unknown name makes Enum.Parse
            // throw, so the resource must declare it.
            m_Lexer = (SciLexer)Enum.Parse(typeof(SciLexer), reader[s_PropLexer], true);
            m_Name = reader[s_PropName];

            ArrayList keywordsGroup = new ArrayList();
            // read the keywords
            for(int nKeyWordSet = 1; nKeyWordSet < 6; nKeyWordSet++)
            {
                // Keys keywords1 to keywords5 are read in order and empty lists are dropped, so a
                // resource with only keywords1 and keywords3 gives an array of two lists at
                // indices 0 and 1, not 0 and 2.
                StringCollection keywords = reader.GetList(s_PropKeywords + nKeyWordSet, isCaseInsensitive);

                if(keywords.Count != 0)
                {
                    keywordsGroup.Add(keywords);
                }
            }
            // The resulting array has between 0 and 5 entries.
            m_Keywords = (StringCollection[])keywordsGroup.ToArray(typeof(StringCollection));

            // A missing entry becomes the Default style with no words; GetStyleAndWords describes
            // the value format.
            m_StatementIndent = GetStyleAndWords(reader[s_PropIndent]);
            m_StatementEnd = GetStyleAndWords(reader[s_PropIndentEnd]);
            m_BlockStart = GetStyleAndWords(reader[s_PropBlockStart]);
            m_BlockEnd = GetStyleAndWords(reader[s_PropBlockEnd]);

            // Preprocessor data is read only when preprocessor.symbol exists; otherwise the symbol
            // stays '\0' and the three condition lists stay null rather than empty.
            if(reader[s_PropPreProcChar] != null)
            {
                // Only the first character of the value is used as the symbol.
                m_PreprocessorChar = reader[s_PropPreProcChar][0];
                m_PreProcCondStart = reader.GetList(s_PropPreProcStart, isCaseInsensitive);
                m_PreProcCondMiddle = reader.GetList(s_PropPreProcMid, isCaseInsensitive);
                m_PreProcCondEnd = reader.GetList(s_PropPreProcEnd, isCaseInsensitive);
            }

            // Styles must be read before the fold category; both only read from the reader, which
            // is not kept after the constructor.
            ReadStyles(reader);

            // Keeps every property whose key begins with "fold", such as fold.compact, and exposes
            // them through ExtendedProperties.
            m_Properties = reader.GetPropertiesCategory(s_FoldingCategory);
        }
        #endregion "Fixtures"

        #region "Properties"
        //---------------------------------------------
        public virtual SciLexer Lexer
        {
            get { return m_Lexer; }
        }

        public virtual String Name
        {
            get
            { return m_Name; }
        }

        /// <summary>
        /// Returns the internal array itself, so a caller that changes its entries changes this
        /// definition.
        /// </summary>
        public virtual StringCollection[] GetKeyWords()
        {
            return m_Keywords;
        }

        public virtual StyleAndWords StatementIndent
        {
            get
            {
                return this.m_StatementIndent;
            }
        }

        public virtual StyleAndWords StatementEnd
        {
            get
            {
                return this.m_StatementEnd;
            }
        }

        public virtual StyleAndWords BlockStart
        {
            get
            {
                return this.m_BlockStart;
            }
        }

        public virtual StyleAndWords BlockEnd
        {
            get
            {
                return this.m_BlockEnd;
            }
        }

        public virtual char PreprocessorSymbol
        {
            get
            {
                return this.m_PreprocessorChar;
            }
        }

        public virtual StringCollection PreprocessorConditionStart
        {
            get
            {
                return this.m_PreProcCondStart;
            }
        }

        public virtual StringCollection PreprocessorConditionMiddle
        {
            get
            {
                return this.m_PreProcCondMiddle;
            }
        }

        public virtual StringCollection PreprocessorConditionEnd
        {
            get
            {
                return this.m_PreProcCondEnd;
            }
        }

        public virtual TextStyleCollection Styles
        {
            get
            {
                // Returns the live collection that ReadStyles filled.
                return this.m_Coll;
            }
        }

        //---------------------------------------------
        public NameValueCollection ExtendedProperties
        {
            get
            {
                return m_Properties;
            }
        }
        #endregion "Properties"
        //---------------------------------------------
        private StyleAndWords GetStyleAndWords(string propValue)
        {
            // A missing property maps to the Default style number and an empty word array, so
            // callers never get null here.
            if(propValue == null)
            {
                return new StyleAndWords((int)PredefinedStyle.Default, new string[0]);
            }

            // The value is split on single spaces: the first token is the style number and the
            // rest are words, so "5 if else" gives style 5 with the words if and else; two spaces
            // in a row produce an empty word.
            string[] values = propValue.Split(new char[]{' '});
            // Parsed with the invariant culture; a non-numeric first token throws FormatException.
            int styleNumber = int.Parse(values[0], CultureInfo.InvariantCulture);

            string[] words = new string[values.Length - 1];
            for(int i = 0; i < words.Length; i++)
            {
                words[i] = values[i + 1];
            }

            return new StyleAndWords(styleNumber, words);
        }

        private void ReadStyles(PropertiesReader rdr)
        {
            // Only style numbers 0 to 31 are looked up, so a key such as style.32 is ignored.
            for(int nStyle = 0; nStyle < 32; nStyle++)
            {
                string propValueStyle = rdr[s_PropStyle + nStyle];

                // if no style then loop
                if(propValueStyle == null) continue;

                TextStyle textStyle = new TextStyle();

                // Each style value is a comma-separated list of key:value pairs, for example
                // "name:Comment,eolFilled:true,visible:false".
                foreach(string val in propValueStyle.Split(s_ValuesSep))
                {
                    // Splitting into at most two parts keeps any later ':' inside the value, which
                    // the font entry needs for its own name: and size: parts.
                    string[] splitVal = val.Split(new char[]{s_PropValSep}, 2);
                    textStyle.Number = nStyle;
                    // Keys are compared case-sensitively and unknown keys are ignored; when a key
                    // repeats, the last pair wins.
                    if(splitVal[0] == s_PropName)
                        textStyle.StyleName = splitVal[1];
                    // if it's the fore color
                    if(splitVal[0] == s_PropValFore)
                        textStyle.ForeColor = StringHelper.StringToColor(splitVal[1]);

                    // if it's the Back color
                    if(splitVal[0] == s_PropValBack)
                        textStyle.BackColor = StringHelper.StringToColor(splitVal[1]);

                    // if it's the font
                    if(splitVal[0] == s_PropValFont)
                        textStyle.Font = ReadFont(splitVal[1]);

                    // if it's the Eol
                    if(splitVal[0] == s_PropValEol)
                        textStyle.EolFilled = bool.Parse(splitVal[1]);

                    // if it's the Case
                    if(splitVal[0] == s_PropValCase)
                        textStyle.CaseMode = (CaseMode)Enum.Parse(typeof(CaseMode), splitVal[1], true);

                    // if it's the visibility
                    if(splitVal[0] == s_PropValVisibility)
                        textStyle.Visible = bool.Parse(splitVal[1]);

                    // if it's the Hot Spot
                    if(splitVal[0] == s_PropValHot)
                        textStyle.HotSpot = bool.Parse(splitVal[1]);

                    //is it a predefined style 
                    if(splitVal[0] == s_PropValDefStyle)
                        textStyle.PredefinedStyle = (PredefinedStyle)Enum.Parse(typeof(PredefinedStyle), splitVal[1], true);
                }

                // A style that names no predefined style takes the slot number nStyle as its style
                // number.
                if(textStyle.PredefinedStyle == PredefinedStyle.None)
                    textStyle.Number = nStyle;

                // Every defined style is added, whether or not any of its keys matched.
                m_Coll.Add(textStyle);
            }
        }

        /// <summary>
        /// Stripped from both ends of a font value, so "(name:Arial;size:9)" and
        /// "name:Arial;size:9" parse alike.
        /// </summary>
        private static char[] s_arTrims = new char[]{' ','(',')'};

        private Font ReadFont(string font)
        {
            font = font.Trim(s_arTrims);
            String[] f = font.Split(s_FontValSep);
            String typeface = String.Empty;
            // Size defaults to 10 and the typeface to an empty string when the value leaves them
            // out.
            float size = 10;

            for(int i=0;i < f.Length;i++)
            {
                string[] c = f[i].Split(s_PropValSep);
                // The font's name key is matched as the literal "name", the same text as
                // s_PropName.
                if(c[0] == "name")
                    typeface = c[1];

                // Parsed with the invariant culture, so "9.5" is read as nine and a half in any
                // locale.
                if(c[0] == s_PropValSize)
                    size = float.Parse(c[1], NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            return new Font(typeface,size);
        }
    }
}
