// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The fill of a range or style.</summary>
    public partial interface IInterior
    {
        /// <summary>The gradient, or null.</summary>
        GradientFillEffect Gradient { get; }

        void ApplyInterior(Fill fill);
    }
}
