/// <summary>
/// Exposes a color scale model's minimum, midpoint and maximum colors. Its description is one fixed
/// resource string, whatever those colors are.
/// </summary>
internal class ThreeColorScaleRule : FormatRuleBase
{
    public ThreeColorScaleRule(ColorScaleModel r)
        : base(r)
    {
    }

    private ColorScaleModel ColorScale
    {
        get
        {
            return Owner as ColorScaleModel;
        }
    }

    /// <summary>
    /// Each color getter goes through ColorScale, so an owner that is not a ColorScaleModel makes
    /// the getter throw a NullReferenceException.
    /// </summary>
    public System.Windows.Media.Color MinValueColor
    {
        get
        {
            return ColorScale._minColor;
        }
    }

    public System.Windows.Media.Color MaxValueColor
    {
        get
        {
            return ColorScale._maxColor;
        }
    }

    public System.Windows.Media.Color MidValueColor
    {
        get
        {
            return ColorScale._midColor;
        }
    }

    protected override string GetRuleDescription()
    {
        return GrapeCity.Wpf.SpreadSheet.Design.Properties.Resources.Ribbon_Home_Styles_ConditionalFormatting_ManageRules_RuleDesc_ColorScaleRule;
    }
}
