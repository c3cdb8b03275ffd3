// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>One edge of the borders of a range or style.</summary>
    public partial interface IBorder
    {
        BorderLineStyle LineStyle { set; }

        Color Color { set; }
    }
}
