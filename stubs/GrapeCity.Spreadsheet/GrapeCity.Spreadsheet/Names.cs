// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The defined names of a workbook, over the ClosedXML workbook's defined names.</summary>
    public partial class Names : IEnumerable<IName>
    {
        private readonly Workbook _workbook;

        internal Names(Workbook workbook)
        {
            _workbook = workbook;
        }

        /// <summary>The name, or null when the workbook defines none by that text.</summary>
        public IName this[string name]
        {
            get
            {
                return _workbook.Xl.DefinedNames.TryGetValue(name, out IXLDefinedName defined) ? new Name(_workbook, defined) : null;
            }
        }

        /// <summary>Defines a name for a formula or reference text; the formulas follow it.</summary>
        public IName Add(string name, string refersTo)
        {
            var added = new Name(_workbook, _workbook.Xl.DefinedNames.Add(name, refersTo.StartsWith("=") ? refersTo.Substring(1) : refersTo));
            _workbook.OnCellsChanged();
            return added;
        }

        public IEnumerator<IName> GetEnumerator()
        {
            return _workbook.Xl.DefinedNames.Select(d => (IName)new Name(_workbook, d)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private sealed class Name : IName
        {
            private readonly Workbook _workbook;
            private readonly IXLDefinedName _defined;

            internal Name(Workbook workbook, IXLDefinedName defined)
            {
                _workbook = workbook;
                _defined = defined;
            }

            string IName.Name
            {
                get { return _defined.Name; }
            }

            string IName.RefersTo
            {
                get { return "=" + _defined.RefersTo; }
            }

            void IName.Delete()
            {
                // While the name still tells which sheet it reads (see Workbook.KeepFormulaSheets).
                _workbook.KeepFormulaSheets();
                _defined.Delete();
                _workbook.OnCellsChanged();
            }
        }
    }
}
