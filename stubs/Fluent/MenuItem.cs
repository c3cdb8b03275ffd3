// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Fluent
{
    /// <summary>
    /// A ribbon menu item. Icon may be an image source, an Image or a path or pack URI string;
    /// the item's template draws it as an image. Outside a menu bar, hovering opens its submenu.
    /// Checkable items with the same GroupName under one parent act as radio items. DropDownOpened
    /// is raised when its submenu opens. IsSelected marks the item as the state in force (its
    /// border is drawn).
    /// </summary>
    public class MenuItem : System.Windows.Controls.MenuItem
    {
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(MenuItem), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(MenuItem), new FrameworkPropertyMetadata(false));

        static MenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuItem), new FrameworkPropertyMetadata(typeof(MenuItem)));
        }

        public event EventHandler DropDownOpened;

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        protected override void OnClick()
        {
            // A checked item of a group stays checked when clicked again; it is unchecked only by
            // checking another item of its group.
            if (IsCheckable && IsChecked && !string.IsNullOrEmpty(GroupName))
            {
                RaiseEvent(new RoutedEventArgs(ClickEvent, this));
                return;
            }

            base.OnClick();
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            if (string.IsNullOrEmpty(GroupName))
            {
                return;
            }

            ItemsControl parent = ItemsControlFromItemContainer(this);
            if (parent == null)
            {
                return;
            }

            foreach (object item in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(item) is MenuItem other && other != this && other.GroupName == GroupName)
                {
                    other.SetCurrentValue(IsCheckedProperty, false);
                }
            }
        }

        protected override void OnSubmenuOpened(RoutedEventArgs e)
        {
            base.OnSubmenuOpened(e);
            DropDownOpened?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // Outside a menu bar (in a drop-down or a submenu) hovering opens this item's submenu
            // and closes those of its siblings.
            ItemsControl parent = ItemsControlFromItemContainer(this);
            if (parent is MenuBase)
            {
                return;
            }

            if (parent != null)
            {
                foreach (object item in parent.Items)
                {
                    if (parent.ItemContainerGenerator.ContainerFromItem(item) is System.Windows.Controls.MenuItem sibling && sibling != this)
                    {
                        sibling.SetCurrentValue(IsSubmenuOpenProperty, false);
                    }
                }
            }

            if (HasItems)
            {
                SetCurrentValue(IsSubmenuOpenProperty, true);
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // A gallery or any other element in a submenu stands there itself instead of being
            // wrapped as the header of another menu item.
            return item is UIElement;
        }
    }
}
