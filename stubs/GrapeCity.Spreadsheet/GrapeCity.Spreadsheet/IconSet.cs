// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// The icon set an icon is drawn from, numbered as IconSetType; NotSet (after every built-in
    /// set) for no set.
    /// </summary>
    public enum IconSet
    {
        Three_TrafficLights1 = IconSetType.ThreeTrafficLightsUnrimmed,
        NotSet = IconSetType.FiveBoxes + 1,
    }
}
