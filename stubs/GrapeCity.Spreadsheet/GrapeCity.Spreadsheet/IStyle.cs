// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A named cell style of a workbook.</summary>
    public partial interface IStyle
    {
        string Name { get; }

        bool BuiltIn { get; }

        IFont Font { get; }

        IBorders Borders { get; }

        IInterior Interior { get; }

        string NumberFormat { set; }

        HorizontalAlignment HorizontalAlignment { set; }

        VerticalAlignment VerticalAlignment { set; }

        bool Locked { set; }

        bool IncludeNumber { get; set; }

        bool IncludeFont { get; set; }

        bool IncludeAlignment { get; set; }

        bool IncludeBorder { get; set; }

        bool IncludePatterns { get; set; }

        bool IncludeProtection { get; set; }

        void Delete();
    }
}
