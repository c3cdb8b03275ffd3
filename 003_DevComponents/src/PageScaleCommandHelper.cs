/*
 * Connects a command to a Fluent ComboBox and serves both a width box and a height box, which it
 * tells apart by Name. Enter, focus loss with changed text, and every drop-down close send Execute
 * a list holding the box's Name and an item index. After CanExecuteChanged, when the box has no
 * focus, the command fills a two-entry int list. The box named heightComboBox reads entry 1 and
 * any other box reads entry 0, and that entry either selects an item or becomes text with a
 * localized suffix.
 */
using Fluent;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


internal class PageScaleCommandHelper
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.RegisterAttached(
            "Command",
            typeof(ICommand),
            typeof(PageScaleCommandHelper),
            new PropertyMetadata(OnCommandChanged)
            {
                DefaultValue = null,
            });

    public static ICommand GetCommand(DependencyObject d)
    {
        return (ICommand)d.GetValue(CommandProperty);
    }

    public static void SetCommand(DependencyObject d, ICommand value)
    {
        d.SetValue(CommandProperty, value);
    }

    /// <summary>
    /// Only Fluent.ComboBox is handled. The binding is kept in Tag, a replaced binding is disposed
    /// first, and a null command disposes the binding without clearing Tag.
    /// </summary>
    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        Fluent.ComboBox comboBox = d as Fluent.ComboBox;
        ICommand command = GetCommand(d);
        if (comboBox != null)
        {
            if (command != null)
            {
                PageScaleCommandBinding previous = comboBox.Tag as PageScaleCommandBinding;
                if (previous != null)
                {
                    previous.Dispose();
                }
                comboBox.Tag = new PageScaleCommandBinding(comboBox, command);
            }
            else
            {
                PageScaleCommandBinding host = comboBox.Tag as PageScaleCommandBinding;
                if (host != null)
                {
                    host.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Unlike the other combo-box bindings, refreshes run immediately rather than at idle priority,
    /// and there is no drop-down-open flag.
    /// </summary>
    internal class PageScaleCommandBinding : IDisposable
    {
        private Fluent.ComboBox _comboBox;
        private ICommand _command;
        private EventHandler _canExecuteChangedHandler; // CanExecuteChanged
        /// <summary>
        /// Text at focus time, compared by value in OnLostKeyboardFocus.
        /// </summary>
        private object _textOnFocus;

        public PageScaleCommandBinding(Fluent.ComboBox comboBox, ICommand command)
        {
            _comboBox = comboBox;
            _command = command;

            _comboBox.DropDownClosed += OnDropDownClosed;
            _comboBox.LostKeyboardFocus += OnLostKeyboardFocus;
            _comboBox.GotKeyboardFocus += OnGotKeyboardFocus;
            // handledEventsToo is true, so Enter still reaches this handler after the box has
            // handled the key.
            _comboBox.AddHandler(Fluent.ComboBox.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown), true);

            _canExecuteChangedHandler = OnCanExecuteChanged;
            _command.CanExecuteChanged += _canExecuteChangedHandler;

        }

        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _textOnFocus = _comboBox.Text;
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!object.Equals(_comboBox.Text, _textOnFocus))
            {
                _command.Execute(CreateParameter());
                UpdateState();
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _command.Execute(CreateParameter());
                UpdateState();
            }
        }

        /// <summary>
        /// Builds the list [Name, index]. The index starts as SelectedIndex and is replaced by the
        /// last item whose ToString equals the text. For example, typed text matching item 3 sends
        /// 3 even if item 1 was selected, and text matching no item sends the current
        /// SelectedIndex.
        /// </summary>
        private List<object> CreateParameter()
        {
            List<object> param = new List<object>();
            param.Add(_comboBox.Name);
            int cSelectedIndex = _comboBox.SelectedIndex;
            for (int i = 0; i < _comboBox.Items.Count; i++)
            {
                if (_comboBox.Text == _comboBox.Items[i].ToString())
                {
                    cSelectedIndex = i;
                }
            }
            param.Add(cSelectedIndex);
            return param;
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            // Skips the refresh while the box is focused, so typing is not overwritten.
            if (_comboBox.IsKeyboardFocusWithin)
            {
                return;
            }
            UpdateState();
        }
        private void UpdateState()
        {

            List<int> nums = new List<int>();

            // A RoutedCommand is queried with the box as target; any other command receives only
            // the list.
            if (_command is RoutedCommand)
            {
                _comboBox.IsEnabled = (_command as RoutedCommand).CanExecute(nums, _comboBox);
            }
            else
            {
                _comboBox.IsEnabled = _command.CanExecute(nums);
            }
            // With any other count, selection and text stay unchanged, but IsEnabled has already
            // been updated.
            if (nums.Count == 2)
            {
                int index = 0;
                if (string.Compare("heightComboBox", _comboBox.Name) == 0)
                {
                    index = 1;
                }
                // -1 selects item 0, and 1 through 9 select the item with that index. Any other
                // number, such as 12, is written as the text "12" followed by a space and a
                // resource string.
                if (nums[index] == -1)
                {
                    _comboBox.SelectedIndex = 0;
                }
                else if (nums[index] >= 1 && nums[index] <= 9)
                {

                    _comboBox.SelectedIndex = nums[index];
                }
                else
                {
                    _comboBox.Text = nums[index].ToString() + " " + GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("Ribbon_PageLayout_ScaletoFit_pages", false);
                }

            }
        }
        private void OnDropDownClosed(object sender, EventArgs e)
        {

            // Commits on every close, whether or not a value was picked, and then clears keyboard
            // focus from the box.
            _command.Execute(CreateParameter());

            Keyboard.Focus(null);

        }

        /// <summary>
        /// Removes every subscription the constructor added; Tag still holds this object.
        /// </summary>
        public void Dispose()
        {
            _comboBox.RemoveHandler(Fluent.ComboBox.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown));
            _comboBox.DropDownClosed -= OnDropDownClosed;
            _comboBox.LostKeyboardFocus -= OnLostKeyboardFocus;
            _comboBox.GotKeyboardFocus -= OnGotKeyboardFocus;
            _command.CanExecuteChanged -= _canExecuteChangedHandler;
            _canExecuteChangedHandler = null;
        }
    }
}
