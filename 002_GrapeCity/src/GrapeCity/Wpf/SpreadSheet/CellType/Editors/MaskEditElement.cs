namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The mask a mask cell type keeps to format and parse cell values with its settings; it is
    /// never shown.
    /// </summary>
    internal class MaskEditElement : GcMask
    {
        public MaskEditElement()
        {
        }
    }
}
