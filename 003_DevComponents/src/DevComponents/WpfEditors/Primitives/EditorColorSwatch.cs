using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    ///Editor Color Swatch
    /// </summary>
    [DesignTimeVisible(false)]
    public class EditorColorSwatch:Control
    {
        static EditorColorSwatch()
        {
            // Points the control at a theme style keyed by its type; Control draws nothing itself,
            // so without that template the swatch is blank.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorColorSwatch), new FrameworkPropertyMetadata(typeof(EditorColorSwatch)));
        }

        #region Dependency Properties
        /// <summary>
        /// Gets or sets the swatch color.
        /// </summary>
        /// <value>The color brush.</value>
        public Brush ColorBrush
        {
            get { return (Brush)GetValue(ColorBrushProperty); }
            // Defaults to null, meaning no swatch color; each change redraws.
            set { SetValue(ColorBrushProperty, value); }
        }
        /// <summary>
        /// Identifies the ColorBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorBrushProperty =
            DependencyProperty.Register("ColorBrush", typeof(Brush), typeof(EditorColorSwatch), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion
    }
}
