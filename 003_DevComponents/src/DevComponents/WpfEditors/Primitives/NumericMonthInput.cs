namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents editor structure that allows user to select numeric month
    /// value.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class NumericMonthInput : EditorIntegerInput
    {
    }
}
