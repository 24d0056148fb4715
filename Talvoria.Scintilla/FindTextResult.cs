/*
 * Immutable result of a text search that holds the start and end positions of a match and whether
 * the search succeeded; the internal constructor means only this assembly builds a populated
 * result.
 */
namespace Talvoria.Scintilla
{
    public struct FindTextResult
    {
        private int _findStart;
        private int _findEnd;
        private bool _isSuccess;

        /// <summary>
        /// A default-constructed value has both positions 0 and IsSuccess false, so check IsSuccess
        /// before using the positions.
        /// </summary>
        internal FindTextResult(int findStart,int findEnd, bool isSuccess)
        {
            this._findStart = findStart;
            this._findEnd = findEnd;
            this._isSuccess = isSuccess;
        }

        /// <summary>
        /// Find start position
        /// </summary>
        public int FindStart
        {
            get
            {
                return this._findStart;
            }
        }
        /// <summary>
        /// Find end position
        /// </summary>
        public int FindEnd
        {
            get
            {
                return this._findEnd;
            }
        }

        /// <summary>
        /// True, if find success
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return this._isSuccess;
            }
        }
    }
}
