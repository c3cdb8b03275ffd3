/*
 * Carries data for a text-operation event. It holds the operation's result, an optional
 * ChangeSource that stays null until assigned, and a completion flag. All three are plain settable
 * properties, so handlers can change them.
 */
using GrapeCity.Windows.Text;
using System;

internal class TextOperationEventArgs : EventArgs
{
    private OperationResult _result;

    private ChangeSource? _secondaryValue;

    private bool _isCompleted;

    public OperationResult Result
    {
        get
        {
            return this._result;
        }
        set
        {
            this._result = value;
        }
    }

    public ChangeSource? SecondaryValue
    {
        get
        {
            return this._secondaryValue;
        }
        set
        {
            this._secondaryValue = value;
        }
    }

    public bool IsCompleted
    {
        get
        {
            return this._isCompleted;
        }
        set
        {
            this._isCompleted = value;
        }
    }

    public TextOperationEventArgs()
    {
    }
}
