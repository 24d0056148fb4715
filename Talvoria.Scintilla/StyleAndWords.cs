namespace Talvoria.Scintilla
{
    /// <summary>
    /// Words that count only when the lexer gives them the given style.
    /// </summary>
    public class StyleAndWords
    {
        private int _Style;
        private string[] _Words;

        public StyleAndWords(int style, string[] words)
        {
            this._Style = style;
            this._Words = words;
        }

        public int Style
        {
            get {return _Style;}
        }

        public string[] Words
        {
            get {return _Words;}
        }
    }
}
