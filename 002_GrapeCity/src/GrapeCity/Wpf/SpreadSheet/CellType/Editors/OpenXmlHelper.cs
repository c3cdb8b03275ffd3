using System.Xml;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Reading helpers for the cell type settings stored in a workbook's XML.
    /// </summary>
    internal static class OpenXmlHelper
    {
        /// <summary>
        /// Reads the current attribute as a boolean; "1"/"0" (as written) and "true"/"false" are
        /// accepted.
        /// </summary>
        public static bool ReadAttributeAsBoolean(XmlReader reader)
        {
            return XmlConvert.ToBoolean(reader.Value.Trim());
        }

        /// <summary>
        /// Skips the content of the current element, also when the reader sits on one of its
        /// attributes, and leaves the reader on the element's end tag (on the element itself when
        /// it is empty), where the reading loops' next Read goes on to the following sibling.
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
