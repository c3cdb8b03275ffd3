/*
 * Converts a mask cell type's field set and input scope to and from XML child elements.
 * WriteFieldSet and WriteInputScope each open one element under the given name and write a child
 * per field or per name. ReadFieldSet and ReadInputScope consume such an element, starting with
 * the reader on its start tag. Every reader here leaves the XmlReader on the last node of what it
 * consumed, so the caller's next Read moves to the following sibling; SkipToEnd and SkipElement
 * keep that rule. Field settings become attributes named after their dependency properties, with
 * booleans as "1" or "0" and numbers in the invariant culture, and the readers match those same
 * names.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using OpenXmlHelper = GrapeCity.Spreadsheet.IO.OpenXml.OpenXmlHelper;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Writes and reads the parts of a mask cell type that are not plain attributes: its field
    /// set (one child element per field, with the field's own settings as attributes) and its
    /// input scope (one child element per input scope name).
    /// </summary>
    internal static class FieldSetSerializer
    {
        /// <summary>
        /// These element and attribute names are shared by the writers and the readers, so changing
        /// one changes the saved format in both directions.
        /// </summary>
        private const string LiteralElement = "Literal";

        private const string PatternElement = "Pattern";

        private const string EnumerationElement = "Enumeration";

        private const string ItemElement = "Item";

        private const string NameElement = "Name";

        private const string ValueAttribute = "Value";

        /// <summary>
        /// Writes the fields in order. Only the settings a field sets itself are written, so a
        /// field read back takes the same values from its mask as before.
        /// </summary>
        internal static void WriteFieldSet(XmlWriter writer, MaskFieldSet fieldSet, string elementName)
        {
            writer.WriteStartElement(elementName);
            // A field of any other type matches none of the branches and writes nothing, so it is
            // absent after a read.
            foreach (MaskField field in fieldSet.Fields)
            {
                if ((field is MaskLiteralField))
                {
                    writer.WriteStartElement(LiteralElement);
                    WriteLocalValue(writer, field, MaskLiteralField.TextProperty);
                    writer.WriteEndElement();
                }
                else if ((field is MaskPatternField))
                {
                    writer.WriteStartElement(PatternElement);
                    // WriteLocalValue takes the attribute name from property.Name, so each
                    // registered property name must equal the string ReadPattern switches on
                    // ("Pattern", "MinLength", "MaxLength", "AutoConvert", "PromptChar").
                    WriteLocalValue(writer, field, MaskPatternField.PatternProperty);
                    WriteLocalValue(writer, field, MaskPatternField.MinLengthProperty);
                    WriteLocalValue(writer, field, MaskPatternField.MaxLengthProperty);
                    WriteLocalValue(writer, field, MaskPatternField.AutoConvertProperty);
                    WriteLocalValue(writer, field, MaskPatternField.PromptCharProperty);
                    writer.WriteEndElement();
                }
                else if ((field is MaskEnumerationField))
                {
                    MaskEnumerationField enumField = ((MaskEnumerationField)(field));
                    writer.WriteStartElement(EnumerationElement);
                    WriteLocalValue(writer, field, MaskEnumerationField.AutoConvertProperty);
                    WriteLocalValue(writer, field, MaskEnumerationField.AutoOpenDropDownProperty);
                    WriteLocalValue(writer, field, MaskEnumerationField.SpinIncrementProperty);
                    WriteLocalValue(writer, field, MaskEnumerationField.PromptCharProperty);
                    // AllowDropDownOpen is written from its current value every time, not only
                    // when set locally, so a field that is read back always gets it explicitly.
                    writer.WriteAttributeString("AllowDropDownOpen", (enumField.AllowDropDownOpen 
                                    ? "1" : "0"));
                    // With null Items no Item children are written; ReadEnumeration then assigns
                    // an empty collection, so null comes back as empty.
                    if ((enumField.Items != null))
                    {
                        foreach (StringItem item in enumField.Items)
                        {
                            writer.WriteStartElement(ItemElement);
                            // A null item value is written as an empty string, so it reads back as
                            // empty text.
                            writer.WriteAttributeString(ValueAttribute, (item.Value ?? ""));
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the fields of the element the reader stands on into the field set, in place of
        /// the fields it had, and leaves the reader on the element's end. Elements of no known
        /// field are skipped.
        /// </summary>
        internal static void ReadFieldSet(XmlReader reader, MaskFieldSet fieldSet)
        {
            // Clearing happens before the empty check, so an empty element still leaves the set
            // with no fields.
            fieldSet.Fields.Clear();
            if (reader.IsEmptyElement)
            {
                return;
            }
            while (reader.Read())
            {
                // Each field reader leaves the reader on its own field's last node, so the first
                // end element met here belongs to the field set itself.
                if ((reader.NodeType == XmlNodeType.EndElement))
                {
                    return;
                }
                if ((reader.NodeType != XmlNodeType.Element))
                {
                    continue;
                }
                // Each case consumes the whole child element, attributes and content, before the
                // loop's next Read.
                switch (reader.Name)
                {
                    case LiteralElement:
                        fieldSet.Fields.Add(ReadLiteral(reader));
                        break;
                    case PatternElement:
                        fieldSet.Fields.Add(ReadPattern(reader));
                        break;
                    case EnumerationElement:
                        fieldSet.Fields.Add(ReadEnumeration(reader));
                        break;
                    default:
                        // An unknown child, with anything nested inside it, is passed over and
                        // adds no field.
                        SkipElement(reader);
                        break;
                }
            }
        }

        private static MaskLiteralField ReadLiteral(XmlReader reader)
        {
            MaskLiteralField field = new MaskLiteralField();
            // The flag is taken before moving to the attributes, because IsEmptyElement is false
            // while the reader stands on an attribute.
            bool isEmpty = reader.IsEmptyElement;
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    // Other attributes are ignored, and a missing Text leaves the new field's
                    // default.
                    if ((reader.Name == "Text"))
                    {
                        field.Text = reader.Value;
                    }
                }
                while (reader.MoveToNextAttribute());
            }
            SkipToEnd(reader, isEmpty);
            return field;
        }

        private static MaskPatternField ReadPattern(XmlReader reader)
        {
            MaskPatternField field = new MaskPatternField();
            bool isEmpty = reader.IsEmptyElement;
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "Pattern":
                            field.Pattern = reader.Value;
                            break;
                        case "MinLength":
                            // The writer used the invariant culture, so parsing with it gives the
                            // same number under any current culture; e.g. "12" gives 12.
                            field.MinLength = int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "MaxLength":
                            field.MaxLength = int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "AutoConvert":
                            field.AutoConvert = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "PromptChar":
                            // Convert.ToString wrote the prompt character as a one-character
                            // string, so its first character restores it; e.g. "_" gives '_'.
                            field.PromptChar = reader.Value[0];
                            break;
                    }
                }
                while (reader.MoveToNextAttribute());
            }
            SkipToEnd(reader, isEmpty);
            return field;
        }

        private static MaskEnumerationField ReadEnumeration(XmlReader reader)
        {
            MaskEnumerationField field = new MaskEnumerationField();
            bool isEmpty = reader.IsEmptyElement;
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "AutoConvert":
                            field.AutoConvert = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "AutoOpenDropDown":
                            field.AutoOpenDropDown = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "AllowDropDownOpen":
                            field.AllowDropDownOpen = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "SpinIncrement":
                            field.SpinIncrement = int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "PromptChar":
                            field.PromptChar = reader.Value[0];
                            break;
                    }
                }
                while (reader.MoveToNextAttribute());
            }
            // The items always go into a new collection that replaces the field's own, so an
            // element without Item children gives an empty collection, not null.
            ObservableCollection<StringItem> items = new ObservableCollection<StringItem>();
            if ((isEmpty == false))
            {
                // Read from the last attribute moves straight to the element's first child node.
                while (reader.Read())
                {
                    if ((reader.NodeType == XmlNodeType.EndElement))
                    {
                        break;
                    }
                    if ((reader.NodeType != XmlNodeType.Element))
                    {
                        continue;
                    }
                    if ((reader.Name == ItemElement))
                    {
                        items.Add(new StringItem(reader.GetAttribute(ValueAttribute)));
                    }
                    // Called for every child element, Item or not, so anything nested is passed
                    // over and the reader sits on the child's last node before the next Read.
                    SkipElement(reader);
                }
            }
            field.Items = items;
            return field;
        }

        /// <summary>
        /// Writes the input scope's names in order.
        /// </summary>
        internal static void WriteInputScope(XmlWriter writer, InputScope inputScope, string elementName)
        {
            writer.WriteStartElement(elementName);
            // A null scope still writes an empty element, which ReadInputScope turns back into
            // null.
            if ((inputScope != null))
            {
                foreach (InputScopeName name in inputScope.Names)
                {
                    writer.WriteStartElement(NameElement);
                    // Each name is saved as the integer value of its InputScopeNameValue in the
                    // invariant culture, and ReadInputScope casts it back.
                    writer.WriteAttributeString(ValueAttribute, ((int)(name.NameValue)).ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the input scope of the element the reader stands on and leaves the reader on
        /// the element's end; an element with no names gives null.
        /// </summary>
        internal static InputScope ReadInputScope(XmlReader reader)
        {
            // Names are gathered into a new scope; every child is skipped to its end, so the loop
            // stops at this element's own end tag.
            InputScope inputScope = new InputScope();
            if ((reader.IsEmptyElement == false))
            {
                while (reader.Read())
                {
                    if ((reader.NodeType == XmlNodeType.EndElement))
                    {
                        break;
                    }
                    if ((reader.NodeType != XmlNodeType.Element))
                    {
                        continue;
                    }
                    if ((reader.Name == NameElement))
                    {
                        InputScopeNameValue value = ((InputScopeNameValue)(int.Parse(reader.GetAttribute(ValueAttribute), CultureInfo.InvariantCulture)));
                        inputScope.Names.Add(new InputScopeName(value));
                    }
                    SkipElement(reader);
                }
            }
            // An empty element and an element whose children are all unknown both give null rather
            // than an empty scope.
            if ((inputScope.Names.Count == 0))
            {
                return null;
            }
            return inputScope;
        }

        private static void WriteLocalValue(XmlWriter writer, DependencyObject field, DependencyProperty property)
        {
            // ReadLocalValue returns UnsetValue for a property never set on this field, so
            // defaults and values from styles or inheritance are not written; a binding or other
            // Expression is left out as well.
            object value = field.ReadLocalValue(property);
            if (((value == DependencyProperty.UnsetValue) 
                        || (value == null) 
                        || (value is Expression)))
            {
                return;
            }
            string text;
            // Booleans are written as "1" or "0", the same form used for AllowDropDownOpen.
            if ((value is bool))
            {
                text = (((bool)(value)) 
                            ? "1" : "0");
            }
            else
            {
                // Other values use the invariant culture, which keeps numbers readable by the
                // int.Parse calls above.
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            writer.WriteAttributeString(property.Name, text);
        }

        /// <summary>
        /// Moves the reader from a field's start (its attributes read) to its end, past any
        /// content it has.
        /// </summary>
        private static void SkipToEnd(XmlReader reader, bool isEmpty)
        {
            // Returns from the attribute the caller stopped on, so even an empty field leaves the
            // reader on its element node.
            reader.MoveToElement();
            if (isEmpty)
            {
                return;
            }
            SkipElement(reader);
        }

        /// <summary>
        /// Leaves the reader on the last node of the element it stands on: the element itself
        /// when empty, else its end, so the caller's next Read moves to what follows.
        /// </summary>
        private static void SkipElement(XmlReader reader)
        {
            // On an attribute, Depth is one more than the element's and IsEmptyElement is false,
            // so the reader first returns to the element.
            reader.MoveToElement();
            if (reader.IsEmptyElement)
            {
                return;
            }
            // Only an end tag at the element's own depth ends the skip; e.g. for an element at
            // depth 2, the end tags of its children at depth 3 are passed over.
            int depth = reader.Depth;
            while (reader.Read())
            {
                if (((reader.NodeType == XmlNodeType.EndElement) 
                            && (reader.Depth == depth)))
                {
                    return;
                }
            }
        }
    }
}
