using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// Code editor on a rich text box. The lexer splits the text into tokens (comments, strings,
    /// numbers, keywords) with Scintilla's style ids; the language and TextStyles give the
    /// colours of those ids. The VB and Sql lexers are known; any other lexer leaves the text
    /// plain.
    /// </summary>
    public class ScintillaEditor : UserControl
    {
        private RichTextBox _Box;
        private Panel _Margin;
        private Selection _Selection;
        private SciLexer _Lexer = SciLexer.Container;
        private ILanguage _Language;
        private TextStyleCollection _TextStyles = new TextStyleCollection();
        private bool _SmartIndent;
        private int _LineNumberWidth;
        // The text as last coloured, to find what the user changed
        private string _LastText = String.Empty;
        private bool _Loading;

        private static Hashtable s_Languages;

        public ScintillaEditor()
        {
            this.Font = new Font("Courier New", 10);

            this._Box = new RichTextBox();
            this._Box.Dock = DockStyle.Fill;
            this._Box.AcceptsTab = true;
            this._Box.WordWrap = false;
            this._Box.DetectUrls = false;
            this._Box.ScrollBars = RichTextBoxScrollBars.Both;
            this._Box.TextChanged += new EventHandler(_Box_TextChanged);
            this._Box.KeyPress += new KeyPressEventHandler(_Box_KeyPress);
            this._Box.VScroll += new EventHandler(_Box_VScroll);

            this._Margin = new Panel();
            this._Margin.Dock = DockStyle.Left;
            this._Margin.Visible = false;
            this._Margin.Paint += new PaintEventHandler(_Margin_Paint);

            this.Controls.Add(this._Box);
            this.Controls.Add(this._Margin);

            this._Selection = new Selection(this._Box);
        }

        #region Text and events
        public override string Text
        {
            get {return _Box.Text;}
            set
            {
                LoadText(value == null ? String.Empty : value);
                _Box.Select(0, 0);
                OnTextChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Creating the rich text box's window drops its colours, so the text is coloured again.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            LoadText(_Box.Text);
            _Box.ScrollToCaret();
        }

        private void _Box_TextChanged(object sender, EventArgs e)
        {
            if(_Loading) return;

            // The changed part is what lies between the common head and tail of the old and new text.
            string text = _Box.Text;
            int start = 0;
            int oldEnd = _LastText.Length;
            int newEnd = text.Length;
            while(start < oldEnd && start < newEnd && _LastText[start] == text[start]) start++;
            while(oldEnd > start && newEnd > start && _LastText[oldEnd - 1] == text[newEnd - 1])
            {
                oldEnd--;
                newEnd--;
            }
            _LastText = text;

            ColourRange(text, start, newEnd);
            _Margin.Invalidate();
            OnTextChanged(e);

            // A typed line break starts the new line with the indent of the line it ends.
            int caret = _Box.SelectionStart;
            if((_SmartIndent || this.AutoIndent) && newEnd - start == 1 && text[start] == '\n' && caret > 0 && text[caret - 1] == '\n')
            {
                int lineStart = caret < 2 ? 0 : text.LastIndexOf('\n', caret - 2) + 1;
                int indentEnd = lineStart;
                while(indentEnd < caret - 1 && (text[indentEnd] == ' ' || text[indentEnd] == '\t')) indentEnd++;

                if(indentEnd > lineStart) _Box.SelectedText = text.Substring(lineStart, indentEnd - lineStart);
            }
        }

        private void _Box_KeyPress(object sender, KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        /// <summary>
        /// Puts the caret at the start of a line. Lines count from 1, as compilers report them; a
        /// line past the end puts the caret at the end.
        /// </summary>
        public void GotoLine(int line)
        {
            int index = _Box.GetFirstCharIndexFromLine(Math.Max(line - 1, 0));

            _Box.Select(index < 0 ? _Box.TextLength : index, 0);
            _Box.ScrollToCaret();
        }
        #endregion

        #region Colouring
        private struct Token
        {
            public int Start;
            public int Length;
            public int Style;

            public Token(int start, int length, int style)
            {
                this.Start = start;
                this.Length = length;
                this.Style = style;
            }
        }

        /// <summary>
        /// Splits text[from..to) into styled tokens; the rest keeps style 0. Style ids are those of
        /// Scintilla's lexers: VB comment 1, number 2, keyword sets 3/10/11/12, string 4; Sql
        /// comment 1, line comment 2, number 4, keyword sets 5/16, "string" 6, 'string' 7. Words
        /// are looked up in lower case.
        /// </summary>
        private ArrayList Tokenize(string text, int from, int to)
        {
            ArrayList tokens = new ArrayList();
            bool vb = _Lexer == SciLexer.VB || _Lexer == SciLexer.VBScript;
            bool sql = _Lexer == SciLexer.Sql;
            StringCollection[] keyWords = _Language == null ? null : _Language.GetKeyWords();
            int[] wordStyles = vb ? new int[]{3, 10, 11, 12} : new int[]{5, 16};

            if(!vb && !sql) return tokens;

            int i = from;
            while(i < to)
            {
                char c = text[i];
                int start = i;
                int style = -1;
                int lineEnd = text.IndexOf('\n', i);
                if(lineEnd < 0 || lineEnd > to) lineEnd = to;

                if((vb && c == '\'') || (sql && c == '-' && i + 1 < to && text[i + 1] == '-'))
                {
                    i = lineEnd;
                    style = vb ? 1 : 2;
                }
                else if(sql && c == '/' && i + 1 < to && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2);
                    i = (end < 0 || end + 2 > to) ? to : end + 2;
                    style = 1;
                }
                else if(c == '"' || (sql && c == '\''))
                {
                    // A doubled quote closes one string and opens the next, so it stays coloured.
                    int end = text.IndexOf(c, i + 1);
                    i = (end < 0 || end >= lineEnd) ? lineEnd : end + 1;
                    style = vb ? 4 : (c == '"' ? 6 : 7);
                }
                else if(Char.IsDigit(c))
                {
                    while(i < to && (Char.IsLetterOrDigit(text[i]) || text[i] == '.')) i++;
                    style = vb ? 2 : 4;
                }
                else if(Char.IsLetter(c) || c == '_')
                {
                    while(i < to && (Char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
                    string word = text.Substring(start, i - start).ToLower();

                    if(vb && word == "rem")
                    {
                        i = lineEnd;
                        style = 1;
                    }
                    for(int set = 0; style < 0 && keyWords != null && set < keyWords.Length && set < wordStyles.Length; set++)
                    {
                        if(keyWords[set].Contains(word)) style = wordStyles[set];
                    }
                }
                else
                {
                    i++;
                }

                if(style >= 0) tokens.Add(new Token(start, i - start, style));
            }

            return tokens;
        }

        /// <summary>
        /// The last style of the number, the editor's TextStyles after the language's.
        /// </summary>
        private TextStyle FindStyle(int number)
        {
            TextStyle found = null;

            if(_Language != null && _Language.Styles != null)
            {
                foreach(TextStyle style in _Language.Styles)
                {
                    if(style.Number == number) found = style;
                }
            }
            foreach(TextStyle style in _TextStyles)
            {
                if(style.Number == number) found = style;
            }

            return found;
        }

        /// <summary>
        /// A style without a colour is drawn as style 0, then as the Default style (32), then in
        /// the editor's fore colour.
        /// </summary>
        private Color StyleColor(int number)
        {
            foreach(int n in new int[]{number, 0, (int)PredefinedStyle.Default})
            {
                TextStyle style = FindStyle(n);
                if(style != null && !style.ForeColor.IsEmpty) return style.ForeColor;
            }

            return _Box.ForeColor;
        }

        /// <summary>
        /// Replaces the whole text, coloured in one pass as rich text, and keeps the selection.
        /// Line breaks become "\n".
        /// </summary>
        private void LoadText(string text)
        {
            int selectionStart = _Box.SelectionStart;
            int selectionLength = _Box.SelectionLength;

            TextStyle def = FindStyle((int)PredefinedStyle.Default);
            if(def != null && def.Font != null) this.Font = def.Font;
            if(def != null && !def.BackColor.IsEmpty) _Box.BackColor = def.BackColor;

            text = text.Replace("\r", String.Empty);
            ArrayList colours = new ArrayList();
            ArrayList singles = new ArrayList();
            StringBuilder body = new StringBuilder();
            int next = 0;
            foreach(Token token in Tokenize(text, 0, text.Length))
            {
                AppendRun(body, colours, singles, text, new Token(next, token.Start - next, 0));
                AppendRun(body, colours, singles, text, token);
                next = token.Start + token.Length;
            }
            AppendRun(body, colours, singles, text, new Token(next, text.Length - next, 0));

            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi{\colortbl ;");
            foreach(Color colour in colours)
            {
                rtf.Append(@"\red").Append(colour.R).Append(@"\green").Append(colour.G).Append(@"\blue").Append(colour.B).Append(';');
            }
            rtf.Append('}').Append(body.ToString()).Append('}');

            _Loading = true;
            try
            {
                _Box.Rtf = rtf.ToString();
            }
            finally
            {
                _Loading = false;
            }
            _LastText = _Box.Text;

            // Mono's rich text reader drops the colour of a one-character run; colour those here
            // (blanks show no colour).
            foreach(Token single in singles)
            {
                _Box.Select(single.Start, 1);
                _Box.SelectionColor = StyleColor(single.Style);
            }
            _Box.Select(selectionStart, selectionLength);
            _Margin.Invalidate();
        }

        private void AppendRun(StringBuilder rtf, ArrayList colours, ArrayList singles, string text, Token run)
        {
            if(run.Length == 0) return;
            if(run.Length == 1 && !Char.IsWhiteSpace(text[run.Start])) singles.Add(run);

            Color colour = StyleColor(run.Style);
            if(!colours.Contains(colour)) colours.Add(colour);
            rtf.Append(@"\cf").Append(colours.IndexOf(colour) + 1).Append(' ');

            for(int i = run.Start; i < run.Start + run.Length; i++)
            {
                char c = text[i];
                if(c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                else if(c == '\t') rtf.Append(@"\tab ");
                else if(c == '\n') rtf.Append(@"\par ");
                else if(c > 127) rtf.Append(@"\u").Append((int)(short)c).Append('?');
                else rtf.Append(c);
            }
        }

        /// <summary>
        /// Colours again the whole lines around text[start..end); Sql comments may span lines, so
        /// Sql text is coloured whole.
        /// </summary>
        private void ColourRange(string text, int start, int end)
        {
            if(_Lexer != SciLexer.VB && _Lexer != SciLexer.VBScript && _Lexer != SciLexer.Sql) return;

            int from = start == 0 ? 0 : text.LastIndexOf('\n', start - 1) + 1;
            int to = text.IndexOf('\n', end);
            if(to < 0) to = text.Length;
            if(_Lexer == SciLexer.Sql)
            {
                from = 0;
                to = text.Length;
            }

            ArrayList tokens = Tokenize(text, from, to);
            int selectionStart = _Box.SelectionStart;
            int selectionLength = _Box.SelectionLength;

            _Box.Select(from, to - from);
            _Box.SelectionColor = StyleColor(0);
            foreach(Token token in tokens)
            {
                _Box.Select(token.Start, token.Length);
                _Box.SelectionColor = StyleColor(token.Style);
            }

            _Box.Select(selectionStart, selectionLength);
        }
        #endregion

        #region Line numbers
        private void _Box_VScroll(object sender, EventArgs e)
        {
            _Margin.Invalidate();
        }

        /// <summary>
        /// The box counts its rows; a wrapped line goes on in rows of its own, which get no number.
        /// </summary>
        private void _Margin_Paint(object sender, PaintEventArgs e)
        {
            string text = _Box.Text;
            int row = _Box.GetLineFromCharIndex(_Box.GetCharIndexFromPosition(new Point(1, 1)));
            int line = 0;

            for(int index = _Box.GetFirstCharIndexFromLine(row); index >= 0; index = _Box.GetFirstCharIndexFromLine(++row))
            {
                int y = _Box.GetPositionFromCharIndex(index).Y;
                if(y > _Margin.Height) break;
                if(index > 0 && text[index - 1] != '\n') continue;

                line = line > 0 ? line + 1 : text.Substring(0, index).Split('\n').Length;
                TextRenderer.DrawText(e.Graphics, line.ToString(), this.Font, new Rectangle(0, y, _Margin.Width - 2, this.Font.Height), SystemColors.GrayText, TextFormatFlags.Right);
            }
        }

        /// <summary>
        /// Width of the line-number margin in digits; 0 hides it.
        /// </summary>
        public int LineNumberWidth
        {
            get {return _LineNumberWidth;}
            set
            {
                _LineNumberWidth = value;
                _Margin.Width = TextRenderer.MeasureText(new string('9', Math.Max(value, 1)), this.Font).Width + 4;
                _Margin.Visible = value > 0;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting the lexer colours the text again.
        /// </summary>
        public SciLexer Lexer
        {
            get {return _Lexer;}
            set
            {
                _Lexer = value;
                LoadText(_Box.Text);
            }
        }

        /// <summary>
        /// Setting the language colours the text again with its keywords and styles.
        /// </summary>
        public ILanguage Language
        {
            get {return _Language;}
            set
            {
                _Language = value;
                LoadText(_Box.Text);
            }
        }

        /// <summary>
        /// Styles of the editor itself; they override the language's styles of the same number.
        /// </summary>
        public TextStyleCollection TextStyles
        {
            get {return _TextStyles;}
        }

        /// <summary>
        /// A new line starts with the indent of the previous one.
        /// </summary>
        public bool SmartIndent
        {
            get {return _SmartIndent;}
            set {_SmartIndent = value;}
        }

        public bool WrapLines
        {
            get {return _Box.WordWrap;}
            set
            {
                _Box.WordWrap = value;
                _Margin.Invalidate();
            }
        }

        public int CaretPosition
        {
            get {return _Box.SelectionStart;}
            set {_Box.Select(value, 0);}
        }

        public Selection Selection
        {
            get {return _Selection;}
        }

        // Kept for callers that copy an editor's settings; the rich text box does not draw them.
        public Color EdgeColor { get; set; }
        public int EdgeColumn { get; set; }
        public EdgeMode EdgeMode { get; set; }
        public bool ShowIndentationGuides { get; set; }
        public Color SelectionForeColor { get; set; }
        public Color SelectionBackColor { get; set; }
        public Color CaretColor { get; set; }
        public bool CaretLineVisible { get; set; }
        public Color CaretLineColor { get; set; }
        public int CaretBlinkingPeriod { get; set; }
        public int CaretWidth { get; set; }
        public int TabWidth { get; set; }
        public int Indent { get; set; }
        public bool AutoIndent { get; set; }
        public bool UseDisplayLines { get; set; }
        public int FoldMarginWidth { get; set; }
        public IFoldingParameters FoldingParameters { get; set; }
        public bool UseFolding { get; set; }
        #endregion

        #region Standard languages and folding styles
        /// <summary>
        /// The languages built into this assembly: every ".properties" resource, by its name.
        /// </summary>
        private static Hashtable StandardLanguages
        {
            get
            {
                if(s_Languages == null)
                {
                    Hashtable languages = new Hashtable();
                    Assembly assembly = typeof(ScintillaEditor).Assembly;

                    foreach(string resourceId in assembly.GetManifestResourceNames())
                    {
                        if(!resourceId.EndsWith(".properties")) continue;

                        LanguageDef language = new LanguageDef(assembly, resourceId);
                        languages[language.Name] = language;
                    }
                    s_Languages = languages;
                }

                return s_Languages;
            }
        }

        /// <summary>
        /// The standard language of the name, or null.
        /// </summary>
        public static ILanguage GetStandardLanguage(string name)
        {
            return (ILanguage)StandardLanguages[name];
        }

        public static string[] GetStandardLanguagesName()
        {
            string[] names = new string[StandardLanguages.Count];
            StandardLanguages.Keys.CopyTo(names, 0);
            Array.Sort(names);

            return names;
        }

        /// <summary>
        /// This editor draws no folding margin, so it offers no folding styles.
        /// </summary>
        public static string[] GetPredefinedFoldStyles()
        {
            return new string[0];
        }

        public static IFoldingParameters GetPreDefinedFoldStyle(string name)
        {
            return null;
        }
        #endregion
    }
}
