namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// A cell editor whose value can be stepped up or down on request.
    /// </summary>
    internal interface IAllowSpinElement
    {
        void SpinUp();

        void SpinDown();
    }
}
