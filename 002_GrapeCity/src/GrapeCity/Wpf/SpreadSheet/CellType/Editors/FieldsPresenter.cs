using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The part of a fields control's template that shows what the user types into: the input
    /// container, or, for a control that only displays, the text it shows.
    /// </summary>
    public class FieldsPresenter : ContentControl
    {
        static FieldsPresenter()
        {
            FocusableProperty.OverrideMetadata(typeof(FieldsPresenter), new FrameworkPropertyMetadata(false));
            IsTabStopProperty.OverrideMetadata(typeof(FieldsPresenter), new FrameworkPropertyMetadata(false));
        }
    }
}
