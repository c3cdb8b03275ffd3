/*
 * Keeps the list of text segments that can supply a fields editor's alternate text and picks which
 * one the holder shows. SelectActiveEditor walks the list in order and gives the holder the first
 * segment that asks for activation, or clears the holder when none does. List order therefore sets
 * priority. Segments call it from RefreshAlternateText whenever their text changes.
 */
using System;
using GrapeCity.Windows.Views;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class EditorAlternateTextManager
{
    private FieldsEditor _owner;
    private AlternateTextHolder _controller;
    /// <summary>
    /// Exposed as Editors; insertion order decides which segment wins in SelectActiveEditor.
    /// </summary>
    private NotifyCollection<ManagedTextEditor> _displayAlternateTexts = new();

    public EditorAlternateTextManager(FieldsEditor owner, AlternateTextHolder alternateTextHolder)
    {
        if (owner == null)
        {
            throw new ArgumentNullException("owner");
        }

        if (alternateTextHolder == null)
        {
            throw new ArgumentNullException("alternateTextHolder");
        }

        _owner = owner;
        _controller = alternateTextHolder;
    }

    public FieldsEditor Owner => _owner;

    public EditorSegment CurrentAlternateText => _controller.AlternateText;

    public AlternateTextHolder Holder => _controller;

    public NotifyCollection<ManagedTextEditor> Editors => _displayAlternateTexts;

    public void SelectActiveEditor()
    {
        foreach (ManagedTextEditor displayAlternateText in Editors)
        {
            if (displayAlternateText.NeedsActivation())
            {
                Holder.SetAlternateText(displayAlternateText);
                return;
            }
        }
        Holder.ClearAlternateText();
    }
}
