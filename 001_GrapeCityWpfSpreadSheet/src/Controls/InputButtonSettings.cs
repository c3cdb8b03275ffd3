/*
 * Holds the state of one button in an input control (visibility, display position, enabled state
 * and content) as dependency properties, and mirrors it onto a UIElement once that element is
 * assigned through ButtonReference. Values may be set before any element exists: attaching an
 * element copies all current values onto it, and later changes are pushed by the change callbacks.
 * Clicks on an attached ButtonBase and changes to DisplayPosition are reported to the owning
 * InputBaseControl, passing this settings object. When no owner is set, neither clicks nor
 * position changes are reported.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GrapeCity.Wpf.SpreadSheet.Controls.Primitives;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    internal class InputButtonSettings : DependencyObject
    {
        /// <summary>
        /// Stores the owning control, which is later told about clicks and position changes through
        /// this object.
        /// </summary>
        public InputButtonSettings(InputBaseControl parent)
        {
            _Parent = parent;
        }

        /// <summary>
        /// Leaves the owner null, so clicks and DisplayPosition changes go unreported until Parent
        /// is set.
        /// </summary>
        public InputButtonSettings()
        {
        }

        #region Static main handlers 

        #region Visible

        /// <summary>
        /// Defaults to false, so a new button starts hidden. False maps to Visibility.Hidden rather
        /// than Collapsed, so the button still takes up its layout slot.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(InputButtonSettings),
                new UIPropertyMetadata(false, new PropertyChangedCallback(OnVisibleChanged)));

        private static void OnVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            InputButtonSettings obj = o as InputButtonSettings;
            if (obj != null)
            {
                obj.OnVisibleChanged((bool)e.OldValue, (bool)e.NewValue);
            }
        }

        /// <summary>
        /// Acts only when an element is attached; otherwise the value waits in the property, and
        /// the ButtonReference setter applies it on attach.
        /// </summary>
        protected virtual void OnVisibleChanged(bool oldValue, bool newValue)
        {
            if (_ButtonReference != null)
            {
                _ButtonReference.Visibility = newValue ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        #endregion // Visible

        #region DisplayPosition

        /// <summary>
        /// Defaults to 0. The number is never applied to the element here; the change only asks the
        /// owner to reposition the button.
        /// </summary>
        public static readonly DependencyProperty DisplayPositionProperty =
            DependencyProperty.Register("DisplayPosition", typeof(int), typeof(InputButtonSettings),
                new UIPropertyMetadata(0, new PropertyChangedCallback(OnDisplayPositionChanged)));

        private static void OnDisplayPositionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            InputButtonSettings obj = o as InputButtonSettings;
            if (obj != null)
            {
                obj.OnDisplayPositionChanged((int)e.OldValue, (int)e.NewValue);
            }
        }

        protected virtual void OnDisplayPositionChanged(int oldValue, int newValue)
        {
            if (_Parent != null)
            {
                _Parent.InputButtonPositionChanged(this);
            }
        }

        public int DisplayPosition
        {
            get { return (int)GetValue(DisplayPositionProperty); }
            set { SetValue(DisplayPositionProperty, value); }
        }

        #endregion // DisplayPosition

        #region IsEnabled

        /// <summary>
        /// Defaults to true. As with Visible, the value is copied to the element on attach and
        /// pushed on every later change.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(InputButtonSettings),
                new UIPropertyMetadata(true, new PropertyChangedCallback(OnIsEnabledChanged)));

        private static void OnIsEnabledChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            InputButtonSettings obj = o as InputButtonSettings;
            if (obj != null)
            {
                obj.OnIsEnabledChanged((bool)e.OldValue, (bool)e.NewValue);
            }
        }

        protected virtual void OnIsEnabledChanged(bool oldValue, bool newValue)
        {
            if (_ButtonReference != null)
            {
                _ButtonReference.IsEnabled = newValue;
            }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        #endregion // IsEnabled

        #region Content

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(InputButtonSettings),
                new UIPropertyMetadata(null, new PropertyChangedCallback(OnContentChanged)));

        private static void OnContentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            InputButtonSettings obj = o as InputButtonSettings;
            if (obj != null)
            {
                obj.OnContentChanged(e.OldValue, e.NewValue);
            }
        }

        /// <summary>
        /// Content reaches only ButtonBase elements; any other UIElement keeps whatever it shows.
        /// </summary>
        protected virtual void OnContentChanged(object oldValue, object newValue)
        {
            if (_ButtonReference != null && _ButtonReference is ButtonBase)
            {
                ((ButtonBase)_ButtonReference).Content = newValue;
            }
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        #endregion // Content

        #endregion // Static main handlers

        #region Fields

        private InputBaseControl _Parent;
        /// <summary>
        /// The element currently driven by these settings, or null while none is attached; every
        /// change callback checks it before touching the element.
        /// </summary>
        private UIElement _ButtonReference;

        #endregion // Fields

        #region Internal properties

        internal UIElement ButtonReference
        {
            get
            {
                return _ButtonReference;
            }
            set
            {
                // Reassigning the same element does nothing, which avoids attaching the Click
                // handler a second time.
                if (_ButtonReference != value)
                {
                    // Clearing the old button's Content releases a UIElement content so it can
                    // become the new button's content. Removing the handler stops the old button
                    // from still reporting clicks.
                    if (_ButtonReference is ButtonBase)
                    {
                        ((ButtonBase)_ButtonReference).Content = null;
                        ((ButtonBase)_ButtonReference).Click -= new RoutedEventHandler(InternalButtonClick);
                    }

                    _ButtonReference = value;

                    // Copies the current property values so the new element at once matches
                    // settings that were made before it existed; a null value simply detaches.
                    if (_ButtonReference != null)
                    {
                        _ButtonReference.IsEnabled = IsEnabled;
                        _ButtonReference.Visibility = Visible ? Visibility.Visible : Visibility.Hidden;

                        if (_ButtonReference is ButtonBase)
                        {
                            ((ButtonBase)_ButtonReference).Content = Content;
                            ((ButtonBase)_ButtonReference).Click += new RoutedEventHandler(InternalButtonClick);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports the click to the owner, which reads _Parent at click time, and marks the event
        /// handled so it does not bubble further.
        /// </summary>
        private void InternalButtonClick(object sender, RoutedEventArgs e)
        {
            if (_Parent != null)
            {
                _Parent.InputButtonClicked(this);
            }

            e.Handled = true;
        }

        internal InputBaseControl Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                // Only the field changes; an attached button keeps its handler, and later clicks
                // go to the new owner.
                if (_Parent != value)
                {
                    _Parent = value;
                }
            }
        }

        #endregion // Internal properties
    }
}
