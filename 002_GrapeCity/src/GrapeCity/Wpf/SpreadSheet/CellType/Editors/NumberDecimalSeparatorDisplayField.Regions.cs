/*
 * Shows the decimal separator character among a GcNumber's display fields, but only while the
 * display's fraction-part field has text. DecimalSeparator is a char dependency property whose
 * default is the first character of the formats provider's decimal separator. Each change triggers
 * RefreshDisplay, and XML serialization keeps the character as a single attribute.
 */
using System.Linq;
using System.Windows;
using System.Xml;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// 表示小数部的小数点的显示配置项。
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public class NumberDecimalSeparatorDisplayField : NumberDisplayField
    {
        #region NumberDecimalSeparatorDisplayField.cs
        #region Properties

        /// <summary>
        /// DependencyProperty DecimalSeparator
        /// </summary>
        public static readonly DependencyProperty DecimalSeparatorProperty;

        /// <summary>
        /// Get/Set 小数分割线
        /// </summary>
        public char DecimalSeparator
        {
            get { return (char)GetValue(DecimalSeparatorProperty); }
            set { SetValue(DecimalSeparatorProperty, value); }
        }

        /// <summary>
        /// Each accepted change recomputes the shown string immediately.
        /// </summary>
        private static void OnDecimalSeparatorChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            NumberDecimalSeparatorDisplayField decimalSeparatorDisplay = (dp as NumberDecimalSeparatorDisplayField);
            if (decimalSeparatorDisplay != null)
                decimalSeparatorDisplay.RefreshDisplay();
        }

        /// <summary>
        /// Validation callback: WPF refuses any value that returns false here. It rejects the null
        /// character, any digit or plus or minus sign, and any character listed in
        /// ExcludedCharacters.
        /// </summary>
        private static bool IsValidDecimalSeparator(object value)
        {
            char decimalSeparator = (char)value;
            if (decimalSeparator == '\0')
                return false;
            if (!SignedNumericEditor.HasNoCommonChars("0123456789+-", decimalSeparator.ToString()))
                return false;

            char[] illegalChars = ExcludedCharacters.Characters.ToArray();
            if (value.ToString().IndexOfAny(illegalChars) != -1)
                return false;

            return true;
        }

        #endregion

        static NumberDecimalSeparatorDisplayField()
        {
            // Changes affect measure and render, because the shown character can change the
            // field's size.
            DecimalSeparatorProperty = DependencyProperty.Register(
                nameof(DecimalSeparator),
                typeof(char),
                typeof(NumberDecimalSeparatorDisplayField),
                new FrameworkPropertyMetadata(
                    NumberDisplayField.FormatsProvider.NumberDecimalSeparator[0],
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                    OnDecimalSeparatorChanged,
                    FieldsEditorControl.CoerceNullForUnsetValue), new ValidateValueCallback(IsValidDecimalSeparator));
        }
        #endregion

        #region Constructors
        /// <summary>
        /// 构造函数。
        /// </summary>
        public NumberDecimalSeparatorDisplayField()
        {
        }
        #endregion

        internal override bool AllowsTextWrap
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the separator only while a fraction-part display field exists and has text.
        /// Example: a number shown as 12 with no fraction digits shows no separator. Otherwise the
        /// display string is empty.
        /// </summary>
        internal override void RefreshDisplay()
        {
            if (Parent != null)
            {
                NumberDecimalPartDisplayField decimalPart = (Parent.UiScope as GcNumber).DisplayFields.FindField<NumberDecimalPartDisplayField>();
                if ((decimalPart != null) && !string.IsNullOrEmpty(decimalPart.DisplayString))
                {
                    DisplayString = DecimalSeparator.ToString();
                    return;
                }
            }
            DisplayString = string.Empty;
        }

        #region Serialization
#nullable disable
        /// <summary>
        /// Writes the separator as a one-character attribute.
        /// </summary>
        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(nameof(NumberDecimalSeparatorDisplayField));
            writer.WriteAttributeString(nameof(DecimalSeparator), DecimalSeparator.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Uses only the first character of the attribute and ignores any others. The value goes
        /// through the validating setter.
        /// </summary>
        internal override void ReadXml(XmlReader reader)
        {
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    switch (reader.Name)
                    {
                        case nameof(DecimalSeparator):
                            DecimalSeparator = reader.Value[0];
                            break;
                    }
                } while (reader.MoveToNextAttribute());
            }
        }
#nullable restore
        #endregion
    }
}
