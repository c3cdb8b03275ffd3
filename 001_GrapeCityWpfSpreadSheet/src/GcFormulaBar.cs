using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The formula bar of a spreadsheet control: it shows the active cell's formula or value and
    /// edits it. Typing here starts a cell edit; while the cell is edited the bar and the cell
    /// editor show the same text. Enter commits, Escape cancels. The expand button switches
    /// between one line and several.
    /// </summary>
    public class GcFormulaBar : Control
    {
        public static readonly DependencyProperty SpreadProperty = DependencyProperty.Register(
            nameof(Spread), typeof(BelnoRex), typeof(GcFormulaBar), new PropertyMetadata(null, OnSpreadChanged));

        public static readonly DependencyProperty ExpandedProperty = DependencyProperty.Register(
            nameof(Expanded), typeof(bool), typeof(GcFormulaBar), new PropertyMetadata(false, OnExpandedChanged));

        internal readonly TextBox formulaTextBox;
        private readonly ToggleButton _expandButton;
        private readonly DockPanel _root;
        private bool _isEditing;
        private bool _updating;

        public GcFormulaBar()
        {
            formulaTextBox = new TextBox
            {
                AcceptsReturn = false,
                TextWrapping = TextWrapping.NoWrap,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            formulaTextBox.GotKeyboardFocus += FormulaTextBox_GotKeyboardFocus;
            formulaTextBox.PreviewKeyDown += FormulaTextBox_PreviewKeyDown;
            formulaTextBox.TextChanged += FormulaTextBox_TextChanged;
            _expandButton = new ToggleButton { Content = "\u2304", Width = 18, Focusable = false };
            _expandButton.Checked += (s, e) => Expanded = true;
            _expandButton.Unchecked += (s, e) => Expanded = false;
            DockPanel.SetDock(_expandButton, Dock.Right);
            _root = new DockPanel();
            _root.Children.Add(_expandButton);
            _root.Children.Add(formulaTextBox);
            AddVisualChild(_root);
            AddLogicalChild(_root);
        }

        /// <summary>
        /// Gets or sets the control whose active cell the bar shows.
        /// </summary>
        public BelnoRex Spread
        {
            get => (BelnoRex)GetValue(SpreadProperty);
            set => SetValue(SpreadProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the bar shows several lines.
        /// </summary>
        public bool Expanded
        {
            get => (bool)GetValue(ExpandedProperty);
            set => SetValue(ExpandedProperty, value);
        }

        /// <summary>
        /// Occurs when Expanded changed.
        /// </summary>
        public event EventHandler ExpandChanged;

        /// <summary>
        /// Whether the bar edits a cell that has no editor of its own in the sheet (the cell is not
        /// shown, or its cell type edits only through the bar).
        /// </summary>
        internal bool IsEditingWithoutEditor { get; private set; }

        internal bool IsEditing => _isEditing;

        private static void OnSpreadChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bar = (GcFormulaBar)d;
            if (e.OldValue is BelnoRex oldSpread && ReferenceEquals(oldSpread.FormulaBar, bar))
            {
                oldSpread.FormulaBar = null;
            }
            if (e.NewValue is BelnoRex newSpread)
            {
                newSpread.FormulaBar = bar;
            }
            bar.UpdateCellText();
        }

        private static void OnExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bar = (GcFormulaBar)d;
            bool expanded = (bool)e.NewValue;
            bar._expandButton.IsChecked = expanded;
            bar.formulaTextBox.TextWrapping = expanded ? TextWrapping.Wrap : TextWrapping.NoWrap;
            bar.formulaTextBox.VerticalContentAlignment = expanded ? VerticalAlignment.Top : VerticalAlignment.Center;
            bar.ExpandChanged?.Invoke(bar, EventArgs.Empty);
        }

        /// <summary>
        /// Shows the active cell's editing text, unless the bar is editing.
        /// </summary>
        internal void UpdateCellText()
        {
            if (_isEditing)
            {
                return;
            }
            BelnoRex spread = Spread;
            string text = spread == null || spread.WorkbookInternal == null ? string.Empty : spread.GetEditingText(out _, out bool supported);
            SetText(text);
            formulaTextBox.IsReadOnly = spread == null || spread.ViewMode == ViewMode.ViewOnly;
        }

        /// <summary>
        /// Enters editing; withoutEditor when the bar is the only editor of the cell.
        /// </summary>
        internal void StartEditing(bool withoutEditor)
        {
            _isEditing = true;
            IsEditingWithoutEditor = withoutEditor;
            FrameworkElement editor = Spread?.EditingControl;
            if (editor is TextBox cellEditor)
            {
                cellEditor.TextChanged += CellEditor_TextChanged;
                SetText(cellEditor.Text);
            }
        }

        /// <summary>
        /// Leaves editing and shows the cell's text again.
        /// </summary>
        internal void StopEditing()
        {
            if (Spread?.EditingControl is TextBox cellEditor)
            {
                cellEditor.TextChanged -= CellEditor_TextChanged;
            }
            _isEditing = false;
            IsEditingWithoutEditor = false;
            UpdateCellText();
        }

        private void SetText(string text)
        {
            _updating = true;
            try
            {
                formulaTextBox.Text = text ?? string.Empty;
            }
            finally
            {
                _updating = false;
            }
        }

        private void CellEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_updating && !formulaTextBox.IsKeyboardFocusWithin)
            {
                SetText(((TextBox)sender).Text);
            }
        }

        private void FormulaTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BelnoRex spread = Spread;
            if (spread != null && !_isEditing && !formulaTextBox.IsReadOnly)
            {
                spread.StartCellEditing(this);
            }
        }

        private void FormulaTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_updating || !_isEditing)
            {
                return;
            }
            // The cell editor shows what is typed in the bar.
            if (Spread?.EditingControl is TextBox cellEditor && cellEditor.Text != formulaTextBox.Text)
            {
                _updating = true;
                try
                {
                    cellEditor.Text = formulaTextBox.Text;
                }
                finally
                {
                    _updating = false;
                }
            }
        }

        private void FormulaTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            BelnoRex spread = Spread;
            if (spread == null || !_isEditing)
            {
                return;
            }
            if (e.Key == Key.Enter && (Keyboard.Modifiers & ModifierKeys.Alt) == 0)
            {
                spread.StopCellEditing(moveActiveCell: true, arrayFormula: (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift));
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                spread.StopCellEditing(cancel: true);
                e.Handled = true;
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return _root;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _root.Measure(constraint);
            return _root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
