// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public partial class TableStyleElement : ITableStyleElement
    {
        private int _stripeSize = 1;

        internal TableStyleElement(TableStyleElementType elementType)
        {
            ElementType = elementType;
            Formatting = new DifferentialFormat();
        }

        public TableStyleElementType ElementType { get; }

        public DifferentialFormat Formatting { get; internal set; }

        public bool HasFormat
        {
            get { return !Formatting.IsEmpty(); }
        }

        public IFont Font
        {
            get { return new FormatParts(Formatting); }
        }

        public IBorders Borders
        {
            get { return new FormatParts(Formatting); }
        }

        public IInterior Interior
        {
            get { return new FormatParts(Formatting); }
        }

        public int StripeSize
        {
            get { return _stripeSize; }
            set { _stripeSize = value < 1 ? 1 : value; }
        }

        internal TableStyleElement Clone()
        {
            return new TableStyleElement(ElementType) { Formatting = (DifferentialFormat)Formatting.Clone(), _stripeSize = _stripeSize };
        }
    }
}
