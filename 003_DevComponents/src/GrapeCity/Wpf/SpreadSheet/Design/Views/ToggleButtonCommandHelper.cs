/*
 * Applies the same attached-command pattern to toggle buttons, except that the command always
 * receives a CheckCommandParameter wrapping the button's own CommandParameter. A click passes the
 * button's current checked state inside that wrapper. A CanExecuteChanged notification triggers a
 * deferred refresh that sets both IsEnabled and IsChecked from the CanExecute call. Only one
 * refresh is queued at a time, at SystemIdle priority, and Dispose aborts it and detaches both
 * handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    class ToggleButtonCommandHelper
    {
        public static readonly DependencyProperty CommandProperty =
                DependencyProperty.RegisterAttached("Command",
                                                    typeof(ICommand),
                                                    typeof(ToggleButtonCommandHelper),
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
        /// The binding is stored in Tag, replacing its previous value; a previous binding is disposed
        /// when the command is changed or set to null.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not ToggleButtons keep the property value but get no binding.
            var element = d as ToggleButton;
            var command = GetCommand(d);

            if (element != null)
            {
                if (command != null)
                {
                    if (element.Tag is ToggleButtonCommandBinding previous)
                    {
                        previous.Dispose();
                    }
                    element.Tag = new ToggleButtonCommandBinding(element, command);
                }
                else
                {
                    if (element.Tag is ToggleButtonCommandBinding helper)
                    {
                        helper.Dispose();
                    }
                }
            }
        }

        class ToggleButtonCommandBinding : IDisposable
        {
            private ToggleButton _button;
            private ICommand _command;
            private EventHandler _updateIsEnabled;
            private DispatcherOperation _operation;

            public ToggleButtonCommandBinding(ToggleButton button, ICommand command)
            {
                _button = button;
                _button.Click += ButtonClick;
                _command = command;
                _updateIsEnabled = (_, __) =>
                {
                    // A pending refresh absorbs later notifications, so several changes raised
                    // before it runs cost only one CanExecute call.
                    if (_operation == null || _operation.Status != DispatcherOperationStatus.Pending)
                    {
                        _operation = Dispatcher.CurrentDispatcher.BeginInvoke(new Action(CommandCanExecuteChanged), DispatcherPriority.SystemIdle);
                    }
                };
                _command.CanExecuteChanged += _updateIsEnabled;
            }

            private void ButtonClick(object sender, RoutedEventArgs e)
            {
                var cp = new CheckCommandParameter();
                cp.CommandParameter = _button.CommandParameter;
                // IsChecked is a nullable bool. The indeterminate state (null) is sent as false,
                // so the command sees true only for a fully checked button.
                if (_button.IsChecked.HasValue && _button.IsChecked.Value)
                    cp.IsChecked = true;
                else
                    cp.IsChecked = false;
                CommandExecutionHelper.Execute(_command, cp, _button);
            }

            private void CommandCanExecuteChanged()
            {
                // A fresh wrapper is built for each refresh, rather than carrying the button's
                // current checked state into CanExecute.
                var cp = new CheckCommandParameter();
                cp.CommandParameter = _button.CommandParameter;
                _button.IsEnabled = CommandExecutionHelper.CanExecute(_command, cp, _button);
                // The checked state is taken from the wrapper after CanExecute returns. This lets
                // the CanExecute path drive the toggle state as well as the enabled state.
                _button.IsChecked = cp.IsChecked;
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
}
