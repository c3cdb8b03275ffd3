using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Literal text between the parts of a date-time control's input format; the caret passes
    /// over it.
    /// </summary>
    public class DateLiteralField : DateField
    {
        private LiteralSegment _segment;

        public DateLiteralField()
        {
        }

        public DateLiteralField(string text)
        {
            Text = text;
        }

        internal override ISegment Segment
        {
            get { return _segment; }
        }

        internal override void OnAttached()
        {
            _segment = new LiteralSegment(Text);
        }

        internal override void OnDetach()
        {
            _segment = null;
        }
    }
}
