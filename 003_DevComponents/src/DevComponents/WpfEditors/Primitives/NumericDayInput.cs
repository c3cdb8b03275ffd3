namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents editor structure that allows user to select numeric day
    /// value.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class NumericDayInput : EditorIntegerInput
    {
    }
}
