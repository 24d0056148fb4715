/*
 * Contract for a control bound to a BusinessObjectInspector, a field and its FieldMaster, with
 * read-only state, back color, validation, value update and edit ending.
 */
using System.Drawing;

namespace CalnoDor.BOF.GUI
{
    public interface IBOInspectorControl
    {
        BusinessObjectInspector BusinessObjectInspector { get; set; }
        BusinessObjectField Field { get; set; }
        FieldMaster FieldMaster { get; set; }
        bool ReadOnly { get; set; }

        bool ValidateControl();

        void UpdateValue();

        void EndEdit();
        Color ControlBackColor { get; set; }
    }
}
