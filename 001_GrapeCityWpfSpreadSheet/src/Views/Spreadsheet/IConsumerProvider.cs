using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// An element that starts a mouse interaction (resizing a header, dragging a selection, ...)
    /// when it is pressed: the pane asks it for the consumer that then gets the mouse until release.
    /// </summary>
    internal interface IConsumerProvider
    {
        InteractionConsumer GetConsumer(MouseButtonEventArgs e);

        bool IsConsummerAvailable(MouseButtonEventArgs e);

        /// <summary>
        /// Whether a right click over the element may still change the selection.
        /// </summary>
        bool IsAllowSelectionLayerHandleRightClick();

        /// <summary>
        /// Whether pressing the element ends a running cell edit.
        /// </summary>
        bool ShouldStopEditing(BelnoRex spread, MouseButtonEventArgs e);
    }
}
