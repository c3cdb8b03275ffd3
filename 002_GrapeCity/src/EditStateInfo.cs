/*
 * Event data that carries the ExitKey that ended an edit, fixed at construction, and an IsCanceled
 * flag that handlers may set.
 */
using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class EditStateInfo : EventArgs
{
    private readonly ExitKey _key;

    public ExitKey Key
    {
        get { return _key; }
    }

    public bool IsCanceled
    {
        get { return _isCanceled; }
        set { _isCanceled = value; }
    }

    private bool _isCanceled;

    public EditStateInfo(ExitKey key)
    {
        _key = key;
    }
}
