namespace GrapeCity.Wpf.SpreadSheet.Design
{
    /// <summary>
    /// Something that hands back the value it was used to edit.
    /// </summary>
    internal interface IValueProvider
    {
        object Value { get; set; }
    }
}
