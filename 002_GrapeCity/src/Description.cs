/*
 * Defines the segment hierarchy behind an editor's alternate text. EditorSegment stores text and a
 * brush for an owning FieldsEditor. EditableSegment wraps each text change in an update on the
 * owner's SegmentsActionExecutor, rebuilds derived state through OnTextSet, and refreshes the
 * alternate view when it is the active segment. FormattedSegment renders its text through a
 * PatternFormatter. The SegmentAlternateTextManager reached through the owner picks the active
 * segment by asking each one NeedsActivation.
 */
using System;
using System.Windows.Media;
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Views;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal abstract class EditorSegment
{
    /// <summary>
    /// Tells SegmentAlternateTextManager whether this segment should be shown as the alternate
    /// text.
    /// </summary>
    public abstract bool NeedsActivation();

    public EditorSegment(FieldsEditor owner)
    {
        // An owner is required because derived segments reach the alternate-text manager and
        // action executor through it.
        if (owner == null) { throw new ArgumentNullException("owner"); }
        _owner = owner;
    }

    private FieldsEditor _owner;
    internal FieldsEditor Owner { get { return _owner; } }

    private string _text = string.Empty;
    public virtual string Text
    {
        get
        {
            return _text;
        }
        set
        {
            // Null is stored as empty, so Text is never null.
            if (value == null) { value = string.Empty; }

            if (_text != value)
            {
                _text = value;
            }
        }
    }

    /// <summary>
    /// Derived segments override this to render a formatted view; the base shows the raw text.
    /// </summary>
    public virtual string DisplayText { get { return _text; } }

    private Brush _foreColor;
    public virtual Brush ForeColor
    {
        get
        {
            return _foreColor;
        }
        set
        {
            if (_foreColor != value)
            {
                _foreColor = value;
            }
        }
    }
}

internal abstract class EditableSegment : EditorSegment
{
    public abstract bool TryAccept(string text);

    public EditableSegment(FieldsEditor owner) : base(owner) { }

    public SegmentAlternateTextManager AlternateManager { get { return Owner.AlternateTextManager; } }

    public override string Text
    {
        get
        {
            return base.Text;
        }
        set
        {
            if (value == null) { value = string.Empty; }

            if (base.Text != value)
            {
                // The change runs inside a BeginUpdate/EndUpdate pair, so the executor raises
                // OperationEnded for it, which SegmentAlternateTextManager handles. EndUpdate runs
                // in finally even when the new text is rejected.
                OperationContext context = Owner.SegmentsActionExecutor.BeginUpdate();
                string oldValue = base.Text;

                try
                {
                    base.Text = value;
                    // OnTextSet runs after the text is stored, so overrides rebuild formatters
                    // from the new value; if an override throws, control passes to the catch
                    // block.
                    OnTextSet(value);
                    // A view update is pushed only by the segment currently shown as alternate
                    // text, and only when the holder is a FieldEditHost.
                    if (AlternateManager.Holder.HasAlternateText
                        && AlternateManager.ActiveSegment == this)
                    {
                        FieldEditHost host = AlternateManager.Holder as FieldEditHost;
                        if (host != null)
                        {
                            host.UpdateAlternateView();
                        }
                    }
                }
                catch
                {
                    // Any failure restores the previous text and runs OnTextSet again with it, so
                    // derived state matches. It then reports a FormatException naming the rejected
                    // value.
                    base.Text = oldValue;
                    OnTextSet(oldValue);
                    throw new FormatException(SR.GetString("FormatException.ValueIsNotVaild", "Text", value));
                }
                finally
                {
                    Owner.SegmentsActionExecutor.EndUpdate(context);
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
                // A colour change on the active alternate segment repaints the owner; other
                // segments change without a repaint.
                if (AlternateManager.Holder.HasAlternateText
                    && AlternateManager.ActiveSegment == this)
                {
                    Owner.Refresh();
                }
            }
        }
    }

    /// <summary>
    /// The base reaction to a text change re-evaluates which segment is active, so overrides call
    /// it after updating their own state.
    /// </summary>
    protected virtual void OnTextSet(string text)
    {
        AlternateManager.UpdateActiveSegment();
    }
}

internal class FormattedSegment : EditableSegment
{
    public FormattedSegment(FieldsEditor owner) : base(owner) { }

    private PatternFormatter _formatter;

    protected PatternFormatter Formatter
    {
        get { return _formatter; }
    }

    public override string DisplayText
    {
        get
        {
            if (Formatter != null)
            {
                // Calls Format with SignState.None and useFields false, so it pads the owner's
                // fields, or yields an empty string when there are none.
                return Formatter.Format(Owner, SignState.None, Owner.HasFields ? Owner.Fields : null, false);
            }
            return base.DisplayText;
        }
    }

    public override bool NeedsActivation()
    {
        if (string.IsNullOrEmpty(Text))
        {
            return false;
        }
        // Shown only while the editor has no input text, and never when the pattern text is empty.
        return !Owner.HasInputText;
    }

    public override bool TryAccept(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        // Typed text equal to the rendered alternate text is accepted by clearing the owner's
        // segments; e.g. a filling pattern rendered as "___" accepts exactly "___".
        if (text == DisplayText)
        {
            Owner.Segments.Clear();
            return true;
        }
        return false;
    }

    protected override void OnTextSet(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            _formatter = null;
        }
        else
        {
            _formatter = CreateFormatter(text);
        }
        base.OnTextSet(text);
    }

    /// <summary>
    /// Subclasses override this to use another formatter type; PatternFormatter.Parse may throw on
    /// a bad pattern.
    /// </summary>
    protected virtual PatternFormatter CreateFormatter(string text)
    {
        return PatternFormatter.Parse(text);
    }
}
