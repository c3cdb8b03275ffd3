/*
 * Shows an editor's drop-down content in a popup and keeps the popup in step with the IsOpen
 * property. Setting IsOpen calls UpdatePopup. On the first opening, GetPopup creates a
 * DropDownHost and builds the panel that carries the content. When the popup closes by itself, its
 * Closed handler sets IsOpen back to false. The size properties are relayed through
 * DependencyPropertyChanged, and the resize helpers limit how far the panel may grow on screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The drop-down part of an editor: its content is shown in a popup below the editor that owns
    /// the template while IsOpen is true. A chosen value is reported through SubmittedEvent.
    /// </summary>
    public class DropDownWindow : ContentControl
    {
        /// <summary>
        /// Binds two-way by default, so a bound source also sees the close that Popup_Closed writes
        /// back.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen",
            typeof(bool),
            typeof(DropDownWindow),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        /// <summary>
        /// Bubbles up from the window, so the owning editor can handle it without a direct
        /// reference.
        /// </summary>
        public static readonly RoutedEvent SubmittedEvent = EventManager.RegisterRoutedEvent(
            "Submitted",
            RoutingStrategy.Bubble,
            typeof(EventHandler<SubmittedEventArgs>),
            typeof(DropDownWindow));

        /// <summary>
        /// Null until the first opening; GetPopup creates it.
        /// </summary>
        private DropDownHost _host;

        /// <summary>
        /// The panel placed in the popup; it shows the window's content.
        /// </summary>
        internal Grid _DropDownGrid;

        public DropDownWindow()
        {
        }

        public bool IsOpen
        {
            get
            {
                return (bool)GetValue(IsOpenProperty);
            }
            set
            {
                SetValue(IsOpenProperty, value);
            }
        }

        /// <summary>
        /// Raised when one of the size properties changes, so the popup panel can follow it.
        /// </summary>
        internal event EventHandler<DoubleValueChangedEventArgs> DependencyPropertyChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // All six of these properties are doubles, so the casts of OldValue and NewValue below
            // hold.
            if (e.Property == WidthProperty || e.Property == HeightProperty
                || e.Property == MinWidthProperty || e.Property == MinHeightProperty
                || e.Property == MaxWidthProperty || e.Property == MaxHeightProperty)
            {
                // Copied to a local first, so a handler removed in between is not called on null.
                EventHandler<DoubleValueChangedEventArgs> handler = DependencyPropertyChanged;
                if (handler != null)
                {
                    handler(this, new DoubleValueChangedEventArgs(e.Property, (double)e.OldValue, (double)e.NewValue));
                }
            }
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DropDownWindow)d).UpdatePopup((bool)e.NewValue);
        }

        private void UpdatePopup(bool open)
        {
            Popup popup = GetPopup(open);
            if (popup == null)
            {
                return;
            }

            // Placement is set on each opening, not only when the popup is made.
            if (open)
            {
                // Anchors the popup to the control whose template holds this window, so it opens
                // below the whole editor; the window itself is used when it has no templated
                // parent.
                popup.PlacementTarget = (TemplatedParent as UIElement) ?? this;
                popup.Placement = PlacementMode.Bottom;
                // With StaysOpen false the popup closes on a click outside it, and the Closed
                // event then clears IsOpen.
                popup.StaysOpen = false;
            }

            popup.IsOpen = open;
        }

        /// <summary>
        /// The host's popup, made with the panel in it on the first opening.
        /// </summary>
        private Popup GetPopup(bool create)
        {
            if (_host == null)
            {
                // Closing before anything was ever opened needs no host, so none is created.
                if (!create)
                {
                    return null;
                }

                _host = new DropDownHost(this);
                _host.ApplyTemplate();
            }

            Popup popup = _host.HostPopup;
            // Builds the panel only while the popup has no child, so it is built once and Closed
            // is subscribed once.
            if (popup != null && popup.Child == null)
            {
                _DropDownGrid = new Grid();
                ContentPresenter presenter = new ContentPresenter();
                // Bound with this window as Source, so later changes to Content or ContentTemplate
                // show up in the popup.
                presenter.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("Content") { Source = this });
                presenter.SetBinding(ContentPresenter.ContentTemplateProperty, new System.Windows.Data.Binding("ContentTemplate") { Source = this });
                _DropDownGrid.Children.Add(presenter);
                popup.Child = _DropDownGrid;
                popup.Closed += Popup_Closed;
            }

            return popup;
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            // Brings IsOpen back in line after the popup closed without the property being set.
            IsOpen = false;
        }

        /// <summary>
        /// The screen area the drop-down may take.
        /// </summary>
        internal Rect GetMaximumRange()
        {
            return SystemParameters.WorkArea;
        }

        /// <summary>
        /// The screen rectangle of the drop-down panel grown by the given amounts.
        /// </summary>
        internal Rect GetResizableInforRange(double deltaHorizontal, double deltaVertical)
        {
            if (_DropDownGrid == null || PresentationSource.FromVisual(_DropDownGrid) == null)
            {
                // Before the panel is on screen, the rectangle sits at the origin and uses this
                // window's size. Max keeps the size from going negative, so a width of 100 grown
                // by -150 gives 0.
                return new Rect(0, 0, Math.Max(0, ActualWidth + deltaHorizontal), Math.Max(0, ActualHeight + deltaVertical));
            }

            // Once the panel is shown, the rectangle starts at the panel's top-left corner in
            // screen coordinates.
            Point topLeft = _DropDownGrid.PointToScreen(new Point(0, 0));
            return new Rect(topLeft, new Size(Math.Max(0, _DropDownGrid.ActualWidth + deltaHorizontal), Math.Max(0, _DropDownGrid.ActualHeight + deltaVertical)));
        }

        /// <summary>
        /// Cuts the growth so the panel stays within the allowed rectangle.
        /// </summary>
        internal void NotifyResize(Rect maxRect, Rect allowedRect, ref double deltaHorizontal, ref double deltaVertical)
        {
            Rect wanted = GetResizableInforRange(deltaHorizontal, deltaVertical);
            // An empty allowed rectangle cancels the growth in both directions.
            if (allowedRect.IsEmpty)
            {
                deltaHorizontal = 0;
                deltaVertical = 0;
                return;
            }

            // Takes off the amount by which the wanted size passes the allowed one. For example,
            // width 200 plus 50 wants 250; with an allowed width of 230 the 50 becomes 30.
            deltaHorizontal -= wanted.Width - allowedRect.Width;
            deltaVertical -= wanted.Height - allowedRect.Height;
        }

        /// <summary>
        /// True when element is ancestor or lies inside it, following popups back to the element
        /// they are placed at.
        /// </summary>
        internal static bool IsDescendantOf(DependencyObject ancestor, DependencyObject element)
        {
            if (ancestor == null)
            {
                return false;
            }

            DependencyObject current = element;
            while (current != null)
            {
                if (current == ancestor)
                {
                    return true;
                }

                // Popup content is not a visual child of the element the popup is placed at, so
                // the walk jumps to PlacementTarget. This way an element inside the drop-down
                // counts as inside its editor.
                Popup popup = current as Popup;
                if (popup != null && popup.PlacementTarget != null)
                {
                    current = popup.PlacementTarget;
                    continue;
                }

                DependencyObject parent = null;
                // VisualTreeHelper.GetParent accepts only Visual and Visual3D, hence the type
                // test.
                if (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
                {
                    parent = VisualTreeHelper.GetParent(current);
                }

                if (parent == null)
                {
                    // The logical parent is the fallback for elements that have no visual parent.
                    parent = LogicalTreeHelper.GetParent(current);
                }

                if (parent == null)
                {
                    FrameworkElement frameworkElement = current as FrameworkElement;
                    if (frameworkElement != null)
                    {
                        // The last fallback, the templated parent, reaches elements that have
                        // neither a visual nor a logical parent.
                        parent = frameworkElement.TemplatedParent;
                    }
                }

                current = parent;
            }

            return false;
        }
    }
}
