/*
 * Makes a group header Control act as an expander through a ToggleButton: clicking the header
 * focuses the button, double-clicking toggles it, and the Right and Left keys on the button expand
 * or collapse it. SetExpander stores the button in the attached property. Its change callback
 * swaps the button for an ExpanderInteraction that owns the event subscriptions, and disposes any
 * earlier one so handlers are not attached twice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
    public static class PropertyGridGroupHeaderBehavior
    {
        public static readonly DependencyProperty ExpanderProperty =
            DependencyProperty.RegisterAttached("Expander", typeof(object), typeof(PropertyGridGroupHeaderBehavior),
                new PropertyMetadata(null, delegate(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
                {
                    // Storing the wrapper below re-enters this callback, and returning here keeps
                    // it from being wrapped or disposed.
                    if (e.NewValue is ExpanderInteraction)
                        return;

                    (e.OldValue as ExpanderInteraction)?.Dispose();

                    // The property must be set on a Control or this cast throws; a null or
                    // non-ToggleButton value only detaches the old handlers.
                    var obj = (Control)dobj;
                    if (e.NewValue is ToggleButton value)
                    {
                        var mapping = new ExpanderInteraction(obj, value);
                        // The wrapper replaces the button so a later change sees it as OldValue
                        // and can dispose it.
                        obj.SetValue(ExpanderProperty, mapping);
                    }
                }));

        public static void SetExpander(Control obj, ToggleButton value)
        {
            obj.SetValue(ExpanderProperty, value);
        }

        private class ExpanderInteraction : IDisposable
        {
            public ExpanderInteraction(Control header, ToggleButton toggleButton)
            {
                this.header = header;
                this.toggleButton = toggleButton;

                header.MouseLeftButtonDown += HeaderMouseLeftButtonDown;
                header.MouseDoubleClick += HeaderMouseDoubleClick;
                toggleButton.KeyDown += ExpanderKeyDown;
            }

            public void Dispose()
            {
                header.MouseLeftButtonDown -= HeaderMouseLeftButtonDown;
                header.MouseDoubleClick -= HeaderMouseDoubleClick;
                toggleButton.KeyDown -= ExpanderKeyDown;
            }

            private void HeaderMouseDoubleClick(object sender, MouseButtonEventArgs e)
            {
                // IsChecked is a nullable bool, so true becomes false and back, while null stays
                // null.
                toggleButton.IsChecked = !toggleButton.IsChecked;
            }

            private void HeaderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                toggleButton.Focus();
            }

            private void ExpanderKeyDown(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Right)
                {
                    toggleButton.IsChecked = true;
                    // Handling the key stops it from routing further.
                    e.Handled = true;
                }
                else if (e.Key == Key.Left)
                {
                    toggleButton.IsChecked = false;
                    e.Handled = true;
                }
            }

            private Control header;
            private ToggleButton toggleButton;
        }
    }
}
