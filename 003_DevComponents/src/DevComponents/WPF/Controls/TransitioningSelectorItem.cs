using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Container for one item of a TransitioningSelector, adding a header and header template to
    /// the selectable item.
    /// </summary>
    [DesignTimeVisible(false)]
    public class TransitioningSelectorItem : SelectableItem
    {
        #region Static Dependency properties

        /// <summary>
        /// Gets or sets the object that is being used as a header of the item.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(TransitioningSelectorItem), new UIPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the data template used for displaying a header.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(TransitioningSelectorItem), new UIPropertyMetadata(null));

        #endregion  Static Dependency properties

        #region Instance Dependency properties

        /// <summary>
        /// Gets or sets the object that is being used as a header of the item.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetCurrentValue(HeaderProperty, value); }
        }
        /// <summary>
        /// Gets or sets the data template used for displaying a header.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetCurrentValue(HeaderTemplateProperty, value); }
        }

        #endregion

        static TransitioningSelectorItem()
        {
            // Points the default style lookup at this type so the theme style for the item is used
            // instead of the base style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TransitioningSelectorItem), new FrameworkPropertyMetadata(typeof(TransitioningSelectorItem)));
        }
    }
}
