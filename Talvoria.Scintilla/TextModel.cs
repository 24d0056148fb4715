using System.ComponentModel;
using System.Drawing.Design;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// The text of an editor as a property, edited in a dialog that shows it like its editor.
    /// </summary>
    public class TextModel
    {
        private ScintillaEditor _Editor;

        public TextModel(ScintillaEditor editor)
        {
            this._Editor = editor;
        }

        public ScintillaEditor Editor
        {
            get {return _Editor;}
        }

        [Editor(typeof(EditorTextEditor), typeof(UITypeEditor))]
        public string Text
        {
            get {return _Editor.Text;}
            set {_Editor.Text = value;}
        }
    }
}
