// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;

namespace Fluent
{
    /// <summary>
    /// A ribbon check box; its Header is the label shown beside the box.
    /// </summary>
    public class CheckBox : System.Windows.Controls.CheckBox
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(CheckBox), new FrameworkPropertyMetadata(null, OnHeaderChanged));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetCurrentValue(ContentProperty, e.NewValue);
        }
    }
}
