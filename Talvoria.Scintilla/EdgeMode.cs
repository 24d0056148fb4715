namespace Talvoria.Scintilla
{
    /// <summary>
    /// How the long-line edge is shown (EDGE_*).
    /// </summary>
    public enum EdgeMode
    {
        None = 0,
        Line = 1,
        Background = 2
    }
}
