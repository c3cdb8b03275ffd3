// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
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

        /// <summary>
        /// Defines a name for a formula or reference text; the formulas follow it. A name reading itself, straight or through
        /// other names, is refused (ArgumentException): ClosedXML would evaluate a formula using it without end.
        /// </summary>
        public IName Add(string name, string refersTo)
        {
            string formula = refersTo.StartsWith("=") ? refersTo.Substring(1) : refersTo;
            if (Reads(formula, name, new HashSet<string>(StringComparer.OrdinalIgnoreCase)))
            {
                throw new ArgumentException("The name '" + name + "' refers to itself.");
            }
            var added = new Name(_workbook, _workbook.Xl.DefinedNames.Add(name, formula));
            _workbook.OnCellsChanged();
            return added;
        }

        /// <summary>True when the formula (its texts, sheet names and table columns aside) reads the name, or a defined name reading it.</summary>
        private bool Reads(string formula, string name, HashSet<string> seen)
        {
            string plain = Regex.Replace(formula, "\"[^\"]*\"|'(?:[^']|'')*'!|\\[[^\\]]*\\]", string.Empty);
            foreach (Match m in Regex.Matches(plain, @"(?<![\w.!$\\])[A-Za-z_\\][\w.\\]*(?![\w.\\]*[(!$])"))
            {
                if (string.Equals(m.Value, name, StringComparison.OrdinalIgnoreCase)
                    || (seen.Add(m.Value) && _workbook.Xl.DefinedNames.TryGetValue(m.Value, out IXLDefinedName defined) && Reads(defined.RefersTo, name, seen)))
                {
                    return true;
                }
            }
            return false;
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
