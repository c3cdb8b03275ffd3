/*
 * Connects a command to a Fluent MenuItem and uses CheckCommandParameter objects in both
 * directions. A click sends the item's CommandParameter and its current IsChecked to Execute. Each
 * CanExecuteChanged builds a fresh parameter, calls CanExecute, sets IsEnabled from the result,
 * and copies the parameter's IsChecked back into the item. The binding is kept in the item's Tag
 * and unsubscribes when it is disposed.
 */
using Fluent;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    internal class MenuItemCommandHelper
    {
        #region Command
        /// <summary>
        /// Each assignment raises OnCommandChanged, which takes the new command from the event args
        /// rather than reading the property back.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(
                "Command",
                typeof(ICommand),
                typeof(MenuItemCommandHelper),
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
        /// Only Fluent.MenuItem hosts are handled; any other element is ignored. Setting a new
        /// command disposes the previous binding before replacing the Tag, so only the new one
        /// stays subscribed.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Fluent.MenuItem clickCommandHost = d as Fluent.MenuItem;
            ICommand clickCommand = e.NewValue as ICommand;
            if (clickCommandHost != null)
            {
                if (clickCommand != null)
                {
                    MenuItemCommandBinding oldBinding = clickCommandHost.Tag as MenuItemCommandBinding;
                    if (oldBinding != null)
                    {
                        oldBinding.Dispose();
                    }
                    clickCommandHost.Tag = new MenuItemCommandBinding(clickCommandHost, clickCommand);
                }
                else
                {
                    MenuItemCommandBinding host = clickCommandHost.Tag as MenuItemCommandBinding;
                    if (host != null)
                    {
                        host.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Holds one item-command pair. Its CanExecuteChanged subscription keeps it reachable from
        /// the command until Dispose is called.
        /// </summary>
        private class MenuItemCommandBinding : IDisposable
        {
            private Fluent.MenuItem _menuItem;
            private ICommand _command;

            /// <summary>
            /// Stored so that Dispose removes the same delegate that was added.
            /// </summary>
            private EventHandler _canExecuteChangedHandler; // CanExecuteChanged

            public MenuItemCommandBinding(Fluent.MenuItem ribbonButton, ICommand command)
            {
                _menuItem = ribbonButton;
                _command = command;
                _menuItem.Click += MenuItemClick;

                _canExecuteChangedHandler = OnCanExecuteChanged;    // CanExecuteChanged
                _command.CanExecuteChanged += _canExecuteChangedHandler;
            }

            /// <summary>
            /// Both branches call Execute the same way and differ only in the IsChecked flag, so
            /// the command receives the check state together with the item's own CommandParameter.
            /// </summary>
            private void MenuItemClick(object sender, RoutedEventArgs e)
            {
                CheckCommandParameter args = new CheckCommandParameter();
                args.CommandParameter = _menuItem.CommandParameter;
                if (_menuItem.IsChecked)
                {
                    args.IsChecked = true;
                    _command.Execute(args);
                }
                else
                {
                    args.IsChecked = false;
                    _command.Execute(args);
                }
            }

            /// <summary>
            /// Runs synchronously on every signal; unlike the combo-box bindings, there is no
            /// idle-time deferral.
            /// </summary>
            private void OnCanExecuteChanged(object sender, EventArgs e)
            {
                CheckCommandParameter args = new CheckCommandParameter();
                args.CommandParameter = _menuItem.CommandParameter;
                // CanExecute receives the parameter before IsChecked is read, so the command can
                // set IsChecked to choose the state shown. If the command leaves it alone, the
                // item shows whatever value a new CheckCommandParameter starts with.
                if (_command.CanExecute(args))
                {
                    _menuItem.IsEnabled = true;
                }
                else
                {
                    _menuItem.IsEnabled = false;
                }
                _menuItem.IsChecked = args.IsChecked;
            }

            /// <summary>
            /// Tag is left as it is; OnCommandChanged disposes through Tag before replacing it.
            /// </summary>
            public void Dispose()
            {
                _menuItem.Click -= MenuItemClick;
                _command.CanExecuteChanged -= _canExecuteChangedHandler;
                _canExecuteChangedHandler = null;
            }
        }
        #endregion
    }
}
