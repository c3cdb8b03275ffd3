using System;
using System.Windows;
using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A part of the date that is typed (year, month, day, ...). Attached to a date editor, it
    /// adds the part's entity to the editor's date model and types through a segment joined to
    /// that entity: what is typed in the segment goes into the date, and the date shows in the
    /// segment. Unfilled digits show the prompt character.
    /// </summary>
    public abstract class DateInputField : DateField, ISpinTarget
    {
        public static readonly DependencyProperty PromptCharProperty = DependencyProperty.Register(
            "PromptChar", typeof(char), typeof(DateInputField), new FrameworkPropertyMetadata('_', OnPromptCharChanged));

        /// <summary>
        /// By how much a spin changes the part; without a value of its own the field takes the
        /// control's SpinIncrement.
        /// </summary>
        public static readonly DependencyProperty SpinIncrementProperty = FieldsEditorControl.SpinIncrementProperty.AddOwner(
            typeof(DateInputField), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.Inherits, null, CoerceSpinIncrement));

        /// <summary>
        /// Set while the editor pushes the control's SpinIncrement down to its fields.
        /// </summary>
        internal bool _isPushingSpinIncrement;

        private DateTimeEntity _entity;
        private AbstractSegment _segment;

        public char PromptChar
        {
            get { return (char)GetValue(PromptCharProperty); }
            set { SetValue(PromptCharProperty, value); }
        }

        public int SpinIncrement
        {
            get { return (int)GetValue(SpinIncrementProperty); }
            set { SetValue(SpinIncrementProperty, value); }
        }

        /// <summary>
        /// The part's entity in the editor's date model, or null while detached.
        /// </summary>
        internal DateTimeEntity Entity
        {
            get { return _entity; }
        }

        /// <summary>
        /// The text typed in the part.
        /// </summary>
        internal string _gr
        {
            get { return _segment == null ? string.Empty : _segment.Text; }
        }

        internal override ISegment Segment
        {
            get { return _segment; }
        }

        internal override bool IsInputable
        {
            get { return true; }
        }

        /// <summary>
        /// The part's entity, added to the date model it is made in.
        /// </summary>
        internal abstract DateTimeEntity CreateEntity(DateTimeEditor model);

        /// <summary>
        /// The segment the part is typed in: by default a number of the entity's range.
        /// </summary>
        internal virtual AbstractSegment CreateSegment(DateTimeEntity entity)
        {
            return new IntegerSegment(entity.MaxValue.ToString().Length, entity.MinValue, entity.MaxValue);
        }

        internal override void OnAttached()
        {
            DateFieldsEditor editor = DateEditor;
            if (editor == null)
            {
                return;
            }
            _entity = CreateEntity(editor.ValueHolder);
            _segment = CreateSegment(_entity);
            _entity.Scroll = (IDigitSegment)_segment;
        }

        internal override void OnDetach()
        {
            if (_entity != null)
            {
                _entity.Scroll = null;
                _entity.Dispose();
                _entity = null;
            }
            _segment = null;
        }

        /// <summary>
        /// Unfilled digits of the part show the prompt character.
        /// </summary>
        internal override string GetDisplayText(string text)
        {
            text = text ?? string.Empty;
            ISegment segment = Segment;
            if (segment == null || PromptChar == '\0' || text.Length >= segment.MinimumLength)
            {
                return text;
            }
            return text + new string(PromptChar, segment.MinimumLength - text.Length);
        }

        /// <summary>
        /// A spin moves the part by the increment, wrapping at its ends when asked to.
        /// </summary>
        void ISpinTarget.OnSpinned(int increment, bool wrap)
        {
            if (_entity != null)
            {
                _entity.Move(increment, wrap);
            }
        }

        /// <summary>
        /// While the editor pushes the control's increment down, a field without a value of its
        /// own takes the editor's.
        /// </summary>
        private static object CoerceSpinIncrement(DependencyObject d, object baseValue)
        {
            DateInputField field = (DateInputField)d;
            if (field._isPushingSpinIncrement && field.DateEditor != null && field.ReadLocalValue(SpinIncrementProperty) == DependencyProperty.UnsetValue)
            {
                return field.DateEditor.Spin.Increment;
            }
            return baseValue;
        }

        private static void OnPromptCharChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateInputField)d).RefreshDisplayText();
        }
    }
}
