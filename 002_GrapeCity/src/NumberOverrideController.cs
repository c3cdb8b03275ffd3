/*
 * Alternate text holder for a number fields editor that adds an override string, which takes
 * precedence over both the alternate segment and the GcNumber display fields. Setting the override
 * turns alternate mode on, or repaints if the mode is already on. Clearing it turns the mode off
 * only when nothing else is left to show. When the editor's value changes, every display field
 * recomputes its text, and the editor repaints while alternate mode is on.
 */
using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class NumberOverrideController : DisplayFieldHolder
{
    private bool _hasOverrideText;

    private string _overrideText = string.Empty;

    public NumberOverrideController(NumberFieldsEditor owner)
        : base(owner)
    {
        owner.ValueChanged += new EventHandler(this.OnValueChanged);
    }

    public NumberFieldsEditor NumberCell => (Owner as NumberFieldsEditor)!;

    public override bool ShowsAlternateText
    {
        get
        {
            if (HasOverrideText)
            {
                return true;
            }
            return base.ShowsAlternateText;
        }
    }

    public override bool IsEmpty
    {
        get
        {
            if (HasOverrideText)
            {
                return false;
            }
            return base.IsEmpty;
        }
    }

    public bool HasOverrideText => _hasOverrideText;

    public string OverrideText => _overrideText;

    public override string CombinedText
    {
        get
        {
            if (HasOverrideText)
            {
                return OverrideText;
            }
            return base.CombinedText;
        }
    }

    internal override FieldCollection DisplayFields
    {
        get
        {
            if (NumberCell?.UiScope is GcNumber gcNumber && gcNumber.DisplayFieldSet != null)
            {
                return gcNumber.DisplayFieldSet.FieldsInternal;
            }
            return null!;
        }
    }

    /// <summary>
    /// Null becomes empty text but still counts as an override; for example, SetOverrideText(null)
    /// makes CombinedText "" and IsEmpty false.
    /// </summary>
    public void SetOverrideText(string? value)
    {
        _overrideText = value ?? string.Empty;
        if (!IsAlternateActive)
        {
            EnterAlternateMode();
        }
        else
        {
            NumberCell.Refresh();
        }
        _hasOverrideText = true;
    }

    public void ClearOverrideText()
    {
        // Does nothing when no override is set. The flag is cleared first so that IsEmpty judges
        // only the remaining segment and display fields.
        if (_hasOverrideText)
        {
            _hasOverrideText = false;
            if (IsEmpty)
            {
                ExitAlternateMode();
            }
            else
            {
                NumberCell.Refresh();
            }
        }
    }

    private void OnValueChanged(object? sender, EventArgs e)
    {
        // Display fields can be null when the UI scope is not a GcNumber, so they are checked
        // before the loop.
        if (DisplayFields != null && DisplayFields.Count > 0)
        {
            foreach (DisplayField displayField in DisplayFields)
            {
                displayField.UpdateFieldText();
            }
        }
        if (IsAlternateActive)
        {
            NumberCell.Refresh();
        }
    }
}
