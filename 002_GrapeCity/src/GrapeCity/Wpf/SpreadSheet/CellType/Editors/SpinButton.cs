using System.Windows;
using System.Windows.Controls.Primitives;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// One of an editor's spin buttons; it repeats while held and runs its command (spin up or
    /// down) on the editor.
    /// </summary>
    public class SpinButton : RepeatButton
    {
        static SpinButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinButton), new FrameworkPropertyMetadata(typeof(SpinButton)));
            FocusableProperty.OverrideMetadata(typeof(SpinButton), new FrameworkPropertyMetadata(false));
        }
    }
}
