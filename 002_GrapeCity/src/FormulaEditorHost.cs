/*
 * Wraps an existing IFormulaEditor in a Border and forwards every interface member to it
 * unchanged. The constructor keeps the editor as the target for all calls and also puts it in the
 * Border as Child, so the same object is both shown and queried. Every member is an explicit
 * interface implementation, so it can be reached only through an IFormulaEditor reference and
 * never through the host's own Border members.
 */
using GrapeCity.Wpf.SpreadSheet;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

internal sealed class FormulaEditorHost : Border, IFormulaEditor
{
    private IFormulaEditor _internal;
    public FormulaEditorHost(IFormulaEditor edit)
    {
        _internal = edit;
        // The editor must also be a UIElement; any other IFormulaEditor makes this cast throw
        // InvalidCastException, and the host is never built.
        Child = (UIElement)edit;
    }

    bool IFormulaEditor.IsSupportedFormula => _internal.IsSupportedFormula;

    Brush IFormulaEditor.Foreground => _internal.Foreground;

    int IFormulaEditor.CurrentPosition => _internal.CurrentPosition;

    /// <summary>
    /// Setting the selection start writes through to the wrapped editor, while SelectionLength
    /// stays read-only here.
    /// </summary>
    int IFormulaEditor.SelectionStart { get => _internal.SelectionStart; set => _internal.SelectionStart = value; }
    int IFormulaEditor.SelectionLength => _internal.SelectionLength;

    bool IFormulaEditor.FormulaAsRelative => _internal.FormulaAsRelative;

    bool IFormulaEditor.IsAppendingMode { get => _internal.IsAppendingMode;
        set => _internal.IsAppendingMode = value; }
    bool IFormulaEditor.IncludeReferenceSource => _internal.IncludeReferenceSource;

    bool IFormulaEditor.FocusOnWorkingSheet => _internal.FocusOnWorkingSheet;

    bool IFormulaEditor.CanChangeReferenceSource => _internal.CanChangeReferenceSource;

    bool IFormulaEditor.IncludeStructureObjectReference => _internal.IncludeStructureObjectReference;

    bool IFormulaEditor.StartWithEqualSign => _internal.StartWithEqualSign;

    /// <summary>
    /// The event accessors pass handlers straight to the wrapped editor instead of storing them
    /// here, so removing a handler through the host detaches it from that editor.
    /// </summary>
    event EventHandler IFormulaEditor.TextChanged
    {
        add
        {
            _internal.TextChanged += value;
        }

        remove
        {
            _internal.TextChanged -= value;
        }
    }

    event EventHandler IFormulaEditor.FormulaChanged
    {
        add
        {
            _internal.FormulaChanged += value;
        }

        remove
        {
            _internal.FormulaChanged -= value;
        }
    }

    event EventHandler<KeyEventArgs> IFormulaEditor.OnKeyDown
    {
        add
        {
            _internal.OnKeyDown += value;
        }

        remove
        {
            _internal.OnKeyDown -= value;
        }
    }

    event EventHandler IFormulaEditor.Clicked
    {
        add
        {
            _internal.Clicked += value;
        }

        remove
        {
            _internal.Clicked -= value;
        }
    }

    void IFormulaEditor.SelectEntireText()
    {
        _internal.SelectEntireText();
    }

    void IFormulaEditor.ApplyStyleForRange(int start, int length, Brush brush)
    {
        _internal.ApplyStyleForRange(start, length, brush);
    }

    string IFormulaEditor.Text { get => _internal.Text; set => _internal.Text = value; }
}
