// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Fluent
{
    /// <summary>
    /// The application menu button of the ribbon. Pressing it opens its content (a backstage tab
    /// control) in a page over the window; IsOpenChanged is raised on opening and on closing. A click
    /// on a ribbon button in the page (unless it is not IsDefinitive), or Escape, closes it.
    /// </summary>
    public class Backstage : System.Windows.Controls.HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(Backstage),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        static Backstage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Backstage), new FrameworkPropertyMetadata(typeof(Backstage)));
        }

        public Backstage()
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        public event DependencyPropertyChangedEventHandler IsOpenChanged;

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && e.Key == Key.Escape && IsOpen)
            {
                SetCurrentValue(IsOpenProperty, false);
                e.Handled = true;
            }
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var backstage = (Backstage)d;
            backstage.IsOpenChanged?.Invoke(backstage, e);
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Only a ribbon button (New, Open, Save, ...) closes the page; the toggle that opens it
            // and the plain buttons of a tab's content do not, nor a ribbon button that is not definitive.
            if (IsOpen && e.OriginalSource is Button button && button.IsDefinitive)
            {
                SetCurrentValue(IsOpenProperty, false);
            }
        }
    }
}
