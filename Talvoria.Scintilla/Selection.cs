using System.Windows.Forms;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// The live selection of an editor: positions are character offsets into its text.
    /// </summary>
    public class Selection
    {
        private TextBoxBase _Box;

        internal Selection(TextBoxBase box)
        {
            this._Box = box;
        }

        public int Start
        {
            get {return _Box.SelectionStart;}
            set {_Box.Select(value, 0);}
        }

        /// <summary>
        /// Setting the end keeps the start and selects up to the end.
        /// </summary>
        public int End
        {
            get {return _Box.SelectionStart + _Box.SelectionLength;}
            set {_Box.SelectionLength = System.Math.Max(value - _Box.SelectionStart, 0);}
        }

        /// <summary>
        /// Setting the text replaces the selection.
        /// </summary>
        public string Text
        {
            get {return _Box.SelectedText;}
            set {_Box.SelectedText = value;}
        }
    }
}
