namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The five input fields of a number editor: sign prefix, integer part, decimal separator,
    /// decimal part and sign suffix.
    /// </summary>
    public class NumberFieldCollection : FieldCollection
    {
        public NumberFieldCollection()
        {
        }

        internal NumberSignPrefixField SignPrefix
        {
            get { return GetField<NumberSignPrefixField>(); }
        }

        internal NumberIntegerPartField IntegerPart
        {
            get { return GetField<NumberIntegerPartField>(); }
        }

        internal NumberDecimalSeparatorField SeparatorField
        {
            get { return GetField<NumberDecimalSeparatorField>(); }
        }

        internal NumberDecimalPartField DecimalPart
        {
            get { return GetField<NumberDecimalPartField>(); }
        }

        internal NumberSignSuffixField SignSuffix
        {
            get { return GetField<NumberSignSuffixField>(); }
        }
    }

    /// <summary>
    /// The display fields of a number editor, in the order they show.
    /// </summary>
    public class NumberDisplayFieldCollection : FieldCollection
    {
        public NumberDisplayFieldCollection()
        {
        }
    }
}
