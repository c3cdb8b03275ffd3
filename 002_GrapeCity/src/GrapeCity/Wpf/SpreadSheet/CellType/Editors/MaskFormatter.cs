namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The character filter of a character mask control: its Format says which characters a box
    /// takes, and Check (with AutoConvert) accepts or converts each typed character.
    /// </summary>
    internal class MaskFormatter : SplitTextFilter
    {
    }
}
