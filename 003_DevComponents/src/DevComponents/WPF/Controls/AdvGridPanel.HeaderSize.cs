namespace DevComponents.WPF.Controls
{
    public partial class AdvGridPanel
    {
        /// <summary>
        /// Recomputes the horizontal layout after the row header width changed (row headers shown or
        /// hidden); reset starts the column scroll data anew.
        /// </summary>
        internal void SetHeaderSize(bool reset)
        {
            RefreshHorizontalScroll(reset);
            InvalidateMeasure();
        }
    }
}
