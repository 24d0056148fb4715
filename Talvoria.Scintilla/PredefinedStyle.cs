namespace Talvoria.Scintilla
{
    /// <summary>
    /// Styles Scintilla keeps above the lexer's own (STYLE_*); None marks a lexer style.
    /// </summary>
    public enum PredefinedStyle
    {
        None = 0,
        Default = 32,
        LineNumber = 33,
        BraceLight = 34,
        BraceBad = 35,
        ControlChar = 36,
        IndentGuide = 37
    }
}
