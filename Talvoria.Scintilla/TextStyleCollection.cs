using System.Collections;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// Text styles in the order they were added; a later style overrides an earlier one of the
    /// same number.
    /// </summary>
    public class TextStyleCollection : CollectionBase
    {
        public int Add(TextStyle style)
        {
            return this.List.Add(style);
        }
    }
}
