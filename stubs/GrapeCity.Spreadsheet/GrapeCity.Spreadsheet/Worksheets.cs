// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections;
using System.Collections.Generic;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The worksheets of a workbook, in tab order.</summary>
    public partial class Worksheets : IWorksheets
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _items = new List<Worksheet>();

        internal Worksheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public Worksheet this[int index]
        {
            get { return _items[index]; }
        }

        public Worksheet this[string name]
        {
            get { return _items.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        IWorksheet IWorksheets.this[int index]
        {
            get { return this[index]; }
        }

        IWorksheet IWorksheets.this[string name]
        {
            get { return this[name]; }
        }

        public int IndexOf(Worksheet worksheet)
        {
            return _items.IndexOf(worksheet);
        }

        public IWorksheet Add()
        {
            return Add(null);
        }

        public IWorksheet Add(string name)
        {
            if (_items.Count > 0)
            {
                _workbook.CheckStructureEditable();
            }
            if (string.IsNullOrEmpty(name))
            {
                for (int i = _items.Count + 1; this[name = "Sheet" + i] != null; i++)
                {
                }
            }
            return Attach(_workbook.Xl.AddWorksheet(name));
        }

        public void Remove(Worksheet worksheet)
        {
            _workbook.CheckStructureEditable();
            if (_items.Remove(worksheet))
            {
                worksheet.Xl.Delete();
                if (_workbook.ActiveSheet == worksheet)
                {
                    _workbook.ActiveSheet = _items.Count > 0 ? _items[0] : null;
                }
            }
        }

        public void Move(Worksheet worksheet, int newPosition)
        {
            _workbook.CheckStructureEditable();
            if (_items.Remove(worksheet))
            {
                _items.Insert(newPosition, worksheet);
                worksheet.Xl.Position = newPosition + 1;
                _workbook.RaiseWorksheetMoved(worksheet, newPosition);
            }
        }

        internal Worksheet Attach(IXLWorksheet xlSheet)
        {
            var sheet = _workbook.WorkbookSet.Factory.CreateWorksheet(xlSheet.Name, WorksheetType.Spread, _workbook);
            sheet.Attach(_workbook, xlSheet);
            _items.Add(sheet);
            _workbook.RaiseWorksheetCreated(sheet);
            return sheet;
        }

        internal void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<IWorksheet> GetEnumerator()
        {
            foreach (var sheet in _items.ToArray())
            {
                yield return sheet;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
