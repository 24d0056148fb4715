/*
 * Holds Scintilla message constants in a class with a private constructor, so no instance can be
 * created. SCN_ values identify notifications, while SC_MOD_ and SC_PERFORMED_ values are bit
 * flags combined in one modification mask. The fold constants are bit flags for fold drawing and
 * for the fold level field, whose low bits hold the numeric level.
 */
namespace Talvoria.Scintilla
{
	internal class ScintillaApi
	{
		// flags to scintilla constants
        public static readonly int UnusedParam  = 0;

		// --- notification

		public const int SCN_STYLENEEDED      = 2000;
		public const int SCN_MODIFIED         = 2008;
		/// <summary>
		/// Each modification flag is a distinct bit, so several combine in one mask; for example,
		/// 0x0011 is an insertion performed by the user.
		/// </summary>
		public const int SC_MOD_INSERTTEXT    = 0x0001;
		public const int SC_MOD_DELETETEXT    = 0x0002;
		public const int SC_MOD_CHANGESTYLE   = 0x0004;
		public const int SC_MOD_CHANGEFOLD    = 0x0008;
		public const int SC_PERFORMED_USER    = 0x0010;
		public const int SC_PERFORMED_UNDO    = 0x0020;
		public const int SC_PERFORMED_REDO    = 0x0040;
		public const int SC_LASTSTEPINUNDOREDO= 0x0100;
		public const int SC_MOD_CHANGEMARKER  = 0x0200;
		public const int SC_MOD_BEFOREINSERT  = 0x0400;
		public const int SC_MOD_BEFOREDELETE  = 0x0800;

		// --- fold flags

		public const int SC_FOLDFLAG_BOX                    = 0x0001;
		public const int SC_FOLDFLAG_LINEBEFORE_EXPANDED    = 0x0002;
		public const int SC_FOLDFLAG_LINEBEFORE_CONTRACTED  = 0x0004;
		public const int SC_FOLDFLAG_LINEAFTER_EXPANDED     = 0x0008;
		public const int SC_FOLDFLAG_LINEAFTER_CONTRACTED   = 0x0010;
		public const int SC_FOLDFLAG_LEVELNUMBERS           = 0x0040;
		/// <summary>
		/// Numeric fold levels start at this base value, so 0x400 is the outermost level and 0x401
		/// is one level deeper.
		/// </summary>
		public const int SC_FOLDLEVELBASE                   = 0x400;
		public const int SC_FOLDLEVELWHITEFLAG              = 0x1000;
		public const int SC_FOLDLEVELHEADERFLAG             = 0x2000;
		public const int SC_FOLDLEVELBOXHEADERFLAG          = 0x4000;
		public const int SC_FOLDLEVELBOXFOOTERFLAG          = 0x8000;
		public const int SC_FOLDLEVELCONTRACTED             = 0x10000;
		public const int SC_FOLDLEVELUNINDENT               = 0x20000;
		/// <summary>
		/// Masks out the flag bits: 0x2401 &amp; 0x0FFF gives 0x401, leaving 0x2000, the header
		/// flag.
		/// </summary>
		public const int SC_FOLDLEVELNUMBERMASK             = 0x0FFF;

		private ScintillaApi()
		{
		}
    }
}
