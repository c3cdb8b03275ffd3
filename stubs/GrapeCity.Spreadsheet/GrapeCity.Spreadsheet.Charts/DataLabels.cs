// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>
    /// The data labels of a series. A point's label follows the series' position until it is
    /// given its own.
    /// </summary>
    public partial class DataLabels
    {
        private readonly System.Collections.Generic.Dictionary<int, DataLabel> _points =
            new System.Collections.Generic.Dictionary<int, DataLabel>();

        public DataLabelPosition Position { get; set; }

        /// <summary>Whether the labels are shown at all.</summary>
        internal bool Visible { get; set; }

        /// <summary>The shape the labels are drawn in; None draws plain text.</summary>
        internal GrapeCity.Spreadsheet.Drawing.AutoShapeType Shape { get; set; }

        public DataLabel this[int pointIndex]
        {
            get
            {
                DataLabel label;
                if (!_points.TryGetValue(pointIndex, out label))
                {
                    label = new DataLabel(this);
                    _points.Add(pointIndex, label);
                }
                return label;
            }
        }

        /// <summary>The labels single points were given, by point.</summary>
        internal System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, DataLabel>> Own
        {
            get { return _points; }
        }

        internal DataLabels Clone()
        {
            DataLabels copy = new DataLabels { Position = Position, Visible = Visible, Shape = Shape };
            foreach (var pair in _points)
            {
                copy._points.Add(pair.Key, new DataLabel(copy) { OwnPosition = pair.Value.OwnPosition, OwnVisible = pair.Value.OwnVisible });
            }
            return copy;
        }

        /// <summary>Drops what single points set for themselves, so that they follow the series again.</summary>
        internal void Reset()
        {
            _points.Clear();
        }
    }

    /// <summary>The data label of one point.</summary>
    public partial class DataLabel
    {
        private readonly DataLabels _owner;

        internal DataLabel(DataLabels owner)
        {
            _owner = owner;
        }

        internal DataLabelPosition? OwnPosition { get; set; }

        internal bool? OwnVisible { get; set; }

        /// <summary>Whether this point's label is shown: its own setting, else the series'.</summary>
        internal bool Visible
        {
            get { return OwnVisible ?? _owner.Visible; }
        }

        public DataLabelPosition Position
        {
            get { return OwnPosition ?? _owner.Position; }
            set { OwnPosition = value; }
        }
    }
}
