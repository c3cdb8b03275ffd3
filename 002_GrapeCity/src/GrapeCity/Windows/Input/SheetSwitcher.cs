using System;
using System.Windows;
using System.Windows.Media;

namespace GrapeCity.Windows.Input
{
    /// <summary>
    /// Switches for behaviour that changed between versions, read from the application's
    /// AppContext switches.
    /// </summary>
    internal static class SheetSwitcher
    {
        private const string BehaviorChangeSwitchName = "GrapeCity.Windows.Input.EnableBehaviorChange";

        /// <summary>
        /// Whether the text box keeps its selection visible while its context menu is open; off
        /// unless the application turns the switch on.
        /// </summary>
        public static bool IsBehaviorChangeEnabled()
        {
            bool enabled;
            return AppContext.TryGetSwitch(BehaviorChangeSwitchName, out enabled) && enabled;
        }
    }

    /// <summary>
    /// Focus questions the input containers ask.
    /// </summary>
    internal static class FocusExtensions
    {
        /// <summary>
        /// Whether an element keeps showing its selection while the keyboard focus is in another
        /// focus scope (a menu or toolbar).
        /// </summary>
        public static readonly DependencyProperty IsFocusCoverEnabledProperty = DependencyProperty.RegisterAttached(
            "IsFocusCoverEnabled", typeof(bool), typeof(FocusExtensions), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static bool IsFocusCoverEnabled(this DependencyObject element)
        {
            return element != null && (bool)element.GetValue(IsFocusCoverEnabledProperty);
        }

        /// <summary>
        /// True for the top of a tree: a window, or an element with neither a visual nor a
        /// logical parent.
        /// </summary>
        public static bool IsRootElement(this DependencyObject element)
        {
            if (element == null)
            {
                return false;
            }
            if (element is Window)
            {
                return true;
            }
            DependencyObject visualParent = element is Visual ? VisualTreeHelper.GetParent(element) : null;
            return visualParent == null && LogicalTreeHelper.GetParent(element) == null;
        }
    }
}
