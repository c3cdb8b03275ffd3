using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// A tab of a SuperTabControl. It can be closed (CloseTab), dragged to another position, and takes
    /// its close button visibility, layout and strip style from its control unless set on the tab.
    /// </summary>
    [DesignTimeVisible(false)]
    public class SuperTabItem : TabItem
    {
        /// <summary>
        /// Closes the tab it is raised on (or the selected tab when raised on the control).
        /// </summary>
        public static readonly RoutedUICommand CloseTab = new RoutedUICommand("Close", "CloseTab", typeof(SuperTabItem));

        public static readonly RoutedEvent ClosedEvent =
            EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SuperTabItem));

        /// <summary>
        /// Raised when the tab's header changes, since that can change the width of the tab strip.
        /// </summary>
        public static readonly RoutedEvent HeaderChangedEvent =
            EventManager.RegisterRoutedEvent("HeaderChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SuperTabItem));

        public static readonly DependencyProperty EffectiveCloseButtonVisibilityProperty =
            DependencyProperty.Register("EffectiveCloseButtonVisibility", typeof(eTabCloseButtonVisibility), typeof(SuperTabItem),
                new FrameworkPropertyMetadata(eTabCloseButtonVisibility.Hidden, null,
                    (d, value) => CoerceFromOwner(d, EffectiveCloseButtonVisibilityProperty, value, c => c.CloseButtonVisibility)));

        public static readonly DependencyProperty TabLayoutTypeProperty =
            DependencyProperty.Register("TabLayoutType", typeof(eSuperTabControlLayoutType), typeof(SuperTabItem),
                new FrameworkPropertyMetadata(eSuperTabControlLayoutType.SingleLine, null,
                    (d, value) => CoerceFromOwner(d, TabLayoutTypeProperty, value, c => c.TabLayoutType)));

        public static readonly DependencyProperty TabStripStyleProperty =
            DependencyProperty.Register("TabStripStyle", typeof(eTabStyle), typeof(SuperTabItem),
                new FrameworkPropertyMetadata(eTabStyle.Office2007, null,
                    (d, value) => CoerceFromOwner(d, TabStripStyleProperty, value, c => c.TabStyle)));

        public static readonly DependencyProperty ContentBackgroundProperty =
            DependencyProperty.Register("ContentBackground", typeof(Brush), typeof(SuperTabItem), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ContentBorderBrushProperty =
            DependencyProperty.Register("ContentBorderBrush", typeof(Brush), typeof(SuperTabItem), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ContentInnerBorderBrushProperty =
            DependencyProperty.Register("ContentInnerBorderBrush", typeof(Brush), typeof(SuperTabItem), new FrameworkPropertyMetadata(null));

        private Point? _dragStart;

        static SuperTabItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SuperTabItem), new FrameworkPropertyMetadata(typeof(SuperTabItem)));
        }

        public SuperTabItem()
        {
            // The owner's values are taken once the tab is placed in its control.
            Loaded += (s, e) =>
            {
                CoerceValue(EffectiveCloseButtonVisibilityProperty);
                CoerceValue(TabLayoutTypeProperty);
                CoerceValue(TabStripStyleProperty);
            };
        }

        /// <summary>
        /// When the tab's close button shows; the control's CloseButtonVisibility unless set here.
        /// </summary>
        public eTabCloseButtonVisibility EffectiveCloseButtonVisibility
        {
            get { return (eTabCloseButtonVisibility)GetValue(EffectiveCloseButtonVisibilityProperty); }
            set { SetValue(EffectiveCloseButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Background of the content area while this tab is selected.
        /// </summary>
        public Brush ContentBackground
        {
            get { return (Brush)GetValue(ContentBackgroundProperty); }
            set { SetValue(ContentBackgroundProperty, value); }
        }

        public Brush ContentBorderBrush
        {
            get { return (Brush)GetValue(ContentBorderBrushProperty); }
            set { SetValue(ContentBorderBrushProperty, value); }
        }

        public Brush ContentInnerBorderBrush
        {
            get { return (Brush)GetValue(ContentInnerBorderBrushProperty); }
            set { SetValue(ContentInnerBorderBrushProperty, value); }
        }

        /// <summary>
        /// The header as text: the string itself, a TextBlock's or header control's text, or the
        /// header's ToString.
        /// </summary>
        public string HeaderText
        {
            get
            {
                object header = Header;
                if (header == null)
                    return string.Empty;
                string text = header as string;
                if (text != null)
                    return text;
                TextBlock textBlock = header as TextBlock;
                if (textBlock != null)
                    return textBlock.Text;
                HeaderedContentControl headered = header as HeaderedContentControl;
                if (headered != null && headered.Header != null)
                    return headered.Header.ToString();
                ContentControl contentControl = header as ContentControl;
                if (contentControl != null && contentControl.Content != null)
                    return contentControl.Content.ToString();
                return header.ToString();
            }
        }

        /// <summary>
        /// Closes the tab: raises Closed (the control then selects another tab if this one was
        /// selected) and hides it.
        /// </summary>
        public void Close()
        {
            RaiseEvent(new RoutedEventArgs(ClosedEvent, this));
            Visibility = Visibility.Collapsed;
        }

        protected override void OnHeaderChanged(object oldHeader, object newHeader)
        {
            base.OnHeaderChanged(oldHeader, newHeader);
            RaiseEvent(new RoutedEventArgs(HeaderChangedEvent, this));
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _dragStart = e.GetPosition(this);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            _dragStart = null;
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            Point position = e.GetPosition(this);
            if (System.Math.Abs(position.X - _dragStart.Value.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(position.Y - _dragStart.Value.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            _dragStart = null;
            SuperTabControl owner = ItemsControl.ItemsControlFromItemContainer(this) as SuperTabControl;
            if (owner != null)
                owner.BeginTabDrag(this);
        }

        /// <summary>
        /// A value set on the tab itself is kept; otherwise the owning control's value is used.
        /// </summary>
        private static object CoerceFromOwner<T>(DependencyObject d, DependencyProperty property, object value, System.Func<SuperTabControl, T> ownerValue)
        {
            BaseValueSource source = DependencyPropertyHelper.GetValueSource(d, property).BaseValueSource;
            if (source != BaseValueSource.Default && source != BaseValueSource.Unknown)
                return value;
            SuperTabControl owner = ItemsControl.ItemsControlFromItemContainer(d) as SuperTabControl;
            return owner != null ? (object)ownerValue(owner) : value;
        }
    }
}
