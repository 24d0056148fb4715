namespace Talvoria.Scintilla
{
    /// <summary>
    /// Lexers by their Scintilla numbers. A language definition names its lexer in any case.
    /// </summary>
    public enum SciLexer
    {
        Container = 0,
        Null = 1,
        Python = 2,
        Cpp = 3,
        Html = 4,
        Xml = 5,
        Perl = 6,
        Sql = 7,
        VB = 8,
        Properties = 9,
        ErrorList = 10,
        MakeFile = 11,
        Batch = 12,
        Latex = 14,
        Lua = 15,
        Diff = 16,
        Conf = 17,
        Pascal = 18,
        Ada = 20,
        Lisp = 21,
        Ruby = 22,
        Tcl = 25,
        VBScript = 28
    }
}
