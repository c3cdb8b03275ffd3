namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents editor structure that allows user to select numeric month value
    /// from the list of supported month values.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class MonthNameInput : EditorStringListInput
    {
    }
}
