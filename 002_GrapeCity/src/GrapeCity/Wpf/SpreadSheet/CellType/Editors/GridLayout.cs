/*
 * Attached integer properties that let any element store, for each arrow key, how many positions a
 * move takes through a grid of buttons in reading order. All four default to 0. Only the storage
 * and the static Get/Set pairs that WPF needs for setting attached properties in XAML are here;
 * nothing in this class reads the values to move anything.
 */
using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Attached steps for moving through a grid of buttons laid out in reading order: how far the
    /// position moves for the up, down, left and right arrow keys.
    /// </summary>
    internal static class GridLayout
    {
        /// <summary>
        /// Registered as attached, so any DependencyObject can carry the value; the static class
        /// has no instances of its own.
        /// </summary>
        public static readonly DependencyProperty UpOffsetProperty = DependencyProperty.RegisterAttached(
            "UpOffset", typeof(int), typeof(GridLayout), new PropertyMetadata(0));

        public static readonly DependencyProperty DownOffsetProperty = DependencyProperty.RegisterAttached(
            "DownOffset", typeof(int), typeof(GridLayout), new PropertyMetadata(0));

        public static readonly DependencyProperty LeftOffsetProperty = DependencyProperty.RegisterAttached(
            "LeftOffset", typeof(int), typeof(GridLayout), new PropertyMetadata(0));

        public static readonly DependencyProperty RightOffsetProperty = DependencyProperty.RegisterAttached(
            "RightOffset", typeof(int), typeof(GridLayout), new PropertyMetadata(0));

        /// <summary>
        /// The stored value is unboxed to int; an element that was never set returns the registered
        /// default, 0.
        /// </summary>
        public static int GetUpOffset(DependencyObject element)
        {
            return (int)element.GetValue(UpOffsetProperty);
        }

        public static void SetUpOffset(DependencyObject element, int value)
        {
            element.SetValue(UpOffsetProperty, value);
        }

        public static int GetDownOffset(DependencyObject element)
        {
            return (int)element.GetValue(DownOffsetProperty);
        }

        public static void SetDownOffset(DependencyObject element, int value)
        {
            element.SetValue(DownOffsetProperty, value);
        }

        public static int GetLeftOffset(DependencyObject element)
        {
            return (int)element.GetValue(LeftOffsetProperty);
        }

        public static void SetLeftOffset(DependencyObject element, int value)
        {
            element.SetValue(LeftOffsetProperty, value);
        }

        public static int GetRightOffset(DependencyObject element)
        {
            return (int)element.GetValue(RightOffsetProperty);
        }

        public static void SetRightOffset(DependencyObject element, int value)
        {
            element.SetValue(RightOffsetProperty, value);
        }
    }
}
