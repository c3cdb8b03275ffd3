using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Media.TextFormatting;
using System.Windows.Media;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Kept out of the designer's toolbox.
    /// </summary>
    [DesignTimeVisible(false)]
    public class FreeTextEntryBox : TextBox
    {
        /// <summary>
        /// Makes the control look up a theme style keyed to this type instead of inheriting
        /// TextBox's default style.
        /// </summary>
        static FreeTextEntryBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FreeTextEntryBox), new FrameworkPropertyMetadata(typeof(FreeTextEntryBox)));
        }

        #region Private variables

        /// <summary>
        /// Backing delegates for the custom event accessors; each is null while no handler is
        /// attached.
        /// </summary>
        private EventHandler _RevertValueEvent;
        private EventHandler _ApplyValueEvent;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when user has edited the value and has requested to revert the value back.
        /// </summary>
        public event EventHandler RevertValue
        {
            add { _RevertValueEvent = (EventHandler)Delegate.Combine(_RevertValueEvent, value); }
            remove { _RevertValueEvent = (EventHandler)Delegate.Remove(_RevertValueEvent, value); }
        }
        /// <summary>
        /// Raises the RevertValue event.
        /// </summary>
        /// <param name="e"> instance containing the event data.</param>
        private void _OnRevertValue(EventArgs e)
        {
            // Does nothing when no handler is attached.
            if (_RevertValueEvent != null)
                _RevertValueEvent(this, e);
        }

        /// <summary>
        /// Occurs each time user changes the value and it should be applied.
        /// </summary>
        public event EventHandler ApplyValue
        {
            add { _ApplyValueEvent = (EventHandler)Delegate.Combine(_ApplyValueEvent, value); }
            remove { _ApplyValueEvent = (EventHandler)Delegate.Remove(_ApplyValueEvent, value); }
        }
        /// <summary>
        /// Raises the ApplyValue event.
        /// </summary>
        /// <param name="e"> instance containing the event data.</param>
        private void _OnApplyValue(EventArgs e)
        {
            if (_ApplyValueEvent != null)
                _ApplyValueEvent(this, e);
        }

        #endregion

        #region Internal Implementation

        /// <summary>
        /// Escape raises RevertValue and Enter raises ApplyValue before base handling, so handlers
        /// run first. The key arguments are passed on as event data. Handled is not set here, so
        /// the TextBox still processes the key afterwards.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                _OnRevertValue(e);
            }
            else if (e.Key == System.Windows.Input.Key.Enter)
            {
                _OnApplyValue(e);
            }

            base.OnKeyDown(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Only notify value has changed when control has focus to not interfere with DataBinding
            if (this.IsFocused)
                _OnApplyValue(EventArgs.Empty);

            // Runs on every text change, whether or not the control has focus, because under
            // HideNonEmpty visibility depends on whether Text is empty.
            _UpdateWatermarkVisibility();
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Applies on every focus loss, even if the text is unchanged. With typing and Enter also
        /// applying, one edit can raise ApplyValue several times, so handlers must tolerate
        /// repeats.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            _OnApplyValue(e);
            base.OnLostFocus(e);
        }
        #endregion

        #region Watermark

        /// <summary>
        /// Read-only to outside code, which can only read it; the internal setter writes through
        /// this key. It starts Visible, matching the default enabled, unfocused HideOnFocus state,
        /// and changes only when a text, focus, behavior or enabled change recomputes it.
        /// </summary>
        private static readonly DependencyPropertyKey _WatermarkVisibilityPropertyKey =
            DependencyProperty.RegisterReadOnly("WatermarkVisibility", typeof(Visibility), typeof(FreeTextEntryBox), new UIPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty WatermarkVisibilityProperty = _WatermarkVisibilityPropertyKey.DependencyProperty;

        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register("WatermarkText", typeof(string), typeof(FreeTextEntryBox), new UIPropertyMetadata(""));

        public static readonly DependencyProperty WatermarkAlignmentProperty =
            DependencyProperty.Register("WatermarkAlignment", typeof(HorizontalAlignment), typeof(FreeTextEntryBox), new UIPropertyMetadata(HorizontalAlignment.Left));

        public static readonly DependencyProperty WatermarkBrushProperty =
            DependencyProperty.Register("WatermarkBrush", typeof(Brush), typeof(FreeTextEntryBox), new UIPropertyMetadata(Brushes.DarkGray));

        /// <summary>
        /// Defaults to HideOnFocus; a change recomputes visibility at once.
        /// </summary>
        public static readonly DependencyProperty WatermarkBehaviorProperty =
            DependencyProperty.Register("WatermarkBehavior", typeof(eWatermarkBehavior), typeof(FreeTextEntryBox), new UIPropertyMetadata(eWatermarkBehavior.HideOnFocus, WatermarkBehaviorPropertyChangedCallback));

        /// <summary>
        /// Defaults to true; turning it off always collapses the watermark.
        /// </summary>
        public static readonly DependencyProperty WatermarkEnabledProperty =
            DependencyProperty.Register("WatermarkEnabled", typeof(bool), typeof(FreeTextEntryBox), new UIPropertyMetadata(true, WatermarkEnabledPropertyChangedCallback));

        public Visibility WatermarkVisibility
        {
            get { return (Visibility)GetValue(WatermarkVisibilityProperty); }
            // Writes through the read-only key; code outside this assembly cannot set it.
            internal set { SetValue(_WatermarkVisibilityPropertyKey, value); }
        }

        public string WatermarkText
        {
            get { return (string)GetValue(WatermarkTextProperty); }
            set { SetValue(WatermarkTextProperty, value); }
        }

        [DefaultValue(HorizontalAlignment.Left)]
        [Description("Indicates watermark text alignment.")]
        [Category("Watermark")]
        public HorizontalAlignment WatermarkAlignment
        {
            get { return (HorizontalAlignment)GetValue(WatermarkAlignmentProperty); }
            set { SetValue(WatermarkAlignmentProperty, value); }
        }

        [Browsable(true)]
        [Description("Indicates watermark text brush.")]
        [Category("Watermark")]
        public Brush WatermarkBrush
        {
            get { return (Brush)GetValue(WatermarkBrushProperty); }
            set { SetValue(WatermarkBrushProperty, value); }
        }

        [Category("Watermark")]
        [Description("Indicates watermark hiding behaviour.")]
        public eWatermarkBehavior WatermarkBehavior
        {
            get { return (eWatermarkBehavior)GetValue(WatermarkBehaviorProperty); }
            set { SetValue(WatermarkBehaviorProperty, value); }
        }

        private static void WatermarkBehaviorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FreeTextEntryBox ctrl = d as FreeTextEntryBox;
            if (ctrl != null)
            {
                ctrl.OnWatermarkBehaviorChanged((eWatermarkBehavior)e.OldValue, (eWatermarkBehavior)e.NewValue);
            }
        }

        protected virtual void OnWatermarkBehaviorChanged(eWatermarkBehavior oldValue, eWatermarkBehavior newValue)
        {
            _UpdateWatermarkVisibility();
        }

        /// <summary>
        /// Visible only when enabled and the active rule allows it. Any behavior other than
        /// HideNonEmpty or HideOnFocus leaves it collapsed. HideNonEmpty ignores focus. HideOnFocus
        /// shows it only when the control is unfocused and the text is empty.
        /// </summary>
        private void _UpdateWatermarkVisibility()
        {
            Visibility vis = Visibility.Collapsed;
            if (WatermarkEnabled)
            {
                if (this.WatermarkBehavior == eWatermarkBehavior.HideNonEmpty && String.IsNullOrEmpty(Text))
                {
                    // Only display watermark when text is empty
                    vis = Visibility.Visible;
                }
                else if (this.WatermarkBehavior == eWatermarkBehavior.HideOnFocus && !this.IsFocused && String.IsNullOrEmpty(Text))
                {
                    // Only display watermark when control has no focus and text is empty
                    vis = Visibility.Visible;
                }
            }
            this.WatermarkVisibility = vis;
        }

        /// <summary>
        /// Recomputes when focus enters or leaves so HideOnFocus can switch. The check itself reads
        /// IsFocused.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            _UpdateWatermarkVisibility();
            base.OnIsKeyboardFocusWithinChanged(e);
        }

        private static void WatermarkEnabledPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FreeTextEntryBox ctrl = d as FreeTextEntryBox;
            if (ctrl != null)
            {
                ctrl.OnWatermarkEnabledChanged((bool)e.OldValue, (bool)e.NewValue);
            }
        }

        protected virtual void OnWatermarkEnabledChanged(bool oldValue, bool newValue)
        {
            _UpdateWatermarkVisibility();
        }

        public bool WatermarkEnabled
        {
            get { return (bool)GetValue(WatermarkEnabledProperty); }
            set { SetValue(WatermarkEnabledProperty, value); }
        }
        #endregion
    }
}
