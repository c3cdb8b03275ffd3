/*
 * Base for segments that offer alternate text to a fields editor. A Text change lets the subclass
 * rebuild its formatter first. The base then asks the shared manager to reselect the active
 * segment and, while the UI scope is inactive, turns the holder's alternate mode on or off by
 * whether it has content. A change that throws is rolled back and reported as a FormatException.
 */
using System;
using System.Windows.Media;
using GrapeCity.Windows.Views;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal abstract class ManagedTextEditor : EditorSegment
{
    public ManagedTextEditor(FieldsEditor editor)
        : base(editor)
    {
    }

    public EditorAlternateTextManager Manager => Owner.DisplayAlternateTextManager;

    public override string Text
    {
        get
        {
            return base.Text;
        }
        set
        {
            // Null is stored as the empty string, so the comparison and the parsing both see "".
            if (value == null)
            {
                value = string.Empty;
            }

            if (base.Text != value)
            {
                string text = base.Text;
                // If setting or refreshing throws, the old text and its formatter are restored
                // before the FormatException; the owner is refreshed either way.
                try
                {
                    base.Text = value;
                    RefreshAlternateText(value);
                }
                catch
                {
                    base.Text = text;
                    RefreshAlternateText(text);
                    throw new FormatException(SR.GetString("FormatException.ValueIsNotVaild", "Text", value));
                }
                finally
                {
                    Owner.Refresh();
                }
            }
        }
    }
    public override Brush ForeColor
    {
        get
        {
            return base.ForeColor;
        }
        set
        {
            if (base.ForeColor != value)
            {
                base.ForeColor = value;
                // Repaint only when this segment is the one the holder currently shows.
                if (Manager.Holder.HasAlternateText && Manager.CurrentAlternateText == this)
                {
                    Owner.Refresh();
                }
            }
        }
    }

    protected virtual void RefreshAlternateText(string value)
    {
        Manager.SelectActiveEditor();
        // While the UI scope is active, the mode is left as it is.
        if (!Owner.UiScope.IsActive)
        {
            if (Manager.Holder.IsEmpty)
            {
                Manager.Holder.ExitAlternateMode();
            }
            else
            {
                Manager.Holder.EnterAlternateMode();
            }
        }
    }
}
