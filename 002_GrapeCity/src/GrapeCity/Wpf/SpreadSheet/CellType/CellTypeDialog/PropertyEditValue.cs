namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The value of a described property while a dialog page edits it.
    /// </summary>
    internal sealed class PropertyEditValue
    {
        public PropertyEditValue(PropertyDescriptorInfo descriptor)
        {
            this.Descriptor = descriptor;
        }

        public PropertyDescriptorInfo Descriptor { get; private set; }

        public object Value { get; set; }
    }
}
