namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A field whose value steps up or down, by its own increment or a given one.
    /// </summary>
    internal interface ISpinable
    {
        void DoSpinUp();

        void DoSpinUp(int increment);

        void DoSpinDown();

        void DoSpinDown(int increment);
    }
}
