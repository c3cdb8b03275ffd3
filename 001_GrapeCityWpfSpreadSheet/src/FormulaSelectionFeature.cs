using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.FormulaControl;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Picking references for the formula being edited: finds the references in the editor's text
    /// (FormulaSelectionItems), tells whether the caret stands where a reference can go
    /// (InputableRange), and through its connector writes picked or moved references into the text.
    /// </summary>
    internal sealed class FormulaSelectionFeature
    {
        internal FormulaSelectionFeature(BelnoRex spread)
        {
            Spread = spread;
            FormulaEditorConnector = new FormulaEditorConnector(this);
        }

        internal BelnoRex Spread { get; }

        internal List<FormulaSelectionItem> FormulaSelectionItems { get; } = new List<FormulaSelectionItem>();

        /// <summary>
        /// The references on the active sheet that the formula names, as the sheet highlights them.
        /// </summary>
        internal List<Reference> FormulaChoosingRanges { get; } = new List<Reference>();

        internal FormulaEditorConnector FormulaEditorConnector { get; }

        /// <summary>
        /// Whether a picked reference is being appended to the formula right now.
        /// </summary>
        internal bool IsInputingRangeRef => FormulaEditorConnector._appendingParamInfo.IsAppending;

        /// <summary>
        /// Whether the caret of the editor stands where a reference can be inserted: the text is a
        /// formula and the character before the caret starts an argument or operand.
        /// </summary>
        internal bool InputableRange
        {
            get
            {
                IFormulaEditor editor = FormulaEditorConnector.Editor;
                if (editor == null || !editor.IsSupportedFormula)
                {
                    return false;
                }
                return FormulaReferenceParser.IsReferencePosition(editor.Text, editor.CurrentPosition, editor.StartWithEqualSign);
            }
        }

        /// <summary>
        /// Connects the editor that now has the formula: a formula editor as it is, a text box
        /// through an adapter; null disconnects.
        /// </summary>
        internal void SetEditor(object editor)
        {
            IFormulaEditor formulaEditor = editor as IFormulaEditor;
            if (formulaEditor == null && editor is TextBox textBox)
            {
                formulaEditor = new TextBoxFormulaEditor(textBox);
            }
            else if (formulaEditor == null && editor is GcFormulaBar formulaBar)
            {
                formulaEditor = new TextBoxFormulaEditor(formulaBar.formulaTextBox);
            }
            FormulaEditorConnector.Editor = formulaEditor;
            Parse();
        }

        internal void ClearFormulaSelectionItems()
        {
            FormulaSelectionItems.Clear();
            FormulaChoosingRanges.Clear();
        }

        /// <summary>
        /// Finds the references of the editor's formula again.
        /// </summary>
        internal void Parse()
        {
            FormulaSelectionItems.Clear();
            IFormulaEditor editor = FormulaEditorConnector.Editor;
            if (editor == null || !editor.IsSupportedFormula)
            {
                return;
            }
            Worksheet sheet = Spread.WorkingWorksheet ?? Spread.ActiveSheet;
            Workbook workbook = sheet?.Workbook;
            FormulaSelectionItems.AddRange(FormulaReferenceParser.FindReferences(editor.Text, name => workbook?.Worksheets[name]));
        }

    }
}
