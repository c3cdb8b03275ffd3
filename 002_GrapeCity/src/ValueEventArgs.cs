/*
 * Event data carrying a settable ButtonFlags value, which starts as ButtonFlags.None with the
 * parameterless constructor.
 */
using System;

internal class ValueEventArgs : EventArgs
{
    private ButtonFlags flags;

    public ValueEventArgs()
        : this(ButtonFlags.None)
    { }

    public ValueEventArgs(ButtonFlags tag)
    {
        flags = tag;
    }

    public ButtonFlags Value
    {
        get { return flags; }
        set { flags = value; }
    }
}
