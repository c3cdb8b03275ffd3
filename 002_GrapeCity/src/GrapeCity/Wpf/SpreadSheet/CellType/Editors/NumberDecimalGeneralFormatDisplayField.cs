using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Xml;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The display only class of <see cref="GcMask"/> to show a number that converted from .NET numeric value according to the decimal number general format.<br/>
    /// The displayed string is not editable.
    /// </summary>
    [DesignTimeVisible(false)]
    public class NumberDecimalGeneralFormatDisplayField : NumberDisplayField
    {
        /// <summary>
        /// Identifies the <see cref="DependencyProperty"/> of the Pattern property.
        /// </summary>
        public static readonly DependencyProperty PatternProperty;

        private static void PatternPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is NumberDecimalGeneralFormatDisplayField displayField)
            {
                displayField.UpdateDisplayText();
            }
        }

        private static bool PatternValidateValueCallback(object value) => ControlBase.IsValidEnumValue(typeof(DecimalGeneralFormat), value);

        static NumberDecimalGeneralFormatDisplayField()
        {
            // The default format is DBNum1_G; the validator rejects values outside the
            // DecimalGeneralFormat enum.
            PatternProperty = DependencyProperty.Register("Pattern", typeof(DecimalGeneralFormat), typeof(NumberDecimalGeneralFormatDisplayField),
                new PropertyMetadata(DecimalGeneralFormat.DBNum1_G, PatternPropertyChangedCallback), PatternValidateValueCallback);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberDecimalGeneralFormatDisplayField" /> class.
        /// </summary>
        public NumberDecimalGeneralFormatDisplayField()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberDecimalGeneralFormatDisplayField" /> class
        /// by specifying the <see cref="DecimalGeneralFormat" />.
        /// </summary>
        /// <param name="pattern">The <see cref="DecimalGeneralFormat" />.</param>
        public NumberDecimalGeneralFormatDisplayField(DecimalGeneralFormat pattern)
        {
            Pattern = pattern;
        }

        /// <summary>
        /// Gets or sets the <see cref="DecimalGeneralFormat"/>.
        /// </summary>
        public DecimalGeneralFormat Pattern
        {
            get { return (DecimalGeneralFormat)GetValue(PatternProperty); }
            set { SetValue(PatternProperty, value); }
        }

        /// <summary>
        /// This field does not accept a null value.
        /// </summary>
        internal override bool AllowsNullValue
        {
            get
            {
                return false;
            }
        }

        internal override void UpdateDisplayText()
        {
            // With no number the display text is empty instead of a formatted value.
            decimal? number = Number?.Value;
            if (number.HasValue)
            {
                // Formatting follows the current thread culture, including its decimal separator.
                CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                _displayText = DecimalFormatter.Format(number.Value, Pattern, culture, culture.NumberFormat.NumberDecimalSeparator);
            }
            else
            {
                _displayText = string.Empty;
            }
        }

        #region WriteXml

        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("NumberDecimalGeneralFormatDisplayField");
            writer.WriteAttributeString(
                "Pattern",
                ((int)Pattern).ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        #endregion

        #region ReadXml

        internal override void ReadXml(XmlReader reader)
        {
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "Pattern":
                            Pattern = (DecimalGeneralFormat)int.Parse(reader.Value);
                            break;

                        default:
                            break;
                    }
                } while (reader.MoveToNextAttribute());
            }
        }

        #endregion
    }
}
