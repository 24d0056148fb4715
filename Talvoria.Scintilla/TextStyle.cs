using System.Drawing;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// How the text of one style number is drawn. Empty colours and a null font leave the
    /// editor's own.
    /// </summary>
    public class TextStyle
    {
        private int _Number;
        /// <summary>
        /// With None the number that was set is used; any other value fixes the number.
        /// </summary>
        private PredefinedStyle _PredefinedStyle = PredefinedStyle.None;
        private string _StyleName;
        /// <summary>
        /// Color.Empty means no colour of its own; drawing then falls back to style 0, Default and
        /// the editor's colour.
        /// </summary>
        private Color _ForeColor = Color.Empty;
        private Color _BackColor = Color.Empty;
        private Font _Font;
        private bool _EolFilled;
        private CaseMode _CaseMode = CaseMode.Mixed;
        /// <summary>
        /// Visible is on unless turned off.
        /// </summary>
        private bool _Visible = true;
        private bool _HotSpot;

        /// <summary>
        /// A predefined style has its fixed number (Default is 32, LineNumber 33, ...), whatever
        /// number was set.
        /// </summary>
        public int Number
        {
            get {return _PredefinedStyle == PredefinedStyle.None ? _Number : (int)_PredefinedStyle;}
            // The set number is kept while a predefined style is set, and comes back once
            // PredefinedStyle is None again.
            set {_Number = value;}
        }

        public PredefinedStyle PredefinedStyle
        {
            get {return _PredefinedStyle;}
            set {_PredefinedStyle = value;}
        }

        public string StyleName
        {
            get {return _StyleName;}
            set {_StyleName = value;}
        }

        public Color ForeColor
        {
            get {return _ForeColor;}
            set {_ForeColor = value;}
        }

        public Color BackColor
        {
            get {return _BackColor;}
            set {_BackColor = value;}
        }

        public Font Font
        {
            get {return _Font;}
            set {_Font = value;}
        }

        public bool EolFilled
        {
            get {return _EolFilled;}
            set {_EolFilled = value;}
        }

        public CaseMode CaseMode
        {
            get {return _CaseMode;}
            set {_CaseMode = value;}
        }

        public bool Visible
        {
            get {return _Visible;}
            set {_Visible = value;}
        }

        public bool HotSpot
        {
            get {return _HotSpot;}
            set {_HotSpot = value;}
        }
    }
}
