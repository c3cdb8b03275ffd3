/*
 * Connects an ICommand to a Fluent ComboBox and keeps the box and the command in step in both
 * directions. Setting the attached property creates a binding object, stores it in the box's Tag,
 * and that object hooks focus, drop-down, key and context-menu events and the command's
 * CanExecuteChanged. Edits go out as the box's text through Execute: on Enter, on focus loss with
 * changed text, or when an opened drop-down closes. State comes back through
 * CommandExecutionHelper.CanExecute, which sets IsEnabled and supplies the number shown. Those
 * refreshes are queued at idle priority and skipped while the box has keyboard focus.
 */
using Fluent;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

internal class ComboBoxCommandHelper
{
    #region Command
    /// <summary>
    /// OnCommandChanged is registered as the callback, so every assignment, whether from XAML, a
    /// binding or SetCommand, rebuilds the wiring. The default of null means nothing is hooked
    /// until a command is set.
    /// </summary>
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.RegisterAttached(
            "Command",
            typeof(ICommand),
            typeof(ComboBoxCommandHelper),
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
    /// The live binding is kept in Tag so that the next change can find it and dispose it, and any
    /// earlier Tag content is replaced. A null command disposes the current binding but leaves the
    /// object in Tag. Elements other than Fluent.ComboBox are ignored.
    /// </summary>
    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        Fluent.ComboBox fontSizeComboBox = d as Fluent.ComboBox;
        ICommand command = GetCommand(d);
        if (fontSizeComboBox != null)
        {
            if (command != null)
            {
                // The previous binding is disposed before the new one subscribes, so the old
                // command stops receiving this box's edits.
                ComboBoxCommandBinding previous = fontSizeComboBox.Tag as ComboBoxCommandBinding;
                if (previous != null)
                {
                    previous.Dispose();
                }
                fontSizeComboBox.Tag = new ComboBoxCommandBinding(fontSizeComboBox, command);
            }
            else
            {
                ComboBoxCommandBinding host = fontSizeComboBox.Tag as ComboBoxCommandBinding;
                if (host != null)
                {
                    host.Dispose();
                }
            }
        }
    }

    #endregion
    /// <summary>
    /// Each instance subscribes to both the box and the command and must be disposed to release
    /// them. Until then, the command's CanExecuteChanged list keeps this object and the box
    /// reachable.
    /// </summary>
    internal class ComboBoxCommandBinding : IDisposable
    {
        private Fluent.ComboBox _comboBox;
        private ICommand _command;
        /// <summary>
        /// Kept as a field so that Dispose removes exactly the delegate that was added.
        /// </summary>
        private EventHandler _canExecuteChangedHandler; // CanExecuteChanged
        /// <summary>
        /// Holds the queued idle-time refresh, so that repeated CanExecuteChanged signals share one
        /// pending update.
        /// </summary>
        private DispatcherOperation _pendingUpdate;

        /// <summary>
        /// Set when the list opens and cleared only by Escape; it gates the Execute call in
        /// OnDropDownClosed.
        /// </summary>
        private bool _dropDownOpened;
        private string _textOnFocus;

        public ComboBoxCommandBinding(Fluent.ComboBox ribbonComboBox, ICommand command)
        {
            _comboBox = ribbonComboBox;
            _command = command;
            _comboBox.DropDownOpened += OnDropDownOpened;
            _comboBox.DropDownClosed += OnDropDownClosed;
            _comboBox.LostKeyboardFocus += OnLostKeyboardFocus;
            _comboBox.GotKeyboardFocus += OnGotKeyboardFocus;
            // handledEventsToo is true, so Enter and Escape reach this handler even when the
            // ComboBox marks the key as handled itself.
            _comboBox.AddHandler(Fluent.ComboBox.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown), true);

            _canExecuteChangedHandler = OnCanExecuteChanged;
            _command.CanExecuteChanged += _canExecuteChangedHandler;
            _comboBox.ContextMenuOpening += OnContextMenuOpening;
        }

        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _textOnFocus = _comboBox.Text;
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // object.Equals compares strings by value and treats two nulls as equal, so focus
            // passing through without an edit executes nothing.
            if (!object.Equals(_comboBox.Text, _textOnFocus))
            {
                _command.Execute(_comboBox.Text);
            }
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Reads the non-public TargetElement of the event args through reflection, to learn
            // which element the menu was opened on.
            DependencyObject target = typeof(ContextMenuEventArgs).GetProperty("TargetElement", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(e, null) as DependencyObject;
            // A target other than this box, for which ElementFinder returns a ComboBox, lets the
            // menu open; in every other case the event is marked handled and the menu is
            // suppressed.
            if (target != _comboBox && ElementFinder.FindFromDependency<System.Windows.Controls.ComboBox>(target) != null)
            {
                return;
            }
            e.Handled = true;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Exceptions from Execute are discarded, so the refresh below still runs and puts
                // the command's current value back into the box.
                try
                {
                    _command.Execute(_comboBox.Text);
                }
                catch
                {
                }
                // RefreshFontSize updates the box even while it has focus; UpdateState then
                // refreshes again only if focus has left.
                RefreshFontSize();
                UpdateState();
            }
            if (e.Key == Key.Escape)
            {
                // Escape cancels the pending drop-down commit and reloads the command's value over
                // whatever was typed.
                _dropDownOpened = false;
                RefreshFontSize();
            }
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            // A new idle-priority update is queued only when none is pending; for example, five
            // signals in one burst produce a single UpdateState call.
            if ((_pendingUpdate == null) || (_pendingUpdate.Status != DispatcherOperationStatus.Pending))
            {
                _pendingUpdate = Dispatcher.CurrentDispatcher.BeginInvoke(new Action(UpdateState), DispatcherPriority.SystemIdle);
            }
        }
        private void UpdateState()
        {
            // Skipping while focused keeps a refresh from overwriting text the user is still
            // typing.
            if (_comboBox.IsKeyboardFocusWithin)
            {
                return;
            }
            RefreshFontSize();
        }
        private void RefreshFontSize()
        {
            List<double> nums = new List<double>();
            // The helper gets an empty list and the box as target. Reading nums[0] afterwards
            // relies on the helper having added at least one value when it returns true.
            if (CommandExecutionHelper.CanExecute(_command, nums, _comboBox))
            {
                _comboBox.IsEnabled = true;
                // The number is formatted with the invariant culture, so 10.5 becomes Text "10.5",
                // and SelectedItem gets the double parsed back from that string.
                string num = nums[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
                _comboBox.SelectedItem = double.Parse(num);
                _comboBox.Text = num;

            }
            else
            {
                _comboBox.IsEnabled = false;
            }
        }
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            if (_dropDownOpened)
            {
                // The focus snapshot is updated first, so the focus loss caused below sees
                // unchanged text and does not execute a second time.
                _textOnFocus = _comboBox.Text;
                _command.Execute(_comboBox.Text);
            }
            // Clearing keyboard focus moves it out of the box, which raises LostKeyboardFocus.
            Keyboard.Focus(null);
        }

        public void Dispose()
        {
            // Aborting the queued update stops UpdateState from touching the box after it has been
            // unhooked.
            if (_pendingUpdate != null)
            {
                _pendingUpdate.Abort();
                _pendingUpdate = null;
            }

            // RemoveHandler matches delegates by target and method, so this new delegate removes
            // the one added in the constructor.
            _comboBox.RemoveHandler(Fluent.ComboBox.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown));
            _comboBox.DropDownClosed -= OnDropDownClosed;
            _comboBox.DropDownOpened -= OnDropDownOpened;
            _comboBox.LostKeyboardFocus -= OnLostKeyboardFocus;
            _comboBox.GotKeyboardFocus -= OnGotKeyboardFocus;
            _comboBox.ContextMenuOpening -= OnContextMenuOpening;
            _command.CanExecuteChanged -= _canExecuteChangedHandler;
            _canExecuteChangedHandler = null;

        }
        private void OnDropDownOpened(object sender, EventArgs e)
        {
            _dropDownOpened = true;
        }
    }
}
