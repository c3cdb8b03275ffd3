namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents editor structure that allows user to select the hour period
    /// from a list.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class HourPeriodInput : EditorStringListInput
    {
        /// <summary>
        /// <see cref="HourPeriodInput"/> constructor.
        /// </summary>
        public HourPeriodInput()
            : base()
        {
        }
    }
}
