// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>Whether a cell is locked and its formula hidden while the sheet is protected.</summary>
    public partial struct Protection
    {
        public Protection(bool locked, bool hidden)
        {
            Locked = locked;
            Hidden = hidden;
            _empty = false;
        }

        public bool Locked { get; set; }

        public bool Hidden { get; set; }

        private bool _empty;

        public bool IsEmpty()
        {
            return _empty;
        }

        public static Protection Empty
        {
            get { return new Protection { _empty = true }; }
        }
    }
}
