namespace Talvoria.Scintilla
{
    /// <summary>
    /// Case a style shows its text in (SC_CASE_*).
    /// </summary>
    public enum CaseMode
    {
        Mixed = 0,
        Upper = 1,
        Lower = 2
    }
}
