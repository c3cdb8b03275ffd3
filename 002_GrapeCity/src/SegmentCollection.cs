using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GrapeCity.Windows.Text;

/// <summary>
/// The segments of a FieldEditHost, in display order. Between BeginUpdate and EndUpdate no change
/// is reported; the outermost EndUpdate reports one Reset if anything changed.
/// </summary>
internal class SegmentCollection : ObservableCollection<ISegment>
{
    private int _updateCount;
    private bool _changedWhileUpdating;
    private int _textUpdateDisabledCount;

    public bool IsUpdating
    {
        get
        {
            return _updateCount > 0;
        }
    }

    /// <summary>
    /// True inside a DisableTextUpdateScope; the host then publishes no text change.
    /// </summary>
    public bool IsTextUpdateDisabled
    {
        get
        {
            return _textUpdateDisabledCount > 0;
        }
    }

    public void BeginUpdate()
    {
        _updateCount++;
    }

    public void EndUpdate()
    {
        if (_updateCount <= 0)
        {
            return;
        }

        _updateCount--;
        if (_updateCount == 0 && _changedWhileUpdating)
        {
            _changedWhileUpdating = false;
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public IDisposable DisableTextUpdateScope()
    {
        _textUpdateDisabledCount++;
        return new TextUpdateScope(this);
    }

    /// <summary>
    /// Index of the first segment at or after startIndex that is a T and matches the filter, or
    /// -1.
    /// </summary>
    public int FindIndexOfSegment<T>(int startIndex, ISegmentFilter filter) where T : ISegment
    {
        for (int i = Math.Max(0, startIndex); i < Count; i++)
        {
            if (this[i] is T && (filter == null || filter.Matches(this[i])))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Index of the last segment at or before startIndex that is a T and matches the filter, or
    /// -1.
    /// </summary>
    public int FindLastIndexOfSegment<T>(int startIndex, ISegmentFilter filter) where T : ISegment
    {
        for (int i = Math.Min(Count - 1, startIndex); i >= 0; i--)
        {
            if (this[i] is T && (filter == null || filter.Matches(this[i])))
            {
                return i;
            }
        }

        return -1;
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (IsUpdating)
        {
            _changedWhileUpdating = true;
            return;
        }

        base.OnCollectionChanged(e);
    }

    private sealed class TextUpdateScope : IDisposable
    {
        private SegmentCollection _owner;

        public TextUpdateScope(SegmentCollection owner)
        {
            _owner = owner;
        }

        public void Dispose()
        {
            if (_owner != null)
            {
                _owner._textUpdateDisabledCount--;
                _owner = null;
            }
        }
    }
}
