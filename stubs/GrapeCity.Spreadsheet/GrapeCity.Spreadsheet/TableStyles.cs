// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The table styles of a workbook: the built-in ones, then custom ones.</summary>
    public partial class TableStyles : IEnumerable<ITableStyle>
    {
        private readonly List<TableStyle> _items = new List<TableStyle>();

        internal TableStyles()
        {
            for (int i = 1; i <= 21; i++)
            {
                _items.Add(new TableStyle(this, "TableStyleLight" + i, true));
            }
            for (int i = 1; i <= 28; i++)
            {
                _items.Add(new TableStyle(this, "TableStyleMedium" + i, true));
            }
            for (int i = 1; i <= 11; i++)
            {
                _items.Add(new TableStyle(this, "TableStyleDark" + i, true));
            }
        }

        public ITableStyle this[int index]
        {
            get { return _items[index]; }
        }

        public ITableStyle this[string name]
        {
            get { return _items.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public ITableStyle Add(string name)
        {
            var style = new TableStyle(this, name, false);
            Add(style);
            return style;
        }

        internal void Add(TableStyle style)
        {
            if (this[style.Name] != null)
            {
                throw new ArgumentException("A table style named '" + style.Name + "' already exists.");
            }
            _items.Add(style);
        }

        /// <summary>Adds again a custom style the extension part kept, from what <see cref="TableStyle.ToXml"/> wrote.</summary>
        internal void ReadStyle(XElement element)
        {
            var style = new TableStyle(this, (string)element.Attribute("name"), false);
            foreach (XElement e in element.Elements("element"))
            {
                style[Enum.Parse<TableStyleElementType>((string)e.Attribute("type"))].ReadXml(e);
            }
            Add(style);
        }

        internal void Remove(TableStyle style)
        {
            _items.Remove(style);
        }

        public IEnumerator<ITableStyle> GetEnumerator()
        {
            return _items.Cast<ITableStyle>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
