using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Controls.Primitives;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// Base of the input controls. The template holds the input group (PART_InputGroup) into which
    /// the derived control puts its input parts and buttons once the group is known. In free text
    /// entry mode a text box takes the place of the default input part; Enter or leaving the box
    /// applies its text, Escape puts the value back. Paste and Delete go to the control while it
    /// is not read-only, and custom buttons (InputButtonSettings) sit after the control's own
    /// items, ordered by DisplayPosition.
    /// </summary>
    [TemplatePart(Name = "PART_InputGroup", Type = typeof(EditorGroup))]
    internal abstract class InputBaseControl : Control
    {
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(InputBaseControl),
                new FrameworkPropertyMetadata(false, OnIsReadOnlyChanged));

        public static readonly DependencyProperty FreeTextEntryModeProperty =
            DependencyProperty.Register("FreeTextEntryMode", typeof(bool), typeof(InputBaseControl),
                new FrameworkPropertyMetadata(false, OnFreeTextEntryModeChanged));

        public static readonly RoutedEvent ButtonCustomClickEvent =
            EventManager.RegisterRoutedEvent("ButtonCustomClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InputBaseControl));

        /// <summary>
        /// The free text box while free text entry mode is on and the group is known; null otherwise.
        /// </summary>
        protected TextBox _FreeTextEntryBox;

        /// <summary>
        /// Set while the free text box's text is being applied, so the value changes this makes
        /// do not write the text back into the box.
        /// </summary>
        protected bool _IsApplyingTextBoxValue;

        private EditorGroup _InputGroup;
        private readonly List<InputButtonSettings> _CustomButtons = new List<InputButtonSettings>();

        protected InputBaseControl()
        {
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste,
                (s, e) => OnClipboardPaste(), (s, e) => e.CanExecute = !IsReadOnly));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete,
                (s, e) => OnClear(), (s, e) => e.CanExecute = !IsReadOnly));
        }

        public event RoutedEventHandler ButtonCustomClick
        {
            add { AddHandler(ButtonCustomClickEvent, value); }
            remove { RemoveHandler(ButtonCustomClickEvent, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Whether the value is entered as free text in a text box.
        /// </summary>
        public bool FreeTextEntryMode
        {
            get { return (bool)GetValue(FreeTextEntryModeProperty); }
            set { SetValue(FreeTextEntryModeProperty, value); }
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InputBaseControl)d).OnIsReadOnlyChanged((bool)e.NewValue);
        }

        protected virtual void OnIsReadOnlyChanged(bool isReadOnly)
        {
            if (_FreeTextEntryBox != null)
            {
                _FreeTextEntryBox.IsReadOnly = isReadOnly;
            }
        }

        private static void OnFreeTextEntryModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InputBaseControl)d).UpdateFreeTextEntryBox();
        }

        public override void OnApplyTemplate()
        {
            // Items sit in one group at a time, so a new template takes them all from the old group.
            if (_InputGroup != null)
            {
                _InputGroup.Items.Clear();
                if (_FreeTextEntryBox != null)
                {
                    DetachFreeTextEntryBox();
                }
            }
            base.OnApplyTemplate();
            _InputGroup = GetTemplateChild("PART_InputGroup") as EditorGroup;
            if (_InputGroup != null)
            {
                OnInputGroupAssigned();
            }
        }

        /// <summary>
        /// The input group of the template; null until the template is applied.
        /// </summary>
        protected EditorGroup GetInputGroup()
        {
            return _InputGroup;
        }

        /// <summary>
        /// Called once the template's input group is known; derived controls put their items in
        /// first, then call this base to add the free text box and the custom buttons.
        /// </summary>
        protected virtual void OnInputGroupAssigned()
        {
            UpdateFreeTextEntryBox();
            foreach (InputButtonSettings settings in _CustomButtons)
            {
                PlaceCustomButton(settings);
            }
        }

        /// <summary>
        /// The input part that takes the focus and that the free text box stands in for.
        /// </summary>
        protected abstract EditorInputBase GetDefaultInputItem();

        /// <summary>
        /// Puts the value back to its initial state.
        /// </summary>
        protected abstract void ResetValue();

        /// <summary>
        /// The value as text, as the free text box shows it.
        /// </summary>
        protected abstract string GetInputStringValue();

        /// <summary>
        /// Clears the value (the Delete command).
        /// </summary>
        protected abstract void OnClear();

        /// <summary>
        /// Takes the value from the clipboard (the Paste command).
        /// </summary>
        protected abstract void OnClipboardPaste();

        /// <summary>
        /// Takes the value from the text of the free text box.
        /// </summary>
        protected abstract void ApplyFreeTextValue();

        /// <summary>
        /// Writes the value into the free text box, unless the box's own text is being applied.
        /// </summary>
        protected virtual void UpdateFreeTextBoxValue()
        {
            if (_FreeTextEntryBox == null || _IsApplyingTextBoxValue)
            {
                return;
            }
            string text = GetInputStringValue();
            if (_FreeTextEntryBox.Text != text)
            {
                _FreeTextEntryBox.Text = text;
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Focus given to the control itself goes on to the part the user types into.
            if (e.NewFocus == this)
            {
                UIElement target = _FreeTextEntryBox;
                if (target == null)
                {
                    target = GetDefaultInputItem();
                }
                if (target != null && target.Focus())
                {
                    e.Handled = true;
                }
            }
        }

        private void UpdateFreeTextEntryBox()
        {
            if (_InputGroup == null)
            {
                return;
            }
            EditorInputBase input = GetDefaultInputItem();
            if (FreeTextEntryMode)
            {
                if (_FreeTextEntryBox == null)
                {
                    _FreeTextEntryBox = new TextBox();
                    _FreeTextEntryBox.BorderThickness = new Thickness(0);
                    _FreeTextEntryBox.HorizontalAlignment = HorizontalAlignment.Stretch;
                    _FreeTextEntryBox.VerticalAlignment = VerticalAlignment.Center;
                    _FreeTextEntryBox.IsReadOnly = IsReadOnly;
                    _FreeTextEntryBox.KeyDown += FreeTextEntryBoxKeyDown;
                    _FreeTextEntryBox.LostKeyboardFocus += FreeTextEntryBoxLostKeyboardFocus;
                    _InputGroup.Items.Insert(0, _FreeTextEntryBox);
                    UpdateFreeTextBoxValue();
                }
                if (input != null)
                {
                    input.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (_FreeTextEntryBox != null)
                {
                    _InputGroup.Items.Remove(_FreeTextEntryBox);
                    DetachFreeTextEntryBox();
                }
                if (input != null)
                {
                    input.Visibility = Visibility.Visible;
                }
            }
        }

        private void DetachFreeTextEntryBox()
        {
            _FreeTextEntryBox.KeyDown -= FreeTextEntryBoxKeyDown;
            _FreeTextEntryBox.LostKeyboardFocus -= FreeTextEntryBoxLostKeyboardFocus;
            _FreeTextEntryBox = null;
        }

        private void FreeTextEntryBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ApplyFreeTextValue();
                UpdateFreeTextBoxValue();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                UpdateFreeTextBoxValue();
                e.Handled = true;
            }
        }

        private void FreeTextEntryBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (IsReadOnly)
            {
                return;
            }
            ApplyFreeTextValue();
            UpdateFreeTextBoxValue();
        }

        /// <summary>
        /// Places a custom button of this control anew after its DisplayPosition changed; the
        /// button is remembered, so it is placed again in a new template's group.
        /// </summary>
        internal void InputButtonPositionChanged(InputButtonSettings settings)
        {
            if (!_CustomButtons.Contains(settings))
            {
                _CustomButtons.Add(settings);
            }
            PlaceCustomButton(settings);
        }

        /// <summary>
        /// Reports a click on a custom button as ButtonCustomClick, with the button as source.
        /// </summary>
        internal void InputButtonClicked(InputButtonSettings settings)
        {
            RaiseEvent(new RoutedEventArgs(ButtonCustomClickEvent, (object)settings.ButtonReference ?? this));
        }

        private void PlaceCustomButton(InputButtonSettings settings)
        {
            UIElement button = settings.ButtonReference;
            if (_InputGroup == null || button == null)
            {
                return;
            }
            if (_InputGroup.Items.Contains(button))
            {
                _InputGroup.Items.Remove(button);
            }
            // Before the first placed custom button with a larger position, else at the end.
            int index = _InputGroup.Items.Count;
            foreach (InputButtonSettings other in _CustomButtons)
            {
                if (other == settings || other.ButtonReference == null || other.DisplayPosition <= settings.DisplayPosition)
                {
                    continue;
                }
                int otherIndex = _InputGroup.Items.IndexOf(other.ButtonReference);
                if (otherIndex >= 0 && otherIndex < index)
                {
                    index = otherIndex;
                }
            }
            _InputGroup.Items.Insert(index, button);
        }
    }
}
