namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents editor structure that allows user to select numeric minute value.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class NumericMinuteInput : EditorIntegerInput
    {
    }
}
