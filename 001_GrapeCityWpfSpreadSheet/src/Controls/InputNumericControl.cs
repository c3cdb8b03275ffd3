using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using GrapeCity.Wpf.SpreadSheet.Controls.Primitives;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// Base of the input controls for numbers: adds the spin buttons, which step the default input
    /// part, and the settings the numeric input parts share.
    /// </summary>
    internal abstract class InputNumericControl : InputBaseControl
    {
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InputNumericControl));

        /// <summary>
        /// Raised when the free text cannot be read; the handler puts the value in
        /// FreeTextEntryConversionEventArgs.ControlValue and sets IsValueConverted.
        /// </summary>
        public static readonly RoutedEvent ConvertFreeTextEntryEvent =
            EventManager.RegisterRoutedEvent("ConvertFreeTextEntry", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InputNumericControl));

        public static readonly DependencyProperty AllowEmptyStateProperty =
            DependencyProperty.Register("AllowEmptyState", typeof(bool), typeof(InputNumericControl),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty AutoOverwriteProperty =
            DependencyProperty.Register("AutoOverwrite", typeof(bool), typeof(InputNumericControl),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty DisplayFormatProperty =
            DependencyProperty.Register("DisplayFormat", typeof(string), typeof(InputNumericControl),
                new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty NavigationKeyValueChangeProperty =
            DependencyProperty.Register("NavigationKeyValueChange", typeof(bool), typeof(InputNumericControl),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty MouseWheelValueChangeEnabledProperty =
            DependencyProperty.Register("MouseWheelValueChangeEnabled", typeof(bool), typeof(InputNumericControl),
                new FrameworkPropertyMetadata(true));

        private UniformGrid _UpDownButtons;

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public event RoutedEventHandler ConvertFreeTextEntry
        {
            add { AddHandler(ConvertFreeTextEntryEvent, value); }
            remove { RemoveHandler(ConvertFreeTextEntryEvent, value); }
        }

        /// <summary>
        /// Whether the value may be empty (null).
        /// </summary>
        public bool AllowEmptyState
        {
            get { return (bool)GetValue(AllowEmptyStateProperty); }
            set { SetValue(AllowEmptyStateProperty, value); }
        }

        /// <summary>
        /// Whether the first character typed into the input part replaces its whole value.
        /// </summary>
        public bool AutoOverwrite
        {
            get { return (bool)GetValue(AutoOverwriteProperty); }
            set { SetValue(AutoOverwriteProperty, value); }
        }

        /// <summary>
        /// The numeric format string the value is shown in; empty for the plain number.
        /// </summary>
        public string DisplayFormat
        {
            get { return (string)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }

        /// <summary>
        /// Whether the Up and Down keys step the value.
        /// </summary>
        public bool NavigationKeyValueChange
        {
            get { return (bool)GetValue(NavigationKeyValueChangeProperty); }
            set { SetValue(NavigationKeyValueChangeProperty, value); }
        }

        /// <summary>
        /// Whether the mouse wheel steps the value.
        /// </summary>
        public bool MouseWheelValueChangeEnabled
        {
            get { return (bool)GetValue(MouseWheelValueChangeEnabledProperty); }
            set { SetValue(MouseWheelValueChangeEnabledProperty, value); }
        }

        protected virtual void OnValueChanged(RoutedEventArgs eventArgs)
        {
            RaiseEvent(eventArgs);
        }

        protected virtual void OnConvertFreeTextEntry(FreeTextEntryConversionEventArgs eventArgs)
        {
            RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Where in the input group the spin buttons go; by default after every item.
        /// </summary>
        protected virtual int GetUpDownButtonInsertPosition()
        {
            EditorGroup group = GetInputGroup();
            return group == null ? 0 : group.Items.Count;
        }

        protected override void OnInputGroupAssigned()
        {
            EditorGroup group = GetInputGroup();
            if (group != null)
            {
                if (_UpDownButtons == null)
                {
                    _UpDownButtons = CreateUpDownButtons();
                }
                group.Items.Insert(GetUpDownButtonInsertPosition(), _UpDownButtons);
            }
            base.OnInputGroupAssigned();
        }

        protected override void OnIsReadOnlyChanged(bool isReadOnly)
        {
            if (_UpDownButtons != null)
            {
                _UpDownButtons.IsEnabled = !isReadOnly;
            }
            base.OnIsReadOnlyChanged(isReadOnly);
        }

        private UniformGrid CreateUpDownButtons()
        {
            UniformGrid grid = new UniformGrid();
            grid.Rows = 2;
            grid.Columns = 1;
            grid.Width = 14;
            grid.HorizontalAlignment = HorizontalAlignment.Right;
            grid.VerticalAlignment = VerticalAlignment.Stretch;
            grid.IsEnabled = !IsReadOnly;
            grid.Children.Add(CreateSpinButton("M 0,3 L 3,0 L 6,3 Z", true));
            grid.Children.Add(CreateSpinButton("M 0,0 L 6,0 L 3,3 Z", false));
            return grid;
        }

        private RepeatButton CreateSpinButton(string glyph, bool up)
        {
            Path path = new Path();
            path.Data = Geometry.Parse(glyph);
            path.Fill = SystemColors.ControlTextBrush;
            RepeatButton button = new RepeatButton();
            button.Focusable = false;
            button.Padding = new Thickness(0);
            button.Content = path;
            button.Click += (s, e) => Spin(up);
            return button;
        }

        /// <summary>
        /// Steps the default input part, which keeps the focus so typing can go on.
        /// </summary>
        private void Spin(bool up)
        {
            EditorNumericInput input = GetDefaultInputItem() as EditorNumericInput;
            if (input == null || IsReadOnly)
            {
                return;
            }
            if (up)
            {
                input.Increase();
            }
            else
            {
                input.Decrease();
            }
            if (!input.IsKeyboardFocused && input.Visibility == Visibility.Visible)
            {
                input.Focus();
            }
        }
    }
}
