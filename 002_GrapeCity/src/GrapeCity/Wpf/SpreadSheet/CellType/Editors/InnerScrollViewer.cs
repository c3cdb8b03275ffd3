/*
 * Provides a scroll viewer for cell editors that has its own default style, always lays out left
 * to right, and ignores the mouse wheel.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    internal class InnerScrollViewer : System.Windows.Controls.ScrollViewer
    {
        static InnerScrollViewer()
        {
            // Points the default style lookup at this type's own key, so a style keyed by
            // InnerScrollViewer is used instead of the plain ScrollViewer one.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(InnerScrollViewer),
                new FrameworkPropertyMetadata(typeof(InnerScrollViewer)));

            FrameworkElement.FlowDirectionProperty.OverrideMetadata(typeof(InnerScrollViewer),
                new FrameworkPropertyMetadata(FlowDirection.LeftToRight,
                    FrameworkPropertyMetadataOptions.None, null,
                    new CoerceValueCallback(CoerceFlowDirection)));

        }

        /// <summary>
        /// Ignores the base value, so any set, styled or inherited RightToLeft still resolves to
        /// LeftToRight.
        /// </summary>
        private static object CoerceFlowDirection(DependencyObject sender, object baseValue)
        {
            return FlowDirection.LeftToRight;
        }

        /// <summary>
        /// The empty body skips the base ScrollViewer handling, so wheel input does not scroll this
        /// viewer.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
        }
    }
}
