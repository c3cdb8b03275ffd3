/*
 * Attached behavior that links a FrameworkElement inside a ComboBox to a ToggleButton. The
 * button's visual state follows keyboard focus in the element. For a non-editable ComboBox, the
 * button's visual state also follows the mouse over the element, and clicks on the element toggle
 * the button. Setting the internal attached property runs the change callback. The callback looks
 * for the ComboBox and wires event handlers as closures over the element and the button.
 */
namespace DevComponents.WPF.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public static class ComboBoxBehavior
    {
        internal static readonly DependencyProperty ToggleIsCheckedOnClickButtonProperty =
            DependencyProperty.RegisterAttached("ToggleIsCheckedOnClickButton", typeof (ToggleButton),
                typeof (ComboBoxBehavior),
                new PropertyMetadata(null, ToggleIsCheckedOnClickButtonChanged));

        internal static ToggleButton GetToggleIsCheckedOnClickButton(FrameworkElement element)
        {
            return (ToggleButton) element.GetValue(ToggleIsCheckedOnClickButtonProperty);
        }

        internal static void SetToggleIsCheckedOnClickButton(FrameworkElement element, ToggleButton value)
        {
            // SetCurrentValue changes the value without replacing a binding or local value already
            // set on the element.
            element.SetCurrentValue(ToggleIsCheckedOnClickButtonProperty, value);
        }

        private static void ToggleIsCheckedOnClickButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement control = (FrameworkElement)d;
            ComboBox comboBox = control.GetVisualParent<ComboBox>();
            // If no ComboBox is found, nothing is wired and the button is ignored.
            if (null == comboBox)
            {
                return;
            }

            ToggleButton myToggleButton = (ToggleButton)e.NewValue;
            // A null value wires nothing. Handlers added for an earlier button stay attached, and
            // each non-null value adds another set.
            if (null != myToggleButton)
            {
                control.IsKeyboardFocusWithinChanged += (sender, args) =>
                {
                    if (control.IsKeyboardFocusWithin)
                    {
                        VisualStateManager.GoToState(myToggleButton, "MouseOver", true);
                    }
                    else
                    {
                        VisualStateManager.GoToState(myToggleButton, "Normal", true);
                    }
                };
                // If focus is still inside the element when the mouse leaves the button, MouseOver
                // is applied again so the hover look remains.
                myToggleButton.MouseLeave += (sender, args) =>
                {
                    if (control.IsKeyboardFocusWithin)
                    {
                        VisualStateManager.GoToState(myToggleButton, "MouseOver", true);
                    }
                };

                // Mouse hover and click forwarding apply only to a non-editable ComboBox.
                // IsEditable is read once here, so a later change does not rewire anything.
                if (comboBox.IsEditable == false)
                {
                    control.MouseEnter += (sender, args) =>
                    {
                        VisualStateManager.GoToState(myToggleButton, "MouseOver", true);
                    };
                    control.MouseMove += (sender, args) =>
                    {
                        VisualStateManager.GoToState(myToggleButton, "MouseOver", true);
                    };

                    // Leaving the element returns the button to Normal only when focus is not
                    // within, so focus keeps the hover look.
                    control.MouseLeave += (sender, args) =>
                    {
                        if (!control.IsKeyboardFocusWithin)
                        {
                            VisualStateManager.GoToState(myToggleButton, "Normal", true);
                        }
                    };

                    // Toggling follows the button's ClickMode: Press toggles on mouse down and
                    // Release toggles on mouse up. Hover mode wires neither.
                    if (myToggleButton.ClickMode == ClickMode.Press)
                    {
                        control.MouseLeftButtonDown += (sender, args) =>
                        {
                            // A set value flips, true to false and false to true. An indeterminate
                            // null stays null.
                            myToggleButton.IsChecked = myToggleButton.IsChecked.HasValue
                                ? !myToggleButton.IsChecked.Value
                                : (bool?)null;
                            VisualStateManager.GoToState(myToggleButton, "MouseOver", true);
                        };
                    }
                    else if (myToggleButton.ClickMode == ClickMode.Release)
                    {
                        control.MouseLeftButtonUp += (sender, args) =>
                        {
                            myToggleButton.IsChecked = myToggleButton.IsChecked.HasValue
                                ? !myToggleButton.IsChecked.Value
                                : (bool?)null;
                            VisualStateManager.GoToState(myToggleButton, "MouseOver", true);
                        };
                    }
                }
            }
        }
    }
}
