namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// The style names a StyleNameEditor offers; the editor takes a fresh one each time it marks
    /// the selected name.
    /// </summary>
    internal class StyleNameSource
    {
    }
}
