using System.Windows.Media;

/// <summary>
/// A three-colour scale: _minColor is the colour of the lowest value, _maxColor of the highest and
/// _midColor of the midpoint.
/// </summary>
internal class ColorScaleModel : RuleOwner
{
    internal Color _minColor;
    internal Color _maxColor;
    internal Color _midColor;

    public ColorScaleModel(Color minimum, Color midpoint, Color maximum)
    {
        _minColor = minimum;
        _midColor = midpoint;
        _maxColor = maximum;
    }
}
