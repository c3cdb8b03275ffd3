/*
 * Shows the fractional digits of the editor's current number as an unsigned digit string, kept
 * within the MinDigits and MaxDigits bounds. Changing either bound rebuilds the text through
 * RefreshDisplayText, which then has the separator and integer-part fields in the same GcNumber
 * presenter refresh too. The two bounds are saved to XML attributes and read back from them.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Xml;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    [DesignTimeVisible(false)]
    public class NumberDecimalPartDisplayField : NumberDisplayField
    {
        /// <summary>
        /// Backs MinDigits: the least number of fractional digits shown, padded with zeros.
        /// </summary>
        private Int32 _budget;

        private Int32 _maxDigitsInternal;

        public NumberDecimalPartDisplayField()
        {
            _budget = 0;
            // The setters keep MinDigits no greater than MaxDigits, and MaxDigits no greater than
            // this starting value.
            _maxDigitsInternal = SignedNumericEditor.MaxTotalDigits;
        }

        public Int32 MinDigits
        {
            get
            {
                return _budget;
            }
            set
            {
                if (value < 0 || value > MaxDigits)
                    throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", "MinDigits", value, 0, MaxDigits), "MinDigits");

                if (_budget != value)
                {
                    _budget = value;
                    // The text is rebuilt only when the value really changes.
                    RefreshDisplayText();
                }
            }
        }

        /// <summary>
        /// Serialization of MinDigits is skipped while it holds its default of zero.
        /// </summary>
        private bool ShouldSerializeMinDigits()
        {
            return MinDigits != 0;
        }

        [DefaultValue(28)]
        public Int32 MaxDigits
        {
            get
            {
                return _maxDigitsInternal;
            }
            set
            {
                if (value < MinDigits || value > SignedNumericEditor.MaxTotalDigits)
                    throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", "MaxDigits", value, MinDigits, SignedNumericEditor.MaxTotalDigits),
                        "MaxDigits");

                if (_maxDigitsInternal != value)
                {
                    _maxDigitsInternal = value;
                    RefreshDisplayText();
                }
            }
        }

        /// <summary>
        /// This compares against a literal 28, which matches the DefaultValue attribute.
        /// </summary>
        private bool ShouldSerializeMaxDigits()
        {
            return MaxDigits != 28;
        }

        /// <summary>
        /// Gives the fractional part without its sign; for -3.25 that is |-3.25 - (-3)| = 0.25. It
        /// is null when there is no number.
        /// </summary>
        internal Decimal? Value
        {
            get
            {
                if (_numberCore.Value.HasValue)
                    return Math.Abs(_numberCore.Value.Value - Decimal.Truncate(_numberCore.Value.Value));
                else
                    return null;
            }
        }

        internal override bool IsDecimalAllowed
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// A worked case in a culture using '.': -3.14500 with MaxDigits 6 rounds to -3.14500, then
        /// prints as "3.14500". The fraction "14500" is trimmed to "145" and, with MinDigits 4,
        /// padded to "1450".
        /// </summary>
        internal override void RefreshDisplayText()
        {
            var number = _numberCore != null ? _numberCore.Value : null;
            if (number.HasValue)
            {
                var roundedValue = Decimal.Round(number.Value, MaxDigits, MidpointRounding.AwayFromZero);
                var display = Math.Abs(roundedValue).ToString(CultureInfo.CurrentCulture);
                // Only the first character of the culture's decimal separator is searched for.
                var index = display.IndexOf(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);
                if (index != -1)
                {
                    display = display.Substring(index + 1).TrimEnd('0').PadRight(MinDigits, '0');
                    if (display.Length > MaxDigits)
                        display = display.Substring(MaxDigits);
                    _displayText = display;
                }
                else
                {
                    // A whole number such as 5 has no separator, so the display is MinDigits
                    // zeros, or empty when MinDigits is zero.
                    _displayText = new string('0', MinDigits);
                }
            }
            else
            {
                _displayText = String.Empty;
            }

            // Sibling fields are refreshed even when the number is null, so that they see the new
            // state.
            if (_numberCore != null)
            {
                var separators = (_numberCore.UiScope as GcNumber).m_numberPresenter.GetVisualElementsRecursive<NumberDecimalSeparatorDisplayField>();
                if (separators != null)
                    foreach (var separator in separators)
                        separator.RefreshDisplay();

                var parts = (_numberCore.UiScope as GcNumber).m_numberPresenter.GetVisualElementsRecursive<NumberIntegerPartDisplayField>();
                if (parts != null)
                    foreach (var part in parts)
                        part.UpdateDisplay();
            }
        }

        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("NumberDecimalPartDisplayField");

            // The invariant culture keeps the digits readable whatever the current culture is.
            writer.WriteAttributeString("MinDigits", MinDigits.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("MaxDigits", MaxDigits.ToString(CultureInfo.InvariantCulture));

            writer.WriteEndElement();
        }

        internal override void ReadXml(XmlReader reader)
        {
            // Attributes are applied in document order, and unknown names are ignored. Each value
            // goes through its setter, so it is checked against the other bound as it stands at
            // that moment.
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "MinDigits":
                            MinDigits = Int32.Parse(reader.Value);
                            break;

                        case "MaxDigits":
                            MaxDigits = Int32.Parse(reader.Value);
                            break;

                        default:
                            break;
                    }
                }
                while (reader.MoveToNextAttribute());
            }
        }
    }
}
