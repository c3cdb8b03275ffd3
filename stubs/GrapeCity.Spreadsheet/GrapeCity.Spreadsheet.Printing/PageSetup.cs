// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet.Printing
{
    /// <summary>
    /// A worksheet's page setup, kept in the sheet's file model so that it is saved and opened
    /// with the workbook. Fitting to pages keeps the page counts asked for while it is off.
    /// </summary>
    public partial class PageSetup : IPageSetup
    {
        private readonly IXLPageSetup _xl;
        private int _pagesWide;
        private int _pagesTall;

        /// <summary>
        /// A fitted dimension left to follow the other one; the file writes it as 0.
        /// </summary>
        private const int Automatic = -4105;

        private bool _fitToPages;

        // ClosedXML clears its scale when given page counts and its page counts when given a
        // scale, so the scale is kept here and written to it only while fitting is off.
        private int _zoom;

        internal PageSetup(IXLPageSetup xl)
        {
            _xl = xl;
            _zoom = xl.Scale > 0 ? xl.Scale : 100;
            _fitToPages = xl.PagesWide > 0 || xl.PagesTall > 0;
            _pagesWide = xl.PagesWide > 0 ? xl.PagesWide : (xl.PagesTall > 0 ? Automatic : 1);
            _pagesTall = xl.PagesTall > 0 ? xl.PagesTall : (xl.PagesWide > 0 ? Automatic : 1);
        }

        private static int ToFile(int pages)
        {
            return pages < 0 ? 0 : pages;
        }

        public double LeftMargin
        {
            get { return _xl.Margins.Left; }
            set { _xl.Margins.Left = value; }
        }

        public double RightMargin
        {
            get { return _xl.Margins.Right; }
            set { _xl.Margins.Right = value; }
        }

        public double TopMargin
        {
            get { return _xl.Margins.Top; }
            set { _xl.Margins.Top = value; }
        }

        public double BottomMargin
        {
            get { return _xl.Margins.Bottom; }
            set { _xl.Margins.Bottom = value; }
        }

        public double HeaderMargin
        {
            get { return _xl.Margins.Header; }
            set { _xl.Margins.Header = value; }
        }

        public double FooterMargin
        {
            get { return _xl.Margins.Footer; }
            set { _xl.Margins.Footer = value; }
        }

        /// <summary>The file knows portrait and landscape only; reverse portrait is printed as portrait.</summary>
        public PageOrientation Orientation
        {
            get { return _xl.PageOrientation == XLPageOrientation.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait; }
            set { _xl.PageOrientation = value == PageOrientation.Landscape ? XLPageOrientation.Landscape : XLPageOrientation.Portrait; }
        }

        /// <summary>The file numbers paper sizes as the printer drivers do, as PaperKind does.</summary>
        public PaperSize PaperSize
        {
            get { return new PaperSize((PaperKind)(int)_xl.PaperSize); }
            set { _xl.PaperSize = (XLPaperSize)(int)value.Kind; }
        }

        public int Zoom
        {
            get { return _zoom; }
            set
            {
                _zoom = value;
                if (!_fitToPages)
                {
                    _xl.Scale = value;
                }
            }
        }

        public bool FitToPages
        {
            get { return _fitToPages; }
            set
            {
                _fitToPages = value;
                _xl.PagesWide = value ? ToFile(_pagesWide) : 0;
                _xl.PagesTall = value ? ToFile(_pagesTall) : 0;
                if (!value)
                {
                    _xl.Scale = _zoom;
                }
            }
        }

        public int FitToPagesWide
        {
            get { return _pagesWide; }
            set
            {
                _pagesWide = value;
                if (FitToPages)
                {
                    _xl.PagesWide = ToFile(value);
                }
            }
        }

        public int FitToPagesTall
        {
            get { return _pagesTall; }
            set
            {
                _pagesTall = value;
                if (FitToPages)
                {
                    _xl.PagesTall = ToFile(value);
                }
            }
        }

        /// <summary>
        /// The block printed (the file's first print area); Empty prints the used range. An area
        /// whose cells were deleted or moved away (ClosedXML keeps it as #REF!) is none.
        /// </summary>
        public Reference PrintArea
        {
            get
            {
                IXLRange area = _xl.PrintAreas.FirstOrDefault(a => a.RangeAddress.IsValid);
                if (area == null)
                {
                    return Reference.Empty;
                }
                IXLRangeAddress address = area.RangeAddress;
                return new Reference(address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1, address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1);
            }
            set
            {
                _xl.PrintAreas.Clear();
                if (!value.IsEmpty())
                {
                    _xl.PrintAreas.Add(value.Row + 1, value.Column + 1, value.Row2 + 1, value.Column2 + 1);
                }
            }
        }

        public bool PrintGridlines
        {
            get { return _xl.ShowGridlines; }
            set { _xl.ShowGridlines = value; }
        }

        public bool PrintHeadings
        {
            get { return _xl.ShowRowAndColumnHeadings; }
            set { _xl.ShowRowAndColumnHeadings = value; }
        }

        public bool BlackAndWhite
        {
            get { return _xl.BlackAndWhite; }
            set { _xl.BlackAndWhite = value; }
        }

        public bool Draft
        {
            get { return _xl.DraftQuality; }
            set { _xl.DraftQuality = value; }
        }

        public PrintErrors PrintErrors
        {
            get
            {
                switch (_xl.PrintErrorValue)
                {
                    case XLPrintErrorValues.Blank:
                        return PrintErrors.Blank;
                    case XLPrintErrorValues.Dash:
                        return PrintErrors.Dash;
                    case XLPrintErrorValues.NA:
                        return PrintErrors.NA;
                    default:
                        return PrintErrors.Displayed;
                }
            }
            set
            {
                switch (value)
                {
                    case PrintErrors.Blank:
                        _xl.PrintErrorValue = XLPrintErrorValues.Blank;
                        break;
                    case PrintErrors.Dash:
                        _xl.PrintErrorValue = XLPrintErrorValues.Dash;
                        break;
                    case PrintErrors.NA:
                        _xl.PrintErrorValue = XLPrintErrorValues.NA;
                        break;
                    default:
                        _xl.PrintErrorValue = XLPrintErrorValues.Displayed;
                        break;
                }
            }
        }
    }
}
