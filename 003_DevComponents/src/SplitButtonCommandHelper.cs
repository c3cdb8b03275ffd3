/*
 * Connects a command to a Fluent SplitButton through CheckCommandParameter. A click sends the
 * button's check state through CommandExecutionHelper.Execute, with the button as target.
 * CanExecuteChanged queues at most one idle-priority refresh. That refresh sets IsEnabled from
 * CommandExecutionHelper.CanExecute and copies the parameter's IsChecked back to the button. The
 * binding is kept in Tag and disposed when the command is replaced or cleared.
 */
using Fluent;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

internal class SplitButtonCommandHelper
{
    public static readonly DependencyProperty CommandProperty =
    DependencyProperty.RegisterAttached(
            "Command",
            typeof(ICommand),
            typeof(SplitButtonCommandHelper),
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
    /// Elements that are not a SplitButton are ignored. A null command disposes the binding in Tag
    /// without removing it.
    /// </summary>
    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var pageOrientation=d as SplitButton;
        ICommand command = GetCommand(d);
        if (pageOrientation != null)
        {
            if (command != null)
            {
                SplitButtonCommandBinding oldBinding = pageOrientation.Tag as SplitButtonCommandBinding;
                if (oldBinding != null)
                {
                    oldBinding.Dispose();
                }
                pageOrientation.Tag = new SplitButtonCommandBinding(pageOrientation, command);
            }
            else
            {
                SplitButtonCommandBinding host = pageOrientation.Tag as SplitButtonCommandBinding;
                if (host != null)
                {
                    host.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Owns one Click subscription and one CanExecuteChanged subscription until Dispose is called.
    /// </summary>
    internal class SplitButtonCommandBinding : IDisposable
    {
        private Fluent.SplitButton _splitButton;
        private ICommand _command;
        private EventHandler _canExecuteChangedHandler; // CanExecuteChanged
        /// <summary>
        /// The pending idle refresh, shared across signals so that a burst produces a single
        /// UpdateState call.
        /// </summary>
        private DispatcherOperation _pendingUpdate;

        public SplitButtonCommandBinding(Fluent.SplitButton ribbonSplitButton, ICommand command)
        {
            _splitButton = ribbonSplitButton;
            _command = command;
            _splitButton.Click += ButtonClick;
            _canExecuteChangedHandler = OnCanExecuteChanged;
            _command.CanExecuteChanged += _canExecuteChangedHandler;
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {

            CheckCommandParameter args = new CheckCommandParameter();
            // IsChecked is a nullable bool here, so null counts as unchecked and sends false.
            if (_splitButton.IsChecked == true)
            {
                args.IsChecked = true;
            }
            else
            {
                args.IsChecked = false;
            }
            CommandExecutionHelper.Execute(_command, args, _splitButton);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {

            // Queues only when nothing is pending; an operation that has completed or been aborted
            // allows a new one.
            if ((_pendingUpdate == null) || (_pendingUpdate.Status != DispatcherOperationStatus.Pending))
            {
                _pendingUpdate = Dispatcher.CurrentDispatcher.BeginInvoke(new Action(UpdateState), DispatcherPriority.SystemIdle);
            }
        }

        private void UpdateState()
        {
            var args = new CheckCommandParameter();
            // The command may set args.IsChecked during CanExecute, and that value is shown on the
            // button even when the command cannot execute.
            _splitButton.IsEnabled = CommandExecutionHelper.CanExecute(_command, args, _splitButton);
            _splitButton.IsChecked = args.IsChecked;

        }
        public void Dispose()
        {
            // Aborting prevents the queued refresh from running after the button has been
            // unhooked.
            if (_pendingUpdate != null)
            {
                _pendingUpdate.Abort();
                _pendingUpdate = null;
            }
            _splitButton.Click -= ButtonClick;
            _command.CanExecuteChanged -= _canExecuteChangedHandler;
            _canExecuteChangedHandler = null;
        }
    }
}
