/*
 * Connects a command to a Fluent ComboBox of font families and passes values through one shared
 * TextCommandParameter. On Enter, on focus loss with changed text, and when an opened drop-down
 * closes, the box's text is written to NewValue and passed to Execute. In the other direction,
 * CanExecute is called with the same parameter, and its Value, when not blank, becomes the box's
 * text; Escape also restores Value. Refreshes after CanExecuteChanged are queued at idle priority
 * and skip the text while the box has focus. The first refresh fills an empty ItemsSource with
 * FontFamilyLists.SortedFontFamilies.
 */
using Fluent;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    internal class FontFamilyCommandHelper
    {
        #region Command
        /// <summary>
        /// Every assignment runs OnCommandChanged, which creates and disposes the binding.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(
                "Command",
                typeof(ICommand),
                typeof(FontFamilyCommandHelper),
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
        /// Elements that are not a Fluent.ComboBox are ignored. The binding lives in Tag so that a
        /// later assignment can find and dispose it; a null command disposes it without clearing
        /// Tag.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Fluent.ComboBox comboBox = d as Fluent.ComboBox;
            ICommand command = GetCommand(d);
            if (comboBox != null)
            {
                if (command != null)
                {
                    // Disposing first detaches the old command from this box before the new
                    // binding subscribes.
                    FontFamilyCommandBinding previous = comboBox.Tag as FontFamilyCommandBinding;
                    if (previous != null)
                    {
                        previous.Dispose();
                    }
                    comboBox.Tag = new FontFamilyCommandBinding(comboBox, command);
                }
                else
                {
                    FontFamilyCommandBinding host = comboBox.Tag as FontFamilyCommandBinding;
                    if (host != null)
                    {
                        host.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Each instance subscribes to both the box and the command and must be disposed to release
        /// them. A single parameter object is reused for every Execute and CanExecute call.
        /// </summary>
        internal class FontFamilyCommandBinding : IDisposable
        {
            private Fluent.ComboBox _comboBox;
            private ICommand _command;
            private EventHandler _canExecuteChangedHandler; // CanExecuteChanged

            private DispatcherOperation _pendingUpdate;

            /// <summary>
            /// Created on first use by Parameter. The same instance carries NewValue into Execute
            /// and receives Value from CanExecute.
            /// </summary>
            private TextCommandParameter _parameter;

            /// <summary>
            /// Text at focus time. object.Equals still compares it with the string Text by value.
            /// </summary>
            private object _textOnFocus;

            /// <summary>
            /// Set when the list opens and cleared by Escape; it gates the commit in
            /// OnDropDownClosed.
            /// </summary>
            private bool _dropDownOpened;

            /// <summary>
            /// Creates the parameter lazily and calls CanExecute with it right away, so the first
            /// reader already sees whatever Value the command supplies.
            /// </summary>
            private TextCommandParameter Parameter
            {
                get
                {
                    if (_parameter == null)
                    {
                        _parameter = new TextCommandParameter();
                        _command.CanExecute(_parameter);
                    }
                    return _parameter;
                }
            }

            public FontFamilyCommandBinding(Fluent.ComboBox ribbonComboBox, ICommand command)
            {
                _comboBox = ribbonComboBox;

                _comboBox.ContextMenuOpening += OnContextMenuOpening;

                _command = command;
                _comboBox.DropDownClosed += OnDropDownClosed;
                _comboBox.LostKeyboardFocus += OnLostKeyboardFocus;
                _comboBox.GotKeyboardFocus += OnGotKeyboardFocus;

                _comboBox.DropDownOpened += OnDropDownOpened;

                // handledEventsToo is true, so Enter and Escape reach this handler even when the
                // ComboBox handles them.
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
                // Unchanged text, including focus that only passes through, executes nothing.
                if (!object.Equals(_comboBox.Text, _textOnFocus))
                {
                    Parameter.NewValue = _comboBox.Text;
                    _command.Execute(Parameter);
                    // UpdateState returns early while focus is within the box, so this refresh
                    // only takes effect once focus has moved outside it.
                    UpdateState();
                }
            }

            private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
            {
                DependencyObject target = typeof(ContextMenuEventArgs).GetProperty("TargetElement", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(e, null) as DependencyObject;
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
                    // NewValue is overwritten on each commit; Value is left for the command to
                    // set.
                    Parameter.NewValue = _comboBox.Text;
                    _command.Execute(Parameter);
                    UpdateState();
                }
                if (e.Key == Key.Escape)
                {
                    // Escape drops the pending drop-down commit and puts back the last value the
                    // command reported.
                    _dropDownOpened = false;
                    if (Parameter != null)
                    {
                        _comboBox.Text = Parameter.Value;
                    }
                }
            }

            private void OnCanExecuteChanged(object sender, EventArgs e)
            {
                // At most one idle-priority update is pending; further signals that arrive while
                // it waits are folded into it.
                if ((_pendingUpdate == null) || (_pendingUpdate.Status != DispatcherOperationStatus.Pending))
                {
                    _pendingUpdate = Dispatcher.CurrentDispatcher.BeginInvoke(new Action(UpdateState), DispatcherPriority.SystemIdle);
                }
            }
            private void UpdateState()
            {
                // The font list is assigned only when no ItemsSource has been set, and this step
                // runs even while the box is focused.
                if (_comboBox.ItemsSource == null)
                {
                    _comboBox.ItemsSource = FontFamilyLists.SortedFontFamilies;

                }
                // Skipping while focused avoids replacing text that is being typed.
                if (_comboBox.IsKeyboardFocusWithin)
                {
                    return;
                }
                // The result sets IsEnabled, and the same call may refresh Parameter.Value.
                if (CommandExecutionHelper.CanExecute(_command, Parameter, _comboBox))
                {
                    _comboBox.IsEnabled = true;
                    // A null or whitespace Value leaves the current text untouched.
                    if (!string.IsNullOrWhiteSpace(Parameter.Value))
                    {
                        _comboBox.Text = Parameter.Value;

                    }
                }
                else
                {
                    _comboBox.IsEnabled = false;

                }
            }
            private void OnDropDownClosed(object sender, EventArgs e)
            {
                // Only a list that was opened and then closed commits. Keyboard.Focus(null) then
                // moves focus out of the box.
                if (_dropDownOpened)
                {
                    if (Parameter != null)
                    {
                        Parameter.NewValue = _comboBox.Text;
                        _command.Execute(Parameter);
                        Keyboard.Focus(null);
                    }
                }
            }

            public void Dispose()
            {
                // Aborting keeps a queued UpdateState from running on a box that has been
                // unhooked.
                if (_pendingUpdate != null)
                {
                    _pendingUpdate.Abort();
                    _pendingUpdate = null;
                }

                // Removal matches delegates by target and method, so this new instance removes the
                // one the constructor added.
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
        #endregion
    }
}
