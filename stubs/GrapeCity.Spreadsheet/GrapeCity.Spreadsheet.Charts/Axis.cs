// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>An axis of a chart.</summary>
    public partial class Axis
    {
        internal Axis(AxisType type, AxisGroup group)
        {
            Type = type;
            Group = group;
        }

        internal AxisType Type { get; }

        internal AxisGroup Group { get; }

        public bool HasMajorGridlines { get; set; }

        public bool HasMinorGridlines { get; set; }

        public bool HasTitle { get; set; }
    }
}
