/*
 * Carries the details of one text modification to event handlers: the kind of change as
 * ModificationTypes, the affected position and length, the number of lines added, the line
 * concerned, and the fold level before and after. Values are set once by the internal constructor,
 * so only this assembly creates instances, and they are read-only afterwards.
 */
using System;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// Summary description for ModifiedEventArgs.
    /// </summary>
    public class ModifiedEventArgs : EventArgs
    {
        private ModificationTypes _ModificationTypes;
        private int _Position;
        private int _Length;
        private int _LinesAdded;
        private int _Line;
        private int _FoldLevelNow;
        private int _FoldLevelPrev;
        #region Fixtures
        /// <summary>
        /// Arguments are stored as received; the two fold levels are kept as raw integers, so any
        /// flag bits they carry pass through unmasked.
        /// </summary>
        internal ModifiedEventArgs(ModificationTypes modTypes,int position, int length, int linesAdded,int line,int foldLevelNow,int foldLevelPrev)
        {
            this._ModificationTypes = modTypes;
            this._Position = position;
            this._Length = length;
            this._LinesAdded = linesAdded;
            this._Line = line;
            this._FoldLevelNow	= foldLevelNow;
            this._FoldLevelPrev	= foldLevelPrev;
        }
        #endregion

        #region Properties
        public ModificationTypes ModificationTypes
        {
            get
            {
                return this._ModificationTypes;
            }
        }

        public int Position
        {
            get
            {
                return this._Position;
            }
        }

        public int Length
        {
            get
            {
                return this._Length;
            }
        }

        public int LinesAdded
        {
            get
            {
                return this._LinesAdded;
            }
        }

        public int Line
        {
            get
            {
                return this._Line;
            }
        }

        public int FoldLevelNow
        {
            get
            {
                return this._FoldLevelNow;
            }
        }

        public int FoldLevelPrev
        {
            get
            {
                return this._FoldLevelPrev;
            }
        }
        #endregion
    }
}
