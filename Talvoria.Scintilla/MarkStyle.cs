namespace Talvoria.Scintilla
{
    /// <summary>
    /// Marker shapes (SC_MARK_*).
    /// </summary>
    public enum MarkStyle
    {
        /// <summary>
        /// The numbers run from 0 to 21 without gaps and must equal each shape's SC_MARK_* value.
        /// </summary>
        Circle = 0,
        RoundRect = 1,
        Arrow = 2,
        SmallRect = 3,
        ShortArrow = 4,
        Empty = 5,
        ArrowDown = 6,
        Minus = 7,
        Plus = 8,
        VLine = 9,
        LCorner = 10,
        TCorner = 11,
        BoxPlus = 12,
        BoxPlusConnected = 13,
        BoxMinus = 14,
        BoxMinusConnected = 15,
        LCornerCurve = 16,
        TCornerCurve = 17,
        CirclePlus = 18,
        CirclePlusConnected = 19,
        CircleMinus = 20,
        CircleMinusConnected = 21
    }
}
