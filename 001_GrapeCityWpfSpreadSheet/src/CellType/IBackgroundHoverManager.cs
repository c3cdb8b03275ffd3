namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Keeps at most one cell background lit: lighting one clears the one lit before.
    /// </summary>
    public interface IBackgroundHoverManager
    {
        /// <summary>
        /// Lights the given background, or none when it is null.
        /// </summary>
        void Highlight(IBackgroundHoverSupport backgroundHover);
    }
}
