namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// How a property grid reports a validation error.
    /// </summary>
    public enum ValidationErrorNotificationType
    {
        None,
        MessageBox
    }
}
