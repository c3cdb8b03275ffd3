// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>
    /// The ribbon: the application menu (Menu, a backstage) and the quick access items above a strip
    /// of tabs. SelectedTabItem and SelectedTabIndex follow each other, and SelectedTabChanged is
    /// raised whenever the selected tab changes. The menu, quick access items and tabs are the
    /// ribbon's logical children.
    /// </summary>
    [ContentProperty("Tabs")]
    public class Ribbon : Control
    {
        public static readonly DependencyProperty MenuProperty =
            DependencyProperty.Register("Menu", typeof(UIElement), typeof(Ribbon), new FrameworkPropertyMetadata(null, OnMenuChanged));

        public static readonly DependencyProperty SelectedTabItemProperty =
            DependencyProperty.Register("SelectedTabItem", typeof(RibbonTabItem), typeof(Ribbon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedTabItemChanged));

        public static readonly DependencyProperty SelectedTabIndexProperty =
            DependencyProperty.Register("SelectedTabIndex", typeof(int), typeof(Ribbon),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedTabIndexChanged));

        private readonly ObservableCollection<RibbonTabItem> _tabs = new ObservableCollection<RibbonTabItem>();

        private readonly ObservableCollection<QuickAccessMenuItem> _quickAccessItems = new ObservableCollection<QuickAccessMenuItem>();

        private readonly List<object> _logicalChildren = new List<object>();

        static Ribbon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Ribbon), new FrameworkPropertyMetadata(typeof(Ribbon)));
            // A focus scope, as menus and toolbars are: a routed command a ribbon button raises
            // without a target goes on to the element focused outside the ribbon (the spread).
            FocusManager.IsFocusScopeProperty.OverrideMetadata(typeof(Ribbon), new FrameworkPropertyMetadata(true));
        }

        public Ribbon()
        {
            _quickAccessItems.CollectionChanged += (sender, e) => UpdateLogicalChildren();
            _tabs.CollectionChanged += (sender, e) =>
            {
                UpdateLogicalChildren();
                if (SelectedTabItem == null && _tabs.Count > 0)
                {
                    SetCurrentValue(SelectedTabItemProperty, _tabs[0]);
                }
                else if (SelectedTabItem != null)
                {
                    // The index follows a tab that moved, and the selection goes to the first tab
                    // when the selected one was removed.
                    int index = _tabs.IndexOf(SelectedTabItem);
                    if (index < 0)
                    {
                        SetCurrentValue(SelectedTabItemProperty, _tabs.Count > 0 ? _tabs[0] : null);
                    }
                    else
                    {
                        SetCurrentValue(SelectedTabIndexProperty, index);
                    }
                }
            };
        }

        public event SelectionChangedEventHandler SelectedTabChanged;

        public ObservableCollection<RibbonTabItem> Tabs
        {
            get { return _tabs; }
        }

        public ObservableCollection<QuickAccessMenuItem> QuickAccessItems
        {
            get { return _quickAccessItems; }
        }

        public UIElement Menu
        {
            get { return (UIElement)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        public RibbonTabItem SelectedTabItem
        {
            get { return (RibbonTabItem)GetValue(SelectedTabItemProperty); }
            set { SetValue(SelectedTabItemProperty, value); }
        }

        public int SelectedTabIndex
        {
            get { return (int)GetValue(SelectedTabIndexProperty); }
            set { SetValue(SelectedTabIndexProperty, value); }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return _logicalChildren.GetEnumerator(); }
        }

        private static void OnMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Ribbon)d).UpdateLogicalChildren();
        }

        private void UpdateLogicalChildren()
        {
            // The menu, the quick access items and the tabs are shown through the template but
            // belong to the ribbon, so they are its logical children.
            foreach (object child in _logicalChildren)
            {
                RemoveLogicalChild(child);
            }

            _logicalChildren.Clear();
            if (Menu != null)
            {
                _logicalChildren.Add(Menu);
            }

            _logicalChildren.AddRange(_quickAccessItems);
            _logicalChildren.AddRange(_tabs);
            foreach (object child in _logicalChildren)
            {
                AddLogicalChild(child);
            }
        }

        private static void OnSelectedTabItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = (Ribbon)d;
            var item = (RibbonTabItem)e.NewValue;
            ribbon.SetCurrentValue(SelectedTabIndexProperty, item == null ? -1 : ribbon._tabs.IndexOf(item));
            IList removed = e.OldValue == null ? new object[0] : new[] { e.OldValue };
            IList added = item == null ? new object[0] : new object[] { item };
            ribbon.SelectedTabChanged?.Invoke(ribbon, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removed, added));
        }

        private static void OnSelectedTabIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = (Ribbon)d;
            int index = (int)e.NewValue;
            ribbon.SetCurrentValue(SelectedTabItemProperty, index >= 0 && index < ribbon._tabs.Count ? ribbon._tabs[index] : null);
        }
    }
}
