using System.Windows;
using System.Windows.Controls.Primitives;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The button that opens and closes an editor's drop-down; checked while it is open.
    /// </summary>
    public class DropDownButton : ToggleButton
    {
        static DropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
            FocusableProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// A click does not check the button by itself: the editor opens or closes its drop-down,
        /// and the button's check state follows that.
        /// </summary>
        protected override void OnToggle()
        {
        }
    }
}
