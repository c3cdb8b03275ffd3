// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fluent
{
    /// <summary>
    /// A ribbon combo box. Its Menu, when set, is shown under the items in the drop-down, and a click
    /// on one of the menu's items closes the drop-down.
    /// </summary>
    public class ComboBox : System.Windows.Controls.ComboBox, IDropDownControl
    {
        public static readonly DependencyProperty MenuProperty =
            DependencyProperty.Register("Menu", typeof(RibbonMenu), typeof(ComboBox), new FrameworkPropertyMetadata(null, OnMenuChanged));

        private Popup _popup;

        private DockPanel _menuHost;

        public ComboBox()
        {
            AddHandler(System.Windows.Controls.MenuItem.ClickEvent, new RoutedEventHandler(OnMenuItemClick));
        }

        public RibbonMenu Menu
        {
            get { return (RibbonMenu)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _popup = GetTemplateChild("PART_Popup") as Popup;
            _menuHost = null;
            AttachMenu();
        }

        private static void OnMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = (ComboBox)d;
            if (comboBox._menuHost != null && e.OldValue != null)
            {
                comboBox._menuHost.Children.Remove((UIElement)e.OldValue);
            }

            comboBox.AttachMenu();
        }

        private void AttachMenu()
        {
            // The menu is docked under the list that the plain combo box template puts in its popup.
            if (_popup == null || Menu == null)
            {
                return;
            }

            if (_menuHost == null)
            {
                UIElement list = _popup.Child;
                _popup.Child = null;
                _menuHost = new DockPanel();
                if (list != null)
                {
                    _menuHost.Children.Add(list);
                }

                _popup.Child = _menuHost;
            }

            if (!_menuHost.Children.Contains(Menu))
            {
                DockPanel.SetDock(Menu, Dock.Bottom);
                _menuHost.Children.Insert(0, Menu);
            }
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            SetCurrentValue(IsDropDownOpenProperty, false);
        }
    }
}
