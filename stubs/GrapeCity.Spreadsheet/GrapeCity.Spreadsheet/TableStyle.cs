// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Linq;
using System.Xml.Linq;

namespace GrapeCity.Spreadsheet
{
    public partial class TableStyle : ITableStyle
    {
        private TableStyles _owner;

        internal TableStyle(TableStyles owner, string name, bool builtIn, TableStyleElements elements = null)
        {
            _owner = owner;
            Name = name;
            BuiltIn = builtIn;
            TableStyleElements = elements ?? new TableStyleElements();
        }

        public string Name { get; internal set; }

        public string NameLocal
        {
            get { return Name; }
        }

        public bool BuiltIn { get; }

        public TableStyleElements TableStyleElements { get; }

        public TableStyleElement this[TableStyleElementType elementType]
        {
            get { return TableStyleElements[elementType]; }
        }

        ITableStyleElement ITableStyle.this[TableStyleElementType elementType]
        {
            get { return TableStyleElements[elementType]; }
        }

        /// <summary>A copy of this style that belongs to another workbook (not yet added to it).</summary>
        public TableStyle Clone(Workbook workbook)
        {
            return new TableStyle(workbook.TableStyles, Name, BuiltIn, new TableStyleElements(TableStyleElements));
        }

        /// <summary>The custom style as the workbook's extension part keeps it: its name and the elements it sets.</summary>
        internal XElement ToXml()
        {
            return new XElement("tableStyle", new XAttribute("name", Name),
                TableStyleElements.Cast<TableStyleElement>().Where(e => e.HasFormat || e.StripeSize != 1).Select(e => e.ToXml()));
        }

        public ITableStyle Duplicate(string newName)
        {
            var copy = new TableStyle(_owner, newName, false, new TableStyleElements(TableStyleElements));
            _owner.Add(copy);
            return copy;
        }

        public void Delete()
        {
            if (BuiltIn)
            {
                throw new InvalidOperationException("A built-in table style cannot be deleted.");
            }
            _owner.Remove(this);
        }
    }
}
