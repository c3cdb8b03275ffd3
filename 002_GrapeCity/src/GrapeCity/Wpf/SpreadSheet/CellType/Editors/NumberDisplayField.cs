namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A display field of a number editor: it shows a part of the value (integer part, decimal
    /// part, separator, a general format) while the editor is not being edited.
    /// </summary>
    public abstract class NumberDisplayField : DisplayField
    {
        internal NumberFieldsEditor Parent
        {
            get { return Editor as NumberFieldsEditor; }
        }

        internal NumberFieldsEditor _numberCore
        {
            get { return Editor as NumberFieldsEditor; }
        }

        internal NumberFieldsEditor _NumberField
        {
            get { return Editor as NumberFieldsEditor; }
        }

        internal NumberFieldsEditor Number
        {
            get { return Editor as NumberFieldsEditor; }
        }

        /// <summary>
        /// The number format of the current culture, which gives the default separators.
        /// </summary>
        internal static System.Globalization.NumberFormatInfo FormatsProvider
        {
            get { return System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat; }
        }

        internal static System.Globalization.NumberFormatInfo _Culture
        {
            get { return FormatsProvider; }
        }

        /// <summary>
        /// The text on show.
        /// </summary>
        internal string DisplayString
        {
            get { return DisplayText; }
            set { DisplayText = value; }
        }

        internal string _displayText
        {
            get { return DisplayText; }
            set { DisplayText = value; }
        }

        /// <summary>
        /// The static constructors of the display field classes call this so the base metadata
        /// exists before they add their own.
        /// </summary>
        internal static void EnsureClassRegistered()
        {
        }

        /// <summary>
        /// Whether the field shows digits after the decimal separator.
        /// </summary>
        internal virtual bool IsDecimalAllowed
        {
            get { return false; }
        }

        /// <summary>
        /// The display text is worked out from the editor's value; each kind of display field
        /// formats its own part.
        /// </summary>
        internal override void RefreshDisplayText()
        {
            UpdateDisplay();
        }

        internal virtual void UpdateDisplay()
        {
            RefreshDisplay();
        }

        internal virtual void RefreshDisplay()
        {
            UpdateDisplayText();
        }

        internal virtual void UpdateDisplayText()
        {
            DisplayText = Text;
        }
    }
}
