// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fluent
{
    /// <summary>
    /// A ribbon button that opens its items (menu items, galleries) in a drop-down. A press on the
    /// template's PART_ToggleButton toggles the drop-down; a click on a menu item or a gallery item in
    /// it closes it. An item that is no element is shown in a menu item made for it.
    /// </summary>
    [TemplatePart(Name = "PART_ToggleButton", Type = typeof(UIElement))]
    public class DropDownButton : ItemsControl, IDropDownControl
    {
        public static readonly DependencyProperty HeaderProperty = RibbonProperties.HeaderProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty IconProperty = RibbonProperties.IconProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty LargeIconProperty = RibbonProperties.LargeIconProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty SizeDefinitionProperty = RibbonProperties.SizeDefinitionProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DropDownButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged));

        private UIElement _button;

        static DropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public DropDownButton()
        {
            AddHandler(System.Windows.Controls.MenuItem.ClickEvent, new RoutedEventHandler(OnMenuItemClick));
            AddHandler(GalleryItem.ClickEvent, new RoutedEventHandler(OnGalleryItemClick));
        }

        public event EventHandler DropDownOpened;

        public event EventHandler DropDownClosed;

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public object LargeIcon
        {
            get { return GetValue(LargeIconProperty); }
            set { SetValue(LargeIconProperty, value); }
        }

        public RibbonControlSize SizeDefinition
        {
            get { return (RibbonControlSize)GetValue(SizeDefinitionProperty); }
            set { SetValue(SizeDefinitionProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (_button != null)
            {
                _button.MouseLeftButtonDown -= OnButtonMouseLeftButtonDown;
            }

            base.OnApplyTemplate();
            _button = GetTemplateChild("PART_ToggleButton") as UIElement;
            if (_button != null)
            {
                _button.MouseLeftButtonDown += OnButtonMouseLeftButtonDown;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Elements (menu items, galleries, separators) stand in the drop-down themselves, as in
            // any ItemsControl; another item gets a menu item, which takes ItemContainerStyle.
            return new MenuItem();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && (e.Key == Key.Enter || e.Key == Key.Space || e.Key == Key.Down) && !IsDropDownOpen)
            {
                SetCurrentValue(IsDropDownOpenProperty, true);
                e.Handled = true;
            }
            else if (!e.Handled && e.Key == Key.Escape && IsDropDownOpen)
            {
                SetCurrentValue(IsDropDownOpenProperty, false);
                e.Handled = true;
            }
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownButton)d;
            if ((bool)e.NewValue)
            {
                button.DropDownOpened?.Invoke(button, EventArgs.Empty);
            }
            else
            {
                button.DropDownClosed?.Invoke(button, EventArgs.Empty);
            }
        }

        private void OnButtonMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
            SetCurrentValue(IsDropDownOpenProperty, !IsDropDownOpen);
            e.Handled = true;
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            // Only a leaf item closes the drop-down; a click on a submenu header opens its submenu.
            if (e.OriginalSource is System.Windows.Controls.MenuItem item && !item.HasItems)
            {
                SetCurrentValue(IsDropDownOpenProperty, false);
            }
        }

        private void OnGalleryItemClick(object sender, RoutedEventArgs e)
        {
            SetCurrentValue(IsDropDownOpenProperty, false);
        }
    }
}
