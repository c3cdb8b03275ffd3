// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fluent
{
    /// <summary>
    /// A captioned group of ribbon controls laid side by side. When IsLauncherVisible, a small
    /// launcher button (PART_LauncherButton) beside the caption raises LauncherClick and shows
    /// LauncherToolTip.
    /// </summary>
    [TemplatePart(Name = "PART_LauncherButton", Type = typeof(ButtonBase))]
    public class RibbonGroupBox : HeaderedItemsControl
    {
        public static readonly RoutedEvent LauncherClickEvent =
            EventManager.RegisterRoutedEvent("LauncherClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RibbonGroupBox));

        public static readonly DependencyProperty IsLauncherVisibleProperty =
            DependencyProperty.Register("IsLauncherVisible", typeof(bool), typeof(RibbonGroupBox), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty LauncherToolTipProperty =
            DependencyProperty.Register("LauncherToolTip", typeof(object), typeof(RibbonGroupBox), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(RibbonGroupBox), new FrameworkPropertyMetadata(false));

        private ButtonBase _launcherButton;

        static RibbonGroupBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonGroupBox), new FrameworkPropertyMetadata(typeof(RibbonGroupBox)));
        }

        public event RoutedEventHandler LauncherClick
        {
            add { AddHandler(LauncherClickEvent, value); }
            remove { RemoveHandler(LauncherClickEvent, value); }
        }

        public bool IsLauncherVisible
        {
            get { return (bool)GetValue(IsLauncherVisibleProperty); }
            set { SetValue(IsLauncherVisibleProperty, value); }
        }

        /// <summary>
        /// Whether the drop-down of the group collapsed to a button is open. This stand-in never
        /// collapses a group, so there is nothing to open; closing it is always already done.
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public object LauncherToolTip
        {
            get { return GetValue(LauncherToolTipProperty); }
            set { SetValue(LauncherToolTipProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (_launcherButton != null)
            {
                _launcherButton.Click -= OnLauncherButtonClick;
            }

            base.OnApplyTemplate();
            _launcherButton = GetTemplateChild("PART_LauncherButton") as ButtonBase;
            if (_launcherButton != null)
            {
                _launcherButton.Click += OnLauncherButtonClick;
            }
        }

        private void OnLauncherButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            RaiseEvent(new RoutedEventArgs(LauncherClickEvent, this));
        }
    }
}
