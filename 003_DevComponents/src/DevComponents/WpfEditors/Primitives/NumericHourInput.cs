namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents editor structure that allows user to select numeric hour value.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class NumericHourInput : EditorIntegerInput
    {
    }
}
