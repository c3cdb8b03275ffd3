using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.FormulaControl
{
    /// <summary>
    /// One reference found in the formula being edited: where it stands in the text, the range it
    /// names (with its $ markers) and the sheet it points to.
    /// </summary>
    internal sealed class FormulaSelectionItem
    {
        internal FormulaSelectionItem(int start, int length, RangeReference range, object startSource, object endSource)
        {
            Start = start;
            Length = length;
            Range = range;
            StartSource = startSource;
            EndSource = endSource;
        }

        /// <summary>The index of the reference's first character in the formula text.</summary>
        internal int Start { get; set; }

        internal int Length { get; set; }

        /// <summary>The range with its relation markers; setting it moves the reference.</summary>
        internal RangeReference Range { get; set; }

        /// <summary>The sheet named before the reference, or null for the edited sheet.</summary>
        internal object StartSource { get; }

        /// <summary>The second sheet of a 3-D reference, or null.</summary>
        internal object EndSource { get; }

        /// <summary>
        /// Whether the mouse is over the reference's frame, which then shows its handles.
        /// </summary>
        internal bool IsMouseOvering { get; set; }

        /// <summary>The range as plain rows and columns; -1 stands for a whole row or column.</summary>
        internal Reference AbsoluteRange => new Reference(Range.Row, Range.Column, Range.Row2, Range.Column2);
    }
}
