// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace GrapeCity.Spreadsheet
{
    public partial class TableStyleElement : ITableStyleElement
    {
        private int _stripeSize = 1;

        internal TableStyleElement(TableStyleElementType elementType)
        {
            ElementType = elementType;
            Formatting = new DifferentialFormat();
        }

        public TableStyleElementType ElementType { get; }

        public DifferentialFormat Formatting { get; internal set; }

        public bool HasFormat
        {
            get { return !Formatting.IsEmpty(); }
        }

        public IFont Font
        {
            get { return new FormatParts(Formatting); }
        }

        public IBorders Borders
        {
            get { return new FormatParts(Formatting); }
        }

        public IInterior Interior
        {
            get { return new FormatParts(Formatting); }
        }

        public int StripeSize
        {
            get { return _stripeSize; }
            set { _stripeSize = value < 1 ? 1 : value; }
        }

        internal TableStyleElement Clone()
        {
            return new TableStyleElement(ElementType) { Formatting = (DifferentialFormat)Formatting.Clone(), _stripeSize = _stripeSize };
        }

        /// <summary>The element as the workbook's extension part keeps it: its stripe size and each part of its format.</summary>
        internal XElement ToXml()
        {
            DifferentialFormat f = Formatting;
            return new XElement("element", new XAttribute("type", ElementType), new XAttribute("stripeSize", _stripeSize),
                FieldsToXml("numberFormat", f.NumberFormat), FieldsToXml("font", f.Font), FieldsToXml("fill", f.Fill),
                FieldsToXml("border", f.Border), FieldsToXml("alignment", f.Alignment), FieldsToXml("protection", f.Protection));
        }

        /// <summary>Gives the element again the stripe size and format <see cref="ToXml"/> wrote.</summary>
        internal void ReadXml(XElement element)
        {
            _stripeSize = (int)element.Attribute("stripeSize");
            Formatting = new DifferentialFormat
            {
                NumberFormat = (NumberFormat)FieldsFromXml(element.Element("numberFormat"), typeof(NumberFormat)),
                Font = (Font)FieldsFromXml(element.Element("font"), typeof(Font)),
                Fill = (Fill)FieldsFromXml(element.Element("fill"), typeof(Fill)),
                Border = (Border)FieldsFromXml(element.Element("border"), typeof(Border)),
                Alignment = (Alignment)FieldsFromXml(element.Element("alignment"), typeof(Alignment)),
                Protection = (Protection)FieldsFromXml(element.Element("protection"), typeof(Protection)),
            };
        }

        private const BindingFlags AllFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// A format part with every field it holds that is not the field's default (which attributes are set among
        /// them): a number, enum or text as an attribute, a colour, line or gradient as an element, an array's items
        /// as elements; a cell type is left out.
        /// </summary>
        internal static XElement FieldsToXml(string name, object value)
        {
            var element = new XElement(name);
            if (value is Array array)
            {
                element.Add(array.Cast<object>().Select(item => FieldsToXml("item", item)));
                return element;
            }
            foreach (FieldInfo field in value.GetType().GetFields(AllFields))
            {
                object v = field.GetValue(value);
                if (v == null || field.FieldType.IsInterface || v.Equals(field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null))
                {
                    continue;
                }
                if (v is string || field.FieldType.IsPrimitive || field.FieldType.IsEnum)
                {
                    element.Add(new XAttribute(Key(field), Convert.ToString(v, CultureInfo.InvariantCulture)));
                }
                else
                {
                    element.Add(FieldsToXml(Key(field), v));
                }
            }
            return element;
        }

        /// <summary>A format part made again from what <see cref="FieldsToXml"/> wrote.</summary>
        internal static object FieldsFromXml(XElement element, Type type)
        {
            if (type.IsArray)
            {
                object[] items = element.Elements("item").Select(e => FieldsFromXml(e, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            object value = RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo field in type.GetFields(AllFields))
            {
                string key = Key(field);
                XAttribute attribute = element.Attribute(key);
                if (attribute != null)
                {
                    field.SetValue(value, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, attribute.Value) : Convert.ChangeType(attribute.Value, field.FieldType, CultureInfo.InvariantCulture));
                }
                else if (element.Element(key) != null)
                {
                    field.SetValue(value, FieldsFromXml(element.Element(key), field.FieldType));
                }
            }
            return value;
        }

        /// <summary>The name a field is kept under, as its property's (a property's own field) or its own, camel-cased.</summary>
        private static string Key(FieldInfo field)
        {
            string[] parts = field.Name.Split('<', '>');
            string name = parts.Length > 1 ? parts[1] : field.Name.TrimStart('_');
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
