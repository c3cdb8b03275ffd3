namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// An element that paints a hover background for its cell when its manager tells it to.
    /// </summary>
    public interface IBackgroundHoverSupport
    {
        /// <summary>
        /// Gets or sets the manager that decides which element is lit.
        /// </summary>
        IBackgroundHoverManager HoverManager { get; set; }

        /// <summary>
        /// Paints the hover background.
        /// </summary>
        void Highlight();

        /// <summary>
        /// Removes the hover background.
        /// </summary>
        void Clear();
    }
}
