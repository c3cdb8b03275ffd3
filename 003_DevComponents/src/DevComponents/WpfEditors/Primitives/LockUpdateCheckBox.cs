using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents pressed-state checkbox.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class LockUpdateCheckBox : CheckBox
    {
        #region Static Constructor

        /// <summary>
        /// <see cref="LockUpdateCheckBox"/> class static constructor.
        /// </summary>
        static LockUpdateCheckBox()
        {
            // The default IsChecked of true raises no Checked event, so group items keep their own
            // enabled state until the first toggle.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LockUpdateCheckBox), new FrameworkPropertyMetadata(typeof(LockUpdateCheckBox)));

            // Disable input focus on the check box itself.
            UIElement.FocusableProperty.OverrideMetadata(typeof(LockUpdateCheckBox), new FrameworkPropertyMetadata(false));

            // Locked by default.
            ToggleButton.IsCheckedProperty.OverrideMetadata(typeof(LockUpdateCheckBox), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        }

        #endregion

        #region Internal Implementation

        /// <summary>
        /// Overriden OnChecked event that updates its parent items enabled status
        /// and moves the focus to the first child element that can receive focus.
        /// </summary>
        /// <param name="e">
        /// A <see cref="RoutedEventArgs"/> that contains the event data.
        /// </param>
        protected override void OnChecked(RoutedEventArgs e)
        {
            // The group is updated before base raises Checked, so handlers already see the enabled
            // items.
            UpdateLockState();
            base.OnChecked(e);
        }

        /// <summary>
        /// Overrides OnUncheck event that updates its parent items enabled status.
        /// </summary>
        /// <param name="e">A <see cref="RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnUnchecked(RoutedEventArgs e)
        {
            UpdateLockState();
            base.OnUnchecked(e);
        }

        /// <summary>
        /// Updates lock state on UI
        /// </summary>
        protected virtual void UpdateLockState()
        {
            // Make sure this check box is in the group that it can take control over.
            EditorGroup group = Parent as EditorGroup;

            // Outside an EditorGroup, checking and unchecking change nothing else.
            if (group == null)
                return;

            // Get new enabled state
            bool isEnabled = (bool)IsChecked;
            // True until focus has moved, so only the first focusable item receives it.
            bool focusSet = true;
            // Enable/Disable all items inside the group.
            foreach (UIElement element in group.Items)
            {
                // Skipping itself keeps the box enabled so the group can be unlocked again.
                if (element != this)
                {
                    element.IsEnabled = isEnabled;
                    // Focus moves only on enabling; unchecking disables items without moving
                    // focus.
                    if (isEnabled && element.Focusable && focusSet)
                    {
                        element.Focus();
                        focusSet = false;
                    }
                }
            }
        }

        #endregion
    }
}
