namespace DevComponents.WPF.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Represents an editor in a <see cref="PropertyGrid"/> control.
    /// </summary>
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "ParentSelected")]
    [TemplateVisualState(GroupName = "EditorModeStates", Name = "FullEditBox")]
    [TemplateVisualState(GroupName = "EditorModeStates", Name = "EditBoxWithToggleButton")]
    [TemplateVisualState(GroupName = "EditorModeStates", Name = "FullToggleButton")]
    [TemplateVisualState(GroupName = "EditorStates", Name = "NormalState")]
    [TemplateVisualState(GroupName = "EditorStates", Name = "DroppedDown")]
    [TemplateVisualState(GroupName = "EditorStates", Name = "DroppedDownUnpinned")]
    [TemplateVisualState(GroupName = "EditorStates", Name = "InRow")]
    [TemplateVisualState(GroupName = "EditorStates", Name = "InRowPinned")]
    [TemplateVisualState(GroupName = "EditorStates", Name = "InCategory")]
    [TemplatePart(Name = "ToggleButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "Popup", Type = typeof(Popup))]
    [DesignTimeVisible(false)]
    public class PropertyGridEditor : Control
    {
        #region Static Resource Keys

        /// <summary>
        /// Identifies the <see cref="DefaultValueTypeEditorStyleKey"/> resource key
        /// which can be used to retrieve the default editor style for simple, value types.
        /// </summary>
        public static readonly ComponentResourceKey DefaultValueTypeEditorStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DefaultValueTypeEditorStyleKey");
        /// <summary>
        /// Identifies the <see cref="DefaultEnumEditorStyleKey"/> resource key
        /// which can be used to retrieve the default editor style for simple, value types.
        /// </summary>
        public static readonly ComponentResourceKey DefaultEnumEditorStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DefaultEnumEditorStyleKey");
        /// <summary>
        /// Identifies the <see cref="DefaultBooleanEditorStyleKey"/> resource key
        /// which can be used to retrieve the default editor style for booleans.
        /// </summary>
        public static readonly ComponentResourceKey DefaultBooleanEditorStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DefaultBooleanEditorStyleKey");
        /// <summary>
        /// Identifies the <see cref="DefaultSelectorEditorStyleKey"/> resource key
        /// which can be used to retrieve the default editor style for selectors.
        /// </summary>
        public static readonly ComponentResourceKey DefaultSelectorEditorStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DefaultSelectorEditorStyleKey");
        /// <summary>
        /// Identifies the <see cref="DefaultNumericEditorStyleKey"/> resource key
        /// which can be used to retrieve the default editor style for numeric.
        /// </summary>
        public static readonly ComponentResourceKey DefaultNumericEditorStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DefaultNumericEditorStyleKey");
        /// <summary>
        /// Identifies the <see cref="DefaultStaticMemberEditorStyleKey"/> resource key
        /// which can be used to retrieve the default editor style for static properties or fields.
        /// </summary>
        public static readonly ComponentResourceKey DefaultStaticMemberEditorStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DefaultStaticMemberEditorStyleKey");
        /// <summary>
        /// Identifies the <see cref="DefaultPrimitiveTypeCollectionEditorStyleKey"/> resource key
        /// which can be used to retrieve the default editor style for primitive type collections.
        /// </summary>
        public static readonly ComponentResourceKey DefaultPrimitiveTypeCollectionEditorStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DefaultPrimitiveTypeCollectionEditorStyleKey");
        /// <summary>
        /// Identifies the <see cref="DefaultCollectionEditorStyleKey"/> resource key
        /// which can be used to retrieve the default editor style for collections.
        /// </summary>
        public static readonly ComponentResourceKey DefaultCollectionEditorStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DefaultCollectionEditorStyleKey");
        /// <summary>
        /// Identifies the <see cref="DefaultBrushEditorStyleKey"/> resource key
        /// which can be used to retrieve the default editor style for brush values.
        /// </summary>
        public static readonly ComponentResourceKey DefaultBrushEditorStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DefaultBrushEditorStyleKey");
        /// <summary>
        /// Identifies the <see cref="DefaultColorEditorStyleKey"/> resource key
        /// which can be used to retrieve the default editor style for color values.
        /// </summary>
        public static readonly ComponentResourceKey DefaultColorEditorStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DefaultColorEditorStyleKey");
        /// <summary>
        /// Identifies the <see cref="ButtonCornerRadiusKey"/> resource key.
        /// </summary>
        public static readonly ComponentResourceKey ButtonCornerRadiusKey = new ComponentResourceKey(typeof(PropertyGridEditor), "ButtonCornerRadiusKey");
        /// <summary>
        /// Identifies the <see cref="TextBoxStyleKey"/> resource key.
        /// </summary>
        public static readonly ComponentResourceKey TextBoxStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "TextBoxStyleKey");
        /// <summary>
        /// Identifies the <see cref="TextBoxMouseOverBorderBrushKey"/> resource key.
        /// </summary>
        public static readonly ComponentResourceKey TextBoxMouseOverBorderBrushKey = new ComponentResourceKey(typeof(PropertyGridEditor), "TextBoxMouseOverBorderBrushKey");
        /// <summary>
        /// Identifies the <see cref="TextBoxFocusedBorderBrushKey"/> resource key.
        /// </summary>
        public static readonly ComponentResourceKey TextBoxFocusedBorderBrushKey = new ComponentResourceKey(typeof(PropertyGridEditor), "TextBoxFocusedBorderBrushKey");
        /// <summary>
        /// Identifies the <see cref="TextBoxBackgroundKey"/> resource key.
        /// </summary>
        public static readonly ComponentResourceKey TextBoxBackgroundKey = new ComponentResourceKey(typeof(PropertyGridEditor), "TextBoxBackgroundKey");
        /// <summary>
        /// Identifies the <see cref="ToggleButtonUncheckedGlyphStyleKey"/> resource key.
        /// </summary>
        public static readonly ComponentResourceKey ToggleButtonUncheckedGlyphStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "ToggleButtonUncheckedGlyphStyleKey");
        /// <summary>
        /// Identifies the <see cref="ToggleButtonIndeterminantGlyphStyleKey"/> resource key.
        /// </summary>
        public static readonly ComponentResourceKey ToggleButtonIndeterminantGlyphStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "InRowPinnedGlyphStyleKey");
        /// <summary>
        /// Identifies the <see cref="ToggleButtonCheckedGlyphStyleKey"/> resource key.
        /// </summary>
        public static readonly ComponentResourceKey ToggleButtonCheckedGlyphStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "DroppedDownUnpinnedGlyphStyleKey");
        /// <summary>
        /// Identifies the <see cref="ToggleButtonGlyphBrushKey"/> resource key.
        /// </summary>
        public static readonly ComponentResourceKey ToggleButtonGlyphBrushKey = new ComponentResourceKey(typeof(PropertyGridEditor), "ToggleButtonGlyphBrushKey");
        /// <summary>
        /// Identifies the <see cref="ToggleButtonStyleKey"/> resource key.
        /// </summary>
        public static readonly ComponentResourceKey ToggleButtonStyleKey = new ComponentResourceKey(typeof(PropertyGridEditor), "ToggleButtonStyleKey");

        #endregion

        private PropertyGridItem _editedItem;
        private bool _propertyChanged;
        private ContentControl _inRowContentControl;

        /// <summary>
        /// Identifies the <see cref="PropertyValueChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PropertyValueChangedEvent =
            EventManager.RegisterRoutedEvent("PropertyValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyGridEditor));
        /// <summary>
        /// Occurs when edited property <see cref="PropertyGridEditor.Value"/> is changed by user editing it.
        /// </summary>
        public event RoutedEventHandler PropertyValueChanged
        {
            add { AddHandler(PropertyValueChangedEvent, value); }
            remove { RemoveHandler(PropertyValueChangedEvent, value); }
        }

        /// <summary>
        /// Identifies the <see cref="PropertyValueChanging"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PropertyValueChangingEvent =
            EventManager.RegisterRoutedEvent("PropertyValueChanging", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyGridEditor));
        /// <summary>
        /// Occurs when edited property <see cref="PropertyGridEditor.Value"/> changes. Unlike <see cref="PropertyValueChanged"/>
        ///  event changes from this event are visible to data bound sources via the <see cref="PropertyGridEditor.Value"/> property.
        /// </summary>
        public event RoutedEventHandler PropertyValueChanging
        {
            add { AddHandler(PropertyValueChangingEvent, value); }
            remove { RemoveHandler(PropertyValueChangingEvent, value); }
        }

        /// <summary>
        /// Identifies the <see cref="EditEscaped"/> routed event.
        /// </summary>
        public static readonly RoutedEvent EditEscapedEvent =
            EventManager.RegisterRoutedEvent("EditEscaped", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyGridEditor));
        /// <summary>
        /// Occurs when edit is escaped without changes.
        /// </summary>
        public event RoutedEventHandler EditEscaped
        {
            add { AddHandler(EditEscapedEvent, value); }
            remove { RemoveHandler(EditEscapedEvent, value); }
        }

        static PropertyGridEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGridEditor), new FrameworkPropertyMetadata(typeof(PropertyGridEditor)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridEditor"/> control.
        /// </summary>
        public PropertyGridEditor()
        {
            this.DataContextChanged += _OnDataContextChanged;
        }

        #region Public Properties

        /// <summary>
        /// Gets a <see cref="PropertyGridProperty"/> that is being edited by this editor.
        /// </summary>
        public PropertyGridProperty Property
        {
            get { return this.DataContext as PropertyGridProperty; }
        }

        /// <summary>
        /// Gets or sets whether <see cref="InCellTemplate"/> should show regardless of <see cref="IsInCellEditingEnabled"/> setting.
        /// </summary>
        public bool AlwaysShowInCellTemplate { get; set; }

        /// <summary>
        /// Identifies the <see cref="CommitOnValueChanged"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommitOnValueChangedProperty =
            DependencyProperty.Register("CommitOnValueChanged", typeof(bool), typeof(PropertyGridEditor),
                                        new UIPropertyMetadata(false));
        /// <summary>
        /// Gets or sets whether <see cref="PropertyValueChanged"/> event is raised immediatelly as user edits property value. By default event is raised when value changes and editor loses focus.
        /// </summary>
        [Description("Indicates whether PropertyValueChanged event is raised immediatelly as user edits property value. By default event is raised when value changes and editor loses focus.")]
        [Category("Property Editor")]
        [DefaultValue(false)]
        public bool CommitOnValueChanged
        {
            get { return (bool)GetValue(CommitOnValueChangedProperty); }
            set { SetCurrentValue(CommitOnValueChangedProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ErrorNotification"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorNotificationProperty =
            DependencyProperty.Register("ErrorNotification", typeof(ValidationErrorNotificationType), typeof(PropertyGridEditor),
                                        new PropertyMetadata(ValidationErrorNotificationType.None, _OnErrorNotificationChanged));
        /// <summary>
        /// Gets or sets the way validation errors are delivered to user. Default value is ValidationErrorNotificationType.None which indicates that no special
        /// way of displaying error messages is used and control's Validation template is used to display error messages to user.
        /// </summary>
        [Description("Gets or sets the way validation errors are delivered to user. Default value is ValidationErrorNotificationType.None which indicates that no special way of displaying error messages is used and control's Validation template is used to display error messages to user.")]
        [Category("Property Editor")]
        [DefaultValue(ValidationErrorNotificationType.None)]
        public ValidationErrorNotificationType ErrorNotification
        {
            get { return (ValidationErrorNotificationType)GetValue(ErrorNotificationProperty); }
            set { SetCurrentValue(ErrorNotificationProperty, value); }
        }

        private static void _OnErrorNotificationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PropertyGridEditor)d)._OnErrorNotificationChanged();
        }

        /// <summary>
        /// Gets or set the control click mode. Default value is <see cref="ClickMode.Press"/>.
        /// </summary>
        [Description("Returns or sets control click mode.")]
        [Category("Property Editor")]
        [DefaultValue(ClickMode.Press)]
        public ClickMode ClickMode
        {
            get { return (ClickMode)GetValue(ClickModeProperty); }
            set { SetCurrentValue(ClickModeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ClickMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClickModeProperty =
            ButtonBase.ClickModeProperty.AddOwner(typeof(PropertyGridEditor), new UIPropertyMetadata(ClickMode.Press));

        /// <summary>
        /// Gets or sets the <see cref="Window"/> type used to display modal dialog when editing value.
        /// </summary>
        [Description("Gets or sets the Window type used to display modal dialog when editing value.")]
        [Category("Property Editor")]
        [DefaultValue((string)null)]
        public Type DialogWindowType
        {
            get { return (Type)GetValue(DialogWindowTypeProperty); }
            set { SetValue(DialogWindowTypeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogWindowType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DialogWindowTypeProperty =
            DependencyProperty.Register("DialogWindowType", typeof(Type), typeof(PropertyGridEditor),
                                        new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets or sets whether DropDown closes when user clicks on item inside drop-down panel. Default value is false.
        /// </summary>
        [Description("Indicates whether DropDown closes when user clicks on item inside drop-down panel. Default value is false.")]
        [Category("Property Editor")]
        [DefaultValue(false)]
        public bool DropDownClosesOnClick
        {
            get { return (bool)GetValue(DropDownClosesOnClickProperty); }
            set { SetCurrentValue(DropDownClosesOnClickProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DropDownClosesOnClick"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownClosesOnClickProperty =
            DependencyProperty.Register("DropDownClosesOnClick", typeof(bool), typeof(PropertyGridEditor),
                                        new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets the control template that displays editor value and provides editing within drop-down popup.
        /// </summary>
        [Description("Gets or sets the control template that displays editor value and provides editing within drop-down popup.")]
        [Category("Property Editor")]
        [DefaultValue((string)null)]
        public ControlTemplate DropDownTemplate
        {
            get { return (ControlTemplate)GetValue(DropDownTemplateProperty); }
            set { SetCurrentValue(DropDownTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DropDownTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownTemplateProperty =
            DependencyProperty.Register("DropDownTemplate", typeof(ControlTemplate), typeof(PropertyGridEditor),
                                        new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets or sets the control template that displays editor the value. Template can optionally provide editing inside template itself
        /// if <see cref="IsInCellEditingEnabled"/> is set to true.
        /// </summary>
        [Description("Gets or sets the control template that displays editor the value. Template can optionally provide editing inside template itself if IsInCellEditingEnabled is set to true.")]
        [Category("Property Editor")]
        [DefaultValue((string)null)]
        public ControlTemplate InCellTemplate
        {
            get { return (ControlTemplate)GetValue(InCellTemplateProperty); }
            set { SetCurrentValue(InCellTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="InCellTemplateProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InCellTemplateProperty =
            DependencyProperty.Register("InCellTemplate", typeof(ControlTemplate), typeof(PropertyGridEditor),
                                        new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets or sets the control template that displays editor's value and provides editing of the value when control is active and scope of active control is set to <see cref="PropertyGridEditorScope.InRow"/> or <see cref="PropertyGridEditorScope.InRowPinned"/>.
        /// </summary>
        [Description("Gets or sets the control template that displays editor's value and provides editing of the value when control is active and scope of active control is set to PropertyGridEditorScope.InRow or PropertyGridEditorScope.InRowPinned.")]
        [Category("Property Editor")]
        [DefaultValue((string)null)]
        public ControlTemplate InRowTemplate
        {
            get { return (ControlTemplate)GetValue(InRowTemplateProperty); }
            set { SetCurrentValue(InRowTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="InRowTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InRowTemplateProperty =
            DependencyProperty.Register("InRowTemplate", typeof(ControlTemplate), typeof(PropertyGridEditor),
                                        new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets or sets relative position of the <see cref="InRowTemplate"/> template when control is active and scope of active control is set to <see cref="PropertyGridEditorScope.InRow"/> or <see cref="PropertyGridEditorScope.InRowPinned"/>.
        /// </summary>
        [Description("Gets or sets relative position of the InRowTemplate template when control is active and scope of active control is set to PropertyGridEditorScope.InRow or PropertyGridEditorScope.InRowPinned.")]
        [Category("Property Editor")]
        [DefaultValue(InRowContentRelativePosition.BelowProperty)]
        public InRowContentRelativePosition InRowRelativePosition
        {
            get { return (InRowContentRelativePosition)GetValue(InRowRelativePositionProperty); }
            set { SetCurrentValue(InRowRelativePositionProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="InRowRelativePosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InRowRelativePositionProperty =
            DependencyProperty.Register("InRowRelativePosition", typeof(InRowContentRelativePosition), typeof(PropertyGridEditor),
                                        new PropertyMetadata(InRowContentRelativePosition.BelowProperty));

        /// <summary>
        /// Gets or sets whether dialog box is currently opened.
        /// </summary>
        [Description("Indicates whether dialog box is currently opened.")]
        [Category("Property Editor")]
        public bool IsDialogWindowOpen
        {
            get { return (bool)GetValue(IsDialogWindowOpenProperty); }
            set { SetValue(IsDialogWindowOpenProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IsDialogWindowOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDialogWindowOpenProperty =
            DependencyProperty.Register("IsDialogWindowOpen", typeof(bool), typeof(PropertyGridEditor),
                                        new PropertyMetadata(false, (d, e) => ((PropertyGridEditor)d)._OnDialogWindowOpenStateChanged((bool)e.NewValue)));

        /// <summary>
        /// Gets or sets whether user can edit value directly within cell. If editing is enabled then it is expected that <see cref="InCellTemplate"/> contains
        /// necessary element that allows user to edit the value. Example of the element is <see cref="TextBox"/> control. This property is not used in cases
        /// where control is in drop-down or edit mode.
        /// </summary>
        /// <remarks>The property value is usually handled by the PropertyGrid component when different editors are templated. For example,
        /// for ReadOnlyStringEditor property value is set to false and for StringEditor the value is set to true. If you create your own attached editor you
        /// should create custom attached property IsInCellEditingEnabled and set it to the editor in its style. Style itself can be created based
        /// on the base editor styles defined in Generic.xaml. </remarks>
        [Description("Indicates whether user can edit value directly within cell. If editing is enabled then it is expected that InCellTemplate contains necessary element that allows user to edit the value. Example of the element is TextBox control. This property is not used in cases where control is in drop-down or edit mode.")]
        [Category("Property Editor")]
        [DefaultValue(true)]
        public bool IsInCellEditingEnabled
        {
            get { return (bool)GetValue(IsInCellEditingEnabledProperty); }
            set { SetCurrentValue(IsInCellEditingEnabledProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IsInCellEditingEnabledProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInCellEditingEnabledProperty =
            DependencyProperty.Register("IsInCellEditingEnabled", typeof(bool), typeof(PropertyGridEditor),
                                        new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets whether drop-down panel is open.
        /// </summary>
        [Description("Indicates whether drop-down panel is opened.")]
        [Category("Property Editor")]
        [DefaultValue(false)]
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            private set { SetValue(IsDropDownOpenPropertyKey, value); }
        }
        private static readonly DependencyPropertyKey IsDropDownOpenPropertyKey =
            DependencyProperty.RegisterReadOnly("IsDropDownOpen", typeof(bool), typeof(PropertyGridEditor),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsDropDownOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            IsDropDownOpenPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets or sets whether in row editing is visible.
        /// </summary>
        [Description("Indicates whether in row editing is visible.")]
        [Category("Property Editor")]
        [DefaultValue(false)]
        public bool IsInRowContentVisible
        {
            get { return (bool)GetValue(IsInRowContentVisibleProperty); }
            private set { SetValue(IsInRowContentVisiblePropertyKey, value); }
        }
        private static readonly DependencyPropertyKey IsInRowContentVisiblePropertyKey =
            DependencyProperty.RegisterReadOnly("IsInRowContentVisible", typeof(bool), typeof(PropertyGridEditor),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsInRowContentVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInRowContentVisibleProperty =
            IsInRowContentVisiblePropertyKey.DependencyProperty;

        /// <summary>
        /// Gets or sets value indicating whether toggle button is checked.
        /// </summary>
        [Description("Value indicating whether toggle button is checked.")]
        [Category("Property Editor")]
        public bool? ToggleButtonIsChecked
        {
            get { return (bool?)GetValue(ToggleButtonIsCheckedProperty); }
            set { SetCurrentValue(ToggleButtonIsCheckedProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ToggleButtonIsChecked"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonIsCheckedProperty =
            DependencyProperty.Register("ToggleButtonIsChecked", typeof(bool?), typeof(PropertyGridEditor),
                                        new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets value indicating whether ToggleButton is displayed.
        /// </summary>
        [Description("Value indicating whether ToggleButton is displayed.")]
        [Category("Property Editor")]
        [DefaultValue(Visibility.Visible)]
        public Visibility ToggleButtonVisibility
        {
            get { return (Visibility)GetValue(ToggleButtonVisibilityProperty); }
            set { SetCurrentValue(ToggleButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ToggleButtonVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonVisibilityProperty =
            DependencyProperty.Register("ToggleButtonVisibility", typeof(Visibility), typeof(PropertyGridEditor),
                                        new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Represents the mediator property that is synchronized with property value in both directions.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(PropertyGridEditor),
                                        new PropertyMetadata(null, (d, e) => ((PropertyGridEditor)d)._OnValuePropertyChanged(e.OldValue, e.NewValue)));
        /// <summary>
        /// Gets or sets the value of the editor.
        /// </summary>
        [Description("Gets or sets the value of the editor.")]
        [Category("Property Editor")]
        [DefaultValue((string)null)]
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetCurrentValue(ValueProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ValueString"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueStringProperty =
            DependencyProperty.Register("ValueString", typeof(string), typeof(PropertyGridEditor),
                                        new PropertyMetadata(null, (d, e) => ((PropertyGridEditor)d)._OnValueStringPropertyChanged((string)e.OldValue, (string)e.NewValue)));
        /// <summary>
        /// Gets or sets the value of the editor converted to string.
        /// </summary>
        [Description("Gets or sets the value of the editor converted to string.")]
        [Category("Property Editor")]
        [DefaultValue((string)null)]
        public string ValueString
        {
            get { return (string)GetValue(ValueStringProperty); }
            set { SetCurrentValue(ValueStringProperty, value); }
        }

        private enum EditorState
        {
            NormalState=0,
            DroppedDownUnpinned=1,
            DroppedDown=2,
            InCategory=3,
            InRowPinned=4,
            InRow=5
        }

        private enum EditorMode
        {
            ReadOnly=0,
            InCellEditable=1,
            DropDownEditable=2,
            InRowEditable=3,
            DropDownAndInRowEditable=4,
            CategoryEditable=5,
            DropDownOnly=6,
            InRowReadOnly=7,
            DropDownAndInRowReadOnly=8,
            CategoryReadOnly=9,
            DialogWindow=10
        }

        #endregion
        #region Internal Implementation

        private bool _templateApplied;
        private ToggleButton _toggleButton;
        private Popup _popup;
        private bool _skipMediatorValueUpdate;
        private bool _skipMediatorStringUpdate;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _templateApplied = true;
            // The editor must sit inside a PropertyGridItem. Later code dereferences _editedItem
            // without checking, for example in OnKeyDown and _ToggleCommonStates.
            _editedItem = VisualTreeExtensions.GetVisualParent<PropertyGridItem>(this, null, true);
            _editedItem.Selected += _OnSelectedChanged;
            _editedItem.Unselected += _OnSelectedChanged;

            _toggleButton = GetTemplateChild("ToggleButton") as ToggleButton;
            if (_toggleButton != null)
            {
                _toggleButton.Indeterminate += _OnToggleButtonIndeterminate;
                _toggleButton.Unchecked += _OnToggleButtonUnchecked;
                _toggleButton.Checked += _OnToggleButtonChecked;
            }

            _popup = GetTemplateChild("Popup") as Popup;
            // A popup without a child is ignored. _FocusFirstPopupElement and _UpdatePopupBinding
            // both need the child.
            if (_popup != null && _popup.Child != null)
            {
                _popup.Opened += _OnPopupOpened;
                _popup.Closed += _OnPopupClosed;
                // Handled mouse-ups count too: a click on a list item closes the drop-down.
                if (DropDownClosesOnClick)
                    _popup.Child.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(_OnPopupChildMouseUp), true);
            }

            // Bindings are set up before the mode and state are computed, because the visual
            // states read values that flow through those bindings.
            _UpdateErrorNotification();
            _ToggleCommonStates();
            _UpdateMode();
            // The editor state depends on the toggle button's checked and three-state values, so
            // it is only updated when the template provides the button.
            if (_toggleButton != null)
                _UpdateEditorState();

            _UpdateInRowTemplate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Enter closes any open drop-down first, so committing does not leave a popup open
            // over a cell that no longer has focus.
            if (e.Key == Key.Enter || e.Key == Key.Enter)
            {
                if (_popup != null && _popup.IsOpen)
                {
                    _popup.IsOpen = false;
                }
                CommitPendingChanges();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                if (_popup != null && _popup.IsOpen)
                {
                    _popup.IsOpen = false;
                }
                ClearPendingChanges();
                OnEditEscaped();
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                e.Handled = true;
                // Tab is always handled here, so focus moves item by item through the grid. The
                // grid's AlwaysTabIntoEditor setting decides whether the next item's editor is
                // entered.
                this._editedItem.FocusNext(this._editedItem.ParentPropertyGrid.AlwaysTabIntoEditor);
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            _ToggleCommonStates();
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            _ToggleCommonStates();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            // Focusing any part of the editor selects its row, which in turn drives the in-row and
            // common visual states.
            if (!this._editedItem.IsSelected)
            {
                _editedItem.IsSelected = true;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            if (this.IsKeyboardFocusWithin || e.Handled)
                return;

            // Deferred at Input priority so focus has settled before the commit decision is made.
            // If focus returns to the editor within the same input cycle, IsKeyboardFocusWithin is
            // true at that point and the early return above stops a premature commit.
            base.Dispatcher.BeginInvoke(new Action(_OnCommitCheck), DispatcherPriority.Input);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (this._toggleButton == null || this._popup == null)
                return;
            if (this._toggleButton.InputHitTest(e.GetPosition(this._toggleButton)) == null)
                return;
            if (this.ClickMode == ClickMode.Press)
            {
                // In Press mode, a press on the toggle button would make a non-StaysOpen popup
                // close on mouse down and then reopen on the click. StaysOpen is held true until
                // the button is released, and OnPopupCloseCheck restores it.
                if (!this._popup.StaysOpen)
                {
                    this._popup.StaysOpen = true;
                    this.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnPopupCloseCheck));
                }
            }
            else
            {
                if (this.ClickMode != ClickMode.Release || !this._popup.IsOpen)
                    return;

                this._popup.StaysOpen = true;
                // In Release mode the handler is added with handledEventsToo set to true. The
                // toggle button may mark the mouse-up as handled, and StaysOpen must still be
                // restored.
                this.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnPopupCloseCheck), true);
            }
        }

        private void OnPopupCloseCheck(object sender, MouseButtonEventArgs e)
        {
            // The handler removes itself after the first mouse-up, so the StaysOpen override lasts
            // for one click only.
            base.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnPopupCloseCheck));
            this._popup.StaysOpen = false;
        }

        private void _OnSelectedChanged(object sender, RoutedEventArgs e)
        {
            if (!_templateApplied) return;

            _ToggleCommonStates();

            EditorMode mode = _DetermineMode();
            if (_editedItem.IsSelected)
            {
                // Only modes that have no toggle-driven in-row display follow row selection. In
                // the toggle modes the button opens and closes the content.
                if (mode == EditorMode.InRowReadOnly ||
                    mode == EditorMode.CategoryReadOnly ||
                    mode == EditorMode.CategoryEditable)
                {
                    _ToggleInRowContent(true);
                }
            }
            else
            {
                if (mode == EditorMode.InRowReadOnly ||
                    mode == EditorMode.CategoryReadOnly ||
                    mode == EditorMode.CategoryEditable)
                {
                    _ToggleInRowContent(false);
                }
            }
        }

        public void CommitPendingChanges()
        {
            if (_propertyChanged)
            {
                // A handler that marks PropertyValueChanging as handled cancels the commit.
                // _propertyChanged then stays true, so the next Enter or focus loss tries again.
                if (_OnPropertyValueChanging())
                    return;

                // The flag is cleared before UpdateSource. The push to the source can raise Value
                // changes again, and those should start a new pending edit rather than re-enter
                // this one.
                _propertyChanged = false;
                var binding = this.GetBindingExpression(PropertyGridEditor.ValueProperty);
                if (binding != null)
                    binding.UpdateSource();
                if (this.IsKeyboardFocusWithin)
                {
                    Keyboard.Focus(_editedItem);
                }
            }
            else if (this.IsKeyboardFocusWithin)
            {
                // When nothing changed, focus is still taken out of the editor. If the item
                // refuses focus, or focus stays inside the editor for any other reason, the parent
                // grid takes it.
                Keyboard.Focus(_editedItem);
                if (this.IsKeyboardFocusWithin)
                {
                    Keyboard.Focus(_editedItem.ParentPropertyGrid);
                }
            }
        }

        public void ClearPendingChanges()
        {
            _clearPendingFocusChange = false;
            if (_propertyChanged)
            {
                // Reverting pulls the source value back into both the Value and ValueString
                // mediators. Without the ValueString refresh the text box would keep showing the
                // discarded text.
                _propertyChanged = false;
                var binding = this.GetBindingExpression(PropertyGridEditor.ValueProperty);
                if (binding != null)
                    binding.UpdateTarget();
                binding = this.GetBindingExpression(PropertyGridEditor.ValueStringProperty);
                if (binding != null)
                    binding.UpdateTarget();
                if (IsKeyboardFocusWithin)
                {
                    Keyboard.Focus(_editedItem);
                }
            }
            else if (this.IsKeyboardFocusWithin)
            {
                // The flag records that this focus move comes from an Escape. The
                // LostKeyboardFocus it causes then queues _OnCommitCheck, which must clear again
                // rather than commit the reverted value. ClearPendingChanges resets the flag at
                // its start, so it lasts for one focus cycle only.
                _clearPendingFocusChange = true;
                Keyboard.Focus(_editedItem);
                if (this.IsKeyboardFocusWithin)
                {
                    Keyboard.Focus(_editedItem.ParentPropertyGrid);
                }
            }
        }

        private bool _clearPendingFocusChange;
        private void _OnCommitCheck()
        {
            if (_clearPendingFocusChange)
            {
                ClearPendingChanges();
            }
            else
            {
                CommitPendingChanges();
            }
        }

        /// <summary>
        /// Raises <see cref="E:PropertyValueChanged"/> event.
        /// </summary>
        protected virtual void OnPropertyValueChanged()
        {
            // Raise event...
            var newEvent = new RoutedEventArgs(PropertyValueChangedEvent, this);
            RaiseEvent(newEvent);
        }

        /// <summary>
        /// Called when editing is escaped.
        /// </summary>
        protected virtual void OnEditEscaped()
        {
            // Raise event...
            var newEvent = new RoutedEventArgs(EditEscapedEvent, this);
            RaiseEvent(newEvent);
        }

        protected virtual void OnPropertyValueChanging(RoutedEventArgs args)
        {
            // Raise event...
            RaiseEvent(args);
        }

        private void _OnDialogWindowOpenStateChanged(bool value)
        {
            if (DialogWindowType != null && value)
                _OpenDialogWindow();
        }

        private void _OnToggleButtonIndeterminate(object sender, RoutedEventArgs e)
        {
            _OnToggleButtonChanged(null);
        }

        private void _OnToggleButtonUnchecked(object sender, RoutedEventArgs e)
        {
            _OnToggleButtonChanged(false);
        }

        private void _OnToggleButtonChecked(object sender, RoutedEventArgs e)
        {
            _OnToggleButtonChanged(true);
        }

        private void _OnToggleButtonChanged(bool? state)
        {
            // An indeterminate toggle pins the in-row content. Three-state is only turned on for
            // the drop-down plus in-row modes, where the third state means "in row".
            if (state == null)
            {
                _ToggleInRowContent(true);
            }
            else if (state == false)
            {
                if (IsInRowContentVisible)
                {
                    _ToggleInRowContent(false);
                }
                else if (IsDropDownOpen)
                {
                    IsDropDownOpen = false;
                }
            }
            else
            {
                // Checked opens in-row content only when there is no drop-down. With a drop-down,
                // the popup opens through its IsOpen binding to the button. With neither template,
                // a dialog opens when a window type is set.
                if (InRowTemplate != null && DropDownTemplate == null)
                {
                    _ToggleInRowContent(true);
                }
                else if (InRowTemplate == null && DropDownTemplate == null && DialogWindowType != null)
                {
                    IsDialogWindowOpen = true;
                }
            }
        }

        private void _UpdateInRowTemplate()
        {
            if (InRowTemplate != null)
            {
                bool show = false;
                bool pin = false;
                if (_editedItem.IsSelected)
                {
                    // A selected row shows pinned content at the category end, or when in-row is
                    // the only way to edit. A row that is not selected keeps content that is
                    // already visible, but unpinned.
                    if ((InRowRelativePosition == InRowContentRelativePosition.CategoryEnd &&
                        _editedItem.ParentPropertyGrid.ShowCategories) ||
                        (DropDownTemplate == null && !IsInCellEditingEnabled))
                    {
                        show = true;
                        pin = true;
                    }
                }
                else if (IsInRowContentVisible)
                {
                    show = true;
                    pin = false;
                }

                if (show)
                {
                    // Deferred so the grid's item containers, including category items and their
                    // hosts, exist before the content is placed.
                    Dispatcher.BeginInvoke(new Action<bool>(_ToggleInRowContent), pin);
                }
                else if (_toggleButton != null)
                {
                    Dispatcher.BeginInvoke(new Action<bool?>(_OnToggleButtonChanged), _toggleButton.IsChecked);
                }
            }
        }

        private void _ToggleInRowContent(bool show)
        {
            if (_editedItem == null) return;

            PropertyGridItem item = null;
            if (show)
            {
                if (InRowRelativePosition == InRowContentRelativePosition.CategoryEnd &&
                    _editedItem.ParentPropertyGrid.ShowCategories)
                {
                    // At the category end, the content goes into the host of this item's category
                    // row rather than into this item's own row.
                    item = _editedItem.ParentPropertyGrid.GetCategoryItem(_editedItem);
                }
                else
                {
                    item = _editedItem;
                }
            }

            var oldContentControl = _inRowContentControl;
            _inRowContentControl = item != null ? item.InRowEditorHost : null;
            // Clear old value if any from the holder
            if (oldContentControl != null)
            {
                // The old host is emptied when hiding, or when the content moves to a different
                // host. When the host is unchanged, it is reused and re-bound below.
                if (!show || oldContentControl != _inRowContentControl)
                {
                    oldContentControl.ClearValue(ContentControl.ContentProperty);
                    oldContentControl.ClearValue(Control.TemplateProperty);
                    oldContentControl.Visibility = Visibility.Collapsed;
                }
            }
            if (_inRowContentControl != null)
            {
                _inRowContentControl.Template = InRowTemplate;
                BindingExtension.Bind(_inRowContentControl, ContentControl.ContentProperty, this, PropertyGridEditor.ValueProperty,
                                      BindingMode.TwoWay, null, null, UpdateSourceTrigger.Default, false, false, false, null);
                _inRowContentControl.Visibility = Visibility.Visible;
                // The host swallows mouse-downs so clicks inside the in-row content do not reach
                // the grid row behind it. A new anonymous handler is attached each time content is
                // shown; earlier ones are never removed, so repeated shows pile them up on the
                // same host.
                _inRowContentControl.MouseDown += delegate(object sender, MouseButtonEventArgs e)
                                   {
                                       e.Handled = true;
                                   };
            }
            IsInRowContentVisible = show;
            _UpdateEditorState();
        }

        /// <summary>
        /// Determines current mode of the editor by checking available editing templates and editor state.
        /// </summary>
        private EditorMode _DetermineMode()
        {
            EditorMode mode;
            // The order of these checks sets precedence: category placement first, then the in-row
            // or drop-down template combinations, then the dialog, and in-cell editing last.
            if (InRowTemplate != null && InRowRelativePosition == InRowContentRelativePosition.CategoryEnd &&
                _editedItem.ParentPropertyGrid.ShowCategories)
            {
                if (IsInCellEditingEnabled)
                    mode = EditorMode.CategoryEditable;
                else
                    mode = EditorMode.CategoryReadOnly;
            }
            else if (InRowTemplate != null && DropDownTemplate == null)
            {
                if (IsInCellEditingEnabled)
                    mode = EditorMode.InRowEditable;
                else
                    mode = EditorMode.InRowReadOnly;
            }
            else if (DropDownTemplate != null && InRowTemplate == null)
            {
                if (IsInCellEditingEnabled)
                    mode = EditorMode.DropDownEditable;
                else
                    mode = EditorMode.DropDownOnly;
            }
            else if (DropDownTemplate != null && InRowTemplate != null)
            {
                if (IsInCellEditingEnabled)
                    mode = EditorMode.DropDownAndInRowEditable;
                else
                    mode = EditorMode.DropDownAndInRowReadOnly;
            }
            else if (DialogWindowType != null)
            {
                mode = EditorMode.DialogWindow;
            }
            else if (IsInCellEditingEnabled)
            {
                mode = EditorMode.InCellEditable;
            }
            else
            {
                mode = EditorMode.ReadOnly;
            }
            return mode;
        }

        private void _UpdateMode()
        {
            if (!_templateApplied) return;

            bool threeState = false;
            bool openBinding = true;
            string stateName;
            switch (_DetermineMode())
            {
                case EditorMode.ReadOnly:
                case EditorMode.InCellEditable:
                    stateName = "FullEditBox";
                    break;

                case EditorMode.DropDownEditable:
                case EditorMode.DialogWindow:
                    stateName = "EditBoxWithToggleButton";
                    break;

                case EditorMode.InRowEditable:
                    // In-row editing toggles the content directly, so the popup must not follow
                    // the toggle button. Its IsOpen binding and any local value are both removed.
                    openBinding = false;
                    stateName = "EditBoxWithToggleButton";
                    break;

                case EditorMode.DropDownAndInRowEditable:
                    stateName = "EditBoxWithToggleButton";
                    threeState = true;
                    break;

                case EditorMode.CategoryEditable:
                    stateName = "FullEditBox";
                    break;

                case EditorMode.DropDownOnly:
                    if (AlwaysShowInCellTemplate)
                        stateName = "EditBoxWithToggleButton";
                    else
                        stateName = "FullToggleButton";
                    break;

                case EditorMode.InRowReadOnly:
                    stateName = "FullEditBox";
                    break;

                case EditorMode.DropDownAndInRowReadOnly:
                    threeState = true;
                    if (AlwaysShowInCellTemplate)
                        stateName = "EditBoxWithToggleButton";
                    else
                        stateName = "FullToggleButton";
                    break;

                case EditorMode.CategoryReadOnly:
                    stateName = "FullEditBox";
                    break;

                default:
                    stateName = "FullEditBox";
                    break;
            }

            if (_toggleButton != null)
                _toggleButton.IsThreeState = threeState;

            if (_popup != null)
            {
                if (!openBinding)
                {
                    BindingOperations.ClearBinding(_popup, Popup.IsOpenProperty);
                    _popup.ClearValue(Popup.IsOpenProperty);
                }
                else if (_toggleButton != null)
                {
                    // In the other modes the popup's IsOpen tracks the toggle button in both
                    // directions. Closing the popup in code therefore also unchecks the button.
                    BindingExtension.Bind(_popup, Popup.IsOpenProperty, _toggleButton, ToggleButton.IsCheckedProperty,
                                          BindingMode.TwoWay, null, null, UpdateSourceTrigger.Default, false, false, false, null);
                }
            }

            VisualStateManager.GoToState(this, stateName, true);
        }

        /// <summary>
        /// Returns current state based on editor state and mode.
        /// </summary>
        private EditorState _DetermineState()
        {
            EditorState state = EditorState.NormalState;
            if (_popup != null && _popup.IsOpen)
            {
                // A three-state button means an in-row alternative exists, so an open drop-down
                // counts as unpinned.
                if (_toggleButton !=null && _toggleButton.IsThreeState)
                {
                    state = EditorState.DroppedDownUnpinned;
                }
                else
                    state = EditorState.DroppedDown;
            }
            else if (this.IsInRowContentVisible)
            {
                
                if (this.InRowRelativePosition == InRowContentRelativePosition.CategoryEnd &&
                    this._editedItem.ParentPropertyGrid.ShowCategories)
                {
                    state = EditorState.InCategory;
                }
                else if ((_toggleButton != null && !_toggleButton.IsChecked.HasValue) ||
                         !this.IsInCellEditingEnabled)
                {
                    state = EditorState.InRowPinned;
                }
                else
                    state = EditorState.InRow;
            }
            return state;
        }

        /// <summary>
        /// Updates editor state by determining required one from current state
        /// and editor mode.
        /// </summary>
        private void _UpdateEditorState()
        {
            if (!_templateApplied) return;
            // The enum member names must match the EditorStates visual state names declared on the
            // class, since ToString() is used as the state name.
            VisualStateManager.GoToState(this, _DetermineState().ToString(), true);
        }

        private void _ToggleCommonStates()
        {
            if (!_templateApplied) return;

            string stateName = "Normal";
            // Selection takes priority over hover, so a selected row keeps its look when the mouse
            // passes over it.
            if (_editedItem.IsSelected)
            {
                stateName = "ParentSelected";
            }
            else if(IsMouseOver)
            {
                stateName = "MouseOver";
            }

            VisualStateManager.GoToState(this, stateName, true);
        }

        /// <summary>
        /// Updates ValueString mediator to reflect new editor value when bound value changes.
        /// </summary>
        internal void UpdateValueString()
        {
            var descriptor = Property;
            if (descriptor == null || descriptor.EditorDescriptor == null)
            {
                ValueString = Value != null ? Value.ToString() : null;
            }
            else
            {
                // The flag makes the ValueString callback ignore this programmatic update, so the
                // formatted text is not parsed straight back into Value.
                _skipMediatorStringUpdate = true;
                try
                {
                    ValueString = (string) descriptor.EditorDescriptor.ToStringValueConverter.
                                               Convert(Value, typeof (string), descriptor, CultureInfo.CurrentUICulture);
                }
                finally
                {
                    _skipMediatorStringUpdate = false;
                }
            }
        }

        /// <summary>
        /// Updates Value mediator to reflect changes in text entered (bound) by user.
        /// </summary>
        internal void UpdateValueFromString()
        {
            var descriptor = Property;
            if (descriptor == null || descriptor.EditorDescriptor == null)
            {
                Value = ValueString;
            }
            else
            {
                _skipMediatorValueUpdate = true;
                try
                {
                    // A null culture is passed to ConvertBack, while Convert above uses
                    // CurrentUICulture. The converter decides how to handle the null.
                    Value = descriptor.EditorDescriptor.ToStringValueConverter.ConvertBack(ValueString, descriptor.PropertyType, descriptor, null);
                }
                catch 
                {
                    Value = ValueString;
                }
                finally
                {
                    _skipMediatorValueUpdate = false;
                }
            }
        }

        private void _OnValueStringPropertyChanged(string oldvalue, string newvalue)
        {
            // Changes before load, changes echoed back from UpdateValueString, changes when
            // in-cell editing is off, and no-op changes are ignored. This stops a feedback loop
            // between the two mediators.
            if (!IsLoaded || _skipMediatorStringUpdate || !IsInCellEditingEnabled || oldvalue == newvalue)
                return;

            UpdateValueFromString();

            // Cleanup input here
            if (Value == null && string.IsNullOrEmpty(newvalue))
            {
                UpdateValueString();
            }
        }
        private void _OnValuePropertyChanged(object oldValue, object newValue)
        {
            if (!IsLoaded)
                return;

            // Check early...
            if (oldValue == newValue)
                return;

            // Any real change marks the edit as pending. CommitPendingChanges later pushes it to
            // the source, and ClearPendingChanges discards it.
            _propertyChanged = true;
            // UpdateValueFromString sets this flag while it writes Value, so the text the user is
            // typing is not overwritten by its own re-formatted value.
            if (!_skipMediatorValueUpdate)
                UpdateValueString();

            // In-row content edits the value directly, and CommitOnValueChanged asks for a commit
            // on every change, so neither waits for focus loss. When the new value already equals
            // the property's value, no commit is made. That covers a value that arrived from the
            // source, which needs no write back.
            if (CommitOnValueChanged || IsInRowContentVisible)
            {
                // If this is set to in row content the value is changed while edit
                // takes place no need to wait for focus change...
                if (!_CheckValueChangeResult(newValue))
                    CommitPendingChanges();
            }
        }
        private bool _CheckValueChangeResult(object value)
        {
            var descriptor = Property;
            if (descriptor == null) return false;
            if (value == null)
                return descriptor.Value == null; // Assume transition via converter if this is not null
            return value.Equals(descriptor.Value);

        }
        private void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (this.ErrorNotification == ValidationErrorNotificationType.MessageBox)
            {
                if (e.Action == ValidationErrorEventAction.Added)
                {
                    MessageBox.Show(Window.GetWindow(this), e.Error.ErrorContent.ToString(), "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                    // After the message is shown, the invalid edit is reverted so the cell goes
                    // back to the source value.
                    ClearPendingChanges();
                }
            }
        }
        private bool _OnPropertyValueChanging()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(PropertyValueChangingEvent, this);
            OnPropertyValueChanging(newEventArgs);
            return newEventArgs.Handled;
        }
        private void _PropertyDescriptor_ValueChanged(object sender, EventArgs e)
        {
            OnPropertyValueChanged();
        }
        private void _OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The editor subscribes to ValueChanged on the new property before it unsubscribes
            // from the old one. This is harmless because the two instances differ whenever
            // DataContext really changes. The variable name "oldProperty" first holds the new
            // value and is then reused for the old one.
            PropertyGridProperty oldProperty = e.NewValue as PropertyGridProperty;
            if (oldProperty != null)
            {
                oldProperty.ValueChanged += _PropertyDescriptor_ValueChanged;
            }
            oldProperty = e.OldValue as PropertyGridProperty;
            if (oldProperty != null)
            {
                oldProperty.ValueChanged -= _PropertyDescriptor_ValueChanged;
            }
        }
        private void _OnErrorNotificationChanged()
        {
            _UpdateErrorNotification();
        }
        private void _UpdateErrorNotification()
        {
            if (_editedItem == null)
                return;

            PropertyGridProperty property = this.DataContext as PropertyGridProperty;
            if (property == null)
                return;

            var errorNotification = ErrorNotification;

            // Required for Edit Template when control is editable
            Binding editValueBinding = null;
            // The string binding is only created when the user can type into the cell, or when
            // nothing else has set ValueString. That way a ValueString supplied by a style or a
            // local value is not overwritten. Read-only cells get a OneWay binding.
            if (IsInCellEditingEnabled || DependencyExtensions.IsUnsetValue(ValueStringProperty, this, true))
            {
                editValueBinding = new Binding("Value")
                {
                    Source = property,
                    Mode = this.IsInCellEditingEnabled ? BindingMode.TwoWay : BindingMode.OneWay,
                    Converter = property.EditorDescriptor != null ? property.EditorDescriptor.ToStringValueConverter : null,
                    ConverterParameter = property.EditorDescriptor != null ? property : null,
                    UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
                    ValidatesOnDataErrors = errorNotification != ValidationErrorNotificationType.None,
                    ValidatesOnExceptions = errorNotification != ValidationErrorNotificationType.None,
                    NotifyOnValidationError = true,
                    NotifyOnSourceUpdated = true,
                    NotifyOnTargetUpdated = true,
                };
            }

            // Required for InRow when control is active
            var valueBinding = new Binding("Value")
                                {
                                    Source = property,
                                    Mode =  BindingMode.TwoWay ,
                                    UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
                                    ValidatesOnDataErrors = errorNotification != ValidationErrorNotificationType.None,
                                    ValidatesOnExceptions = errorNotification != ValidationErrorNotificationType.None,
                                    NotifyOnValidationError = true,
                                    NotifyOnSourceUpdated = true,
                                    NotifyOnTargetUpdated = true,
                                };

            // If property descriptor has validation rules attached copy them to the
            // binding expression so validation triggers...
            if (property.PropertyDefinition != null && property.PropertyDefinition.ValidationRules != null)
            {
                foreach (var rule in property.PropertyDefinition.ValidationRules)
                {
                    // The same rule instances go onto both bindings, so validation runs whichever
                    // mediator is pushed.
                    valueBinding.ValidationRules.Add(rule);
                    if (editValueBinding != null)
                        editValueBinding.ValidationRules.Add(rule);
                }
            }

            // Bind...
            SetBinding(ValueProperty, valueBinding);
            if (editValueBinding != null)
                SetBinding(ValueStringProperty, editValueBinding);

            // Handle notification
            if (errorNotification == ValidationErrorNotificationType.MessageBox)
            {
                // In MessageBox mode the error template is removed, so the error is shown only
                // once, in the dialog. The handler is removed in the other branch. RemoveHandler
                // matches on the delegate's target and method, so a new delegate instance still
                // detaches the earlier one.
                this.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnValidationError));
                Validation.SetErrorTemplate(this, null);
            }
            else
            {
                this.RemoveHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnValidationError));
                this.ClearValue(Validation.ErrorTemplateProperty);
                // Without a template on the property definition, the control's default Validation
                // error template stays in effect after ClearValue.
                if (property!= null && property.PropertyDefinition != null && !DependencyExtensions.IsUnsetValue(PropertyDefinition.ValidationErrorTemplateProperty, property.PropertyDefinition, true))
                    Validation.SetErrorTemplate(this, property.PropertyDefinition.ValidationErrorTemplate);
            }
        }

        private void _OpenDialogWindow()
        {
            // The type must have a public parameterless constructor. A type that is not a Window
            // is ignored without error.
            Window win = Activator.CreateInstance(DialogWindowType) as Window;
            if (win != null)
            {
                VisualStylesDictionary vs;
                VisualStyle vstyle = VisualStyleManager.GetCurrentVisualStyle(_editedItem.ParentPropertyGrid, out vs);
                // The grid's visual style resources are merged into the dialog, so it takes on the
                // grid's look.
                if (vstyle != VisualStyle.Default)
                    win.Resources.MergedDictionaries.Add(vs);

                win.DataContext = this.Property;
                win.Owner = Window.GetWindow(this);
                // ShowDialog blocks until the dialog closes. Resetting IsDialogWindowOpen and the
                // toggle is deferred to ContextIdle, so it runs after the property-change callback
                // that opened the dialog has returned.
                win.ShowDialog();
                this.Dispatcher.BeginInvoke(new Action(_OnDialogWindowClosed), DispatcherPriority.ContextIdle);
            }
        }

        private void _UpdatePopupBinding()
        {
            FrameworkElement child = _popup.Child as FrameworkElement;
            if (child != null)
            {
                // The drop-down is at least as wide as the editor unless a MinWidth was set. A
                // wider child is shifted left so its right edge lines up with the editor; for
                // example, a 300-wide child under a 200-wide editor gets an offset of -100.
                if (DependencyExtensions.IsUnsetValue(FrameworkElement.MinWidthProperty, _popup, true))
                    _popup.MinWidth = this.ActualWidth;
                if (child.ActualWidth > this.ActualWidth)
                {
                    _popup.HorizontalOffset = this.ActualWidth - child.ActualWidth;
                }
            }
        }

        private void _OnListBoxItemMouseUp(object sender, RoutedEventArgs e)
        {
            _popup.IsOpen = false;
        }

        private void _OnPopupChildMouseUp(object sender, RoutedEventArgs e)
        {
            if (e.Handled)
            {
                _popup.IsOpen = false;
                return;
            }

            if (VisualTreeExtensions.GetVisualParent<ListBoxItem>(e.OriginalSource as UIElement, null, true) != null)
                _popup.IsOpen = false;
        }

        private void _OnPopupOpened(object sender, EventArgs e)
        {
            IsDropDownOpen = true;
            // Deferred to ContextIdle so the popup's content has been laid out before focus is
            // predicted and widths are measured.
            Dispatcher.BeginInvoke(new Action(_FocusFirstPopupElement), DispatcherPriority.ContextIdle);
            _UpdateEditorState();
        }

        private void _FocusFirstPopupElement()
        {
            FrameworkElement fe = _popup.Child as FrameworkElement;
            if (!fe.IsKeyboardFocusWithin)
            {
                UIElement next = fe.PredictFocus(FocusNavigationDirection.Down) as UIElement;
                if (next != null)
                {
                    bool stayOpen = _popup.StaysOpen;
                    // StaysOpen is held true while focus moves into the popup, so the focus change
                    // does not close a popup that would otherwise close on outside activity.
                    _popup.StaysOpen = true;
                    next.Focus();
                    if (!stayOpen)
                        _popup.StaysOpen = false;
                }
            }
            _UpdatePopupBinding();
        }

        private void _OnPopupClosed(object sender, EventArgs e)
        {
            IsDropDownOpen = false;
            _UpdateEditorState();
            // When the popup closes, focus goes back to the row so keyboard navigation carries on
            // in the grid.
            _editedItem.Focus();
        }

        private void _OnDialogWindowClosed()
        {
            IsDialogWindowOpen = false;
            if (this._toggleButton != null)
            {
                // The toggle button is unchecked after the dialog closes, so the next check opens
                // the dialog again.
                if (this._toggleButton.IsChecked.GetValueOrDefault())
                    this._toggleButton.IsChecked = false;
            }

        }

        #endregion
    }
}
