namespace Talvoria.Scintilla
{
    /// <summary>
    /// The margin markers of folding (SC_MARKNUM_*); they are numbered from 25.
    /// </summary>
    public enum FoldingMarkersType
    {
        FolderEnd = 25,
        FolderOpenMid = 26,
        FolderMidTail = 27,
        FolderTail = 28,
        FolderSub = 29,
        Folder = 30,
        FolderOpen = 31
    }
}
