using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Per field type: which of the editor's settings a field of that type may set for itself
    /// instead of inheriting them (each field type overrides the default of these flags).
    /// </summary>
    public abstract partial class Field
    {
        /// <summary>
        /// Whether the field's type may set its own reading direction (FlowDirection) instead of
        /// the editor's.
        /// </summary>
        internal static readonly DependencyProperty IsInheritingDirectionReadingOrderPropertyOverridable = DependencyProperty.RegisterAttached(
            "IsInheritingDirectionReadingOrderOverridable", typeof(bool), typeof(Field), new PropertyMetadata(true));

        /// <summary>
        /// Whether the field's type may set its own vertical text reading order.
        /// </summary>
        internal static readonly DependencyProperty IsInheritingVerticalTextReadingOrderPropertyOverridable = DependencyProperty.RegisterAttached(
            "IsInheritingVerticalTextReadingOrderOverridable", typeof(bool), typeof(Field), new PropertyMetadata(true));

        /// <summary>
        /// Whether the field's type may set its own font instead of the editor's.
        /// </summary>
        internal static readonly DependencyProperty IsInheritingFontPropertiesPropertyOverridable = DependencyProperty.RegisterAttached(
            "IsInheritingFontPropertiesOverridable", typeof(bool), typeof(Field), new PropertyMetadata(true));
    }
}
