/*
 * Records a cell's selection so that it can be matched later, even after the cell's row item is
 * gone from memory. The constructor stores the column definition, weak references to the cell
 * content and to the row's data item, and that item's hash code. When the row has no item, the row
 * itself is used instead. The two IsEqual overloads match this record against another record or
 * against a live cell.
 */
using System;
namespace DevComponents.WPF.Controls
{
    public class AdvCellSelectionData
    {
        #region Internal Implementation

        private WeakReference _rowItem;
        private WeakReference _cellContent;
        /// <summary>
        /// Taken at construction, this hash lets matching go on after the weak row target has been
        /// collected.
        /// </summary>
        private int _rowItemHashcode = 0;
        private ColumnDefinition _def;
        #endregion



        #region Constructor
        public AdvCellSelectionData(AdvCellControl cell)
        {
            this.Definition = cell.CellDefinition;
            _cellContent = new WeakReference(cell.Content);
            if (cell.ParentRow.Item != null)
            {
                _rowItem = new WeakReference(cell.ParentRow.Item);
                _rowItemHashcode = cell.ParentRow.Item.GetHashCode();
            }
            else
            {
                _rowItem = new WeakReference(cell.ParentRow);
                _rowItemHashcode = cell.ParentRow.GetHashCode();
            }
        }
        #endregion

        #region Public Properties
        public object CellContent
        {
            get
            {
                return _cellContent.Target;
            }
        }

        public ColumnDefinition Definition
        {
            get { return _def; }
            private set { _def = value; }
        }

        public object RowItem
        {
            get
            {
                return _rowItem.Target;
            }
        }
        #endregion


        #region Internal Implementation
        /// <summary>
        /// Only the column definition and the stored hash are compared, so distinct row items with
        /// equal hash codes count as the same cell.
        /// </summary>
        public bool IsEqual(AdvCellSelectionData other)
        {
            if (other == null)
                return false;
            if (other.Definition != this.Definition)
                return false;
            if (other._rowItemHashcode != _rowItemHashcode)
                return false;
            return true;
        }
        public bool IsEqual(AdvCellControl cell)
        {
            bool retValue = cell.CellDefinition == this.Definition;
            if (retValue)
            {
                object rowItem = this.RowItem;
                if (cell.ParentRow.Item != null)
                {
                    // While the stored item is alive it is compared by reference; once collected,
                    // the stored hash is used instead.
                    if (rowItem != null)
                    {
                        retValue = cell.ParentRow.Item == rowItem;
                    }
                    else
                    {
                        retValue = cell.ParentRow.Item.GetHashCode() == _rowItemHashcode;
                    }
                }
                else
                {
                    // The row control itself is compared here, which gives false if the stored
                    // target has been collected.
                    retValue = cell.ParentRow == rowItem;
                }
            }
            return retValue;
        }

        #endregion

    }
}
