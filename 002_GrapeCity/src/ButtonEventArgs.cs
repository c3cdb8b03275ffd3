/*
 * Routed event arguments that record which of four button flags were set when the event was
 * raised, decoding them once in the constructor into read-only booleans.
 */
using System.Windows;

internal class ButtonEventArgs : RoutedEventArgs
{
    private bool _isFirstButton;
    private bool _isSecondButton;
    private bool _isExtraButtonOne;
    private bool _isExtraButtonTwo;

    /// <summary>
    /// With this constructor all four flags stay false.
    /// </summary>
    internal ButtonEventArgs()
    {
    }

    internal ButtonEventArgs(RoutedEvent routedEvent, object source, ButtonFlags buttons)
        : base(routedEvent, source)
    {
        // Each bit is tested separately, so any combination can be true at once.
        _isFirstButton = (buttons & ButtonFlags._nj) != 0;
        _isSecondButton = (buttons & ButtonFlags._ni) != 0;
        _isExtraButtonOne = (buttons & ButtonFlags._nk) != 0;
        _isExtraButtonTwo = (buttons & ButtonFlags._nl) != 0;
    }

    public bool IsFirstButton
    {
        get { return _isFirstButton; }
    }

    public bool IsSecondButton
    {
        get { return _isSecondButton; }
    }

    public bool IsAnyExtraButton
    {
        // True when either extra flag was set.
        get { return _isExtraButtonTwo || _isExtraButtonOne; }
    }

    public bool IsExtraButtonOne
    {
        get { return _isExtraButtonOne; }
    }

    public bool IsExtraButtonTwo
    {
        get { return _isExtraButtonTwo; }
    }
}
