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

        /// <summary>
        /// Skips the content of the current element, leaving the reader on its end tag (on the
        /// element itself when it is empty), where the caller's next Read goes on.
        /// </summary>
        public static void IgnoreReadingElement(XmlReader reader)
        {
            if (reader.NodeType == XmlNodeType.Attribute)
            {
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement)
            {
                return;
            }
            int depth = reader.Depth;
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
            }
        }
    }
}
