/*
 * Holds the settings for one button on an InputBaseControl and pushes them onto whatever UIElement
 * is assigned as its button. Visible, IsEnabled and Content are copied to the element when it is
 * attached. Later changes are written straight to it. DisplayPosition changes and clicks on a
 * ButtonBase go to the owning control through _ReorderButtons and _DoButtonClick. If there is no
 * owner, they are simply dropped. Settings can be set before any button exists.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Defines button that is used on the InputBaseControl controls and its behavior.
    /// </summary>
    public class InputButtonSettings : DependencyObject
    {
        #region Constructor

        /// <summary>
        /// Storing the owner here lets position changes and clicks reach it as soon as a button is
        /// attached.
        /// </summary>
        public InputButtonSettings(InputBaseControl parent)
        {
            _Parent = parent;
        }

        /// <summary>
        /// Leaves the owner null. Until OwnerControl is assigned, reordering and click forwarding
        /// are skipped.
        /// </summary>
        public InputButtonSettings()
        {
        }
        #endregion

        #region Private variables

        private InputBaseControl _Parent;
        /// <summary>
        /// Null until ButtonElement is assigned. Every change callback checks for null, so settings
        /// changed earlier are applied when the setter attaches the element.
        /// </summary>
        private UIElement _Button;

        #endregion

        #region Visible

        /// <summary>
        /// The default of false means a newly attached button starts collapsed until Visible is set
        /// to true.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(InputButtonSettings), new UIPropertyMetadata(false, OnVisibleChanged));

        private static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InputButtonSettings ib = d as InputButtonSettings;
            if (ib != null)
                ib.OnVisibleChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// A false value collapses the button rather than hiding it, so it takes no layout space.
        /// </summary>
        protected virtual void OnVisibleChanged(bool oldValue, bool newValue)
        {
            if (_Button != null)
                _Button.Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Indicates whether the button should be visible.
        /// </summary>
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        #endregion

        #region DisplayPosition

        /// <summary>
        /// All buttons default to position 0, and the owner's reorder logic decides how ties are
        /// laid out.
        /// </summary>
        public static readonly DependencyProperty DisplayPositionProperty =
            DependencyProperty.Register("DisplayPosition", typeof(int), typeof(InputButtonSettings), new UIPropertyMetadata(0, OnDisplayPositionChanged));

        private static void OnDisplayPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InputButtonSettings ib = d as InputButtonSettings;
            if (ib != null)
            {
                ib.OnDisplayPositionChanged((int)e.OldValue, (int)e.NewValue);
            }
        }

        /// <summary>
        /// Passes itself so the owner knows which button's position changed. The callback runs only
        /// when the value actually changes, so setting the same number again does not trigger a
        /// reorder.
        /// </summary>
        protected virtual void OnDisplayPositionChanged(int oldValue, int newValue)
        {
            if (_Parent != null)
                _Parent._ReorderButtons(this);
        }

        /// <summary>
        /// Gets or sets the value indicating the button display position from start of the editor to end.
        /// </summary>
        public int DisplayPosition
        {
            get { return (int)GetValue(DisplayPositionProperty); }
            set { SetValue(DisplayPositionProperty, value); }
        }
        #endregion

        #region IsEnabled

        /// <summary>
        /// Defaults to true, so an attached button is clickable unless this is turned off.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(InputButtonSettings), new UIPropertyMetadata(true, OnIsEnabledChanged));

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InputButtonSettings ib = d as InputButtonSettings;
            if (ib != null)
            {
                ib.OnIsEnabledChanged((bool)e.OldValue, (bool)e.NewValue);
            }
        }

        protected virtual void OnIsEnabledChanged(bool oldValue, bool newValue)
        {
            if (_Button != null)
                _Button.IsEnabled = newValue;
        }

        /// <summary>
        /// Gets or sets whether the button is enabled and will respond to user interation.
        /// </summary>
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }
        #endregion

        #region Content

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(InputButtonSettings), new UIPropertyMetadata(null, OnContentChanged));

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InputButtonSettings ib = d as InputButtonSettings;
            if (ib != null)
            {
                ib.OnContentChanged(e.OldValue, e.NewValue);
            }
        }

        /// <summary>
        /// Only ButtonBase elements take content. For any other UIElement, the value is stored but
        /// never shown.
        /// </summary>
        protected virtual void OnContentChanged(object oldValue, object newValue)
        {
            if (_Button != null && _Button is ButtonBase)
                ((ButtonBase)_Button).Content = newValue;
        }

        /// <summary>
        /// Gets or sets the content of the button if button is system Button control.
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        #endregion
        
        #region Internal Implementation

        internal UIElement ButtonElement
        {
            get { return _Button; }
            // Assigning the same element again does nothing, so the Click handler is never
            // subscribed twice.
            set
            {
                if (_Button != value)
                {
                    // Clearing Content detaches that object from the old button, which matters
                    // when Content is a UIElement that can have only one parent. Unsubscribing
                    // stops the old button from raising clicks for these settings.
                    if (_Button is ButtonBase)
                    {
                        ((ButtonBase)_Button).Content = null;
                        ((ButtonBase)_Button).Click -= new RoutedEventHandler(_SystemButtonClick);
                    }
                    _Button = value;
                    if (_Button != null)
                    {
                        // Copies the current property values, so settings made before attachment
                        // take effect now.
                        _Button.IsEnabled = IsEnabled;
                        _Button.Visibility = Visible ? Visibility.Visible : Visibility.Collapsed;
                        if (_Button is ButtonBase)
                        {
                            ((ButtonBase)_Button).Content = Content;
                            ((ButtonBase)_Button).Click +=new RoutedEventHandler(_SystemButtonClick);
                        }
                    }
                }
            }
        }

        private void _SystemButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_Parent != null)
                _Parent._DoButtonClick(this);
            // Marks Click as handled even without an owner, so the event does not bubble past the
            // button.
            e.Handled = true;
        }

        internal InputBaseControl OwnerControl
        {
            get { return _Parent; }
            // Only records the owner. It does not reorder or rewire the button, so an element that
            // is already attached keeps its existing click subscription.
            set
            {
                if (_Parent != value)
                {
                    _Parent = value;
                }
            }
        }

        #endregion
    }
}
