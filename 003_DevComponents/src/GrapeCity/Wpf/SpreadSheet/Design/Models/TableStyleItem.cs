namespace GrapeCity.Wpf.SpreadSheet.Design.Models
{
    /// <summary>
    /// One entry of the table style gallery: the style's name and its place in the workbook's
    /// TableStyles.
    /// </summary>
    internal class TableStyleItem
    {
        public TableStyleItem(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public string Name { get; }

        public int Index { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
