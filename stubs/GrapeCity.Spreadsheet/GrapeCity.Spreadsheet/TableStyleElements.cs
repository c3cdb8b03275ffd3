// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The elements of a table style, one per TableStyleElementType.</summary>
    public partial class TableStyleElements : IEnumerable<ITableStyleElement>
    {
        private readonly TableStyleElement[] _items;

        internal TableStyleElements()
        {
            _items = Enum.GetValues(typeof(TableStyleElementType)).Cast<TableStyleElementType>().Select(t => new TableStyleElement(t)).ToArray();
        }

        internal TableStyleElements(TableStyleElements source)
        {
            _items = source._items.Select(e => e.Clone()).ToArray();
        }

        public TableStyleElement this[TableStyleElementType elementType]
        {
            get { return _items[(int)elementType]; }
        }

        public IEnumerator<ITableStyleElement> GetEnumerator()
        {
            return _items.Cast<ITableStyleElement>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
