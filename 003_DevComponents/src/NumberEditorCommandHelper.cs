/*
 * Ties a command to a GcNumber editor that shows the command's number scaled by 100. Each non-null
 * value change is sent to Execute, and the spin buttons move the value to the next multiple of 5.
 * After CanExecuteChanged, the editor reloads its value from a list that CanExecute fills. Reloads
 * are skipped while the editor has keyboard focus, and the binding object is kept in the editor's
 * Tag.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.Windows;
using System.Windows.Input;

internal class NumberEditorCommandHelper
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.RegisterAttached(
            "Command",
            typeof(ICommand),
            typeof(NumberEditorCommandHelper),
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
    /// Only GcNumber is handled. A new command disposes the binding found in Tag first, and a null
    /// command disposes it without clearing Tag.
    /// </summary>
    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        GcNumber fontSizeComboBox = d as GcNumber;
        ICommand command = GetCommand(d);
        if (fontSizeComboBox != null)
        {
            if (command != null)
            {
                NumberEditorCommandBinding oldHost = fontSizeComboBox.Tag as NumberEditorCommandBinding;
                if (oldHost != null)
                {
                    oldHost.Dispose();
                }
                fontSizeComboBox.Tag = new NumberEditorCommandBinding(fontSizeComboBox, command);
            }
            else
            {
                NumberEditorCommandBinding host = fontSizeComboBox.Tag as NumberEditorCommandBinding;
                if (host != null)
                {
                    host.Dispose();
                }
            }
        }
    }

    internal class NumberEditorCommandBinding : IDisposable
    {
        private GcNumber _numberEditor;
        private ICommand _command;
        private EventHandler _canExecuteChangedHandler; // CanExecuteChanged

        public ICommand Command { get { return _command; } }

        public NumberEditorCommandBinding(GcNumber number, ICommand command)
        {
            _numberEditor = number;
            _command = command;
            _numberEditor.ValueChanged += OnValueChanged;
            _numberEditor.SpinDown += OnSpinDown;
            _numberEditor.SpinUp += OnSpinUp;

            _canExecuteChangedHandler = OnCanExecuteChanged;
            _command.CanExecuteChanged += _canExecuteChangedHandler;
        }

        /// <summary>
        /// Truncates to int, then snaps up to the next multiple of 5: 23 gives 20 + 5 = 25, and 25
        /// gives 30.
        /// </summary>
        private void OnSpinUp(object sender, RoutedEventArgs e)
        {
            if (!(sender as GcNumber).Value.HasValue)
            {
                return;
            }
            (sender as GcNumber).Value = ((int)(sender as GcNumber).Value / 5 * 5) + 5;
        }

        /// <summary>
        /// Adding 4 before dividing rounds up first, so the result is the next lower multiple of 5:
        /// 23 gives 27 / 5 * 5 - 5 = 20, and 25 gives 29 / 5 * 5 - 5 = 20.
        /// </summary>
        private void OnSpinDown(object sender, RoutedEventArgs e)
        {
            if (!(sender as GcNumber).Value.HasValue)
            {
                return;
            }
            (sender as GcNumber).Value = (((int)(sender as GcNumber).Value + 4) / 5 * 5 - 5);
        }

        private void OnValueChanged(object sender, RoutedEventArgs e)
        {
            // A cleared editor sends nothing to the command.
            if (!_numberEditor.Value.HasValue)
            {
                return;
            }
            // The editor's value goes to Execute unscaled, while UpdateValue multiplies the
            // command's number by 100.
            _command.Execute(_numberEditor.Value);
            // While the user is still editing, the value is not overwritten from the command.
            if (!_numberEditor.IsKeyboardFocusWithin)
            {
                UpdateValue();
            }
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            if (_numberEditor.IsKeyboardFocusWithin)
            {
                return;
            }
            UpdateValue();
        }
        /// <summary>
        /// The return value of CanExecute is ignored; only the list is used. Nothing changes unless
        /// exactly one number comes back; for example, 0.75 becomes 75.
        /// </summary>
        private void UpdateValue()
        {
            System.Collections.Generic.List<double> nums = new System.Collections.Generic.List<double>();
            _command.CanExecute(nums);

            if (nums.Count == 1)
            {
                _numberEditor.Value = Convert.ToInt16(nums[0] * 100);
            }
        }

        /// <summary>
        /// Unsubscribes from both the editor and the command; Tag still holds this object
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            _numberEditor.SpinDown -= OnSpinDown;
            _numberEditor.SpinUp -= OnSpinUp;
            _numberEditor.ValueChanged -= OnValueChanged;
            _command.CanExecuteChanged -= _canExecuteChangedHandler;
            _canExecuteChangedHandler = null;
        }
    }

}
