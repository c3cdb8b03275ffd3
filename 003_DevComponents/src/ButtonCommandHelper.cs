/*
 * Lets XAML attach an ICommand to a button through an attached Command property. Clicks are routed
 * to the command, and the button's IsEnabled follows the command's CanExecute state. When the
 * property changes, OnCommandChanged builds a ButtonCommandBinding that subscribes to the button's
 * Click and to the command's CanExecuteChanged. Enabled-state refreshes are deferred to the
 * dispatcher at SystemIdle priority. Dispose unhooks both events and aborts any refresh still
 * queued.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Fluent;

class ButtonCommandHelper
{
    public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command",
                                                typeof(ICommand),
                                                typeof(ButtonCommandHelper),
                                                new PropertyMetadata(OnCommandChanged));

    public static ICommand GetCommand(DependencyObject obj)
    {
        return (ICommand)obj.GetValue(CommandProperty);
    }

    public static void SetCommand(DependencyObject obj, ICommand value)
    {
        obj.SetValue(CommandProperty, value);
    }

    /// <summary>
    /// The binding object is kept in the button's Tag, so this overwrites any other Tag value.
    /// Setting a new command or clearing the command to null disposes the previous binding.
    /// </summary>
    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only this button type is handled. On any other element the property still stores its
        // value, but no binding is created.
        var element = d as Button;
        var command = GetCommand(d);

        if (element != null)
        {
            if (command != null)
            {
                if (element.Tag is ButtonCommandHelper.ButtonCommandBinding previous)
                {
                    previous.Dispose();
                }
                element.Tag = new ButtonCommandHelper.ButtonCommandBinding(element, command);
            }
            else
            {
                if (element.Tag is ButtonCommandHelper.ButtonCommandBinding helper)
                {
                    helper.Dispose();
                }
            }
        }
    }

    class ButtonCommandBinding : IDisposable
    {
        private Button _button;
        private ICommand _command;
        private EventHandler _updateIsEnabled;
        private DispatcherOperation _operation;

        public ButtonCommandBinding(Button button, ICommand command)
        {
            _button = button;
            _button.Click += ButtonClick;
            _command = command;
            _updateIsEnabled = (_, __) =>
            {
                // Coalesces bursts of notifications: while one refresh is still pending, later
                // CanExecuteChanged events queue nothing. Ten notifications raised before the
                // queued refresh runs therefore lead to a single CanExecute call.
                if (_operation == null || _operation.Status != DispatcherOperationStatus.Pending)
                {
                    _operation = Dispatcher.CurrentDispatcher.BeginInvoke(new Action(CommandCanExecuteChanged), DispatcherPriority.SystemIdle);
                }
            };
            _command.CanExecuteChanged += _updateIsEnabled;
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            CommandExecutionHelper.Execute(_command, _button.CommandParameter, _button);
        }

        private void CommandCanExecuteChanged()
        {
            // The button keeps its existing IsEnabled until the command first raises
            // CanExecuteChanged. Only then does this refresh run and bring the two into line.
            _button.IsEnabled = CommandExecutionHelper.CanExecute(_command, _button.CommandParameter, _button);
        }

        public void Dispose()
        {
            if (_operation != null)
            {
                _operation.Abort();
                _operation = null;
            }

            _button.Click -= ButtonClick;
            _command.CanExecuteChanged -= _updateIsEnabled;
            _updateIsEnabled = null;
        }
    }
}
