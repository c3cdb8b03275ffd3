// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Printing
{
    /// <summary>
    /// A worksheet's page setup. It starts with the values a new Excel sheet has: letter paper,
    /// portrait, 100 %, normal margins (0.7 in left and right, 0.75 in top and bottom, 0.3 in for
    /// header and footer).
    /// </summary>
    public partial class PageSetup : IPageSetup
    {
        public PageSetup()
        {
            LeftMargin = 0.7;
            RightMargin = 0.7;
            TopMargin = 0.75;
            BottomMargin = 0.75;
            HeaderMargin = 0.3;
            FooterMargin = 0.3;
            Orientation = PageOrientation.Portrait;
            PaperSize = PaperSize.Letter;
            Zoom = 100;
            FitToPagesWide = 1;
            FitToPagesTall = 1;
        }

        public double LeftMargin { get; set; }

        public double RightMargin { get; set; }

        public double TopMargin { get; set; }

        public double BottomMargin { get; set; }

        public double HeaderMargin { get; set; }

        public double FooterMargin { get; set; }

        public PageOrientation Orientation { get; set; }

        public PaperSize PaperSize { get; set; }

        /// <summary>Print scale in percent.</summary>
        public int Zoom { get; set; }

        public bool FitToPages { get; set; }

        /// <summary>0 leaves the width free; only the height is fitted then.</summary>
        public int FitToPagesWide { get; set; }

        /// <summary>0 leaves the height free; only the width is fitted then.</summary>
        public int FitToPagesTall { get; set; }

        public string PrintArea { get; set; }

        public bool PrintGridlines { get; set; }

        public bool PrintHeadings { get; set; }

        public bool BlackAndWhite { get; set; }

        public bool Draft { get; set; }

        public PrintErrors PrintErrors { get; set; }
    }
}
