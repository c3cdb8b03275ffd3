using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents a dialog window.
    /// </summary>
    [DesignTimeVisibleAttribute(false)]
    public class DialogWindow : Window
    {
        /// <summary>
        /// Holds every element that raised a validation error; it is never cleared, so OK is
        /// judged by these elements' current error state.
        /// </summary>
        private readonly HashSet<DependencyObject> _invalidObjects = new HashSet<DependencyObject>();

        /// <summary>
        /// Indentifies the <see cref="Ok"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OkProperty =
            DependencyProperty.Register("Ok", typeof(bool), typeof(DialogWindow),
            new UIPropertyMetadata(false));

        static DialogWindow()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogWindow), new FrameworkPropertyMetadata(typeof(DialogWindow)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogWindow"/> class.
        /// </summary>
        public DialogWindow()
        {
            // Close is routed through one command; the command parameter "Ok" distinguishes
            // accepting from cancelling.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, Close_Executed, Close_CanExecute));
            Loaded += DialogWindow_Loaded;
        } 

        /// <summary>
        /// Called when the source of an <see cref="T:System.Windows.Interop.HwndSource"/> underlying this <see cref="T:System.Windows.Window"/> is initialized.
        /// </summary>
        /// <param name="e"><see cref="T:System.EventArgs"/></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Done here because the window handle exists only after source initialization.
            WindowExtensions.RemoveMaximizeAndMinimizeButtons(this);
            // Validation.ErrorEvent only reaches this handler for bindings that set
            // NotifyOnValidationError.
            AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnValidationError));
        }

        /// <summary>
        /// Gets or sets a bool value indicating whether the OK button was pressed.
        /// </summary>
        public bool Ok
        {
            get { return (bool) GetValue(OkProperty); }
            set { SetCurrentValue(OkProperty, value); }
        }

        void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK stays disabled while any element that reported an error still has one; any
            // other parameter, including null, always allows closing.
            if ((string) e.Parameter == "Ok")
                e.CanExecute = !_invalidObjects.Any(Validation.GetHasError);
            else
                e.CanExecute = true;
        }

        void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Any parameter other than "Ok", including null, records a cancel.
            Ok = (string) e.Parameter == "Ok";
            if (Ok)
            {
                // The pending content binding is flushed only on OK, so cancel never writes back
                // to the source.
                var be = GetBindingExpression(ContentProperty);
                if (be != null)
                    be.UpdateSource();                
            }
            // Setting DialogResult throws when the window was not shown with ShowDialog; the
            // exception is swallowed so Close still runs for modeless use.
            try {
                DialogResult = Ok;
            }
            catch {}
            Close();
        }

        private void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _invalidObjects.Add((DependencyObject)e.OriginalSource);
        }

        /// <summary>
        /// Clears the presenter margin and ties its width to MainGrid's ActualWidth so content
        /// fills the grid; missing parts leave the layout as the template defines it.
        /// </summary>
        void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (GetTemplateChild("ContentPresenter") is FrameworkElement cp)
            {
                cp.Margin = new Thickness();
                if (GetTemplateChild("MainGrid") is Grid mg)
                {
                    var binding = new Binding("ActualWidth");
                    binding.Source = mg;
                    cp.SetBinding(WidthProperty, binding);
                }
            }
        }
    }
}
