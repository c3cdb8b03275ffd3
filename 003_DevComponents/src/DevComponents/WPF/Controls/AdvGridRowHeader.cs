/*
 * Row header for a grid row: when its template is applied it finds the enclosing AdvGridRow and
 * from then on follows that row's keyboard focus to switch between the RowFocused and RowUnfocused
 * states. Mouse presses and drags over the header select the row and extend the selection across
 * rows. Every mouse event recomputes the CommonStates group (Normal, Disabled or Highlighted) and
 * then resets Foreground to a resource chosen from that state and the row's selection state. Thumb
 * drags that bubble up from the template resize either the row's height or the grid's row header
 * width. OnApplyTemplate has to run before any mouse or drag handler, because they all read
 * _Parent.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows;

namespace DevComponents.WPF.Controls
{
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Highlighted")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "CellSelectedWithin")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "SelectedInactive")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "CellSelectedInactive")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Unselected")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "RowFocused")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "RowUnfocused")]
    [System.ComponentModel.DesignTimeVisible(false)]
    public class AdvGridRowHeader : ContentControl
    {
        #region Private variables

        // Contains the parent row.
        private AdvGridRow _Parent;
        #endregion
        #region Static constructor
        static AdvGridRowHeader()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvGridRowHeader), new FrameworkPropertyMetadata(typeof(AdvGridRowHeader)));
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of the row header control.
        /// </summary>
        public AdvGridRowHeader()
        {
            // Drag deltas from any Thumb inside the template bubble up to this handler, so
            // HandleDrag looks at each thumb's alignment to decide which dimension it changes.
            AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(HandleDrag));
        }
        #endregion

        #region Overrides

        #region Control Methods
        /// <summary>
        /// Applies the template when the template is applied or changed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _Parent = VisualTreeExtensions.GetVisualParent<AdvGridRow>(this, null, true);
            // Passing true makes these handlers run even when an inner element has already marked
            // the focus event handled, so focus landing on any cell of the row still reaches the
            // header.
            _Parent.AddHandler(UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(ParentGotKeyboardFocus), true);
            _Parent.AddHandler(UIElement.LostKeyboardFocusEvent, new RoutedEventHandler(ParentLostKeyboardFocus), true);
        }

        /// <summary>
        /// Provides class handling for the System.Windows.UIElement.MouseLeftButtonDown event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // A header click selects only when the grid's selection unit is Row or
            // CellOrRowHeader. Capturing the mouse keeps MouseMove events coming to this header
            // while the pointer passes over other rows, which OnMouseMove needs to extend the
            // selection.
            if (IsRowSelectable)
            {
                _Parent.DoSelect();
                _Parent.Focus();
                // This is a little confusing, but when extending selection, you get the
                // event on the child header, and then on the parent row
                CaptureMouse();
            }

            UpdateVisualState();
        }

        /// <summary>
        /// Called before the System.Windows.UIElement.MouseEnter event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateVisualState();
        }

        /// <summary>
        /// Called before the System.Windows.UIElement.MouseMove event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // While captured with the left button held, the pointer is mapped into table
            // coordinates and X is pinned to 2, so the hit test finds the row at that height
            // wherever the pointer is sideways. For example, a pointer at (500, 140) tests (2,
            // 140). In this branch the event is marked handled and base is not called.
            if (IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
            {
                // This is a little confusing, but when extending selection, you get the
                // event on the child header, and then on the parent row
                Point relativePoint = e.GetPosition(_Parent.ParentTable);
                relativePoint.X = 2;

                AdvGridRow hitRow = VisualTreeExtensions.HitTestForOne<AdvGridRow>(_Parent.ParentTable, relativePoint, null);

                if (hitRow != null)
                {
                    _Parent.ParentTable.DoExtendedSelection(hitRow);
                    e.Handled = true;
                }
            }
            else
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// Called before the System.Windows.UIElement.MouseLeftButtonUp event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
            UpdateVisualState();

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Called before the System.Windows.UIElement.MouseLeave event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            UpdateVisualState();

            base.OnMouseLeave(e);
        }
        #endregion

        #endregion

        #region Internal Implementation

        internal void UpdateSelectionVisual(AdvRowControl.RowSelectionState selectionState)
        {
            // The enum member's name is used directly as the visual state name, so Selected goes
            // to "Selected". A name with no matching state in the template leaves that state group
            // unchanged.
            VisualStateManager.GoToState(this, Enum.GetName(typeof(AdvRowControl.RowSelectionState), selectionState), true);

            UpdateForegroundBrush(GetCommonState(), selectionState);
        }
        #endregion

        #region Private Implementation

        void ParentGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "RowFocused", true);
        }

        void ParentLostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // LostKeyboardFocus also fires when focus moves from one element of the row to
            // another. Checking IsKeyboardFocusWithin keeps RowFocused in that case.
            if (_Parent.IsKeyboardFocusWithin == false)
            {
                VisualStateManager.GoToState(this, "RowUnfocused", true);
            }
        }

        private void HandleDrag(object sender, DragDeltaEventArgs e)
        {
            Thumb t = (Thumb)e.OriginalSource;
            // The alignment of the thumb decides the outcome, and the vertical case is tested
            // first. A horizontally stretched thumb sets the row's height to this header's height
            // plus the delta, clamped at MinHeight. For example, ActualHeight 24 and a change of
            // -30 give Max(MinHeight, -6). A vertically stretched thumb instead adds the
            // horizontal delta to the grid's RowHeaderWidth, clamped at MinWidth.
            if (e.VerticalChange != 0d && t.HorizontalAlignment == HorizontalAlignment.Stretch)
            {
                // Vertical change, and consume if appropriate.
                _Parent.Height = Math.Max(MinHeight, (ActualHeight + e.VerticalChange));
            }
            else if (e.HorizontalChange != 0d && t.VerticalAlignment == VerticalAlignment.Stretch)
            {
                // Horizontal pad
                AdvGrid grid = (AdvGrid)_Parent.ParentTable;
                grid.RowHeaderWidth = Math.Max(MinWidth, (grid.RowHeaderWidth + e.HorizontalChange));
            }
        }

        private string GetCommonState()
        {
            // Disabled takes precedence over hovering, and hovering shows Highlighted only when a
            // header click can select the row.
            string state = "Normal";
            if (!IsEnabled)
            {
                state = "Disabled";
            }
            else if (IsMouseOver && IsRowSelectable)
            {
                state = "Highlighted";
            }

            return state;
        }

        private void UpdateVisualState()
        {
            string commonState = GetCommonState();

            VisualStateManager.GoToState(this, commonState, true);
            UpdateForegroundBrush(commonState, _Parent.ComputeSelectionState());
        }

        private void UpdateForegroundBrush(string commonState, AdvRowControl.RowSelectionState selectionState)
        {
            // The value is cleared first, so when no case below matches, Foreground falls back to
            // the style or inherited value. This happens for Disabled, and for Normal with
            // Unselected.
            ClearValue(ForegroundProperty);

            // Highlighted wins over any selection state. SetResourceReference keeps the brush
            // following the resource key if the resource changes later.
            if (commonState == "Highlighted")
            {
                SetResourceReference(ForegroundProperty, AdvGridRow.HighlightHeaderForegroundKey);
                return;
            }

            if (commonState == "Normal")
            {
                if (selectionState == AdvRowControl.RowSelectionState.Selected ||
                     selectionState == AdvRowControl.RowSelectionState.AllColumnsSelected)
                {
                    SetResourceReference(ForegroundProperty, AdvGridRow.RowSelectedHeaderForegroundKey);
                    return;
                }
                if (selectionState == AdvRowControl.RowSelectionState.CellSelectedWithin)
                {
                    SetResourceReference(ForegroundProperty, AdvGridRow.CellSelectedHeaderForegroundKey);
                    return;
                }
                if (selectionState == AdvRowControl.RowSelectionState.SelectedInactive ||
                     selectionState == AdvRowControl.RowSelectionState.AllColumnsSelectedInactive ||
                    selectionState == AdvRowControl.RowSelectionState.CellSelectedWithinInactive)
                {
                    SetResourceReference(ForegroundProperty, AdvGridRow.SelectedInactiveForegroundKey);
                    return;
                }
            }
        }

        /// <summary>
        /// Gets whether the row is selectable.
        /// </summary>
        private bool IsRowSelectable
        {
            get
            {
                // This cast assumes the parent row belongs to an AdvGrid. CellOrRowHeader counts
                // as selectable here, while AdvGridRow.IsSelectableInternal accepts only Row.
                AdvGridSelectionUnit selectionUnit = ((AdvGrid)_Parent.ParentTable).SelectionUnit;
                return (selectionUnit == AdvGridSelectionUnit.Row ||
                        selectionUnit == AdvGridSelectionUnit.CellOrRowHeader);
            }
        }
        #endregion
    }
}
