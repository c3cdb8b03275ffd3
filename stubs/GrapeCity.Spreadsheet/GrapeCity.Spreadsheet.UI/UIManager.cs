// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Spreadsheet.UI
{
    /// <summary>
    /// The view side of a workbook set: the engine tells it what changed (data, visibility, shapes,
    /// the active sheet, executed commands) and the view overrides what it needs. Data changes
    /// made while the set is updating are held back; when they are handed on, OnDataChanged gets
    /// the first and reads the others with GetRemainedDataChanged (RemainedDataChangedCount of
    /// them), so it can redraw them together.
    /// </summary>
    public abstract partial class UIManager
    {
        private readonly List<Tuple<IWorksheet, Reference, ActionCategory>> _pendingDataChanges =
            new List<Tuple<IWorksheet, Reference, ActionCategory>>();
        private List<Tuple<IWorksheet, Reference, ActionCategory>> _remainedDataChanges =
            new List<Tuple<IWorksheet, Reference, ActionCategory>>();

        protected UIManager()
        {
        }

        public WorkbookSet WorkbookSet { get; internal set; }

        /// <summary>How many held-back data changes come with the one OnDataChanged is handling.</summary>
        protected int RemainedDataChangedCount
        {
            get { return _remainedDataChanges.Count; }
        }

        /// <summary>One of the held-back data changes that come with the one OnDataChanged is handling.</summary>
        protected void GetRemainedDataChanged(int index, out IWorksheet worksheet, out int row, out int column, out int row2, out int column2, out ActionCategory category)
        {
            Tuple<IWorksheet, Reference, ActionCategory> change = _remainedDataChanges[index];
            worksheet = change.Item1;
            row = change.Item2.Row;
            column = change.Item2.Column;
            row2 = change.Item2.Row2;
            column2 = change.Item2.Column2;
            category = change.Item3;
        }

        /// <summary>Tells the view that the active sheet changed, so it redraws everything.</summary>
        public void SheetActivateChanged()
        {
            Invalidate(null, -1, -1, -1, -1, ActionCategory.InvalidateAll);
        }

        /// <summary>Reports a change of cell data; while the set is updating it is held back.</summary>
        internal void DataChanged(IWorksheet worksheet, int row, int column, int row2, int column2, ActionCategory category)
        {
            if (WorkbookSet != null && WorkbookSet.IsUpdating)
            {
                _pendingDataChanges.Add(Tuple.Create(worksheet, new Reference(row, column, row2, column2), category));
                return;
            }
            OnDataChanged(worksheet, row, column, row2, column2, category);
        }

        /// <summary>Hands on the data changes held back while the set was updating, all in one OnDataChanged.</summary>
        internal void FlushDataChanges()
        {
            if (_pendingDataChanges.Count == 0)
            {
                return;
            }
            Tuple<IWorksheet, Reference, ActionCategory> first = _pendingDataChanges[0];
            _remainedDataChanges = _pendingDataChanges.GetRange(1, _pendingDataChanges.Count - 1);
            _pendingDataChanges.Clear();
            try
            {
                Reference r = first.Item2;
                OnDataChanged(first.Item1, r.Row, r.Column, r.Row2, r.Column2, first.Item3);
            }
            finally
            {
                _remainedDataChanges = new List<Tuple<IWorksheet, Reference, ActionCategory>>();
            }
        }

        internal void ExecutedCommand(ref CommandResult result)
        {
            OnExecutedCommand(ref result);
        }

        internal bool ActivatingSheet(ISheet sheet)
        {
            return BeforeActivateSheet(sheet);
        }

        internal void SheetActivated(ISheet sheet)
        {
            AfterActivateSheet(sheet);
        }

        /// <summary>Tells the view that rows (isColumn false) or columns from first to last changed size or visibility.</summary>
        internal void RowColumnLayoutChanged(IWorksheet worksheet, bool isColumn, int first, int last)
        {
            if (isColumn)
            {
                OnColumnVisibilityChanged(worksheet, first, last);
            }
            else
            {
                OnRowVisibilityChanged(worksheet, first, last, true);
            }
        }

        /// <summary>
        /// Tells the view the active cell moved; to scroll it into sight, the move is handed on as
        /// a select-and-scroll result over the sheet's selection.
        /// </summary>
        internal void ActiveCellChanged(Worksheet worksheet, int row, int column, bool moveViewport)
        {
            OnActiveCellChanged(worksheet, row, column);
            if (moveViewport)
            {
                Reference[] selections = worksheet.View.GetSelections(true);
                var result = new CommandResult(true, CommandActions.SelectAndScroll, worksheet,
                    selections.Length > 0 ? selections : new[] { new Reference(row, column, row, column) }, new CellReference(row, column));
                OnExecutedCommand(ref result);
            }
        }

        /// <summary>Wakes the view when the set's updating ends, so it redraws.</summary>
        internal void WakeUp()
        {
            Awake();
        }

        internal void ShapeChanged(IWorksheet worksheet, ShapeEventArgs e)
        {
            OnShapeChanged(worksheet, e);
        }

        /// <summary>Asks the view to draw a changed drawing object again.</summary>
        internal void ShapeInvalidated(Worksheet worksheet, DrawingObject shape)
        {
            Invalidate(worksheet, shape);
        }

        /// <summary>The rows of a data source bound to a sheet; null when the view cannot bind it.</summary>
        internal IList SourceRows(object source)
        {
            return source != null && ResolveDataSource(source) ? GetSourceCollectionList(source) : null;
        }

        /// <summary>The item a filled new data row becomes, made by the view (<see cref="AddNewItem"/>).</summary>
        internal bool CreateNewItem(Worksheet worksheet, out object newItem)
        {
            return AddNewItem(worksheet, out newItem);
        }

        /// <summary>Tells the view that a circular reference was made (true) or removed.</summary>
        internal void CircularChanged(bool detected)
        {
            OnCircularChanged(detected);
        }

        /// <summary>Tells the view that a formula's result changed when the workbook was recalculated (held back while the set is updating).</summary>
        internal void FormulaResultChanged(IWorksheet worksheet, int row, int column)
        {
            if (WorkbookSet != null && WorkbookSet.IsUpdating)
            {
                DataChanged(worksheet, row, column, row, column, ActionCategory.InvalidateFormula);
                return;
            }
            OnDataChanged(worksheet, row, column);
        }

        internal bool InvalidCellsFound(IWorksheet worksheet, CellReference[] invalidCells)
        {
            return CircleInvalid(worksheet, invalidCells);
        }

        /// <summary>Called when the view is to wake up and redraw after being idle.</summary>
        protected virtual void Awake()
        {
        }

        protected virtual void OnShapeChanged(IWorksheet worksheet, ShapeEventArgs e)
        {
        }

        protected virtual void OnCircularChanged(bool detected)
        {
        }

        protected virtual void OnCircularCellChanged(ref WorksheetReference reference, bool included)
        {
        }

        protected virtual void OnDataChanged(IWorksheet worksheet, int row, int column)
        {
            OnDataChanged(worksheet, row, column, row, column, ActionCategory.Data);
        }

        /// <summary>Redraws the changed cells, and those of the held-back changes that come with them.</summary>
        protected virtual void OnDataChanged(IWorksheet worksheet, int row, int column, int row2, int column2, ActionCategory invalidateCategory = ActionCategory.None)
        {
            Invalidate(worksheet, row, column, row2, column2, invalidateCategory);
            for (int i = 0; i < RemainedDataChangedCount; i++)
            {
                GetRemainedDataChanged(i, out worksheet, out row, out column, out row2, out column2, out invalidateCategory);
                Invalidate(worksheet, row, column, row2, column2, invalidateCategory);
            }
        }

        protected virtual void OnColumnVisibilityChanged(IWorksheet worksheet, int column, int column2)
        {
        }

        protected virtual void OnRowVisibilityChanged(IWorksheet worksheet, int row, int row2, bool fireEvent)
        {
        }

        /// <summary>Asked before another sheet becomes active; false keeps the current one.</summary>
        protected virtual bool BeforeActivateSheet(ISheet worksheet)
        {
            return true;
        }

        protected virtual void AfterActivateSheet(ISheet worksheet)
        {
        }

        protected virtual void OnActiveCellChanged(IWorksheet worksheet, int row, int column)
        {
        }

        /// <summary>Asks the view to redraw the cells given; -1 stands for every row or column.</summary>
        protected virtual void Invalidate(IWorksheet changedWorksheet, int row, int column, int row2, int column2, ActionCategory category = ActionCategory.None, object context = null)
        {
        }

        /// <summary>Asks the view to redraw one drawing object, or all of a sheet's when it is null.</summary>
        protected virtual void Invalidate(Worksheet worksheet, DrawingObject shape)
        {
        }

        protected virtual void OnExecutedCommand(ref CommandResult result)
        {
        }

        /// <summary>Marks the cells that fail data validation; false when the view cannot show them.</summary>
        protected virtual bool CircleInvalid(IWorksheet worksheet, CellReference[] invalidCells)
        {
            return false;
        }

        /// <summary>Makes the cell type for a data column of the given type; null leaves the cells plain.</summary>
        protected virtual ICellType GenerateCellType(Type type)
        {
            return null;
        }

        /// <summary>Whether the object can be bound as a data source.</summary>
        protected virtual bool ResolveDataSource(object source)
        {
            return source is IList || source is IListSource || source is IEnumerable;
        }

        /// <summary>The rows of a data source as a list, or null when it has none.</summary>
        protected virtual IList GetSourceCollectionList(object source)
        {
            IListSource listSource = source as IListSource;
            if (listSource != null)
            {
                return listSource.GetList();
            }
            return source as IList;
        }

        /// <summary>Adds a new item to the sheet's data source; false when the source cannot grow.</summary>
        protected virtual bool AddNewItem(Worksheet worksheet, out object newItem)
        {
            newItem = null;
            return false;
        }

        /// <summary>Reads the pixel size of a picture; false when the data is not a picture the view can read.</summary>
        protected virtual bool ResolveImageData(IMedia media, out int width, out int height)
        {
            width = 0;
            height = 0;
            return false;
        }

        /// <summary>Opens a picture file by its path; null when there is no such file.</summary>
        protected virtual Stream ResolveImageData(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            return File.OpenRead(path);
        }
    }
}
