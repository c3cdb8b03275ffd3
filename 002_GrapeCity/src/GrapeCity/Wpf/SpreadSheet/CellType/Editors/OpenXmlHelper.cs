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
        /// Skips the current element with all its content, also when the reader sits on one of its
        /// attributes.
        /// </summary>
        public static void IgnoreReadingElement(XmlReader reader)
        {
            if (reader.NodeType == XmlNodeType.Attribute)
            {
                reader.MoveToElement();
            }
            reader.Skip();
        }
    }
}
