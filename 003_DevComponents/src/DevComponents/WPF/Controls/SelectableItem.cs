/*
 * A list item that keeps a highlight flag apart from selection and coordinates that flag with its
 * sibling items. Mouse movement, focus and selection set IsHighlighted, while leaving the item or
 * unselecting it clears the flag. Once the item is loaded, each change moves it to the Highlighted
 * or Unhighlighted visual state and raises the bubbling IsHighlightedChanged event. Every item
 * listens for that event on its parent ItemsControl, so when one item becomes highlighted, a
 * highlighted sibling clears its own flag. A click selects the item on press or on release,
 * depending on ClickMode, and can toggle the selection instead.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
    [DesignTimeVisible(false)]
    public class SelectableItem : ListBoxItem
    {
        static SelectableItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectableItem), new FrameworkPropertyMetadata(typeof(SelectableItem)));
        }

        public SelectableItem()
        {
            // The work runs at ApplicationIdle, after pending higher-priority dispatcher work.
            // Highlight changes made before loading are ignored by OnIsHighlightedChanged, so the
            // visual state is synced here once.
            Loaded += (s, e) =>
            {
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (IsSelected)
                        Focus();
                    GoToIsHighlightedState(IsHighlighted);
                }), DispatcherPriority.ApplicationIdle);
            };
        }

        /// <summary>
        /// Bubble routing carries each item's event up to the handler on its parent ItemsControl.
        /// </summary>
        public static readonly RoutedEvent IsHighlightedChangedEvent = EventManager.RegisterRoutedEvent("IsHighlightedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SelectableItem));

        public event RoutedEventHandler IsHighlightedChanged
        {
            add { AddHandler(IsHighlightedChangedEvent, value); }
            remove { RemoveHandler(IsHighlightedChangedEvent, value); }
        }

        /// <summary>
        /// With the default Release mode, selection happens on button up and the button-down press
        /// is swallowed.
        /// </summary>
        public static readonly DependencyProperty ClickModeProperty = DependencyProperty.Register("ClickMode", typeof(ClickMode), typeof(SelectableItem), new UIPropertyMetadata(ClickMode.Release));
        
        public ClickMode ClickMode
        {
            get { return ((ClickMode)GetValue(ClickModeProperty)); }
            set
            {
                SetCurrentValue(ClickModeProperty, value);
            }
        }

        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(SelectableItem), new PropertyMetadata(false, (a, b) => ((SelectableItem)a).OnIsHighlightedChanged((bool)b.NewValue)));
        
        public bool IsHighlighted
        {
            get { return ((bool)GetValue(IsHighlightedProperty)); }
            set
            {
                SetCurrentValue(IsHighlightedProperty, value);
            }
        }

        /// <summary>
        /// When true, a click flips IsSelected. When false, a click only selects and never
        /// deselects.
        /// </summary>
        public static readonly DependencyProperty ToggleIsSelectedOnClickProperty = DependencyProperty.Register("ToggleIsSelectedOnClick", typeof(bool), typeof(SelectableItem), new UIPropertyMetadata(false));

        public bool ToggleIsSelectedOnClick
        {
            get { return ((bool)GetValue(ToggleIsSelectedOnClickProperty)); }
            set
            {
                SetCurrentValue(ToggleIsSelectedOnClickProperty, value);
            }
        }

        private ItemsControl _ParentItemsControl;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If there is no ItemsControl ancestor, the item does not coordinate its highlight
            // with siblings.
            _ParentItemsControl = VisualTreeExtensions.GetVisualParent<ItemsControl>(this, null, true);
            if (_ParentItemsControl != null)
                _ParentItemsControl.AddHandler(SelectableItem.IsHighlightedChangedEvent, new RoutedEventHandler(OnMasterIsHighlightedChanged));
        }

        protected ItemsControl ParentItemsControl
        {
            get { return _ParentItemsControl; }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (ClickMode == ClickMode.Release)
            {
                // Handled is set only when DoSelect changed the selection; otherwise the base
                // ListBoxItem handling runs.
                e.Handled = DoSelect();
            }
            if (!e.Handled)
                base.OnMouseLeftButtonUp(e);
            VisualStateManager.GoToState(this, "MouseOver", true);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (ClickMode == ClickMode.Press)
            {
                e.Handled = DoSelect();
            }
            else if (ClickMode == ClickMode.Release)
            {
                // Marking the press handled stops the base ListBoxItem from selecting on mouse
                // down, so selection waits for OnMouseLeftButtonUp.
                e.Handled = true;
            }
            if (!e.Handled)
                base.OnMouseLeftButtonDown(e);
            VisualStateManager.GoToState(this, "MouseDown", true);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Checking first avoids writing the property on every mouse move.
            if (!IsHighlighted)
                IsHighlighted = true;
            // The visual state follows the left button: MouseOver while it is up, MouseDown while
            // it is held during the move.
            if (e.LeftButton == MouseButtonState.Released)
            {
                VisualStateManager.GoToState(this, "MouseOver", true);
                return;
            }
            VisualStateManager.GoToState(this, "MouseDown", true);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IsHighlighted = false;
            VisualStateManager.GoToState(this, "Normal", true);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keys only select the item and never toggle or deselect it. The base OnKeyDown is not
            // called.
            if (!IsSelected && (e.Key == Key.Return || e.Key == Key.Enter || e.Key == Key.Space))
            {
                DoSelect();
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            IsHighlighted = true;
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            IsHighlighted = true;
            // Taking focus also runs OnGotFocus, which sets IsHighlighted again.
            Focus();
        }

        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);
            IsHighlighted = false;
        }

        /// <summary>
        /// The item raises the event with itself as the source, and OnMasterIsHighlightedChanged
        /// casts that source back to SelectableItem.
        /// </summary>
        protected virtual void OnIsHighlightedChanged()
        {
            RoutedEventArgs eventArgs = new RoutedEventArgs(IsHighlightedChangedEvent, this);
            RaiseEvent(eventArgs);
        }

        private void OnIsHighlightedChanged(bool newValue)
        {
            // Changes made before loading are neither shown nor announced. The Loaded handler
            // applies the state afterwards.
            if (!IsLoaded)
            {
                return;
            }
            GoToIsHighlightedState(newValue);
            OnIsHighlightedChanged();
        }

        private void GoToIsHighlightedState(bool value)
        {
            string state = value ? "Highlighted" : "Unhighlighted";
            VisualStateManager.GoToState(this, state, true);
        }


        private void OnMasterIsHighlightedChanged(object sender, RoutedEventArgs e)
        {
            // The handler sits on the parent, so it also hears this item's own event, which is
            // skipped. For example, if B is highlighted and A becomes highlighted, B clears its
            // flag. B then raises its own event with the value false, which the other items
            // ignore.
            SelectableItem selectableItem = (SelectableItem)e.OriginalSource;
            if (selectableItem == this)
                return;
            if (selectableItem.IsHighlighted && IsHighlighted)
                IsHighlighted = false;
        }

        private bool DoSelect()
        {
            // The result tells the mouse handlers whether the click changed the selection and
            // should be marked handled.
            if (ToggleIsSelectedOnClick)
            {
                IsSelected = !IsSelected;
                return true;
            }

            if (!IsSelected)
            {
                IsSelected = true;
                return true;
            }
            return false;
        }


    }
}
