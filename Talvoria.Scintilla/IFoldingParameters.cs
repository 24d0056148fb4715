using System.ComponentModel;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// A named set of folding markers and the lines drawn around folded blocks.
    /// </summary>
    [TypeConverter(typeof(IFoldingParametersConverter))]
    public interface IFoldingParameters
    {
        string Name {get;}
        FoldingMarker this[FoldingMarkersType type] {get;}
        FoldDraws DrawFlags {get;}
    }
}
