/*
 * Immutable value describing how one fold-margin marker is drawn: the marker slot it fills, its
 * MarkStyle shape, and its foreground and background colours, all fixed at construction. A default
 * instance carries the enum zero values and Color.Empty for both colours.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Talvoria.Scintilla
{
    public struct FoldingMarker
    {
        private FoldingMarkersType _Type;
        private MarkStyle _Style;
        private Color _ForeColor;
        private Color _BackColor;

        public FoldingMarker(FoldingMarkersType type, MarkStyle style, Color foreColor, Color backColor)
        {
            this._Type = type;
            this._Style = style;
            this._ForeColor = foreColor;
            this._BackColor = backColor;
        }

        public FoldingMarkersType Type
        {
            get
            {
                return _Type;
            }
        }

        public MarkStyle Style
        {
            get
            {
                return _Style;
            }
        }

        public Color ForeColor
        {
            get
            {
                return _ForeColor;
            }
        }

        public Color BackColor
        {
            get
            {
                return _BackColor;
            }
        }
    }
}
