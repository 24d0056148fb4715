/*
 * Provides a modal property-grid editor for a text value. EditValue opens a dialog that hosts a
 * ScintillaEditor set up like the editor of the TextModel being edited. It loads the current
 * string into that editor and returns the edited text only when the dialog closes with OK. The
 * form copies display, caret, indentation, folding and language settings from the model's editor
 * and adds each of its text styles before any text is set.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Talvoria.Scintilla
{
	/// <summary>
	/// Modal editor for the text of an editor control.
	/// </summary>
	public class EditorTextEditor : UITypeEditor
	{
        #region Methods
        /// <summary>
        /// Modal makes the property grid show an ellipsis button whose click calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            // context.Instance is cast straight to TextModel, so this editor serves only TextModel
            // properties; a null context, a null instance or an instance of another type throws
            // here or in the form constructor before any dialog opens.
            EditorTextEditorForm frm = new EditorTextEditorForm((TextModel)context.Instance);
			
            // Set after construction, so the editor already carries the copied lexer, language and
            // styles when it receives the text.
            frm.EditText = (string)value;

            // Any other result, including Cancel or Escape through the form's CancelButton,
            // returns the original value unchanged.
            if(frm.ShowDialog() == DialogResult.OK) return frm.EditText;

            return value;
        }
        #endregion
    }

    internal class EditorTextEditorForm : Form
    {
        private Button _OkButton;
        private Talvoria.Scintilla.ScintillaEditor _Editor;
        private Button _CancelButton;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public EditorTextEditorForm(TextModel model)
        {
            InitializeComponent();
				
            // Settings are copied one by one; a setting not listed here keeps the value given in
            // InitializeComponent or the control's own default.
            this._Editor.Lexer = model.Editor.Lexer;
            this._Editor.EdgeColor = model.Editor.EdgeColor;
            this._Editor.EdgeColumn = model.Editor.EdgeColumn;
            this._Editor.EdgeMode = model.Editor.EdgeMode;
            this._Editor.LineNumberWidth = model.Editor.LineNumberWidth;
            this._Editor.WrapLines            = model.Editor.WrapLines;
            this._Editor.ShowIndentationGuides = model.Editor.ShowIndentationGuides;
            this._Editor.SelectionForeColor = model.Editor.SelectionForeColor;
            this._Editor.SelectionBackColor    = model.Editor.SelectionBackColor;
            this._Editor.CaretColor = model.Editor.CaretColor;
            this._Editor.CaretLineVisible     = model.Editor.CaretLineVisible;
            this._Editor.CaretLineColor = model.Editor.CaretLineColor;
            this._Editor.CaretBlinkingPeriod = model.Editor.CaretBlinkingPeriod;
            this._Editor.CaretWidth = model.Editor.CaretWidth;
            this._Editor.TabWidth = model.Editor.TabWidth;
            this._Editor.Indent = model.Editor.Indent;
            this._Editor.AutoIndent = model.Editor.AutoIndent;
            this._Editor.UseDisplayLines = model.Editor.UseDisplayLines;
            this._Editor.Language = model.Editor.Language;
            // Folding
            this._Editor.FoldMarginWidth = model.Editor.FoldMarginWidth;
            this._Editor.FoldingParameters = model.Editor.FoldingParameters;
            this._Editor.UseFolding	= model.Editor.UseFolding;
            this._Editor.SmartIndent = model.Editor.SmartIndent;

            // Styles are appended to the dialog editor's collection rather than replacing it.
            foreach(TextStyle style in model.Editor.TextStyles)
            {
                this._Editor.TextStyles.Add(style);
            }
        }

        /// <summary>
        /// Reads and writes the hosted editor's Text directly, so the value returned after OK is
        /// whatever the user left in the editor.
        /// </summary>
        public string EditText
        {
            get
            {
                return this._Editor.Text;
            }
					
            set
            {
                this._Editor.Text = value;
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._OkButton = new System.Windows.Forms.Button();
            this._Editor = new Talvoria.Scintilla.ScintillaEditor();
            this._CancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OkButton.Location = new System.Drawing.Point(20, 364);
            this._OkButton.Name = "_OkButton";
            this._OkButton.TabIndex = 0;
            this._OkButton.Text = "OK";
            // 
            // _Editor
            // 
            this._Editor.CaretColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this._Editor.CaretLineColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(0)));
            this._Editor.CaretPosition = 0;
            this._Editor.EdgeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(192)));
            this._Editor.Location = new System.Drawing.Point(4, 4);
            this._Editor.Name = "_Editor";
            this._Editor.Selection.End = 0;
            this._Editor.Selection.Start = 0;
            this._Editor.Selection.Text = "";
            this._Editor.Size = new System.Drawing.Size(568, 352);
            this._Editor.TabIndex = 1;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Location = new System.Drawing.Point(104, 364);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.TabIndex = 2;
            this._CancelButton.Text = "Cancel";
            // 
            // EditorTextEditorForm
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(576, 394);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {this._CancelButton, this._Editor, this._OkButton});
            this.Name = "EditorTextEditorForm";
            this.Text = "Edit text";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
