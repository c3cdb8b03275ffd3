using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

/// <summary>
/// The presets of the conditional formatting menu's galleries: the colour scales, the data bars
/// (gradient and solid) and the icon sets. Each preset is a rule not yet bound to cells; the menu
/// binds it to the selection with Create and adds it with Execute.
/// </summary>
internal static class CfRuleData
{
    private static readonly Color Red = Color.FromArgb(0xF8, 0x69, 0x6B);
    private static readonly Color Yellow = Color.FromArgb(0xFF, 0xEB, 0x84);
    private static readonly Color Green = Color.FromArgb(0x63, 0xBE, 0x7B);
    private static readonly Color White = Color.FromArgb(0xFC, 0xFC, 0xFF);
    private static readonly Color Blue = Color.FromArgb(0x5A, 0x8A, 0xC6);

    // Three-colour scales, named lowest-midpoint-highest.
    public static readonly ICfRuleData GYR_SCALE_RULE = new ColorScaleRuleData(Green, Yellow, Red);
    public static readonly ICfRuleData RYG_SCALE_RULE = new ColorScaleRuleData(Red, Yellow, Green);
    public static readonly ICfRuleData GWR_SCALE_RULE = new ColorScaleRuleData(Green, White, Red);
    public static readonly ICfRuleData RWG_SCALE_RULE = new ColorScaleRuleData(Red, White, Green);
    public static readonly ICfRuleData BWR_SCALE_RULE = new ColorScaleRuleData(Blue, White, Red);
    public static readonly ICfRuleData RWB_SCALE_RULE = new ColorScaleRuleData(Red, White, Blue);

    // Two-colour scales, named lowest-highest.
    public static readonly ICfRuleData WR_SCALE_RULE = new ColorScaleRuleData(White, Red);
    public static readonly ICfRuleData RW_SCALE_RULE = new ColorScaleRuleData(Red, White);
    public static readonly ICfRuleData GW_SCALE_RULE = new ColorScaleRuleData(Green, White);
    public static readonly ICfRuleData WG_SCALE_RULE = new ColorScaleRuleData(White, Green);
    public static readonly ICfRuleData GY_SCALE_RULE = new ColorScaleRuleData(Green, Yellow);
    public static readonly ICfRuleData YG_SCALE_RULE = new ColorScaleRuleData(Yellow, Green);

    public static readonly ICfRuleData GradienFillBlue = new DataBarRuleData(Color.FromArgb(0x63, 0x8E, 0xC6), true);
    public static readonly ICfRuleData GradienFillGreen = new DataBarRuleData(Color.FromArgb(0x63, 0xC3, 0x84), true);
    public static readonly ICfRuleData GradienFillRed = new DataBarRuleData(Color.FromArgb(0xFF, 0x55, 0x5A), true);
    public static readonly ICfRuleData GradienFillYellow = new DataBarRuleData(Color.FromArgb(0xFF, 0xB6, 0x28), true);
    public static readonly ICfRuleData GradienFillLightBlue = new DataBarRuleData(Color.FromArgb(0x00, 0x8A, 0xEF), true);
    public static readonly ICfRuleData GradienFillPurple = new DataBarRuleData(Color.FromArgb(0xD6, 0x00, 0x7B), true);
    public static readonly ICfRuleData SolidFillBlue = new DataBarRuleData(Color.FromArgb(0x63, 0x8E, 0xC6), false);
    public static readonly ICfRuleData SolidFillGreen = new DataBarRuleData(Color.FromArgb(0x63, 0xC3, 0x84), false);
    public static readonly ICfRuleData SolidFillRed = new DataBarRuleData(Color.FromArgb(0xFF, 0x55, 0x5A), false);
    public static readonly ICfRuleData SolidFillYellow = new DataBarRuleData(Color.FromArgb(0xFF, 0xB6, 0x28), false);
    public static readonly ICfRuleData SolidFillLightBlue = new DataBarRuleData(Color.FromArgb(0x00, 0x8A, 0xEF), false);
    public static readonly ICfRuleData SolidFillPurple = new DataBarRuleData(Color.FromArgb(0xD6, 0x00, 0x7B), false);

    /// <summary>
    /// An icon set rule; reverseOrder gives the highest values the last icon, showIconOnly hides
    /// the cell values.
    /// </summary>
    public static ICfRuleData CreateIconSetRule(IconSetType iconSet, bool reverseOrder, bool showIconOnly)
    {
        return new IconSetRuleData(iconSet, reverseOrder, showIconOnly);
    }
}
