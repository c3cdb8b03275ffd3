namespace DevComponents.WPF.Controls
{
    public partial class ColumnDefinitionCollection
    {
        /// <summary>
        /// The anchor of a Shift-click column range: the column selected last on its own; null before
        /// any column was selected.
        /// </summary>
        internal ColumnDefinition SelectionExtent { get; set; }
    }
}
