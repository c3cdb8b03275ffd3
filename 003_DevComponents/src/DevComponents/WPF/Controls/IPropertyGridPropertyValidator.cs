namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Checks a property grid property's value; returns an error message, or null when the value is valid.
    /// </summary>
    public interface IPropertyGridPropertyValidator
    {
        string Validate(PropertyGridProperty property);
    }
}
