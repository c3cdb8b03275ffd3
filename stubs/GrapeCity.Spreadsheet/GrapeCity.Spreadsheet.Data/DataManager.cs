// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace GrapeCity.Spreadsheet.Data
{
    /// <summary>
    /// Binds a worksheet to a data source: each item is a row and each property of the item type
    /// a column, in the order the type declares them. Values are checked against the property's
    /// data annotations.
    /// </summary>
    public partial class DataManager
    {
        private readonly Worksheet _worksheet;
        private object _dataSource;
        private PropertyDescriptorCollection _columns = PropertyDescriptorCollection.Empty;

        public DataManager()
        {
            NewRowPosition = NewRowPosition.Bottom;
        }

        internal DataManager(Worksheet worksheet) : this()
        {
            _worksheet = worksheet;
        }

        /// <summary>The bound list; setting it works out the item type (from the rows the view reads from it) and the bound columns.</summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                UI.UIManager ui = _worksheet?.WorkbookSet?.UIManager;
                ItemType = FindItemType(value, ui?.SourceRows(value));
                ITypedList typed = value as ITypedList;
                _columns = typed != null ? typed.GetItemProperties(null)
                    : ItemType != null ? TypeDescriptor.GetProperties(ItemType) : PropertyDescriptorCollection.Empty;
            }
        }

        /// <summary>The type of the source's items; null when it cannot be told.</summary>
        public Type ItemType { get; private set; }

        /// <summary>Where the row for entering a new item is shown.</summary>
        public NewRowPosition NewRowPosition { get; set; }

        /// <summary>Whether new items may be added to the source: a list that is neither fixed-size nor read-only, or a binding list that allows new items.</summary>
        public bool DataAllowAddNew
        {
            get
            {
                IBindingList binding = _dataSource as IBindingList;
                if (binding != null)
                {
                    return binding.AllowNew;
                }
                IList list = _dataSource as IList;
                return list != null && !list.IsFixedSize && !list.IsReadOnly;
            }
        }

        /// <summary>
        /// Adds a filled new data row (values by column) to the source: the view makes the item,
        /// a list that does not hold it yet takes it at its end, each bound column's value that
        /// fits its property (or converts to its type) is set on it, and the sheet grows by the
        /// row where the new row stood, which takes the values. False when no item could be made.
        /// </summary>
        public bool AddNewItem(object[] values)
        {
            UI.UIManager ui = _worksheet?.WorkbookSet?.UIManager;
            object item;
            if (ui == null || !ui.CreateNewItem(_worksheet, out item))
            {
                return false;
            }
            IList list = ui.SourceRows(_dataSource);
            if (list != null && !list.IsReadOnly && !list.IsFixedSize && !list.Contains(item))
            {
                list.Add(item);
            }
            int row = NewRowPosition == NewRowPosition.Bottom ? _worksheet.RowCount : 0;
            if (row == 0)
            {
                _worksheet.InsertRows(0, 1);
            }
            else
            {
                _worksheet.RowCount++;
            }
            for (int column = 0; column < values.Length; column++)
            {
                object value = values[column];
                if (value == null)
                {
                    continue;
                }
                if (IsColumnBound(column))
                {
                    PropertyDescriptor property = _columns[column];
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    // A value of another kind (a number typed for a whole-number property) is
                    // converted to the property's type, as an edit of a bound cell is.
                    var cellValue = new CalcEngine.CellValue();
                    cellValue.SetValue(value);
                    object converted = Commands.CellEditCommand.TryCorrectValueByColumnType(_worksheet, cellValue, type, null, 0);
                    if (!property.IsReadOnly && type.IsInstanceOfType(converted))
                    {
                        property.SetValue(item, converted);
                    }
                }
                _worksheet.Xl.Cell(row + 1, column + 1).Value = CellRange.ToCellValue(value);
            }
            _worksheet.Workbook?.OnCellsChanged();
            return true;
        }

        /// <summary>Bound columns can be moved unless the source fixes their order itself (a typed list such as a data table).</summary>
        public bool IsMoveableColumn()
        {
            return !(_dataSource is ITypedList);
        }

        public bool IsColumnBound(int column)
        {
            return column >= 0 && column < _columns.Count;
        }

        /// <summary>The type of a bound column's property; null for an unbound column.</summary>
        public Type GetDataColumnType(int column)
        {
            return IsColumnBound(column) ? _columns[column].PropertyType : null;
        }

        /// <summary>The header text of a bound column: the property's display name.</summary>
        public string GetDataColumnCaption(int column)
        {
            return IsColumnBound(column) ? _columns[column].DisplayName : null;
        }

        /// <summary>
        /// Whether the value may go into the cell: for a bound column it is checked against the
        /// property's validation attributes (Required, Range, StringLength, ...); error gets the
        /// first message.
        /// </summary>
        public bool IsValidValue(int row, int column, object value, out string error)
        {
            error = null;
            if (!IsColumnBound(column))
            {
                return true;
            }
            PropertyDescriptor property = _columns[column];
            var attributes = property.Attributes.OfType<ValidationAttribute>();
            var context = new ValidationContext(new object()) { DisplayName = property.DisplayName, MemberName = property.Name };
            foreach (ValidationAttribute attribute in attributes)
            {
                ValidationResult result = attribute.GetValidationResult(value, context);
                if (result != ValidationResult.Success)
                {
                    error = result.ErrorMessage;
                    return false;
                }
            }
            return true;
        }

        private static Type FindItemType(object source, IList rows)
        {
            if (source == null)
            {
                return null;
            }
            foreach (Type i in source.GetType().GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    return i.GetGenericArguments()[0];
                }
            }
            IEnumerable items = rows ?? source as IEnumerable;
            if (items != null)
            {
                foreach (object item in items)
                {
                    if (item != null)
                    {
                        return item.GetType();
                    }
                }
            }
            return null;
        }
    }
}
