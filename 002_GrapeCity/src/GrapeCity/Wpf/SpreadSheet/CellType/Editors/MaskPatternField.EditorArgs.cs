/*
 * Writes a MaskPatternField as an XML element named MaskPatternField and reads it back, with one
 * attribute per property. WriteXml emits Text, AutoConvert, MaxLength, MinLength, Pattern and
 * PromptChar only when ShouldSerializeProperty allows each one. AutoConvert is written as "1" or
 * "0", and the numbers and prompt character use the invariant culture. ReadXml assigns attributes
 * in reader order through the public properties, so validation, coercion and change callbacks run
 * for each.
 */
using System.Xml;
using GrapeCity.Spreadsheet.IO.OpenXml;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    partial class MaskPatternField
    {
        #region XmlSerializable Members

        /// <summary>
        /// Attributes are written in a fixed order: Text, AutoConvert, MaxLength, MinLength,
        /// Pattern, PromptChar.
        /// </summary>
        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("MaskPatternField");

            if (ShouldSerializeProperty(TextProperty))
                writer.WriteAttributeString("Text", this.Text);

            if (ShouldSerializeProperty(AutoConvertProperty))
                writer.WriteAttributeString("AutoConvert", this.AutoConvert ? "1" : "0");

            if (ShouldSerializeProperty(MaxLengthProperty))
                writer.WriteAttributeString("MaxLength", this.MaxLength.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (ShouldSerializeProperty(MinLengthProperty))
                writer.WriteAttributeString("MinLength", this.MinLength.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (ShouldSerializeProperty(PatternProperty))
                writer.WriteAttributeString("Pattern", this.Pattern);

            if (ShouldSerializeProperty(PromptCharProperty))
                writer.WriteAttributeString("PromptChar", this.PromptChar.ToString(System.Globalization.CultureInfo.InvariantCulture));

            writer.WriteEndElement();
        }

        /// <summary>
        /// Assignment order follows attribute order. With the write order, MinLength is set after
        /// MaxLength, and its change callback re-coerces MaxLength.
        /// </summary>
        internal override void ReadXml(XmlReader reader)
        {
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "AutoConvert":
                            AutoConvert = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;

                        case "Pattern":
                            Pattern = reader.Value;
                            break;

                        case "PromptChar":
                            // Only the first character of the attribute value is used.
                            PromptChar = reader.Value[0];
                            break;

                        case "MaxLength":
                            // Values outside 0..65535 are rejected by the property's
                            // ValidateLength with ArgumentOutOfRangeException.
                            MaxLength = int.Parse(reader.Value);
                            break;

                        case "MinLength":
                            MinLength = int.Parse(reader.Value);
                            break;

                        case "Text":
                            Text = reader.Value;
                            break;

                        // Unknown attributes are skipped.
                        default:
                            break;
                    }
                } while (reader.MoveToNextAttribute());
            }
        }

        #endregion
    }
}
