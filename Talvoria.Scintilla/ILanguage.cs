using System.Collections.Specialized;
using System.ComponentModel;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// A language for the editor: its lexer, keyword sets and the styles the lexer's token ids are
    /// drawn with.
    /// </summary>
    [TypeConverter(typeof(ILanguageTypeConverter))]
    public interface ILanguage
    {
        SciLexer Lexer {get;}
        string Name {get;}
        /// <summary>
        /// One list per keyword set of the lexer, in the order of the sets.
        /// </summary>
        StringCollection[] GetKeyWords();
        StyleAndWords StatementIndent {get;}
        StyleAndWords StatementEnd {get;}
        StyleAndWords BlockStart {get;}
        StyleAndWords BlockEnd {get;}
        char PreprocessorSymbol {get;}
        StringCollection PreprocessorConditionStart {get;}
        StringCollection PreprocessorConditionMiddle {get;}
        StringCollection PreprocessorConditionEnd {get;}
        TextStyleCollection Styles {get;}
        NameValueCollection ExtendedProperties {get;}
    }
}
