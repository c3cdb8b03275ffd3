namespace GrapeCity.Windows.Text
{
    /// <summary>
    /// Text with a selection.
    /// </summary>
    internal interface IText
    {
    }
}
