using System;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// An editor whose text may be a formula, so that references can be picked on the sheet while
    /// it has the caret: the control reads its text and caret, colours the references it finds
    /// and writes picked references into it.
    /// </summary>
    public interface IFormulaEditor
    {
        /// <summary>Gets or sets the editor's text.</summary>
        string Text { get; set; }

        /// <summary>Whether the editor takes formulas at all.</summary>
        bool IsSupportedFormula { get; }

        Brush Foreground { get; }

        /// <summary>The caret position in the text; -1 when unknown.</summary>
        int CurrentPosition { get; }

        int SelectionStart { get; set; }

        int SelectionLength { get; }

        /// <summary>Whether picked references are written relative ("A1") rather than absolute.</summary>
        bool FormulaAsRelative { get; }

        /// <summary>Whether a picked reference is being appended at the caret.</summary>
        bool IsAppendingMode { get; set; }

        /// <summary>Whether references to other sheets carry the sheet name.</summary>
        bool IncludeReferenceSource { get; }

        /// <summary>Whether the sheet of the first reference is shown while the editor is open.</summary>
        bool FocusOnWorkingSheet { get; }

        /// <summary>Whether references may be picked on other sheets.</summary>
        bool CanChangeReferenceSource { get; }

        bool IncludeStructureObjectReference { get; }

        /// <summary>Whether a formula must start with "=".</summary>
        bool StartWithEqualSign { get; }

        event EventHandler TextChanged;

        event EventHandler FormulaChanged;

        event EventHandler<KeyEventArgs> OnKeyDown;

        event EventHandler Clicked;

        void SelectEntireText();

        /// <summary>Colours the characters start..limit-1; a null brush removes the colour.</summary>
        void ApplyStyleForRange(int start, int limit, Brush color);
    }
}
