using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents a Button with a drop-down panel which contains additional content.
    /// </summary>
    [TemplatePart(Name = "IsDropDownOpenToggle", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "Popup", Type = typeof(Popup))]
    [TemplateVisualState(Name = "DropDownGlyphPositionRight", GroupName = "DropDownGlyphPositionStates")]
    [TemplateVisualState(Name = "DropDownGlyphPositionBottom", GroupName = "DropDownGlyphPositionStates")]
    [TemplateVisualState(Name = "DropDownGlyphPositionLeft", GroupName = "DropDownGlyphPositionStates")]
    [TemplateVisualState(Name = "DropDownGlyphPositionTop", GroupName = "DropDownGlyphPositionStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Checked", GroupName = "CheckStates")]
    [TemplateVisualState(Name = "Unchecked", GroupName = "CheckStates")]
    [TemplateVisualState(Name = "Indeterminate", GroupName = "CheckStates")]
    [DesignTimeVisibleAttribute(false)]
    public class DropDownButton : HeaderedItemsControl
    {
        private Popup _dropDown;
        private ToggleButton _toggleButton;

        public static readonly ComponentResourceKey GlyphTemplateKey = new ComponentResourceKey(typeof(DropDownButton), "GlyphTemplateKey");

        static DropDownButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        /// <summary>
        /// Event which is raised when the drop-down starts closing.
        /// </summary>
        public event RoutedEventHandler DropDownClosed
        {
            add { AddHandler(DropDownClosedEvent, value); }
            remove { RemoveHandler(DropDownClosedEvent, value); }
        }

        /// <summary>
        /// Event which is raised when the drop-down starts opening.
        /// </summary>
        public event RoutedEventHandler DropDownOpened
        {
            add { AddHandler(DropDownOpenedEvent, value); }
            remove { RemoveHandler(DropDownOpenedEvent, value); }
        }

        /// <summary>
        /// Event which is raised when the IsDropDownOpen property value changes.
        /// </summary>
        public event RoutedEventHandler IsDropDownOpenedChanged
        {
            add { AddHandler(IsDropDownOpenedChangedEvent, value); }
            remove { RemoveHandler(IsDropDownOpenedChangedEvent, value); }
        }

        /// <summary>
        /// Identifies the DropDownClosed event.
        /// </summary>
        public static readonly RoutedEvent DropDownClosedEvent =
            EventManager.RegisterRoutedEvent("DropDownClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));
        /// <summary>
        /// Identifies the DropDownOpened event.
        /// </summary>
        public static readonly RoutedEvent DropDownOpenedEvent =
            EventManager.RegisterRoutedEvent("DropDownOpened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));
        /// <summary>
        /// Identifies the IsDropDownOpenedChanged event.
        /// </summary>
        public static readonly RoutedEvent IsDropDownOpenedChangedEvent =
            EventManager.RegisterRoutedEvent("IsDropDownOpenedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));

        /// <summary>
        /// Identifies the <see cref="ClickMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClickModeProperty =
            DependencyProperty.Register("ClickMode", typeof(ClickMode), typeof(DropDownButton),
            new PropertyMetadata(ClickMode.Press));

        /// <summary>
        /// Gets or sets a value that enables you to customize the <see cref="DropDownButton"/> reaction based on mouse/drop-down behavior.
        /// </summary>
        [Browsable(true)]
        [Category("DropDownButton")]
        [Description("Specifies when the drop down should be opened.")]
        public ClickMode ClickMode
        {
            get { return (ClickMode) GetValue(ClickModeProperty); }
            set { SetValue(ClickModeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseOnClick"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CloseOnClickProperty =
            DependencyProperty.Register("CloseOnClick", typeof(bool), typeof(DropDownButton));

        /// <summary>
        /// Gets or sets a value that determines whether the <see cref="DropDownButton"/> will close after a click event occurs within it.
        /// </summary>
        [Browsable(true)]
        [Category("DropDownButton")]
        [Description("Determines whether the drop down should close when a click event happens within it.")]
        public bool CloseOnClick
        {
            get { return (bool) GetValue(CloseOnClickProperty); }
            set { SetValue(CloseOnClickProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(DropDownButton));

        /// <summary>
        /// Gets or sets the corner radius of the <see cref="DropDownButton"/>.
        /// </summary>
        [Browsable(true)]
        [Category("DropDownButton")]
        [Description("Specifies the corner radius of the button.")]
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius) GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DropDownCornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownCornerRadiusProperty =
            DependencyProperty.Register("DropDownCornerRadius", typeof(CornerRadius), typeof(DropDownButton));

        /// <summary>
        /// Gets or sets the corner radius of the <see cref="DropDownButton"/> drop-down outer border.
        /// </summary>
        [Browsable(true)]
        [Category("DropDownButton")]
        [Description("Specifies the corner radius of the border surrounding the drop down.")]
        public CornerRadius DropDownCornerRadius
        {
            get { return (CornerRadius) GetValue(DropDownCornerRadiusProperty); }
            set { SetValue(DropDownCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DropDownPadding"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownPaddingProperty =
            DependencyProperty.Register("DropDownPadding", typeof(Thickness), typeof(DropDownButton));

        /// <summary>
        /// Gets or sets the padding of the <see cref="DropDownButton"/> drop-down content.
        /// </summary>
        [Browsable(true)]
        [Category("DropDownButton")]
        [Description("Specifies the padding for the border surrounding the drop down.")]
        public Thickness DropDownPadding
        {
            get { return (Thickness) GetValue(DropDownPaddingProperty); }
            set { SetValue(DropDownPaddingProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="PopupPlacement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupPlacementProperty =
            DependencyProperty.Register("PopupPlacement", typeof(PlacementMode), typeof(DropDownButton),
            new PropertyMetadata(PlacementMode.Bottom));

        /// <summary>
        /// Gets or sets the placement of the drop-down.
        /// </summary>
        [Browsable(true)]
        [Category("DropDownButton")]
        [Description("Placement mode for the Popup which displays the drop down.")]
        public PlacementMode PopupPlacement
        {
            get { return (PlacementMode) GetValue(PopupPlacementProperty); }
            set { SetValue(PopupPlacementProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HorizontalPopupAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalPopupAlignmentProperty =
            DependencyProperty.Register("HorizontalPopupAlignment", typeof(HorizontalAlignment), typeof(DropDownButton),
            new UIPropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// Gets or sets the horizontal alignment of the drop-down when PlacementMode is Bottom or Top.
        /// </summary>
        [Browsable(true)]
        [Category("DropDownButton")]
        [Description("Horizontal alignment of the popup in relationship to the button. Applies when PlacementMode is Bottom or Top.")]
        public HorizontalAlignment HorizontalPopupAlignment
        {
            get { return (HorizontalAlignment) GetValue(HorizontalPopupAlignmentProperty); }
            set { SetValue(HorizontalPopupAlignmentProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IsDropDownOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DropDownButton),
            new PropertyMetadata(false, OnIsDropDownOpenChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the drop-down is opened.
        /// </summary>
        [Browsable(false)]
        public bool IsDropDownOpen
        {
            get { return (bool) GetValue(IsDropDownOpenProperty); }
            set { SetCurrentValue(IsDropDownOpenProperty, value); }
        }
        
        /// <summary>
        /// Identifies the <see cref="MaximumDropDownHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumDropDownHeightProperty =
            DependencyProperty.Register("MaximumDropDownHeight", typeof(double), typeof(DropDownButton),
            new UIPropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Gets or sets the maximum height of the <see cref="DropDownButton"/> drop-down content.
        /// </summary>
        public double MaximumDropDownHeight
        {
            get { return (double) GetValue(MaximumDropDownHeightProperty); }
            set { SetCurrentValue(MaximumDropDownHeightProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ShowDropDownGlyph"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowDropDownGlyphProperty =
            DependencyProperty.Register("ShowDropDownGlyph", typeof(bool), typeof(DropDownButton),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether the drop-down glyph is displayed.
        /// </summary>
        [Browsable(true)]
        [Category("DropDownButton")]
        [Description("Specifies whether to show the glyph.")]
        public bool ShowDropDownGlyph
        {
            get { return (bool) GetValue(ShowDropDownGlyphProperty); }
            set { SetValue(ShowDropDownGlyphProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="StaysOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StaysOpenProperty =
            DependencyProperty.Register("StaysOpen", typeof(bool), typeof(DropDownButton),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the drop-down will stay open if the user clicks the DropDownButton.
        /// 
        /// If StaysOpen is true, only the ClickEvent will cause the drop-down to close.
        /// </summary>
        public bool StaysOpen
        {
            get { return (bool) GetValue(StaysOpenProperty); }
            set { SetCurrentValue(StaysOpenProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ToggleButtonStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonStyleProperty =
            DependencyProperty.Register("ToggleButtonStyle", typeof(Style), typeof(DropDownButton));

        /// <summary>
        /// Gets or sets the style of the internal ToggleButton that is used inside the <see cref="DropDownButton"/>
        /// </summary>
        [Browsable(true)]
        [Category("DropDownButton")]
        [Description("Specifies a Style for the internal ToggleButton.")]
        public Style ToggleButtonStyle
        {
            get { return (Style) GetValue(ToggleButtonStyleProperty); }
            set { SetValue(ToggleButtonStyleProperty, value); }
        }

        /// <summary>
        /// Guards ValidateGlyphPosition so no visual state is set before template parts exist.
        /// </summary>
        bool _templateApplied;

        /// <summary>
        /// The flag is set before base.OnApplyTemplate so anything called during template
        /// application sees it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            _templateApplied = true;
            base.OnApplyTemplate();

            _toggleButton = GetTemplateChild("IsDropDownOpenToggle") as ToggleButton;
            _dropDown = GetTemplateChild("Popup") as Popup;
            if (_dropDown != null)
            {
                // Placement and focus are handled when the popup opens, not when IsDropDownOpen
                // changes, since the popup child must exist and be laid out.
                _dropDown.Opened += _dropDown_Opened;
            }

            // Sets the initial common state; later changes come through IsEnabledChanged. Each
            // template application subscribes again, so repeated applications add duplicate
            // handlers.
            VisualStateManager.GoToState(this, IsEnabled ? "Normal" : "Disabled", true);
            IsEnabledChanged += DropDownButton_IsEnabledChanged;
            ValidateGlyphPosition();
        }

        /// <summary>
        /// While the drop-down is open the state is left alone so the open look is not overwritten
        /// by hover. Base is not called here, unlike OnMouseLeave.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            if (!IsDropDownOpen)
            {
                VisualStateManager.GoToState(this, "MouseOver", true);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (!IsDropDownOpen)
            {
                VisualStateManager.GoToState(this, "Normal", true);
            }
        }

        public Popup Popup
        {
            get { return _dropDown; }
        }

        /// <summary>
        /// Raises the DropDownOpened event.
        /// </summary>
        protected virtual void OnDropDownOpened()
        {
            RoutedEventArgs evnt = new RoutedEventArgs(DropDownOpenedEvent, this);
            RaiseEvent(evnt);
        }

        /// <summary>
        /// Raises the DropDownClosed event.
        /// </summary>
        protected virtual void OnDropDownClosed()
        {
            RoutedEventArgs evnt = new RoutedEventArgs(DropDownClosedEvent, this);
            RaiseEvent(evnt);
        }

        /// <summary>
        /// Values are cast to bool? so HandleIsDropDownOpenChanged can also be called by derived
        /// classes without a previous value.
        /// </summary>
        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton dropDown = (DropDownButton) d;
            dropDown.HandleIsDropDownOpenChanged((bool?)e.OldValue, (bool?)e.NewValue);
        }

        /// <summary>
        /// Updates content state.
        /// </summary>
        protected void HandleIsDropDownOpenChanged(bool? oldIsDropDownOpen, bool? newIsDropDownOpen)
        {
            // Opened is raised on every change to true; Closed only on a true-to-false change, so
            // a first false value raises nothing. IsDropDownOpenedChanged is always raised last.
            if (newIsDropDownOpen == true)
                OnDropDownOpened();
            else if (newIsDropDownOpen == false && oldIsDropDownOpen == true)
                OnDropDownClosed();

            UpdateVisualState();

            RoutedEventArgs evnt = new RoutedEventArgs(IsDropDownOpenedChangedEvent, this);
            RaiseEvent(evnt);
        }

        /// <summary>
        /// An indeterminate three-state toggle takes priority; otherwise the state follows
        /// IsDropDownOpen. A missing toggle part counts as not three-state.
        /// </summary>
        private void UpdateVisualState()
        {
            string state = null;
            bool toggleButtonIsThreeState = _toggleButton != null && _toggleButton.IsThreeState;

            if (toggleButtonIsThreeState)
            {
                if (_toggleButton.IsChecked == null)
                    state = "Indeterminate";
            }

            if (state == null)
            {
                if (IsDropDownOpen)
                    state = "Checked";
                else
                    state = "Unchecked";
            }

            VisualStateManager.GoToState(this, state, true);
        }

        /// <summary>
        /// Runs at ContextIdle after opening, when the child has been measured; _dropDown is
        /// non-null here because it is only scheduled from the popup's Opened handler.
        /// </summary>
        private void UpdateDropDownPlacement()
        {
            FrameworkElement dropDownChild = _dropDown.Child as FrameworkElement;
            if (dropDownChild != null && (PopupPlacement == PlacementMode.Bottom || PopupPlacement == PlacementMode.Top))
            {
                // For top or bottom placement the popup is at least as wide as the button plus the
                // child's right margin, e.g. width 80 and margin 4 gives MinWidth 84.
                _dropDown.MinWidth = ActualWidth + dropDownChild.Margin.Right;
                _dropDown.HorizontalOffset = 0;
                if (HorizontalPopupAlignment == HorizontalAlignment.Right)
                {
                    // Right alignment shifts the popup left by the amount the child, less its
                    // margins, is wider than the button; e.g. desired 130, margins 5+5, button 80
                    // gives offset -40. A narrower child stays at 0.
                    double diff = dropDownChild.DesiredSize.Width - (dropDownChild.Margin.Left
                                                                     + dropDownChild.Margin.Right) - ActualWidth;
                    if (diff > 0)
                    {
                        _dropDown.HorizontalOffset = -diff;
                    }
                }
                else if (HorizontalPopupAlignment == HorizontalAlignment.Center)
                {
                    // Centering uses ActualWidth, not DesiredSize, so margins are not subtracted;
                    // e.g. button 80 and child 120 give offset -20.
                    _dropDown.HorizontalOffset = (ActualWidth - dropDownChild.ActualWidth)/2;
                }
            }
            else if (PopupPlacement == PlacementMode.Left || PopupPlacement == PlacementMode.Right)
            {
                // For side placement the popup matches the button height only when the child has
                // no MinHeight of its own. dropDownChild is not null-checked on this path.
                if (DependencyExtensions.IsUnsetValue(FrameworkElement.MinHeightProperty, dropDownChild, true))
                    _dropDown.MinHeight = ActualHeight;
            }

            // If the child itself cannot take focus, the first focusable descendant is focused so
            // keyboard input goes into the drop-down; if none exists focus stays put.
            if (dropDownChild != null && !dropDownChild.Focus())
            {
                // Before shifting focus we make sure that element can receive it
                FrameworkElement focusableElement = VisualTreeExtensions.GetVisuals<FrameworkElement>(dropDownChild, null)
                                                    .Where(a=>a.Focusable)
                                                    .FirstOrDefault();
                if (focusableElement != null)
                {
                    focusableElement.Focus();
                }
            }
            
        }

        /// <summary>
        /// Deferred to ContextIdle so placement is computed after layout and rendering of the
        /// opened popup.
        /// </summary>
        void _dropDown_Opened(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(UpdateDropDownPlacement), DispatcherPriority.ContextIdle);
        }

        private void ValidateGlyphPosition()
        {
            if (!_templateApplied)
                return;
            
            // Builds a state name such as "DropDownGlyphPositionBottom" from the placement value; if the
            // template defines no state with that name, GoToState returns false and nothing
            // changes.
            string templateStateName = "DropDownGlyphPosition" + PopupPlacement.ToString();
            VisualStateManager.GoToState(this, templateStateName, true);
        }

        /// <summary>
        /// Reapplies the common state on every enable change, discarding any hover or open look.
        /// </summary>
        void DropDownButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            VisualStateManager.GoToState(this, IsEnabled ? "Normal" : "Disabled", true);
        }
    }
}
