/*
 * Holds the alternate text segment that a fields editor may show in place of its own text, plus a
 * separate flag for whether alternate display mode is on. Segments pick what is shown through
 * SetAlternateText and ClearAlternateText, and callers switch the mode with EnterAlternateMode and
 * ExitAlternateMode. The two states are set independently, so the mode flag can stay on after the
 * segment is cleared. Subclasses override ShowsAlternateText, IsEmpty and CombinedText to add
 * other display content.
 */
using System;
using GrapeCity.Windows.Views;

internal class AlternateTextHolder : IAlternateTextHolder
{
    private FieldsEditor _owner;
    private bool _isAlternateActive;
    private EditorSegment? _alternateText;
    /// <summary>
    /// Kept in step with _alternateText by SetAlternateText and ClearAlternateText, so
    /// AlternateText is non-null only while this is true.
    /// </summary>
    private bool _hasAlternateText;

    public AlternateTextHolder(FieldsEditor owner)
    {
        if (owner == null)
        {
            throw new ArgumentNullException("owner");
        }
        _owner = owner;
    }

    internal FieldsEditor Owner => _owner;

    public virtual bool ShowsAlternateText => HasAlternateText;

    public virtual bool IsEnabled => Owner.Enabled;

    public virtual bool IsEmpty
    {
        get
        {
            if (HasAlternateText)
            {
                return false;
            }
            return true;
        }
    }

    public bool IsAlternateActive => _isAlternateActive;

    public virtual string CombinedText
    {
        get
        {
            if (HasAlternateText)
            {
                return AlternateText.DisplayText;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Null before any SetAlternateText and after ClearAlternateText; check HasAlternateText first,
    /// as CombinedText does.
    /// </summary>
    public EditorSegment AlternateText => _alternateText!;

    public bool HasAlternateText => _hasAlternateText;

    public void SetAlternateText(EditorSegment alternateText)
    {
        if (alternateText == null)
        {
            throw new ArgumentNullException("alternateText");
        }
        _alternateText = alternateText;
        _hasAlternateText = true;
    }

    public void ClearAlternateText()
    {
        _alternateText = null;
        _hasAlternateText = false;
    }

    internal void ExitAlternateMode()
    {
        if (!_isAlternateActive)
        {
            return;
        }
        _isAlternateActive = false;
    }

    internal void EnterAlternateMode()
    {
        if (_isAlternateActive)
        {
            return;
        }
        _isAlternateActive = true;
    }
}
