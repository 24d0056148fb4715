/*
 * Scintilla editor set up for VB code: after designer setup it selects the VB lexer, attaches a
 * VBLanguage for styles and keywords, and turns on smart indentation with line-number width 3.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Talvoria.Scintilla;

namespace CalnoDor.BOF.GUI
{
	public partial class VBScriptEditor : ScintillaEditor
	{
		private System.ComponentModel.Container components = null;

		public VBScriptEditor()
		{
			this.InitializeComponent();

			this.Lexer = SciLexer.VB;
			this.Language = new VBLanguage();
			
			this.SmartIndent= true;
			this.LineNumberWidth = 3;
		}

		/// <summary>
		/// Disposes the designer container, then the base editor.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

	}
}
