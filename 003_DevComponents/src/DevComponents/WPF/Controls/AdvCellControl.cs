using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// One cell of an AdvRowControl: shows the row item's value for its column, takes part in cell
    /// selection and edits the value through the EditingContentControl of its template ("Editor").
    /// </summary>
    [TemplatePart(Name = "Editor", Type = typeof(EditingContentControl))]
    [DesignTimeVisible(false)]
    public class AdvCellControl : ContentControl
    {
        public static readonly RoutedEvent SelectedEvent =
            EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvCellControl));

        public static readonly RoutedEvent UnselectedEvent =
            EventManager.RegisterRoutedEvent("Unselected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvCellControl));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(AdvCellControl),
                new FrameworkPropertyMetadata(false, (d, e) => ((AdvCellControl)d).OnIsSelectedChanged((bool)e.NewValue)));

        public static readonly DependencyProperty IsSelectableProperty =
            DependencyProperty.Register("IsSelectable", typeof(bool), typeof(AdvCellControl), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty BeginEditTriggerModeProperty =
            ColumnDefinition.BeginEditTriggerModeProperty.AddOwner(typeof(AdvCellControl), new FrameworkPropertyMetadata(BeginEditTriggerMode.DoubleClick));

        private static readonly DependencyPropertyKey IsEditingPropertyKey =
            DependencyProperty.RegisterReadOnly("IsEditing", typeof(bool), typeof(AdvCellControl),
                new FrameworkPropertyMetadata(false, (d, e) => ((AdvCellControl)d).UpdateEditState()));

        public static readonly DependencyProperty IsEditingProperty = IsEditingPropertyKey.DependencyProperty;

        private EditingContentControl _editor;

        static AdvCellControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvCellControl), new FrameworkPropertyMetadata(typeof(AdvCellControl)));
            FocusableProperty.OverrideMetadata(typeof(AdvCellControl), new FrameworkPropertyMetadata(true));
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Whether the user may select this cell.
        /// </summary>
        public bool IsSelectable
        {
            get { return (bool)GetValue(IsSelectableProperty); }
            set { SetValue(IsSelectableProperty, value); }
        }

        /// <summary>
        /// What starts editing of the cell.
        /// </summary>
        public BeginEditTriggerMode BeginEditTriggerMode
        {
            get { return (BeginEditTriggerMode)GetValue(BeginEditTriggerModeProperty); }
            set { SetValue(BeginEditTriggerModeProperty, value); }
        }

        /// <summary>
        /// Whether the cell's value is being edited.
        /// </summary>
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            private set { SetValue(IsEditingPropertyKey, value); }
        }

        /// <summary>
        /// The row the cell belongs to; null while disconnected.
        /// </summary>
        public AdvRowControl ParentRow { get; private set; }

        /// <summary>
        /// The column the cell shows; null while disconnected.
        /// </summary>
        public ColumnDefinition CellDefinition { get; private set; }

        /// <summary>
        /// Whether the cell currently shows a column of a row.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Position of the cell's column among the row's columns; -1 while disconnected.
        /// </summary>
        public int IndexInRow
        {
            get { return CellDefinition != null && CellDefinition.ParentCollection != null ? CellDefinition.IndexInParent : -1; }
        }

        /// <summary>
        /// Whether the cell can be selected now: it is selectable, its column lets cells be selected and
        /// its row selects cells rather than whole rows.
        /// </summary>
        protected virtual bool IsSelectableInternal
        {
            get
            {
                return IsSelectable && IsConnected && CellDefinition.CellIsSelectable && ParentRow.AreCellsSelectable;
            }
        }

        /// <summary>
        /// Makes the cell show column of row: binds the content to the row item and applies the column's
        /// cell settings, then takes the selection state from the table.
        /// </summary>
        internal void Connect(AdvRowControl row, ColumnDefinition column)
        {
            ParentRow = row;
            CellDefinition = column;

            if (column.CellStyle != null)
                Style = column.CellStyle;
            if (column.CellContentTemplate != null)
                ContentTemplate = column.CellContentTemplate;
            if (!ColumnDefinition.BeginEditTriggerModeProperty.IsUnsetValue(column, true))
                SetBinding(BeginEditTriggerModeProperty, new Binding("BeginEditTriggerMode") { Source = column });

            EditorSettings settings = column.ResolveEditorSettings(row.Item);
            if (settings != null)
                EditingContentControl.SetEditorSettings(this, settings);

            BindingBase binding = column.Binding;
            if (binding == null && !string.IsNullOrWhiteSpace(column.BindingMemberPath))
                binding = new Binding(column.BindingMemberPath) { Mode = column.CellIsEditable ? BindingMode.TwoWay : BindingMode.OneWay };
            if (binding != null)
                SetBinding(ContentProperty, binding);

            IsConnected = true;
            UpdateEditorStyle();
            if (row.ParentTable != null && GetBindingExpression(IsSelectedProperty) == null)
                IsSelected = row.ParentTable.IsCellSelected(this);
        }

        /// <summary>
        /// Releases the cell from its row and column; it can then be reused for another column.
        /// </summary>
        internal void Disconnect()
        {
            if (IsEditing && _editor != null)
                _editor.IsEditing = false;
            IsConnected = false;
            ClearValue(IsSelectedProperty);
            BindingOperations.ClearBinding(this, ContentProperty);
            ClearValue(ContentProperty);
            ClearValue(ContentTemplateProperty);
            ClearValue(StyleProperty);
            ClearValue(BeginEditTriggerModeProperty);
            ClearValue(EditingContentControl.EditorSettingsProperty);
            ParentRow = null;
            CellDefinition = null;
            UpdateEditorStyle();
        }

        /// <summary>
        /// Starts editing when the column allows it; initialText, when given, replaces the text.
        /// </summary>
        public bool BeginEdit(string initialText)
        {
            if (!IsConnected || !CellDefinition.CellIsEditable || _editor == null)
                return false;
            _editor.InitialText = initialText;
            _editor.IsEditing = true;
            return _editor.IsEditing;
        }

        /// <summary>
        /// Ends editing, keeping the edited value when commit is true.
        /// </summary>
        public void EndEdit(bool commit)
        {
            if (_editor == null || !_editor.IsEditing)
                return;
            if (commit)
                _editor.CommitPendingChanges();
            else
                _editor.ClearPendingChanges();
            _editor.IsEditing = false;
        }

        public override void OnApplyTemplate()
        {
            if (_editor != null)
                _editor.IsEditingChanged -= Editor_IsEditingChanged;
            base.OnApplyTemplate();
            _editor = GetTemplateChild("Editor") as EditingContentControl;
            if (_editor != null)
                _editor.IsEditingChanged += Editor_IsEditingChanged;
            UpdateEditorStyle();
            UpdateEditState();
        }

        /// <summary>
        /// The editor takes the column's CellEditorStyle, else the default editor style of the cell's
        /// editor settings; a disconnected cell's editor goes back to its own style.
        /// </summary>
        private void UpdateEditorStyle()
        {
            if (_editor == null)
                return;
            Style style = null;
            if (IsConnected)
            {
                style = CellDefinition.CellEditorStyle;
                EditorSettings settings = EditingContentControl.GetEditorSettings(this);
                if (style == null && settings != null)
                    style = settings.GetEditorStyle(this);
            }
            _editor.Style = style;
        }

        private void Editor_IsEditingChanged(object sender, RoutedEventArgs e)
        {
            IsEditing = _editor.IsEditing;
            // Leaving the editor gives the focus back to the cell, so keyboard navigation goes on.
            if (!IsEditing && IsKeyboardFocusWithin && !IsKeyboardFocused)
                Focus();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (IsConnected && CellDefinition.ParentCollection != null)
                CellDefinition.ParentCollection.ActiveColumn = CellDefinition;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!IsConnected || IsEditing)
                return;
            BeginEditTriggerMode trigger = BeginEditTriggerMode;
            if (e.ClickCount == 2 && (trigger == BeginEditTriggerMode.DoubleClick || trigger == BeginEditTriggerMode.DoubleClickOrKeyDown))
            {
                e.Handled = BeginEdit(null);
                return;
            }
            bool wasSelected = IsSelected;
            if (IsSelectableInternal)
                SelectByUser();
            if (!IsKeyboardFocusWithin)
                Focus();
            if (wasSelected && trigger == BeginEditTriggerMode.SingleClick)
                BeginEdit(null);
            e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!e.Handled && IsConnected)
            {
                if (IsEditing)
                {
                    if (e.Key == Key.Escape)
                    {
                        EndEdit(false);
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.F2)
                {
                    e.Handled = BeginEdit(null);
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (e.Handled || IsEditing || !IsConnected || string.IsNullOrEmpty(e.Text) || char.IsControl(e.Text[0]))
                return;
            BeginEditTriggerMode trigger = BeginEditTriggerMode;
            if (trigger == BeginEditTriggerMode.KeyDown || trigger == BeginEditTriggerMode.DoubleClickOrKeyDown)
                e.Handled = BeginEdit(e.Text);
        }

        /// <summary>
        /// Selects the cell the way a click does in the table's selection mode: Shift extends and Ctrl
        /// toggles in Extended mode, a click toggles in Multiple mode, and otherwise the cell becomes the
        /// only selection.
        /// </summary>
        private void SelectByUser()
        {
            AdvTabularControl table = ParentRow.ParentTable;
            if (table == null)
                return;
            ModifierKeys modifiers = Keyboard.Modifiers;
            switch (table.SelectionMode)
            {
                case SelectionMode.Extended:
                    if ((modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        table.DoExtendedSelection(this);
                    else if ((modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                        IsSelected = !IsSelected;
                    else
                    {
                        table.ClearSelection();
                        IsSelected = true;
                    }
                    break;
                case SelectionMode.Multiple:
                    IsSelected = !IsSelected;
                    break;
                default:
                    IsSelected = true;
                    break;
            }
        }

        private void OnIsSelectedChanged(bool isSelected)
        {
            // A disconnected cell shows no data, so its selection changes are not reported.
            if (!IsConnected)
                return;
            RaiseEvent(new RoutedEventArgs(isSelected ? SelectedEvent : UnselectedEvent, this));
            VisualStateManager.GoToState(this, isSelected ? "Selected" : "Unselected", true);
        }

        private void UpdateEditState()
        {
            VisualStateManager.GoToState(this, IsEditing ? "Editing" : "NotEditing", true);
        }
    }
}
