using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevComponents.WpfEditors.Primitives;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Base of the input controls: its template holds an input group (PART_InputGroup) of input parts
    /// and buttons. Derived controls add their buttons to the group once it is assigned. Controls that
    /// support free text entry show a free-text box in the group instead of the input parts while
    /// IsFreeTextBoxVisible is true. Custom buttons (InputButtonSettings owned by the control) follow
    /// their DisplayPosition after the control's own buttons and raise ButtonCustomClick.
    /// </summary>
    [TemplatePart(Name = "PART_InputGroup", Type = typeof(EditorGroup))]
    [DesignTimeVisible(false)]
    public abstract class InputBaseControl : Control
    {
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(InputBaseControl),
                new FrameworkPropertyMetadata(false, (d, e) => ((InputBaseControl)d).OnIsReadOnlyChanged(e)));

        public static readonly DependencyProperty IsFreeTextBoxVisibleProperty =
            DependencyProperty.Register("IsFreeTextBoxVisible", typeof(bool), typeof(InputBaseControl),
                new FrameworkPropertyMetadata(false, (d, e) => ((InputBaseControl)d).OnIsFreeTextBoxVisibleChanged((bool)e.NewValue)));

        public static readonly RoutedEvent ButtonCustomClickEvent =
            EventManager.RegisterRoutedEvent("ButtonCustomClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InputBaseControl));

        static InputBaseControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputBaseControl), new FrameworkPropertyMetadata(typeof(InputBaseControl)));
        }

        /// <summary>
        /// The free-text box while free text entry is supported; null otherwise.
        /// </summary>
        protected TextBox _FreeTextEdit;

        /// <summary>
        /// Set while the control writes the free-text box itself, so the text is not taken for user input.
        /// </summary>
        internal bool _ignoreSpinTextChange;

        private EditorGroup _inputGroup;
        private readonly List<InputButtonSettings> _customButtons = new List<InputButtonSettings>();

        /// <summary>
        /// Whether the value cannot be changed by the user.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Whether the free-text box is shown instead of the input parts.
        /// </summary>
        public bool IsFreeTextBoxVisible
        {
            get { return (bool)GetValue(IsFreeTextBoxVisibleProperty); }
            set { SetValue(IsFreeTextBoxVisibleProperty, value); }
        }

        /// <summary>
        /// Moves the keyboard into the control's first input part.
        /// </summary>
        public bool FocusInput()
        {
            return FocusFirstInput() || Focus();
        }

        /// <summary>
        /// Resets the control's entry: the free-text box is emptied and left.
        /// </summary>
        public virtual void ResetValue()
        {
            if (_FreeTextEdit != null)
            {
                _ignoreSpinTextChange = true;
                _FreeTextEdit.Clear();
                _ignoreSpinTextChange = false;
            }
            IsFreeTextBoxVisible = false;
        }

        public override void OnApplyTemplate()
        {
            if (_inputGroup != null && _FreeTextEdit != null)
                _inputGroup.Items.Remove(_FreeTextEdit);
            base.OnApplyTemplate();
            _inputGroup = GetTemplateChild("PART_InputGroup") as EditorGroup;
            if (_inputGroup == null)
                return;
            if (SupportsFreeTextEntry)
            {
                if (_FreeTextEdit == null)
                {
                    _FreeTextEdit = GetFreeEntryTextBox();
                    FreeTextEntryBox entryBox = _FreeTextEdit as FreeTextEntryBox;
                    if (entryBox != null)
                    {
                        entryBox.ApplyValue += (s, e) => LeaveFreeText();
                        entryBox.RevertValue += (s, e) => UpdateFreeTextBoxValue();
                    }
                }
                if (_FreeTextEdit != null)
                {
                    _FreeTextEdit.Visibility = IsFreeTextBoxVisible ? Visibility.Visible : Visibility.Collapsed;
                    _inputGroup.Items.Insert(0, _FreeTextEdit);
                }
            }
            OnInputGroupAssigned();
        }

        /// <summary>
        /// The input group of the template; null before the template is applied.
        /// </summary>
        protected EditorGroup GetInputGroup()
        {
            return _inputGroup;
        }

        /// <summary>
        /// Called once the template's input group is known; places the custom buttons.
        /// </summary>
        protected virtual void OnInputGroupAssigned()
        {
            foreach (InputButtonSettings settings in _customButtons)
                _ReorderButtons(settings);
        }

        protected virtual void OnIsReadOnlyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (_FreeTextEdit != null)
                _FreeTextEdit.IsReadOnly = (bool)e.NewValue;
        }

        /// <summary>
        /// Whether the control offers free text entry.
        /// </summary>
        protected virtual bool SupportsFreeTextEntry
        {
            get { return false; }
        }

        /// <summary>
        /// Creates the free-text box placed in the input group.
        /// </summary>
        protected virtual TextBox GetFreeEntryTextBox()
        {
            return new FreeTextEntryBox();
        }

        /// <summary>
        /// Writes the control's value, as text, into the free-text box.
        /// </summary>
        protected virtual void UpdateFreeTextBoxValue()
        {
            if (_FreeTextEdit == null || _ignoreSpinTextChange)
                return;
            _ignoreSpinTextChange = true;
            _FreeTextEdit.Text = ToString();
            _ignoreSpinTextChange = false;
        }

        /// <summary>
        /// Focuses the first input part of the group; false when there is none to focus.
        /// </summary>
        protected virtual bool FocusFirstInput()
        {
            return _inputGroup != null && _inputGroup.FocusFirstInput();
        }

        /// <summary>
        /// Where the up-down button goes in the group: after the input parts and the free-text box,
        /// before any button already there.
        /// </summary>
        protected int GetUpDownButtonInsertPosition()
        {
            if (_inputGroup == null)
                return 0;
            int index = 0;
            foreach (UIElement element in _inputGroup.Items)
            {
                if (element is System.Windows.Controls.Primitives.ButtonBase || element is EditorUpDownButton)
                    break;
                index++;
            }
            return index;
        }

        /// <summary>
        /// Places a custom button after the control's own buttons, ordered by DisplayPosition.
        /// </summary>
        internal void _ReorderButtons(InputButtonSettings settings)
        {
            if (!_customButtons.Contains(settings))
                _customButtons.Add(settings);
            if (_inputGroup == null || settings.ButtonElement == null)
                return;
            UIElement button = settings.ButtonElement;
            if (_inputGroup.Items.Contains(button))
                _inputGroup.Items.Remove(button);
            List<InputButtonSettings> placed = _customButtons
                .Where(b => b != settings && b.ButtonElement != null && _inputGroup.Items.Contains(b.ButtonElement))
                .ToList();
            int index = _inputGroup.Items.Count;
            foreach (InputButtonSettings other in placed.OrderBy(b => b.DisplayPosition))
            {
                if (other.DisplayPosition > settings.DisplayPosition)
                {
                    index = _inputGroup.Items.IndexOf(other.ButtonElement);
                    break;
                }
            }
            _inputGroup.Items.Insert(index, button);
        }

        /// <summary>
        /// Reports a click of a custom button.
        /// </summary>
        internal void _DoButtonClick(InputButtonSettings settings)
        {
            RaiseEvent(new RoutedEventArgs(ButtonCustomClickEvent, settings.ButtonElement ?? (object)this));
        }

        private void OnIsFreeTextBoxVisibleChanged(bool visible)
        {
            if (_inputGroup == null || _FreeTextEdit == null)
                return;
            foreach (UIElement element in _inputGroup.Items)
            {
                if (element == _FreeTextEdit)
                    element.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                else if (element is EditorInputBase)
                    element.Visibility = visible ? Visibility.Collapsed : Visibility.Visible;
            }
            if (visible)
                UpdateFreeTextBoxValue();
        }

        private void LeaveFreeText()
        {
            IsFreeTextBoxVisible = false;
            FocusFirstInput();
        }
    }
}
