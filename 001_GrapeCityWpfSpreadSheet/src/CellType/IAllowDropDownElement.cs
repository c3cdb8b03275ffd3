namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// An editor with a drop-down. The control leaves focus alone while the drop-down is open, and
    /// can open it on request.
    /// </summary>
    public interface IAllowDropDownElement
    {
        /// <summary>
        /// Opens the drop-down.
        /// </summary>
        void ShowDropDown();

        /// <summary>
        /// Gets whether the drop-down is open.
        /// </summary>
        bool IsDropDownOpened { get; }
    }
}
