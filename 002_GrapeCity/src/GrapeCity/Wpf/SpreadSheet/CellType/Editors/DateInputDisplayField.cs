using System;
using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A display field that shows a part of the date (as opposed to literal text). Without a date it
    /// shows its prompt character, once per digit of the part, or nothing when the prompt
    /// character is '\0'.
    /// </summary>
    public abstract class DateInputDisplayField : DateDisplayField
    {
        public static readonly DependencyProperty PromptCharProperty = DependencyProperty.Register(
            "PromptChar", typeof(char), typeof(DateInputDisplayField), new FrameworkPropertyMetadata('\0', OnPromptCharChanged));

        private readonly bool _padded;

        protected DateInputDisplayField(bool padded)
        {
            _padded = padded;
        }

        public char PromptChar
        {
            get { return (char)GetValue(PromptCharProperty); }
            set { SetValue(PromptCharProperty, value); }
        }

        /// <summary>
        /// Whether a number is padded with zeros to the part's full width.
        /// </summary>
        public bool Padded
        {
            get { return _padded; }
        }

        internal override bool IsHolder
        {
            get { return true; }
        }

        /// <summary>
        /// How many prompt characters stand for the part when there is no date.
        /// </summary>
        internal virtual int PromptLength
        {
            get { return _padded ? 2 : 1; }
        }

        internal sealed override string FormatDate(DateTime? date)
        {
            if (!date.HasValue)
            {
                return PromptChar == '\0' ? string.Empty : new string(PromptChar, PromptLength);
            }
            return FormatPart(date.Value);
        }

        /// <summary>
        /// The text of the part for a date.
        /// </summary>
        internal abstract string FormatPart(DateTime date);

        private static void OnPromptCharChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateInputDisplayField)d).RefreshDisplayText();
        }
    }
}
