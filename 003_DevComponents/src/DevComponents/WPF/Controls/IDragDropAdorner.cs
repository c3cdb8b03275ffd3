using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Visual cue shown during drag-drop: the drag image under the pointer or the drop marker over a target.
    /// </summary>
    public interface IDragDropAdorner
    {
        /// <summary>
        /// Height of the adorner.
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Width of the adorner.
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Moves the adorner to the given position in adorned element coordinates.
        /// </summary>
        void SetPosition(Point position);

        /// <summary>
        /// Removes the adorner from its adorner layer.
        /// </summary>
        void Detach();
    }
}
