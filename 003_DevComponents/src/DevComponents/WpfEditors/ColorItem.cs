using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// One pickable color of a ColorItemSelector; clicking it makes its color the selector's.
    /// </summary>
    [DesignTimeVisible(false)]
    public class ColorItem : ButtonBase
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(ColorItem), new FrameworkPropertyMetadata(Colors.Transparent));

        /// <summary>
        /// Gets or sets the color this item stands for.
        /// </summary>
        [Category("Appearance")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
