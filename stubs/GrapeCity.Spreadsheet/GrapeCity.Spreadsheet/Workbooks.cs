// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet.IO.OpenXml;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// The workbooks of a set. Opening reads an .xlsx package through ClosedXML.
    /// </summary>
    public partial class Workbooks : IEnumerable<IWorkbook>
    {
        /// <summary>The workbook last saved to each stream.</summary>
        private static readonly ConditionalWeakTable<Stream, Workbook> SavedTo = new ConditionalWeakTable<Stream, Workbook>();

        private readonly WorkbookSet _workbookSet;
        private readonly List<Workbook> _items = new List<Workbook>();

        internal Workbooks(WorkbookSet workbookSet)
        {
            _workbookSet = workbookSet;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public IWorkbook this[string name]
        {
            get { return _items.Find(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>Adds a blank workbook with one worksheet.</summary>
        public IWorkbook Add()
        {
            return Add(NextName());
        }

        public IWorkbook Add(string name)
        {
            var workbook = _workbookSet.Factory.CreateWorkbook(_workbookSet);
            workbook.Name = string.IsNullOrEmpty(name) ? NextName() : name;
            workbook.InitializeBlank();
            _items.Add(workbook);
            return workbook;
        }

        /// <summary>
        /// Opens a workbook file. A missing file throws as File.Open does; a file that is there but
        /// can't be read gives null, which the control's open takes for a failed load.
        /// </summary>
        public IWorkbook Open(string filename, ImportContext context = null)
        {
            context = context ?? new ImportContext();
            FileStream stream;
            try
            {
                stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception) when (File.Exists(filename))
            {
                return null;
            }
            using (stream)
            {
                var workbook = Load(stream, context);
                if (workbook != null)
                {
                    workbook.Name = Path.GetFileName(filename);
                    workbook.FullName = Path.GetFullPath(filename);
                }
                return workbook;
            }
        }

        public IWorkbook Open(Stream stream, ImportContext context = null, bool closeStream = true)
        {
            context = context ?? new ImportContext();
            try
            {
                var workbook = Load(stream, context);
                if (workbook == null)
                {
                    return null;
                }
                if (stream is FileStream fileStream)
                {
                    workbook.Name = Path.GetFileName(fileStream.Name);
                    workbook.FullName = fileStream.Name;
                }
                else
                {
                    workbook.Name = NextName();
                }
                TakeSelections(stream, workbook);
                return workbook;
            }
            finally
            {
                if (closeStream)
                {
                    stream.Dispose();
                }
            }
        }

        private Workbook Load(Stream stream, ImportContext context)
        {
            // ClosedXML copies untouched parts from the source stream when saving, so it reads a
            // copy that lives as long as the workbook.
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            XLWorkbook xl;
            try
            {
                xl = new XLWorkbook(copy);
            }
            catch (Exception)
            {
                // Not a workbook ClosedXML can read: no workbook, and the control puts a blank one
                // in its place.
                return null;
            }
            // The file's calculation mode becomes the set's.
            _workbookSet.CalculationEngine.Calculation = xl.CalculateMode == XLCalculateMode.Manual ? Calculation.Manual : Calculation.Automatic;
            var workbook = _workbookSet.Factory.CreateWorkbook(_workbookSet);
            workbook.Load(xl, context);
            ExtensionPart.Read(workbook, new MemoryStream(copy.ToArray()), context);
            AutoFilter.Read(workbook, new MemoryStream(copy.ToArray()));
            _items.Add(workbook);
            return workbook;
        }

        internal static void Saved(Stream stream, Workbook workbook)
        {
            SavedTo.AddOrUpdate(stream, workbook);
        }

        /// <summary>
        /// A workbook opened again from the stream it was saved to, while that one is still open,
        /// takes its sheets' selections, which the file does not keep.
        /// </summary>
        private static void TakeSelections(Stream stream, Workbook workbook)
        {
            Workbook source;
            if (!SavedTo.TryGetValue(stream, out source) || !source.WorkbookSet.Workbooks._items.Contains(source))
            {
                return;
            }
            foreach (Worksheet sheet in source.Worksheets)
            {
                Worksheet copy = workbook.Worksheets[sheet.Name];
                if (copy != null)
                {
                    copy.View.CopySelection(sheet.View);
                }
            }
        }

        internal void Remove(Workbook workbook)
        {
            if (_items.Remove(workbook))
            {
                _workbookSet.RaiseWorkbookRemoved(workbook);
            }
        }

        private string NextName()
        {
            for (int i = 1; ; i++)
            {
                var name = "Book" + i;
                if (this[name] == null)
                {
                    return name;
                }
            }
        }

        public IEnumerator<IWorkbook> GetEnumerator()
        {
            foreach (var workbook in _items.ToArray())
            {
                yield return workbook;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
