/*
 * Implements a selector with a text part and a drop-down list. The selector's items are mirrored
 * into an internal GcListBox, and the SelectedIndex, the Text and the list's own selection are
 * kept in step. The _updatingText flag breaks the loop between text and selection, and
 * _isInitializingDropdownList keeps list selections made by code from being taken as the user's
 * choice. Spin commands, arrow keys, F4 and Alt+Up or Alt+Down change the choice or the drop-down.
 * Left or Right can move focus out when ExitOnLeftRightKey allows it.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A combo box whose drop-down is a <see cref="GcListBox"/> of several columns: the text part
    /// shows the chosen item's text (its first column's value), spin buttons step through the
    /// items and, when editable, typed text chooses the item it matches.
    /// </summary>
    [TemplatePart(Name = "PART_EditHost", Type = typeof(Control))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(DropDownWindow))]
    [TemplatePart(Name = "PART_DropDownToggle", Type = typeof(ToggleButton))]
    public class GcComboBox : Selector
    {
        #region 依存プロパティ

        /// <summary>
        /// Two-way by default. Every change, whether typed, set by code or made by a choice, raises
        /// TextChanged.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(GcComboBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextPropertyChanged));

        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
            "TextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GcComboBox));

        /// <summary>
        /// True by default; RefreshTemplate reads it to pick between EditableTemplate and
        /// UnEditableTemplate.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
            "IsEditable", typeof(bool), typeof(GcComboBox), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(GcComboBox), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Two-way by default; its change callback brings the list into step and raises
        /// DropDownOpened or DropDownClosed.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof(bool), typeof(GcComboBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged));

        /// <summary>
        /// Checked only by ToggleDropDownByUser, so setting IsDropDownOpen from code is never
        /// refused because of it.
        /// </summary>
        public static readonly DependencyProperty AllowDropDownOpenProperty = DependencyProperty.Register(
            "AllowDropDownOpen", typeof(bool), typeof(GcComboBox), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty DropDownButtonVisibilityProperty = DependencyProperty.Register(
            "DropDownButtonVisibility", typeof(ButtonVisibility), typeof(GcComboBox), new FrameworkPropertyMetadata(ButtonVisibility.ShowAlways));

        /// <summary>
        /// Spin buttons are hidden unless asked for, while the drop-down button shows by default.
        /// </summary>
        public static readonly DependencyProperty SpinButtonVisibilityProperty = DependencyProperty.Register(
            "SpinButtonVisibility", typeof(ButtonVisibility), typeof(GcComboBox), new FrameworkPropertyMetadata(ButtonVisibility.NotShown));

        /// <summary>
        /// None by default, so Left and Right never leave the control unless this is set.
        /// </summary>
        public static readonly DependencyProperty ExitOnLeftRightKeyProperty = DependencyProperty.Register(
            "ExitOnLeftRightKey", typeof(ExitOnLeftRightKey), typeof(GcComboBox), new FrameworkPropertyMetadata(ExitOnLeftRightKey.None));

        public static readonly DependencyProperty EditableTemplateProperty = DependencyProperty.Register(
            "EditableTemplate", typeof(ControlTemplate), typeof(GcComboBox), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty UnEditableTemplateProperty = DependencyProperty.Register(
            "UnEditableTemplate", typeof(ControlTemplate), typeof(GcComboBox), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty EditableBackgroundProperty = DependencyProperty.Register(
            "EditableBackground", typeof(Brush), typeof(GcComboBox), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Chooses the previous item.
        /// </summary>
        public static readonly RoutedCommand SpinUpCommand = new RoutedCommand("SpinUp", typeof(GcComboBox));

        /// <summary>
        /// Chooses the next item.
        /// </summary>
        public static readonly RoutedCommand SpinDownCommand = new RoutedCommand("SpinDown", typeof(GcComboBox));

        #endregion 依存プロパティ

        #region フィールド

        /// <summary>
        /// True while the drop-down list is being filled or its choice taken into the text; the
        /// text and selection changes this makes are not the user's.
        /// </summary>
        internal bool _isInitializingDropdownList;

        /// <summary>
        /// One list box for the life of the control; it moves from popup to popup when the template
        /// changes.
        /// </summary>
        readonly GcListBox _listBox;
        /// <summary>
        /// True while this control itself changes Text or SelectedIndex, so the callback that
        /// follows does not feed the change back.
        /// </summary>
        bool _updatingText;
        ToggleButton _dropDownToggle;

        #endregion フィールド

        static GcComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GcComboBox), new FrameworkPropertyMetadata(typeof(GcComboBox)));
            // Class command bindings give every instance both spin commands, and both are enabled
            // by the same OnCanSpin check.
            CommandManager.RegisterClassCommandBinding(typeof(GcComboBox), new CommandBinding(SpinUpCommand, OnSpinUp, OnCanSpin));
            CommandManager.RegisterClassCommandBinding(typeof(GcComboBox), new CommandBinding(SpinDownCommand, OnSpinDown, OnCanSpin));
        }

        public GcComboBox()
            : this(null)
        {
        }

        /// <summary>
        /// A combo box showing the given list box in its drop-down; null makes one.
        /// </summary>
        internal GcComboBox(GcListBox listBox)
        {
            // A list box that is passed in is used as it is; in either case this control listens
            // to its selection and mouse-up events for as long as it lives.
            _listBox = listBox ?? new GcListBox(this);
            _listBox.SelectionChanged += OnListSelectionChanged;
            _listBox.PreviewMouseLeftButtonUp += OnListMouseUp;
        }

        #region プロパティ

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Whether the user may open the drop-down (button, F4, Alt+Down); code may always open it.
        /// </summary>
        public bool AllowDropDownOpen
        {
            get { return (bool)GetValue(AllowDropDownOpenProperty); }
            set { SetValue(AllowDropDownOpenProperty, value); }
        }

        public ButtonVisibility DropDownButtonVisibility
        {
            get { return (ButtonVisibility)GetValue(DropDownButtonVisibilityProperty); }
            set { SetValue(DropDownButtonVisibilityProperty, value); }
        }

        public ButtonVisibility SpinButtonVisibility
        {
            get { return (ButtonVisibility)GetValue(SpinButtonVisibilityProperty); }
            set { SetValue(SpinButtonVisibilityProperty, value); }
        }

        public ExitOnLeftRightKey ExitOnLeftRightKey
        {
            get { return (ExitOnLeftRightKey)GetValue(ExitOnLeftRightKeyProperty); }
            set { SetValue(ExitOnLeftRightKeyProperty, value); }
        }

        public ControlTemplate EditableTemplate
        {
            get { return (ControlTemplate)GetValue(EditableTemplateProperty); }
            set { SetValue(EditableTemplateProperty, value); }
        }

        public ControlTemplate UnEditableTemplate
        {
            get { return (ControlTemplate)GetValue(UnEditableTemplateProperty); }
            set { SetValue(UnEditableTemplateProperty, value); }
        }

        public Brush EditableBackground
        {
            get { return (Brush)GetValue(EditableBackgroundProperty); }
            set { SetValue(EditableBackgroundProperty, value); }
        }

        /// <summary>
        /// The columns of the drop-down list.
        /// </summary>
        public ObservableCollection<ListColumn> Columns
        {
            // The columns live on the list box; this control keeps no copy of its own.
            get { return _listBox.Columns; }
        }

        public bool AutoGenerateColumns
        {
            get { return _listBox.AutoGenerateColumns; }
            set { _listBox.AutoGenerateColumns = value; }
        }

        #endregion プロパティ

        #region イベント

        public event RoutedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        public event EventHandler DropDownOpened;

        public event EventHandler DropDownClosed;

        protected virtual void OnTextChanged(RoutedEventArgs e)
        {
            // OnTextPropertyChanged builds the event arguments with TextChangedEvent and this
            // control as the source.
            RaiseEvent(e);
        }

        protected virtual void OnDropDownOpened(EventArgs e)
        {
            EventHandler handler = DropDownOpened;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnDropDownClosed(EventArgs e)
        {
            EventHandler handler = DropDownClosed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion イベント

        #region メソッド

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The old toggle is unhooked first, so applying a template again does not leave two
            // click handlers on one button.
            if (_dropDownToggle != null)
            {
                _dropDownToggle.Click -= OnDropDownToggleClick;
            }
            _dropDownToggle = GetTemplateChild("PART_DropDownToggle") as ToggleButton;
            if (_dropDownToggle != null)
            {
                _dropDownToggle.Click += OnDropDownToggleClick;
            }
            DropDownWindow popup = GetTemplateChild("PART_Popup") as DropDownWindow;
            // The list can have only one logical parent, so it is taken out of the previous popup
            // before the new one gets it; a popup that already holds it is left alone.
            if (popup != null && popup.Content != _listBox)
            {
                DropDownWindow oldPopup = _listBox.Parent as DropDownWindow;
                if (oldPopup != null)
                {
                    oldPopup.Content = null;
                }
                popup.Content = _listBox;
            }
        }

        /// <summary>
        /// Takes the template for the current editable state (when one is given) and builds it
        /// now, so the template parts exist before the first layout.
        /// </summary>
        internal void RefreshTemplate()
        {
            // With no template given for the current state, the current Template is kept.
            ControlTemplate template = IsEditable ? EditableTemplate : UnEditableTemplate;
            if (template != null && Template != template)
            {
                Template = template;
            }
            // ApplyTemplate builds the template now rather than on the next measure pass; it does
            // nothing more when the template is already built.
            ApplyTemplate();
        }

        /// <summary>
        /// Text was put into the combo box from outside (not typed): the choice follows the text.
        /// </summary>
        internal void _OnDirty()
        {
            // A text change made by this control itself is ignored.
            if (_updatingText)
            {
                return;
            }
            _updatingText = true;
            try
            {
                // Text that matches no item sets SelectedIndex to -1, clearing the choice; Text
                // itself is not rewritten.
                SelectedIndex = FindItem(Text);
            }
            finally
            {
                _updatingText = false;
            }
        }

        /// <summary>
        /// Shows the focused look and, when the combo box itself holds the focus, hands it on to
        /// the text part.
        /// </summary>
        internal void ApplyFocusedState()
        {
            // The state follows focus anywhere within the control, the text part included.
            VisualStateManager.GoToState(this, IsKeyboardFocusWithin ? "Focused" : "Unfocused", false);
            Control editHost = GetTemplateChild("PART_EditHost") as Control;
            // Focus moves on only when the combo box itself, not a child, holds keyboard focus and
            // the edit host can take it.
            if (IsKeyboardFocused && editHost != null && editHost.Focusable)
            {
                editHost.Focus();
            }
        }

        void OnDropDownToggleClick(object sender, RoutedEventArgs e)
        {
            ToggleDropDownByUser();
        }

        /// <summary>
        /// The items go to the drop-down list as well.
        /// </summary>
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // The list box's selection may change while it takes the new items, and the flag keeps
            // that change from choosing an item here.
            _isInitializingDropdownList = true;
            try
            {
                _listBox.ItemsSource = newValue;
            }
            finally
            {
                _isInitializingDropdownList = false;
            }
        }

        /// <summary>
        /// The text an item shows: its first column's value, else the item itself.
        /// </summary>
        internal string GetItemText(object item)
        {
            if (item == null)
            {
                return string.Empty;
            }
            // With at least one shown column, the first column's value for the item is its text;
            // with none, the item itself is converted.
            object value = _listBox.ShownColumns.Count > 0 ? _listBox.ShownColumns[0].GetCellValue(item) : item;
            // A null value gives empty text; any other value is converted with the current
            // culture.
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The index of the first item whose text is the given text (ignoring case); -1 for none.
        /// </summary>
        int FindItem(string text)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                // Linear search where the first match wins: with item texts "Apple" and "apple",
                // the text "APPLE" gives index 0.
                if (string.Equals(GetItemText(Items[i]), text, StringComparison.CurrentCultureIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Only a real choice rewrites Text. A clear to -1 leaves the text as it is, so
            // unmatched typed text stays.
            if (!_updatingText && SelectedIndex >= 0)
            {
                _updatingText = true;
                try
                {
                    // The flag set above stops OnTextPropertyChanged from searching for this text
                    // again, but TextChanged is still raised.
                    Text = GetItemText(SelectedItem);
                }
                finally
                {
                    _updatingText = false;
                }
            }
            // The list's selection follows every change, including a clear to -1, whatever made
            // it.
            if (_listBox.SelectedIndex != SelectedIndex)
            {
                _listBox.SelectedIndex = SelectedIndex;
            }
        }

        static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcComboBox comboBox = (GcComboBox)d;
            // Typed text chooses the item it names; text naming none leaves nothing chosen.
            if (!comboBox._updatingText)
            {
                comboBox._updatingText = true;
                try
                {
                    // Because _updatingText is set, OnSelectionChanged does not rewrite Text.
                    // Typing "apple" therefore chooses an item shown as "Apple" while the text
                    // keeps the typed spelling.
                    comboBox.SelectedIndex = comboBox.FindItem((string)e.NewValue);
                }
                finally
                {
                    comboBox._updatingText = false;
                }
            }
            // Raised on every change, including the ones this control makes after a choice.
            comboBox.OnTextChanged(new RoutedEventArgs(TextChangedEvent, comboBox));
        }

        void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marked handled so the list's SelectionChanged does not bubble further as if it were
            // this control's own.
            e.Handled = true;
            // Changes from filling or syncing the list, and any change while read-only, do not
            // reach the choice; every other change is taken over.
            if (!_isInitializingDropdownList && _listBox.SelectedIndex != SelectedIndex && !IsReadOnly)
            {
                SelectedIndex = _listBox.SelectedIndex;
            }
        }

        /// <summary>
        /// A click on a row of the open list chooses it and closes the list.
        /// </summary>
        void OnListMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a mouse-up inside an item's container closes the list; one on the scroll bar or
            // on empty space leaves it open.
            if (IsDropDownOpen && ItemsControl.ContainerFromElement(_listBox, e.OriginalSource as DependencyObject) != null)
            {
                IsDropDownOpen = false;
            }
        }

        static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcComboBox comboBox = (GcComboBox)d;
            if ((bool)e.NewValue)
            {
                // Brings the list to the current choice without the list's change being taken back
                // as a new choice.
                comboBox._isInitializingDropdownList = true;
                try
                {
                    comboBox._listBox.SelectedIndex = comboBox.SelectedIndex;
                }
                finally
                {
                    comboBox._isInitializingDropdownList = false;
                }
                // When something is chosen, the list scrolls so that row is visible as it opens.
                if (comboBox._listBox.SelectedItem != null)
                {
                    comboBox._listBox.ScrollIntoView(comboBox._listBox.SelectedItem);
                }
                // Raised after the list is synced and scrolled, so handlers see the current
                // choice.
                comboBox.OnDropDownOpened(EventArgs.Empty);
            }
            else
            {
                comboBox.OnDropDownClosed(EventArgs.Empty);
            }
        }

        static void OnCanSpin(object sender, CanExecuteRoutedEventArgs e)
        {
            GcComboBox comboBox = (GcComboBox)sender;
            // Spinning needs at least one item and a control that is enabled and writable;
            // otherwise both spin commands are disabled.
            e.CanExecute = !comboBox.IsReadOnly && comboBox.IsEnabled && comboBox.Items.Count > 0;
        }

        static void OnSpinUp(object sender, ExecutedRoutedEventArgs e)
        {
            ((GcComboBox)sender).Spin(-1);
        }

        static void OnSpinDown(object sender, ExecutedRoutedEventArgs e)
        {
            ((GcComboBox)sender).Spin(1);
        }

        /// <summary>
        /// Steps the choice by one item; with nothing chosen, spinning down chooses the first item
        /// and spinning up the last. The ends do not wrap.
        /// </summary>
        void Spin(int step)
        {
            int count = Items.Count;
            if (count == 0)
            {
                return;
            }
            // With 5 items: nothing chosen and step 1 gives 0, nothing chosen and step -1 gives 4,
            // index 2 and step 1 gives 3.
            int index = SelectedIndex < 0 ? (step > 0 ? 0 : count - 1) : SelectedIndex + step;
            // Clamped so the ends stick: index 4 with step 1 stays 4, and index 0 with step -1
            // stays 0.
            SelectedIndex = Math.Max(0, Math.Min(count - 1, index));
        }

        /// <summary>
        /// Opens or closes the drop-down as the user asks; refused while the user may not open it.
        /// </summary>
        internal void ToggleDropDownByUser()
        {
            // Closing is always allowed; opening needs AllowDropDownOpen and a writable control.
            if (IsDropDownOpen)
            {
                IsDropDownOpen = false;
            }
            else if (AllowDropDownOpen && !IsReadOnly)
            {
                IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Asked before the caret's key leaves the control; a derived control may cancel it.
        /// </summary>
        internal virtual void CancelEditing(EditStateInfo info)
        {
        }

        /// <summary>
        /// Goes back to the state of a control nobody works in: the drop-down closed.
        /// </summary>
        internal virtual void ResetState()
        {
            IsDropDownOpen = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Keys that a template part or handler has already handled are left alone.
            if (e.Handled)
            {
                return;
            }
            // With Alt held, WPF reports the key as System and puts the real key in SystemKey, so
            // Alt+Down is seen here as Down.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // F4 alone, or Up or Down with Alt among the modifiers, toggles the list whether it is
            // open or closed.
            if (key == Key.F4 || ((key == Key.Down || key == Key.Up) && (Keyboard.Modifiers & ModifierKeys.Alt) != 0))
            {
                ToggleDropDownByUser();
                e.Handled = true;
                return;
            }
            // While the list is open, Up and Down step the choice and Enter and Escape close it.
            // No key goes on to the exit handling below, so Left and Right cannot leave then.
            if (IsDropDownOpen)
            {
                switch (key)
                {
                    case Key.Down:
                        Spin(1);
                        e.Handled = true;
                        break;
                    case Key.Up:
                        Spin(-1);
                        e.Handled = true;
                        break;
                    case Key.Enter:
                    case Key.Escape:
                        IsDropDownOpen = false;
                        e.Handled = true;
                        break;
                }
                return;
            }
            // Only a bare Left or Right counts; with Shift, Ctrl or Alt the key is left to others.
            if ((key == Key.Left || key == Key.Right) && Keyboard.Modifiers == ModifierKeys.None)
            {
                ExitOnLeftRightKey exit = ExitOnLeftRightKey;
                // Left exits only with Left or Both, and Right only with Right or Both.
                bool left = key == Key.Left && (exit == ExitOnLeftRightKey.Left || exit == ExitOnLeftRightKey.Both);
                bool right = key == Key.Right && (exit == ExitOnLeftRightKey.Right || exit == ExitOnLeftRightKey.Both);
                if (left || right)
                {
                    EditStateInfo info = new EditStateInfo(left ? ExitKey.Left : ExitKey.Right);
                    // The base CancelEditing does nothing, so the exit goes ahead unless a derived
                    // control cancels it.
                    CancelEditing(info);
                    if (!info.IsCanceled)
                    {
                        // Left moves to the previous control in tab order and Right to the next;
                        // the key is marked handled only when the move is tried.
                        MoveFocus(new TraversalRequest(left ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next));
                        e.Handled = true;
                    }
                }
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // Losing focus to anywhere except the list closes it, so moving focus into the open
            // list keeps it open.
            if (!(bool)e.NewValue && IsDropDownOpen && !_listBox.IsKeyboardFocusWithin)
            {
                IsDropDownOpen = false;
            }
        }

        #endregion メソッド
    }
}
