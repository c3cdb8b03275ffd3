using System.Windows.Media;

/// <summary>
/// A three-colour scale: _ckr is the colour of the lowest value, _cks of the highest and _cku of
/// the midpoint.
/// </summary>
internal class ColorScaleModel : RuleOwner
{
    internal Color _ckr;
    internal Color _cks;
    internal Color _cku;

    public ColorScaleModel(Color minimum, Color midpoint, Color maximum)
    {
        _ckr = minimum;
        _cku = midpoint;
        _cks = maximum;
    }
}
