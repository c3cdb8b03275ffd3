/*
 * Builds request objects that describe what started an editor action: a key, typed text, loss of
 * focus, a mouse or touch event, a drop-down click or an applied template. Each static factory
 * sets Kind plus only the payload for that kind, and every other property keeps its default.
 * Outside code can read the properties but cannot set them, except NavigationKeys and
 * CaretPosition, which code in the same assembly may adjust after creation.
 */
#nullable enable
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.CellType;

internal class EditRequest
{
    /// <summary>
    /// The private constructor makes the factories below the only way to create a request.
    /// </summary>
    private EditRequest() { }

    public Key Key { get; private set; }

    public string? Text { get; private set; }

    public EditRequestKind Kind { get; private set; }

    public bool IsEnabled { get; private set; }

    /// <summary>
    /// Unlike the other properties, this one and CaretPosition have an internal setter, so they can
    /// be changed after the factory returns.
    /// </summary>
    public ProcessNavigationKeys NavigationKeys { get; internal set; }

    public EditCaretPosition CaretPosition { get; internal set; }

    public MouseButtonEventArgs? MouseArgs { get; private set; }

    public bool IsChecked { get; private set; }
    internal static EditRequest FromKey(Key key)
    {
        return new EditRequest { Key = key, Kind = EditRequestKind.KeyDown, };
    }
    internal static EditRequest FromText(string key)
    {
        return new EditRequest { Text = key, Kind = EditRequestKind.KeyPress, };
    }
    internal static EditRequest FromEmpty()
    {
        return new EditRequest { Kind = EditRequestKind.LostFocus, };
    }
    internal static EditRequest FromMouseDown(MouseButtonEventArgs e)
    {
        return new EditRequest { Kind = EditRequestKind.MouseDown, MouseArgs = e, };
    }
    internal static EditRequest FromMouseUp(MouseButtonEventArgs e)
    {
        return new EditRequest { Kind = EditRequestKind.MouseUp, MouseArgs = e, };
    }
    internal static EditRequest FromDropDownButtonClick()
    {
        return new EditRequest { Kind = EditRequestKind.DropDownButtonClick, } ;
    }
    /// <summary>
    /// The flag is stored in IsChecked, and the kind is TemplateApplied.
    /// </summary>
    internal static EditRequest FromFlag(bool hasMouseEvent)
    {
        return new EditRequest { Kind = EditRequestKind.TemplateApplied, IsChecked = hasMouseEvent, };
    }
    internal static EditRequest FromNone()
    {
        return new EditRequest { Kind = EditRequestKind.PreviewKeyDown, };
    }
    internal static EditRequest FromCancel()
    {
        return new EditRequest { Kind = EditRequestKind.PreviewMouseDown, };
    }

    internal TouchEventArgs? TouchArgs { get; private set; }

    /// <summary>
    /// Touch input is reported with the MouseDown kind and leaves MouseArgs null, so code handling
    /// MouseDown must check which of MouseArgs or TouchArgs is set.
    /// </summary>
    internal static EditRequest FromTouch(TouchEventArgs e)
    {
        return new EditRequest { Kind = EditRequestKind.MouseDown, TouchArgs = e, };
    }
}
