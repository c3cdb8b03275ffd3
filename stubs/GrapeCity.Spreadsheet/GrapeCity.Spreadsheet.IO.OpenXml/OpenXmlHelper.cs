// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Xml;
using GrapeCity.Spreadsheet.IO.Utility;

namespace GrapeCity.Spreadsheet.IO.OpenXml
{
    /// <summary>Helpers for reading extension XML of a package.</summary>
    public static partial class OpenXmlHelper
    {
        /// <summary>The value of the attribute the reader is on, as a boolean.</summary>
        public static bool ReadAttributeAsBoolean(XmlReader reader)
        {
            return XmlValues.ParseBoolean(reader.Value);
        }

        /// <summary>Skips the rest of the current element, leaving the reader past its end.</summary>
        public static void IgnoreReadingElement(XmlReader reader)
        {
            if (reader.NodeType == XmlNodeType.Attribute)
            {
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            int depth = reader.Depth;
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
            }
            reader.Read();
        }
    }
}
