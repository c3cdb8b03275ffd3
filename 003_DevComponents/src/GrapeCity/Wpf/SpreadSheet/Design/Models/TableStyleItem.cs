namespace GrapeCity.Wpf.SpreadSheet.Design.Models
{
    /// <summary>
    /// One entry of the table style gallery: the style's name.
    /// </summary>
    internal class TableStyleItem
    {
        public TableStyleItem(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
