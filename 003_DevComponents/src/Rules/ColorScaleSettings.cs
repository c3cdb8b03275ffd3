using System.Windows.Media;

/// <summary>
/// A two-colour scale, from the colour of the lowest value to that of the highest.
/// </summary>
internal class ColorScaleSettings : RuleOwner
{
    public ColorScaleSettings(Color minimumColor, Color maximumColor)
    {
        MinimumColor = minimumColor;
        MaximumColor = maximumColor;
    }

    public Color MinimumColor { get; }

    public Color MaximumColor { get; }
}
