using System;
using System.Collections.ObjectModel;

/// <summary>
/// An observable collection that stays empty; adding or setting an item throws.
/// </summary>
internal class EmptyObservableCollection : ObservableCollection<Object>
{
    protected override void InsertItem(int index, Object item)
    {
        throw new NotSupportedException();
    }

    protected override void SetItem(int index, Object item)
    {
        throw new NotSupportedException();
    }
}
