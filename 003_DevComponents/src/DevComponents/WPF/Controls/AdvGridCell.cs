using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents and AdvGrid cell.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class AdvGridCell : AdvCellControl
    {
        #region Resource Keys
        /// <summary>
        /// Resource key for internal content <see cref="Padding"/> property.
        /// </summary>
        public static readonly ComponentResourceKey PaddingKey = new ComponentResourceKey(typeof(AdvGridCell), "PaddingKey");
        /// <summary>
        /// Resource key for internal content <see cref="Foreground"/> property.
        /// </summary>
        public static readonly ComponentResourceKey ForegroundKey = new ComponentResourceKey(typeof(AdvGridCell), "ForegroundKey");

        /// <summary>
        /// Resource key for <see cref="IsSelected">selected</see> state <see cref="Border.BorderBrush"/> property.
        /// </summary>
        public static readonly ComponentResourceKey IsSelectedBorderBrushKey = new ComponentResourceKey(typeof(AdvGridCell), "IsSelectedBorderBrushKey");

        /// <summary>
        /// Resource key for <see cref="IsSelected">selected</see> state <see cref="Border.Background"/> property.
        /// </summary>
        public static readonly ComponentResourceKey IsSelectedBackgroundKey = new ComponentResourceKey(typeof(AdvGridCell), "IsSelectedBackgroundKey");

        /// <summary>
        /// Resource key for <see cref="IsHighlighted">highlighted</see> state <see cref="Border.BorderBrush"/> property.
        /// </summary>
        public static readonly ComponentResourceKey IsHighlightedBorderBrushKey = new ComponentResourceKey(typeof(AdvGridCell), "IsHighlightedBorderBrushKey");

        /// <summary>
        /// Resource key for <see cref="IsHighlighted">highlighted</see> state <see cref="Border.Background"/> property.
        /// </summary>
        public static readonly ComponentResourceKey IsHighlightedBackgroundKey = new ComponentResourceKey(typeof(AdvGridCell), "IsHighlightedBackgroundKey");

        /// <summary>
        /// Resource key for <see cref="IsSelected"/> with lost focus state <see cref="Border.Background"/> property.
        /// </summary>
        public static readonly ComponentResourceKey SelectedInactiveBackgroundKey = new ComponentResourceKey(typeof(AdvGridCell), "SelectedInactiveBackgroundKey");
        /// <summary>
        /// Resource key for <see cref="IsSelected"/> with lost focus state <see cref="Border.BorderBrush"/> property.
        /// </summary>
        public static readonly ComponentResourceKey SelectedInactiveBorderBrushKey = new ComponentResourceKey(typeof(AdvGridCell), "InactiveSelectionBoxBorderBrushKey");

        /// <summary>
        /// Resource key for <see cref="Error"/> Template.
        /// </summary>
        public static readonly ComponentResourceKey ErrorTemplateKey = new ComponentResourceKey(typeof(AdvGridCell), "ErrorTemplateKey");


        #endregion

        #region Constructor
        /// <summary>
        /// Static constructor that registers global styling information.
        /// </summary>
        static AdvGridCell()
        {
            // Makes the theme look up a style keyed by this type instead of the base cell style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvGridCell), new FrameworkPropertyMetadata(typeof(AdvGridCell)));

            // Changes only the default for this type, so a cell enters editing on a double-click
            // or a key press unless a style or local value sets another mode.
            BeginEditTriggerModeProperty.OverrideMetadata(typeof(AdvGridCell), new FrameworkPropertyMetadata(BeginEditTriggerMode.DoubleClickOrKeyDown));
        }
        #endregion
    }
}
