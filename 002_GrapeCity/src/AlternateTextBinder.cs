/*
 * Creates two editable segments and two text editors for a NumberFieldsEditor, registers them with
 * the owner's AlternateTextManager and DisplayAlternateTextManager, and exposes each one through a
 * property. Everything is created once in the constructor and never replaced, so the properties
 * always return the same instances the owner holds.
 */
using System;
using System.ComponentModel;

internal class AlternateTextBinder
{
    private EditableSegment _calendarSelection;
    private EditableSegment _calendarAlternateSelection;
    private ManagedTextEditor _displayCalendarSelection;
    private ManagedTextEditor _displayCalendarAlternateSelection;

    internal AlternateTextBinder(NumberFieldsEditor owner)
    {
        if (owner == null)
        {
            throw new ArgumentNullException("owner");
        }

        _calendarSelection = new ZeroSignField(owner);
        _calendarAlternateSelection = new PlainNumberField(owner);
        // The ZeroSignField segment is added before the PlainNumberField segment, and the
        // ZeroAwareNumberEditor before the NumberTextEditor.
        owner.AlternateTextManager.Segments.Add(_calendarSelection);
        owner.AlternateTextManager.Segments.Add(_calendarAlternateSelection);

        _displayCalendarSelection = new ZeroAwareNumberEditor(owner);
        _displayCalendarAlternateSelection = new NumberTextEditor(owner);
        owner.DisplayAlternateTextManager.Editors.Add(_displayCalendarSelection);
        owner.DisplayAlternateTextManager.Editors.Add(_displayCalendarAlternateSelection);
    }

    /// <summary>
    /// Content visibility makes the designer serialize the object's own properties rather than
    /// assign a new instance, which this getter-only property could not accept.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public EditableSegment Null
    {
        get { return _calendarAlternateSelection; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ManagedTextEditor DisplayPresenter
    {
        get { return _displayCalendarAlternateSelection; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public EditableSegment PrimaryProvider
    {
        get { return _calendarSelection; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ManagedTextEditor DisplayProvider
    {
        get { return _displayCalendarSelection; }
    }
}
