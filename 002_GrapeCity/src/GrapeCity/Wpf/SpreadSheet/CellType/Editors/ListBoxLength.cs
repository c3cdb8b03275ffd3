/*
 * Represents a list box length as a unit type plus a weight or size, with two optional sizes that
 * are NaN when unset. The constructors check every field, and they fill the optional sizes only
 * for pixel lengths. The named Auto, SizeToSubItems and SizeToHeader instances are built once in
 * the static constructor. Equality and hashing treat NaN sizes as matching each other. WriteXml
 * and ReadXml store the four fields as attributes of one element, and NaN sizes are left out.
 */
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Xml;

    using GrapeCity.Spreadsheet.IO.OpenXml;

    /// <summary>
    /// ListBoxLengthConverter supplies string and numeric conversion, so text such as "2*" or
    /// "Auto" can produce a value of this type.
    /// </summary>
    [TypeConverter(typeof(ListBoxLengthConverter))]
    public struct ListBoxLength : IEquatable<ListBoxLength>
    {
        internal const double DefaultValue = 1.0;

        /// <summary>
        /// These are optional sizes, and NaN means unset. Only the Pixel path of the two-argument
        /// constructor fills them, using the same number as the value.
        /// </summary>
        private double desiredValue;
        private double displayValue;
        /// <summary>
        /// For Star this is the weight and for Pixel the size; Auto always stores 1.0 whatever
        /// number was passed.
        /// </summary>
        private double unitValue;
        private ListBoxLengthUnitType unitType;

        private static readonly ListBoxLength autoLength;
        private static readonly ListBoxLength sizeToSubItemsLength;
        private static readonly ListBoxLength sizeToHeaderLength;

        public ListBoxLength(double value)
            : this(value, ListBoxLengthUnitType.Pixel)
        {
        }

        /// <summary>
        /// Pixel copies value into both optional sizes, and every other type leaves them NaN. For
        /// example, new ListBoxLength(40) gives Value, DesiredValue and DisplayValue of 40, while
        /// new ListBoxLength(2, Star) gives weight 2 with both sizes NaN.
        /// </summary>
        public ListBoxLength(double value, ListBoxLengthUnitType type)
            : this(value, type, type == ListBoxLengthUnitType.Pixel ? value : double.NaN, type == ListBoxLengthUnitType.Pixel ? value : double.NaN)
        {
        }

        internal ListBoxLength(double value, ListBoxLengthUnitType type, double desiredValue, double displayValue)
        {
            // value must be finite, but the two sizes only need to be non-infinite, so NaN passes
            // for them. NaN also passes the later < 0 checks, because every comparison with NaN is
            // false.
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidArgument", (object)"value", (object)value), nameof(value));
            }
            if (double.IsInfinity(desiredValue))
            {
                throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidArgument", (object)"desiredValue", (object)desiredValue), "desiredValue");
            }
            if (double.IsInfinity(displayValue))
            {
                throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidArgument", (object)"displayValue", (object)displayValue), "displayValue");
            }
            if (value < 0.0)
            {
                throw new ArgumentOutOfRangeException(nameof(value), SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", (object)"value", (object)value, (object)0));
            }
            if (desiredValue < 0.0)
            {
                throw new ArgumentOutOfRangeException("desiredValue", SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", (object)"desiredValue", (object)desiredValue, (object)0));
            }
            if (displayValue < 0.0)
            {
                throw new ArgumentOutOfRangeException("displayValue", SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", (object)"displayValue", (object)displayValue, (object)0));
            }
            // Rejects casts such as (ListBoxLengthUnitType)99 before any field is written.
            if (!Enum.IsDefined(typeof(ListBoxLengthUnitType), (object)type))
            {
                throw new InvalidEnumArgumentException(nameof(type), (int)type, typeof(ListBoxLengthUnitType));
            }
            this.desiredValue = desiredValue;
            this.displayValue = displayValue;
            // Auto ignores the given number, so new ListBoxLength(5, Auto) stores 1.0 and compares
            // equal to ListBoxLength.Auto.
            this.unitValue = type == ListBoxLengthUnitType.Auto ? 1.0 : value;
            this.unitType = type;
        }

        public static ListBoxLength Auto => ListBoxLength.autoLength;

        internal double DesiredValue => this.desiredValue;

        public double DisplayValue => this.displayValue;

        public bool IsAbsolute => this.unitType == ListBoxLengthUnitType.Pixel;

        public double Value => this.unitValue;

        public bool IsAuto => this.unitType == ListBoxLengthUnitType.Auto;

        public bool IsSizeToSubItems => this.unitType == ListBoxLengthUnitType.SizeToSubItems;

        public bool IsSizeToHeader => this.unitType == ListBoxLengthUnitType.SizeToHeader;

        public bool IsStar => this.unitType == ListBoxLengthUnitType.Star;

        public static ListBoxLength SizeToSubItems => ListBoxLength.sizeToSubItemsLength;

        public static ListBoxLength SizeToHeader => ListBoxLength.sizeToHeaderLength;

        public ListBoxLengthUnitType UnitType => this.unitType;

        public static bool operator ==(ListBoxLength listBoxLength1, ListBoxLength listBoxLength2)
        {
            // Value is compared with ==, but the sizes are compared with Equals because
            // double.Equals treats two NaN as equal. With ==, a non-pixel length, whose sizes are
            // NaN, would never equal even itself.
            return listBoxLength1.UnitType == listBoxLength2.UnitType && listBoxLength1.Value == listBoxLength2.Value && listBoxLength1.DesiredValue.Equals(listBoxLength2.DesiredValue) && listBoxLength1.DisplayValue.Equals(listBoxLength2.DisplayValue);
        }

        public static bool operator !=(ListBoxLength listBoxLength1, ListBoxLength listBoxLength2)
        {
            // This is the exact negation of ==, term by term, so the two operators never agree.
            return listBoxLength1.UnitType != listBoxLength2.UnitType || listBoxLength1.Value != listBoxLength2.Value || !listBoxLength1.DesiredValue.Equals(listBoxLength2.DesiredValue) || !listBoxLength1.DisplayValue.Equals(listBoxLength2.DisplayValue);
        }

        public bool Equals(ListBoxLength other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a ListBoxLength, including null, gives false.
            if (!(obj is ListBoxLength listBoxLength))
            {
                return false;
            }
            return this == listBoxLength;
        }

        public override int GetHashCode()
        {
            // Sums the truncated parts and counts NaN sizes as 0, matching the NaN-equal rule in
            // ==. For Star with weight 2.5 and NaN sizes, this is 2 + (int)Star + 0 + 0. Equal
            // values therefore hash equally, while 2.5* and 2.1* share a hash.
            return (int)this.unitValue + (int)this.unitType + (double.IsNaN(this.desiredValue) ? 0 : (int)this.desiredValue) + (double.IsNaN(this.displayValue) ? 0 : (int)this.displayValue);
        }

        /// <summary>
        /// Builds the three named instances once, each with unit value 1.0 and NaN sizes. The Auto,
        /// SizeToSubItems and SizeToHeader properties return these.
        /// </summary>
        static ListBoxLength()
        {
            ListBoxLength.autoLength = new ListBoxLength(1.0, ListBoxLengthUnitType.Auto);
            ListBoxLength.sizeToSubItemsLength = new ListBoxLength(1.0, ListBoxLengthUnitType.SizeToSubItems);
            ListBoxLength.sizeToHeaderLength = new ListBoxLength(1.0, ListBoxLengthUnitType.SizeToHeader);
        }

        /// <summary>
        /// Writes one element with the given name. NaN sizes are omitted rather than written, and
        /// unitType is stored as its integer so ReadXml can cast it back.
        /// </summary>
        internal void WriteXml(XmlWriter writer, string name)
        {
            writer.WriteStartElement(name);
            if (!double.IsNaN(this.desiredValue))
            {
                writer.WriteAttributeString("desiredValue", this.desiredValue.ToString(CultureInfo.InvariantCulture));
            }
            if (!double.IsNaN(this.displayValue))
            {
                writer.WriteAttributeString("displayValue", this.displayValue.ToString(CultureInfo.InvariantCulture));
            }
            if (!double.IsNaN(this.unitValue))
            {
                writer.WriteAttributeString("unitValue", this.unitValue.ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteAttributeString("unitType", ((int)this.unitType).ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Assigns only the attributes that are present, so an absent one keeps the field's current
        /// value, and unknown attribute names are skipped. Because this mutates the struct, it must
        /// be called on a variable and not on a copy, or the values read are lost.
        /// </summary>
        internal void ReadXml(XmlReader reader)
        {
            // This is read before moving to the attributes, because IsEmptyElement is false while
            // the reader sits on an attribute node.
            bool isEmptyElement = reader.IsEmptyElement;
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "desiredValue":
                            this.desiredValue = double.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "displayValue":
                            this.displayValue = double.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "unitValue":
                            this.unitValue = double.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "unitType":
                            this.unitType = (ListBoxLengthUnitType)int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                    }
                }
                while (reader.MoveToNextAttribute());
            }
            // An element with content is passed on to OpenXmlHelper.IgnoreReadingElement. An empty
            // element needs no further reading.
            if (!isEmptyElement)
            {
                OpenXmlHelper.IgnoreReadingElement(reader);
            }
        }
    }
}
