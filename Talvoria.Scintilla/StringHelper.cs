using System.Drawing;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// Conversions for values read from language definitions.
    /// </summary>
    public class StringHelper
    {
        /// <summary>
        /// Reads "#RRGGBB" or a colour name.
        /// </summary>
        public static Color StringToColor(string value)
        {
            return ColorTranslator.FromHtml(value.Trim());
        }

        private StringHelper()
        {
        }
    }
}
