// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fluent
{
    /// <summary>
    /// An item of a gallery. A left click on it raises Click and runs its Command with
    /// CommandParameter; in an unselectable gallery the click does not select it. Group is the
    /// caption it is grouped under, and IsHighlight shades it as if the mouse were over it.
    /// </summary>
    public class GalleryItem : ListBoxItem
    {
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GalleryItem));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(GalleryItem), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(GalleryItem), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty GroupProperty =
            DependencyProperty.Register("Group", typeof(string), typeof(GalleryItem), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsHighlightProperty =
            DependencyProperty.Register("IsHighlight", typeof(bool), typeof(GalleryItem), new FrameworkPropertyMetadata(false, OnIsHighlightChanged));

        private static readonly Brush HighlightBrush = CreateHighlightBrush();

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public string Group
        {
            get { return (string)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        public bool IsHighlight
        {
            get { return (bool)GetValue(IsHighlightProperty); }
            set { SetValue(IsHighlightProperty, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (ItemsControl.ItemsControlFromItemContainer(this) is Gallery gallery && !gallery.Selectable)
            {
                Focus();
                e.Handled = true;
                return;
            }

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsEnabled && IsMouseOver)
            {
                RaiseEvent(new RoutedEventArgs(ClickEvent, this));
                ICommand command = Command;
                if (command != null && command.CanExecute(CommandParameter))
                {
                    command.Execute(CommandParameter);
                }
            }
        }

        private static void OnIsHighlightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (GalleryItem)d;
            if ((bool)e.NewValue)
            {
                item.SetValue(BackgroundProperty, HighlightBrush);
            }
            else
            {
                item.ClearValue(BackgroundProperty);
            }
        }

        private static Brush CreateHighlightBrush()
        {
            var brush = new SolidColorBrush(Color.FromRgb(0xE5, 0xF1, 0xFB));
            brush.Freeze();
            return brush;
        }
    }
}
