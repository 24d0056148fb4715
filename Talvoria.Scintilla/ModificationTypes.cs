using System;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// What a modification did and how (SC_MOD_*, SC_PERFORMED_*).
    /// </summary>
    [Flags]
    public enum ModificationTypes
    {
        /// <summary>
        /// The values are Scintilla's own bit flags, so one notification can carry several at once,
        /// such as InsertText together with User or Undo.
        /// </summary>
        InsertText = ScintillaApi.SC_MOD_INSERTTEXT,
        DeleteText = ScintillaApi.SC_MOD_DELETETEXT,
        ChangeStyle = ScintillaApi.SC_MOD_CHANGESTYLE,
        ChangeFold = ScintillaApi.SC_MOD_CHANGEFOLD,
        User = ScintillaApi.SC_PERFORMED_USER,
        Undo = ScintillaApi.SC_PERFORMED_UNDO,
        Redo = ScintillaApi.SC_PERFORMED_REDO,
        LastStepInUndoRedo = ScintillaApi.SC_LASTSTEPINUNDOREDO,
        ChangeMarker = ScintillaApi.SC_MOD_CHANGEMARKER,
        BeforeInsert = ScintillaApi.SC_MOD_BEFOREINSERT,
        BeforeDelete = ScintillaApi.SC_MOD_BEFOREDELETE
    }
}
