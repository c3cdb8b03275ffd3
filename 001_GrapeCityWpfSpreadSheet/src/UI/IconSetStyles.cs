using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.UI
{
    /// <summary>
    /// Icon sets by their place in the list of sets, for comparing a cell's icon set against.
    /// </summary>
    internal static class IconSetStyles
    {
        /// <summary>
        /// Three unrimmed traffic lights; the arrow and flag sets come before it.
        /// </summary>
        internal const IconSet Three_TrafficLights1 = IconSet.Three_TrafficLights1;
    }
}
