using System.Windows;
using System.Windows.Controls.Primitives;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A thumb placed at a corner of the drop-down panel; ResizeGrid reads its Location to turn a
    /// drag into growth or shrinking of the panel.
    /// </summary>
    internal class ResizeGripThumb : Thumb
    {
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(
            "Location",
            typeof(GripLocation),
            typeof(ResizeGripThumb),
            new FrameworkPropertyMetadata(GripLocation.BottomRight));

        public GripLocation Location
        {
            get
            {
                return (GripLocation)GetValue(LocationProperty);
            }
            set
            {
                SetValue(LocationProperty, value);
            }
        }
    }
}
