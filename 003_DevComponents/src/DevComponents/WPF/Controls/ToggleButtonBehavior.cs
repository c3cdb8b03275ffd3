/*
 * Lets a ToggleButton flip IsChecked when the left button is pressed instead of through its normal
 * click handling: enabling the attached property subscribes a preview mouse-down handler that
 * toggles the value and marks the event handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
   public static class ToggleButtonBehavior
   {
      public static readonly DependencyProperty InterceptClickProperty = DependencyProperty.RegisterAttached(
          "InterceptClick", typeof(bool), typeof(ToggleButtonBehavior), new UIPropertyMetadata(false, OnInterceptClickChanged));



      public static bool GetInterceptClick(ToggleButton obj)
      {
         return (bool)obj.GetValue(InterceptClickProperty);
      }

      public static void SetInterceptClick(ToggleButton obj, bool value)
      {
         obj.SetValue(InterceptClickProperty, value);
      }

      static void OnInterceptClickChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
      {
         ToggleButton toggle = (ToggleButton)o;

         if ((bool)args.NewValue)
         {
            toggle.PreviewMouseLeftButtonDown += HandleMouseDown;
         }
         else
         {
            toggle.PreviewMouseLeftButtonDown -= HandleMouseDown;
         }
      }

      /// <summary>
      /// IsChecked is a bool?, so the lifted negation swaps true and false but leaves an
      /// indeterminate null as null. Marking the event handled keeps the button's own click logic
      /// from toggling a second time.
      /// </summary>
      static void HandleMouseDown(object sender, MouseButtonEventArgs args)
      {
         ToggleButton toggle = (ToggleButton)sender;
         toggle.IsChecked = ! toggle.IsChecked;
         args.Handled = true;
      }
   }
}
