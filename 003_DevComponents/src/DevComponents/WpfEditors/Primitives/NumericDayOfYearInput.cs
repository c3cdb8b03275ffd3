namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents editor structure that allows user to select numeric day or year
    /// value.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class NumericDayOfYearInput : EditorIntegerInput
    {
    }
}
