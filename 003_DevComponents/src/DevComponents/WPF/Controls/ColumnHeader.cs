/*
 * Implements a column header that acts like a button and also reflects the column's selection
 * through visual states and foreground colours. It borrows Click, ClickMode and Command from
 * ButtonBase. OnApplyTemplate finds the owning ColumnPresenter up the visual tree and keeps it in
 * _owner. Until that lookup succeeds, custom styling and drag-selection do nothing. Mouse handlers
 * raise Click in Press or Release mode and refresh the visual state. A left-button drag of more
 * than 4 units in multi-select columns whose behaviour is SelectColumn captures the mouse and
 * raises SelectionExtended with the start column and the column under the pointer.
 */
using System;
using System.Windows;
#nullable disable
namespace DevComponents.WPF.Controls
{
    [global::System.ComponentModel.DesignTimeVisible(false)]
    public partial class ColumnHeader : global::System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// AddOwner reuses ButtonBase's registered properties and their defaults, so ClickMode
        /// starts as Release like a Button. Overriding DefaultStyleKey makes WPF look up the theme
        /// style keyed by the ColumnHeader type.
        /// </summary>
        static ColumnHeader()
        {
            // Click routed event
            ColumnHeader.ClickEvent = global::System.Windows.EventManager.RegisterRoutedEvent("Click", global::System.Windows.RoutingStrategy.Bubble, typeof(global::System.Windows.RoutedEventHandler), typeof(ColumnHeader));

            // ClickMode dependency property
            ColumnHeader.ClickModeProperty = global::System.Windows.Controls.Primitives.ButtonBase.ClickModeProperty.AddOwner(typeof(ColumnHeader));

            // Command dependency property
            ColumnHeader.CommandProperty = global::System.Windows.Controls.Primitives.ButtonBase.CommandProperty.AddOwner(typeof(ColumnHeader));

            // CommandParameter dependency property
            ColumnHeader.CommandParameterProperty = global::System.Windows.Controls.Primitives.ButtonBase.CommandParameterProperty.AddOwner(typeof(ColumnHeader));

            // DefaultStyleKey dependency property
            global::System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ColumnHeader), new global::System.Windows.FrameworkPropertyMetadata(typeof(ColumnHeader)));
        }

        public ColumnHeader()
        {
            // The header captures the mouse itself in Release click mode and while extending a
            // selection, and it is flagged here through DragDrop.SetCapturesMouseOk.
            DragDrop.SetCapturesMouseOk(this, true);
        }

        /// <summary>
        /// Plain CLR event, not routed, raised only by HandleExtendedSelection on each qualifying
        /// mouse move during a drag.
        /// </summary>
        public event ColumnHeader.SelectionExtendedEventHandler SelectionExtended;

        /// <summary>
        /// Routed and bubbling, so an ancestor can handle ColumnHeader.ClickEvent without
        /// subscribing to each header.
        /// </summary>
        public event global::System.Windows.RoutedEventHandler Click
        {
            add
            {
                base.AddHandler(ColumnHeader.ClickEvent, value);
            }
            remove
            {
                base.RemoveHandler(ColumnHeader.ClickEvent, value);
            }
        }

        public global::System.Windows.Controls.ClickMode ClickMode
        {
            get
            {
                return (global::System.Windows.Controls.ClickMode)base.GetValue(ColumnHeader.ClickModeProperty);
            }
            set
            {
                base.SetCurrentValue(ColumnHeader.ClickModeProperty, value);
            }
        }

        public global::System.Windows.Input.ICommand Command
        {
            get
            {
                return (global::System.Windows.Input.ICommand)base.GetValue(ColumnHeader.CommandProperty);
            }
            set
            {
                base.SetCurrentValue(ColumnHeader.CommandProperty, value);
            }
        }

        public global::System.Windows.Input.ICommand CommandParameter
        {
            get
            {
                return (global::System.Windows.Input.ICommand)base.GetValue(ColumnHeader.CommandParameterProperty);
            }
            set
            {
                base.SetCurrentValue(ColumnHeader.CommandParameterProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Without an owning ColumnPresenter above it, ApplyCustomStyling and
            // HandleExtendedSelection return early, so the header still clicks but never changes
            // colour or extends a selection.
            this._owner = this.GetVisualParent<ColumnPresenter>(null, true);
            if (this._owner != null)
            {
                // Applies the foreground at once, rather than waiting for the first mouse event or
                // selection change.
                this.ApplyCustomStyling(this.GetVisualState(), this._owner.GetSelectionState());
            }
        }

        /// <summary>
        /// Click handlers run before the command, and the command runs only when CanExecute accepts
        /// the parameter.
        /// </summary>
        protected virtual void OnClick()
        {
            global::System.Windows.RoutedEventArgs args = new global::System.Windows.RoutedEventArgs(ColumnHeader.ClickEvent, this);
            base.RaiseEvent(args);
            global::System.Windows.Input.ICommand command = this.Command;
            object parameter = base.GetValue(ColumnHeader.CommandParameterProperty);
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        protected override void OnMouseLeftButtonDown(global::System.Windows.Input.MouseButtonEventArgs e)
        {
            // The press point is the origin for the 4-unit drag threshold in
            // HandleExtendedSelection.
            this._selectCurrentLocation = e.GetPosition(this);
            base.Focus();
            switch (this.ClickMode)
            {
            // Press mode clicks immediately and does not capture, so any capture during the press
            // comes from HandleExtendedSelection once a drag starts.
            case global::System.Windows.Controls.ClickMode.Press:
                e.Handled = true;
                this.OnClick();
                break;
            case global::System.Windows.Controls.ClickMode.Release:
                // Capturing in Release mode makes the matching button-up arrive here even if the
                // pointer has left the header.
                base.CaptureMouse();
                e.Handled = true;
                break;
            }
            // Refreshes after the switch so the header can move to Pressed while the left button
            // is down. In Hover mode nothing is handled and the event goes on to the base class.
            this.UpdateVisualState();
            if (!e.Handled)
            {
                base.OnMouseLeftButtonDown(e);
            }
        }

        protected override void OnMouseLeftButtonUp(global::System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releasing capture here ends both a Release-mode press and a drag-selection.
            base.ReleaseMouseCapture();
            if (this.ClickMode == global::System.Windows.Controls.ClickMode.Release)
            {
                e.Handled = true;
                this.OnClick();
            }
            this.UpdateVisualState();
            if (!e.Handled)
            {
                base.OnMouseLeftButtonUp(e);
            }
        }

        protected override void OnMouseMove(global::System.Windows.Input.MouseEventArgs e)
        {
            // While a drag-selection is active, the visual-state refresh and base processing are
            // skipped for the move.
            if (!this.HandleExtendedSelection(e))
            {
                this.UpdateVisualState();
                base.OnMouseMove(e);
            }
        }

        protected override void OnMouseLeave(global::System.Windows.Input.MouseEventArgs e)
        {
            // Drops a Highlighted or Pressed state once the pointer leaves.
            this.UpdateVisualState();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// The enum member name is used as the visual state name. For example, ColumnSelected moves
        /// the template to a state named "ColumnSelected". The foreground is then recomputed from
        /// the current mouse state.
        /// </summary>
        internal void ApplySelectionState(ColumnPresenter.SelectionState newState)
        {
            global::System.Windows.VisualStateManager.GoToState(this, Enum.GetName(typeof(ColumnPresenter.SelectionState), newState), true);
            this.ApplyCustomStyling(this.GetVisualState(), newState);
        }

        /// <summary>
        /// The local Foreground is cleared before any key is set. A combination with no matching
        /// key, such as Disabled, or Normal with a selection state not listed, therefore falls back
        /// to the styled or inherited foreground. With behaviour None, the method returns before
        /// clearing, so any local Foreground stays. SetResourceReference keeps the brush tracking
        /// later changes to the resource.
        /// </summary>
        private void ApplyCustomStyling(string visualState, ColumnPresenter.SelectionState selectionState)
        {
            if (this._owner == null)
            {
                return;
            }
            ColumnHeaderClickBehavior behavior = this._owner.ParentColumns.HeaderClickBehavior;
            if (behavior == ColumnHeaderClickBehavior.None)
            {
                return;
            }
            base.ClearValue(global::System.Windows.Controls.Control.ForegroundProperty);
            if (visualState == "Pressed")
            {
                // With SelectColumn, pressed and hovered headers share one highlight key. Other
                // behaviours use separate pressed and highlight keys.
                if (behavior == ColumnHeaderClickBehavior.SelectColumn)
                {
                    base.SetResourceReference(global::System.Windows.Controls.Control.ForegroundProperty, ColumnPresenter.HeaderSelectHighlightForegroundKey);
                    return;
                }
                base.SetResourceReference(global::System.Windows.Controls.Control.ForegroundProperty, ColumnPresenter.HeaderPressedForegroundKey);
                return;
            }
            else if (visualState == "Highlighted")
            {
                if (behavior == ColumnHeaderClickBehavior.SelectColumn)
                {
                    base.SetResourceReference(global::System.Windows.Controls.Control.ForegroundProperty, ColumnPresenter.HeaderSelectHighlightForegroundKey);
                    return;
                }
                base.SetResourceReference(global::System.Windows.Controls.Control.ForegroundProperty, ColumnPresenter.HeaderHighlightForegroundKey);
                return;
            }
            else if (visualState == "Normal")
            {
                // Only the Normal state shows selection colours, so hovering or pressing overrides
                // the selection colour until the pointer leaves.
                if (selectionState == ColumnPresenter.SelectionState.ColumnSelected)
                {
                    base.SetResourceReference(global::System.Windows.Controls.Control.ForegroundProperty, ColumnPresenter.ColumnSelectedHeaderForegroundKey);
                    return;
                }
                if (selectionState == ColumnPresenter.SelectionState.CellSelectedWithin)
                {
                    base.SetResourceReference(global::System.Windows.Controls.Control.ForegroundProperty, ColumnPresenter.CellSelectedHeaderForegroundKey);
                    return;
                }
                if (selectionState == ColumnPresenter.SelectionState.SelectedInactive)
                {
                    base.SetResourceReference(global::System.Windows.Controls.Control.ForegroundProperty, ColumnPresenter.SelectedInactiveHeaderForegroundKey);
                }
            }
        }

        /// <summary>
        /// Priority is Disabled, then Pressed or Highlighted while hovered, then Normal. Hover
        /// states apply only when an owner exists and its HeaderClickBehavior is not None. Pressed
        /// reads the global left-button state, not only presses that started on this header.
        /// </summary>
        private string GetVisualState()
        {
            string result = "Normal";
            if (!base.IsEnabled)
            {
                result = "Disabled";
            }
            else if (base.IsMouseOver && this._owner != null && this._owner.ParentColumns.HeaderClickBehavior != ColumnHeaderClickBehavior.None)
            {
                if (global::System.Windows.Input.Mouse.LeftButton == global::System.Windows.Input.MouseButtonState.Pressed)
                {
                    result = "Pressed";
                }
                else
                {
                    result = "Highlighted";
                }
            }
            return result;
        }

        private void UpdateVisualState()
        {
            string visualState = this.GetVisualState();
            global::System.Windows.VisualStateManager.GoToState(this, visualState, true);
            if (this._owner != null)
            {
                this.ApplyCustomStyling(visualState, this._owner.GetSelectionState());
            }
        }

        /// <summary>
        /// Returns true when the move belongs to a drag-selection, which tells OnMouseMove to skip
        /// its normal handling. It requires an owner, the left button down, a selection policy
        /// other than Single, the column's own HeaderClickBehavior set to SelectColumn, and Press
        /// click mode.
        /// </summary>
        private bool HandleExtendedSelection(global::System.Windows.Input.MouseEventArgs e)
        {
            if (this._owner == null)
            {
                return false;
            }
            if (e.LeftButton != global::System.Windows.Input.MouseButtonState.Pressed)
            {
                return false;
            }
            ColumnDefinition def = this._owner.ColumnDefinition;
            bool consider = (def.ParentCollection.SelectionPolicy != global::System.Windows.Controls.SelectionMode.Single && def.HeaderClickBehavior == ColumnHeaderClickBehavior.SelectColumn && this.ClickMode == global::System.Windows.Controls.ClickMode.Press);
            if (!consider)
            {
                return false;
            }
            global::System.Windows.Point currentPoint = e.GetPosition(this);
            // The move must exceed 4 units on either axis. For example, a press at (10,5) and a
            // move to (15,6) gives dx 5 > 4, so the drag starts. A move to (13,8) gives 3 and 3,
            // so it does not.
            consider = (Math.Abs(currentPoint.X - this._selectCurrentLocation.X) > 4.0 || Math.Abs(currentPoint.Y - this._selectCurrentLocation.Y) > 4.0);
            if (!consider)
            {
                return false;
            }
            if (!base.IsMouseCaptured)
            {
                base.CaptureMouse();
            }
            // Hit testing uses the coordinates of the parent columns panel, so the pointer can
            // select a column other than this one. The event fires on every qualifying move,
            // including repeated moves over the same column.
            ColumnPresenter hitPresenter = this._owner.ParentColumns.HitTestForOne<ColumnPresenter>(e.GetPosition(this._owner.ParentColumns), null);
            if (hitPresenter != null && this.SelectionExtended != null)
            {
                this.SelectionExtended(this, new ColumnHeader.SelectionExtendedEventArgs(this, this._owner.ColumnDefinition, hitPresenter.ColumnDefinition));
            }
            // Returns true even when no presenter is hit or no handler is attached, so the drag
            // keeps suppressing normal move processing.
            return true;
        }

        private global::System.Windows.Point _selectCurrentLocation;

        public static readonly global::System.Windows.RoutedEvent ClickEvent;

        public static readonly global::System.Windows.DependencyProperty ClickModeProperty;

        public static readonly global::System.Windows.DependencyProperty CommandProperty;

        public static readonly global::System.Windows.DependencyProperty CommandParameterProperty;

        /// <summary>
        /// Set only in OnApplyTemplate; it stays null until a template is applied inside a
        /// ColumnPresenter.
        /// </summary>
        private ColumnPresenter _owner;

        /// <summary>
        /// InitiatedAt is the column whose header started the drag. ExtendedTo is the column whose
        /// presenter is under the pointer.
        /// </summary>
        public class SelectionExtendedEventArgs : global::System.EventArgs
        {
            public SelectionExtendedEventArgs(object sender, ColumnDefinition initiatedAt, ColumnDefinition extendedTo)
            {
                this.InitiatedAt = initiatedAt;
                this.ExtendedTo = extendedTo;
            }

            public ColumnDefinition InitiatedAt { get; private set; }

            public ColumnDefinition ExtendedTo { get; private set; }
        }

        public delegate void SelectionExtendedEventHandler(object sender, ColumnHeader.SelectionExtendedEventArgs e);
    }
}
