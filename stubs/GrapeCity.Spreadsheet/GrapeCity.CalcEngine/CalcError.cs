// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.CalcEngine
{
    /// <summary>An error value a formula gives (#N/A, #DIV/0!, ...).</summary>
    public sealed partial class CalcError
    {
        public static readonly CalcError Null = new CalcError("#NULL!");
        public static readonly CalcError Division0 = new CalcError("#DIV/0!");
        public static readonly CalcError Value = new CalcError("#VALUE!");
        public static readonly CalcError Reference = new CalcError("#REF!");
        public static readonly CalcError Name = new CalcError("#NAME?");
        public static readonly CalcError Number = new CalcError("#NUM!");
        public static readonly CalcError NotAvailable = new CalcError("#N/A");

        private readonly string _text;

        private CalcError(string text)
        {
            _text = text;
        }

        /// <summary>The error value its text names, or null.</summary>
        public static CalcError Parse(string text)
        {
            foreach (var error in new[] { Null, Division0, Value, Reference, Name, Number, NotAvailable })
            {
                if (error._text == text)
                {
                    return error;
                }
            }
            return null;
        }

        internal ClosedXML.Excel.XLError ToXLError()
        {
            switch (_text)
            {
                case "#NULL!": return ClosedXML.Excel.XLError.NullValue;
                case "#DIV/0!": return ClosedXML.Excel.XLError.DivisionByZero;
                case "#VALUE!": return ClosedXML.Excel.XLError.IncompatibleValue;
                case "#REF!": return ClosedXML.Excel.XLError.CellReference;
                case "#NAME?": return ClosedXML.Excel.XLError.NameNotRecognized;
                case "#NUM!": return ClosedXML.Excel.XLError.NumberInvalid;
                default: return ClosedXML.Excel.XLError.NoValueAvailable;
            }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
