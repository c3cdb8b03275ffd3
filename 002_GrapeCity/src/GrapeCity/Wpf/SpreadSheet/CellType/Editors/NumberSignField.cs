using System.ComponentModel;
using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The sign in front of or behind a number: it shows the positive or negative pattern of its
    /// sign segment.
    /// </summary>
    public abstract class NumberSignField : NumberField
    {
        private SignState _storedSign = SignState.None;

        internal SignSegment SignSegment
        {
            get { return Segment as SignSegment; }
        }

        /// <summary>
        /// The sign the segment holds now.
        /// </summary>
        internal SignState SignState
        {
            get
            {
                SignSegment segment = SignSegment;
                return segment == null ? SignState.None : segment.Sign;
            }
        }

        /// <summary>
        /// The sign of the committed value the field shows while the editor shows its fields.
        /// </summary>
        internal SignState StoredSign
        {
            get { return _storedSign; }
            set { _storedSign = value; }
        }

        /// <summary>
        /// The sign the shown text stands for: the negative or positive pattern, else the
        /// segment's sign.
        /// </summary>
        internal SignState ParsedSign
        {
            get
            {
                SignSegment segment = SignSegment;
                if (segment == null)
                {
                    return _storedSign;
                }
                string text = DisplayText ?? string.Empty;
                if (text.Length > 0 && text == segment.NegativePattern)
                {
                    return SignState.Negative;
                }
                if (text.Length > 0 && text == segment.PositivePattern)
                {
                    return SignState.Positive;
                }
                return segment.Sign;
            }
        }

        internal override bool IsInputable
        {
            get { return false; }
        }

        /// <summary>
        /// While the editor shows its committed value, the field shows the stored sign.
        /// </summary>
        internal override void RefreshDisplayText()
        {
            SignSegment segment = SignSegment;
            NumberFieldsEditor editor = Parent;
            if (segment != null && editor != null && editor.FieldsActive)
            {
                switch (_storedSign)
                {
                    case SignState.Negative:
                        DisplayText = segment.NegativePattern;
                        return;
                    case SignState.Positive:
                        DisplayText = segment.PositivePattern;
                        return;
                }
            }
            base.RefreshDisplayText();
        }

        internal override CellEditorVisual CreateState()
        {
            return new FieldTextVisual(this);
        }
    }

    [DesignTimeVisible(false)]
    public class NumberSignPrefixField : NumberSignField
    {
        internal override ISegment Segment
        {
            get { return NumberSegments == null ? null : NumberSegments.LeadingSign; }
        }
    }

    [DesignTimeVisible(false)]
    public class NumberSignSuffixField : NumberSignField
    {
        internal override ISegment Segment
        {
            get { return NumberSegments == null ? null : NumberSegments.TrailingSign; }
        }
    }
}
