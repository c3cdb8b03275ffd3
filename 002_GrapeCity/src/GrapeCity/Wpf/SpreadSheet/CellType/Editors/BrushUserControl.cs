/*
 * Offers every public static brush of the WPF Brushes class in a combo box and copies the picked
 * one into the Brush dependency property, so bindings on that property see each new pick. The
 * combo is built once in the constructor and is the control's whole content.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Picks a brush from the named colours on a cell type dialog page; <see cref="Brush"/> is the
    /// chosen one, null for none.
    /// </summary>
    [DesignTimeVisible(false)]
    internal class BrushUserControl : UserControl
    {
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register("Brush", typeof(Brush), typeof(BrushUserControl), new PropertyMetadata(null));

        public BrushUserControl()
        {
            ComboBox combo = new ComboBox();
            combo.Margin = new Thickness(5);
            combo.MinWidth = 120;
            combo.DisplayMemberPath = "Name";
            // Each item is the PropertyInfo itself, not the brush; DisplayMemberPath shows its
            // Name, and the brush is read from it only when it is picked.
            combo.ItemsSource = typeof(Brushes).GetProperties(BindingFlags.Public | BindingFlags.Static).ToList();
            combo.SelectionChanged += (sender, e) =>
            {
                PropertyInfo property = combo.SelectedItem as PropertyInfo;
                this.Brush = (property == null) ? null : (Brush)property.GetValue(null);
            };
            this.Content = combo;
        }

        public Brush Brush
        {
            get
            {
                return (Brush)this.GetValue(BrushProperty);
            }
            set
            {
                this.SetValue(BrushProperty, value);
            }
        }
    }
}
