using System;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// Use to store, load and save the collapse style
    /// </summary>
    public class FoldingStyleDef : IFoldingParameters
    {
        // Format of the XPATH query
        private const string s_xpathFormat = "/foldstyles/style[@name='{0}']";
        /// <summary>
        /// Relative paths, read inside the style element found by the name query.
        /// </summary>
        private const string s_xpathMarkers = "markers/marker";
        private const string s_markerIDattr = "type";
        private const string s_markerFlagsattr = "flags";
        private const string s_markerColorBack = "back";
        private const string s_markerColorFore = "fore";
        private const string s_markerStyle = "style";

        // Stores the marker's parameters
        private FoldingMarker[] _Markers;
        private FoldDraws _DrawStyle;
        private String _Name;

        /// <summary>
        /// Returns the name of the foldingStyle
        /// </summary>
        public String Name
        {
            get {return _Name;}
        }

        /// <summary>
        /// Get the parameters of the desired FoldingMarkers
        /// </summary>
        public FoldingMarker this[FoldingMarkersType type]
        {
            // Marker types are numbered from 25, so type 25 reads slot 0 and 26 reads slot 1. A
            // value below 25 or past the array throws IndexOutOfRangeException.
            get {return _Markers[(int)type - (int)FoldingMarkersType.FolderEnd];}
        }

        /// <summary>
        /// Get the FoldDraws flags of the parameter
        /// </summary>
        public FoldDraws DrawFlags
        {
            get {return _DrawStyle;}
        }
    }
}
