// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public enum IconSetType
    {
        ThreeArrowsColored,
        ThreeArrowsGray,
        ThreeFlags,
        ThreeTrafficLightsUnrimmed,
        ThreeTrafficLightsRimmed,
        ThreeSigns,
        ThreeSymbolsCircled,
        ThreeSymbolsUncircled,
        FourArrowsColored,
        FourArrowsGray,
        FourRedToBlack,
        FourRatings,
        FourTrafficLights,
        FiveArrowsColored,
        FiveArrowsGray,
        FiveRatings,
        FiveQuarters,
        ThreeStars,
        ThreeTriangles,
        FiveBoxes,
    }
}
