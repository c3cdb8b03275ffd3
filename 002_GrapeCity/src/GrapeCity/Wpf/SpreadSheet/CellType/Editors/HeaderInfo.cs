namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What the header of a calendar item shows.
    /// </summary>
    public class HeaderInfo
    {
        private readonly string _text;

        public HeaderInfo(string text)
        {
            _text = text ?? string.Empty;
        }

        public string Text
        {
            get { return _text; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
