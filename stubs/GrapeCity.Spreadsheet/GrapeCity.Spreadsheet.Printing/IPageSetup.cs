// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Printing
{
    /// <summary>How a worksheet is laid out on printed pages. Margins are in inches.</summary>
    public partial interface IPageSetup
    {
        double LeftMargin { get; set; }

        double RightMargin { get; set; }

        double TopMargin { get; set; }

        double BottomMargin { get; set; }

        double HeaderMargin { get; set; }

        double FooterMargin { get; set; }

        PageOrientation Orientation { get; set; }

        PaperSize PaperSize { get; set; }

        /// <summary>Print scale in percent; used when FitToPages is off.</summary>
        int Zoom { get; set; }

        /// <summary>When on, the sheet is scaled to FitToPagesWide by FitToPagesTall pages instead of by Zoom.</summary>
        bool FitToPages { get; set; }

        int FitToPagesWide { get; set; }

        int FitToPagesTall { get; set; }

        /// <summary>The block printed; Empty prints the used range.</summary>
        Reference PrintArea { get; set; }

        bool PrintGridlines { get; set; }

        bool PrintHeadings { get; set; }

        bool BlackAndWhite { get; set; }

        bool Draft { get; set; }

        PrintErrors PrintErrors { get; set; }
    }
}
