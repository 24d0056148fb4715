/*
 * Supplies a drop-down property-grid editor for IFoldingParameters values. EditValue gets the
 * Windows Forms editor service, resets a reused ListBox selector and shows it; DropDownControl
 * blocks until the selector closes the drop-down. The list holds the type converter's text for
 * null, followed by each predefined fold style name. A chosen name is turned back into parameters
 * through the IFoldingParameters type converter.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Talvoria.Scintilla
{
    public class FoldingPropertyEditor : UITypeEditor
    {
        /// <summary>
        /// Created on first use and kept for later edits, so the list of fold styles is filled once
        /// per editor instance.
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
            private FoldingPropertyEditor _Editor;
            private bool _Success = false;
            private string _SelectedValue;
            private IWindowsFormsEditorService _EdSvc;

            public Selector(FoldingPropertyEditor editor) : base()
            {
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
                    this.Items.Add(TypeDescriptor.GetConverter(typeof(IFoldingParameters)).ConvertToString(null));

                    foreach(string foldingStyleName in ScintillaEditor.GetPredefinedFoldStyles())
                    {
                        this.Items.Add(foldingStyleName);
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
                // value.
                if(this.SelectedItem != null)
                {
                    _SelectedValue = this.SelectedItem.ToString();

                    _Success = true;

                    _EdSvc.CloseDropDown();
                }

                base.OnSelectedIndexChanged(e);
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                // Escape cancels explicitly even if an item was highlighted, so the caller keeps
                // the old value.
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

            public IFoldingParameters Value
            {
                get
                {
                    // The null display text maps back to null parameters; any other name goes to
                    // the type converter registered for IFoldingParameters.
                    if(_SelectedValue != null && _SelectedValue != TypeDescriptor.GetConverter(typeof(IFoldingParameters)).ConvertToString(null))
                        return (IFoldingParameters)TypeDescriptor.GetConverter(typeof(IFoldingParameters)).ConvertFromString(_SelectedValue);

                    return null;
                }
            }
        }
        #endregion
    }
}
