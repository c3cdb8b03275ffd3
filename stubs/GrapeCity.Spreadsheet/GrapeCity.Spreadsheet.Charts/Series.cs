// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>A series of a chart object.</summary>
    public partial class Series : ISeries
    {
        private readonly string _name;

        internal Series(string name, ChartType chartType, int pointCount)
        {
            _name = name;
            NameCell = Reference.Empty;
            ChartType = chartType;
            Points = new Points(this, pointCount);
            DataLabels = new DataLabels();
            Visible = true;
        }

        /// <summary>The text of the heading cell that names the series, so it follows edits of that cell; the name it was read with when it has none.</summary>
        public string Name
        {
            get { return NameCell.IsEmpty() || Owner == null ? _name : ChartObject.Text(Owner.WorksheetDrawing.Worksheet.GetValue(NameCell.Row, NameCell.Column)); }
        }

        /// <summary>The heading cell the series' name is read from; empty when the source has no heading.</summary>
        internal Reference NameCell { get; set; }

        /// <summary>The chart the series belongs to.</summary>
        internal ChartObject Owner { get; set; }

        public ChartType ChartType { get; set; }

        public AxisGroup AxisGroup { get; set; }

        /// <summary>False when the series' cells are hidden and the chart leaves them out.</summary>
        public bool Visible { get; internal set; }

        public Points Points { get; private set; }

        public DataLabels DataLabels { get; private set; }

        /// <summary>The cells holding the series' values, one a point.</summary>
        internal Reference Values { get; set; }

        public bool ShowDataLabels
        {
            get { return DataLabels.Visible; }
        }

        internal ErrorBarType ErrorBarType { get; set; }

        /// <summary>The size of the error bars: a percentage, or a number of standard deviations.</summary>
        internal int ErrorBarAmount { get; set; }

        internal Series Clone()
        {
            Series copy = (Series)MemberwiseClone();
            copy.DataLabels = DataLabels.Clone();
            return copy;
        }
    }
}
