/*
 * Supplies a drop-down property-grid editor for ILanguage values. EditValue gets the Windows Forms
 * editor service, resets a reused ListBox selector and shows it; DropDownControl blocks until the
 * selector closes the drop-down. The list holds the type converter's text for null, followed by
 * each standard language name from ScintillaEditor. A chosen name is turned back into a language
 * through the ILanguage type converter.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// Summary description for LanguagePropertyEditor.
    /// </summary>
    public class LanguagePropertyEditor : UITypeEditor
    {
        /// <summary>
        /// Created on first use and kept for later edits, so the language list is filled once per
        /// editor instance.
        /// </summary>
        private Selector _Selector = null;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            if(provider != null)
            {
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if(edSvc != null)
                {
                    if(_Selector == null) _Selector = new Selector(this);

                    // Start must run before DropDownControl: it clears the previous outcome and
                    // stores the service the selector uses to close itself.
                    _Selector.Start(edSvc);

                    edSvc.DropDownControl(_Selector);
					
                    // Only a real selection replaces the value; Escape, or closing the drop-down
                    // any other way, leaves Success false and the old value is returned.
                    if(_Selector.Success) value = _Selector.Value;
                }
            }

            return value;
        }

        #region Selector
        private class Selector : ListBox
        {
            private LanguagePropertyEditor _Editor;
            private bool _Success = false;
            private string _SelectedValue;
            private IWindowsFormsEditorService _EdSvc;

            public Selector(LanguagePropertyEditor editor) : base()
            {
                // default border style
                this.BorderStyle = BorderStyle.None;

                this._Editor = editor;

                FillValues();
            }

            private void FillValues()
            {
                try
                {
                    this.BeginUpdate();

                    // Add the empty value
                    this.Items.Add(TypeDescriptor.GetConverter(typeof(ILanguage)).ConvertToString(null));

                    foreach(string LanguageDefName in ScintillaEditor.GetStandardLanguagesName())
                    {
                        this.Items.Add(LanguageDefName);
                    }
                }
                finally
                {
                    this.EndUpdate();
                }	
            }

            protected override void OnSelectedIndexChanged(EventArgs e)
            {
                // Any selection change closes the drop-down at once, so a single click picks the
                // language.
                if(this.SelectedItem != null)
                {
                    _SelectedValue = this.SelectedItem.ToString();

                    _Success = true;

                    _EdSvc.CloseDropDown();
                }
	
                base.OnSelectedIndexChanged (e);
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                // Escape cancels explicitly even if an item was highlighted, so the caller keeps
                // the old language.
                if(e.KeyCode == Keys.Escape)
                {
                    _Success = false;

                    _EdSvc.CloseDropDown();
                }

                base.OnKeyDown(e);
            }

            public void Start(IWindowsFormsEditorService edSvc)
            {
                _SelectedValue = null;
                _EdSvc = edSvc;
                _Success = false;
            }

            public bool Success
            {
                get {return _Success;}
            }

            public ILanguage Value
            {
                get
                {
                    // The null display text maps back to a null language; any other name goes to
                    // the type converter registered for ILanguage.
                    if(_SelectedValue != null && _SelectedValue != TypeDescriptor.GetConverter(typeof(ILanguage)).ConvertToString(null))
                        return (ILanguage)TypeDescriptor.GetConverter(typeof(ILanguage)).ConvertFromString(_SelectedValue);

                    return null;
                }
            }
        }
        #endregion
    }
}
