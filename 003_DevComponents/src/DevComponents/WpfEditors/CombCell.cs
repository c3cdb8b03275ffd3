using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// One hexagonal cell of a ColorComb: shows Color and is selected by a click.
    /// </summary>
    [DesignTimeVisible(false)]
    public class CombCell : SelectableControl
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(CombCell),
                new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.AffectsRender));

        static CombCell()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CombCell), new FrameworkPropertyMetadata(typeof(CombCell)));
        }

        /// <summary>
        /// The colour the cell shows and stands for.
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
