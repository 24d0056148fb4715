using System;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// Lines drawn around folded blocks (SC_FOLDFLAG_*).
    /// </summary>
    [Flags]
    public enum FoldDraws
    {
        /// <summary>
        /// None is zero, so it marks the absence of every other flag.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each member takes its SC_FOLDFLAG_* constant directly, so members can be OR-ed together.
        /// </summary>
        Box = ScintillaApi.SC_FOLDFLAG_BOX,
        LineBeforeExpanded = ScintillaApi.SC_FOLDFLAG_LINEBEFORE_EXPANDED,
        LineBeforeContracted = ScintillaApi.SC_FOLDFLAG_LINEBEFORE_CONTRACTED,
        LineAfterExpanded = ScintillaApi.SC_FOLDFLAG_LINEAFTER_EXPANDED,
        LineAfterContracted = ScintillaApi.SC_FOLDFLAG_LINEAFTER_CONTRACTED,
        LevelNumbers = ScintillaApi.SC_FOLDFLAG_LEVELNUMBERS
    }
}
