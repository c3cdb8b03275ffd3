// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>An icon a conditional format's icon set can show.</summary>
    public enum CfIcon
    {
        NoIcon = -1,
        GreenUpArrow,
        YellowSideArrow,
        RedDownArrow,
        GreenCircle,
        YellowCircle,
        RedCircle,
        GreenFlag,
        YellowFlag,
        RedFlag,
        GreenCheck,
        YellowExclamation,
        RedCross,
        GoldStar,
        HalfGoldStar,
        SilverStar,
    }
}
