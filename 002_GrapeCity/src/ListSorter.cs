/*
 * Sorts the items of an ItemsControl by the values of one ListColumn without reordering the items
 * themselves. It builds DisplayOrder, which maps display position to source index, and
 * InverseOrder, which maps each source index back. SetSort wraps each request in a SortOperation,
 * which runs synchronously through a hybrid quicksort over index lists and reports back through
 * its Completed event. A request made while another is running waits as the single pending
 * operation and is started later through the dispatcher. CultureAwareComparer orders strings by
 * culture and hands all other values to the default comparer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class ListSorter
{
    /// <summary>
    /// Ranges where right minus left is below this value are finished with insertion sort instead
    /// of being partitioned.
    /// </summary>
    const int sortThreshold = 15;
    ItemsControl itemsControl;

    IComparer<object> comparer;
    public ListSorter(ItemsControl s)
    {
        itemsControl = s;
    }

    public ItemsControl ItemsControl { get { return itemsControl; } }

    public int ItemCount { get { return ItemsControl == null ? 0 : ItemsControl.Items.Count; } }

    public List<int> DisplayOrder { get { return displayOrder; } }
    public List<int> InverseOrder { get { return inverseOrder; } }

    /// <summary>
    /// Created on first use with the culture that is current at that moment, then reused for all
    /// later sorts.
    /// </summary>
    IComparer<object> Comparer
    {
        get
        {
            if (comparer == null)
                comparer = new CultureAwareComparer(CultureInfo.CurrentCulture);
            return comparer;
        }
    }

    SortOperation CurrentOperation { get { return currentOperation; } }
    internal ListSortDirection? SortDirection { get { return sortDirection; } }
    internal ListColumn SortColumn { get { return sortColumn; } }

    List<int> CreateIndexList(int itemsCount)
    {
        var indexes = new List<int>();
        for (int i = 0; i < itemsCount; i++)
        {
            indexes.Add(i);
        }
        return indexes;
    }

    public void ClearSort()
    {
        SetSort(null, null);
    }

    public void SetSort(ListColumn column, ListSortDirection? direction)
    {
        // Does nothing when clearing while no column is sorted and no operation is running. A
        // request made during a running operation replaces any earlier pending one, so only the
        // latest queued request runs.
        if (column == null && SortColumn == null && CurrentOperation == null)
            return;

        var builder = new SortOperation(this, column, direction);

        if (CurrentOperation == null)
        {
            currentOperation = builder;
            StartOperation();
        }
        else
        {
            pendingOperation = builder;
        }
    }

    /// <summary>
    /// Returns the index unchanged when no sort is in place. Example: with DisplayOrder [2, 0, 1],
    /// InverseOrder is [1, 2, 0], so ToDisplayIndex(2) is 0 and ToSourceIndex(0) is 2.
    /// </summary>
    public int ToDisplayIndex(int index)
    {
        if (InverseOrder == null)
            return index;

        return InverseOrder[index];
    }

    public int ToSourceIndex(int index)
    {
        if (DisplayOrder == null)
            return index;

        return DisplayOrder[index];
    }

    object GetSortValue(int index)
    {
        // Reads the value through CurrentOperation.Column, so this is only valid while an
        // operation is running.
        object item = ItemsControl.Items[index];
        object result = CurrentOperation.Column.GetCellValue(item);
        return result;
    }

    /// <summary>
    /// Arguments are positions in Order. Nulls and DBNull sort first, and values that are not
    /// both IComparable and of one type count as equal.
    /// </summary>
    protected virtual int CompareIndices(int xIndex, int yIndex)
    {
        int result = 0;
        object xItem = GetSortValue(CurrentOperation.Order[xIndex]);
        object yItem = GetSortValue(CurrentOperation.Order[yIndex]);
        if (IsNull(xItem))
        {
            if (!IsNull(yItem))
                result = -1;
        }
        else
        {
            if (IsNull(yItem)) result = 1;
            else
            {
                IComparable xComparable = xItem as IComparable;
                IComparable yComparable = yItem as IComparable;

                if (xComparable != null && yComparable != null && xItem.GetType() == yItem.GetType())
                    result = Comparer.Compare(xItem, yItem);
            }
        }

        // Equal values fall back to the difference of their source indexes, and that result is not
        // negated below, so ties keep source order in both directions. For example, equal values
        // from sources 3 and 7 give -4. Any other nonzero result is negated unless Direction is
        // Ascending.
        if (result == 0)
            result = CurrentOperation.Order[xIndex] - CurrentOperation.Order[yIndex];
        else
        {
            //  区分正反排序的比较结果
            ListSortDirection? nullable = currentOperation.Direction;
            ListSortDirection descending = ListSortDirection.Ascending;
            if (!(nullable.GetValueOrDefault() == descending & nullable.HasValue))
                result = -result;
        }

        return result;
    }

    protected virtual void SwapIndices(int xIndex, int yIndex)
    {
        //  交换数据列表中的值，由于构建排序后不会改变数据列表，只依赖Order数组，所以约等于数据列表值交换
        int tempIndex = CurrentOperation.Order[xIndex];
        CurrentOperation.Order[xIndex] = CurrentOperation.Order[yIndex];
        CurrentOperation.Order[yIndex] = tempIndex;
    }

    void StartOperation()
    {
        // Subscribes before calling Execute because Execute raises Completed synchronously.
        if (currentOperation != null)
        {
            currentOperation.Completed += new EventHandler<SortOperation.SortCompletedEventArgs>(OnOperationCompleted);
            currentOperation.Execute();
        }
    }

    private void OnOperationCompleted(object sender, SortOperation.SortCompletedEventArgs e)
    {
        // Runs inside Execute of the finishing operation. The pending operation, if any, becomes
        // current at once, so further SetSort calls queue behind it. It is started later through
        // BeginInvoke on the control's dispatcher, or on the current thread's dispatcher when
        // there is no control.
        currentOperation.Completed -= new EventHandler<SortOperation.SortCompletedEventArgs>(OnOperationCompleted);

        currentOperation = pendingOperation;
        pendingOperation = null;

        if (currentOperation != null)
        {
            (ItemsControl != null ? ItemsControl.Dispatcher : System.Windows.Threading.Dispatcher.CurrentDispatcher)
                .BeginInvoke(new Action(() => StartPendingOperation(null)));
        }

        SortOperation builder = sender as SortOperation;

        ListColumn oldColumn = SortColumn;
        // The stored sort state changes only on success: a failed sort keeps the previous column
        // and direction, and a null direction clears the column.
        if (e.Succeeded)
        {
            sortDirection = builder.Direction;
            sortColumn = sortDirection == null ? null : builder.Column;
        }

        // IsSorting reports whether another operation is queued. CurrentColumn is the requested
        // column even when the sort failed.
        RaiseSortChanged((new SortChangedEventArgs(currentOperation != null, e.Succeeded, oldColumn, builder.Column)));
    }

    protected virtual void SortItems()
    {
        QuickSort(0, ItemsControl.Items.Count - 1);
    }

    #region Sort item

    /// <summary>
    /// Sorts positions left..right inclusive by swapping adjacent entries of Order, moving each
    /// element left until its predecessor is no longer greater.
    /// </summary>
    void InsertionSort(int left, int right)
    {
        for (int i = left + 1; i <= right; i++)
        {
            for (int j = i; j > left && CompareIndices(j - 1, j) > 0; j--)
            {
                SwapIndices(j - 1, j);
            }
        }
    }

    void QuickSort(int left, int right)
    {
        if (left >= right)
            return;

        if (right - left < sortThreshold)
        {
            InsertionSort(left, right);
            return;
        }
        // Random.Next excludes its upper bound, so the pivot is picked from left..right-2 and
        // moved to right, where it stays while the range is partitioned.
        int lop = left, hip = right - 1;
        int sepval = random.Next(lop, hip);
        SwapIndices(sepval, right);

        while (true)
        {
            while (lop < hip && CompareIndices(lop, right) < 0)
                lop++;														//  此时lop最终指向一个大于right的元素
            while (hip > lop && CompareIndices(hip, right) > 0)
                hip--;														//  此时hip最终指向一个小于right的元素
            if (lop < hip)
                SwapIndices(lop++, hip--);									//  交换lop与hip的元素，继续循环直到lop > hip; lop及之前的元素小于right及之后的都大于right
            else break;
        }

        // Once lop and hip have met, hip is compared with the pivot and swapped if greater, and
        // the range then splits at hip.
        if (CompareIndices(hip, right) > 0)
            SwapIndices(hip, right);											//  交换底部与基准

        QuickSort(left, hip);												//  hip左侧的元素递归快排
        QuickSort(hip + 1, right);                                          //  hip及右侧的元素递归快排
    }

    static public bool IsNull(object value)
    {
        // Treats both null and DBNull as missing values, so they sort together ahead of all other
        // values.
        if (value == null)
            return true;

        if (value is DBNull)
            return true;

        return false;
    }

    /// <summary>
    /// One Random per sorter, used only to pick quicksort pivots.
    /// </summary>
    Random random = new Random();
    List<int> displayOrder;
    List<int> inverseOrder;
    ListSortDirection? sortDirection = null;
    ListColumn sortColumn;
    SortOperation currentOperation;
    SortOperation pendingOperation;

    /// <summary>
    /// Raised after every completed operation, whether it succeeded or not.
    /// </summary>
    public event EventHandler<SortChangedEventArgs> SortChanged;

    protected virtual void RaiseSortChanged(SortChangedEventArgs e)
    {
        if (SortChanged != null)
            SortChanged(this, e);
    }

    public class SortChangedEventArgs : EventArgs
    {
        bool isSorting, succeeded;
        ListColumn previousColumn, currentColumn;

        public bool IsSorting { get { return isSorting; } }

        public bool Succeeded { get { return succeeded; } }

        public ListColumn PreviousColumn { get { return previousColumn; } }

        public ListColumn CurrentColumn { get { return currentColumn; } }

        public SortChangedEventArgs(bool isSorting, bool completed, ListColumn oldColumn, ListColumn newColumn)
        {
            this.isSorting = isSorting;
            succeeded = completed;
            previousColumn = oldColumn;
            currentColumn = newColumn;
        }
    }

    #endregion


    void StartPendingOperation(object state)
    {
        StartOperation();
    }

    /// <summary>
    /// Holds one sort request and, while it runs, the Order list that the sorter's compare and swap
    /// methods reach through CurrentOperation.
    /// </summary>
    private class SortOperation
    {
        ListSorter owner;
        ListColumn column;
        ListSortDirection? direction;
        List<int> order;

        public ListSorter Owner { get { return owner; } }

        public ListColumn Column { get { return column; } }
        public ListSortDirection? Direction { get { return direction; } }
        public List<int> Order { get { return order; } }

        public SortOperation(ListSorter s, ListColumn column, ListSortDirection? direction)
        {
            owner = s;
            this.column = column;
            this.direction = direction;
        }

        public void Execute()
        {
            if (Owner != null)
            {
                var succeeded = true;

                // Only a request with both a column and a direction sorts. Otherwise both order
                // lists are cleared and the list shows its source order.
                if (column != null && direction != null)
                {
                    var itemsCount = Owner.ItemCount;
                    // Order starts as the identity list 0..n-1 and is then permuted in place; with
                    // zero items it stays empty and no sorting runs.
                    order = Owner.CreateIndexList(itemsCount);
                    if (itemsCount > 0 && Direction != null)
                    {
                        try
                        {
                            Owner.SortItems();
                        }
                        catch
                        {
                            // Any exception from reading values or comparing them marks the
                            // operation as failed and leaves the previous DisplayOrder and
                            // InverseOrder in place.
                            succeeded = false;
                        }
                    }

                    if (succeeded)
                    {
                        Owner.displayOrder = order;
                        // Builds the inverse by writing each display position into the slot of its
                        // source index.
                        var indexes = Owner.CreateIndexList(itemsCount);
                        for (int i = 0; i < itemsCount; i++)
                            indexes[order[i]] = i;
                        Owner.inverseOrder = indexes;
                    }
                }
                else
                {
                    Owner.displayOrder = null;
                    Owner.inverseOrder = null;
                }
                // Completed is raised whether or not the sort succeeded, and also after a clear.
                RaiseCompleted(new SortCompletedEventArgs(succeeded));
            }
        }

        public event EventHandler<SortCompletedEventArgs> Completed;

        protected virtual void RaiseCompleted(SortCompletedEventArgs e)
        {
            if (Completed != null)
                Completed(this, e);
        }

        internal class SortCompletedEventArgs : EventArgs
        {
            bool succeeded;

            public bool Succeeded { get { return succeeded; } set { succeeded = value; } }

            public SortCompletedEventArgs(bool completed) { Succeeded = completed; }
        }
    }
}

internal class CultureAwareComparer : IComparer<object>
{
    CultureInfo culture;

    public CultureAwareComparer(CultureInfo culture)
    {
        this.culture = culture;
    }

    public int Compare(object x, object y)
    {
        // Strings are compared with a case-sensitive comparer for the stored culture, created on
        // each call. Any other pair of values goes to Comparer<object>.Default.
        if (x is string && y is string && culture != null)
        {
            var comparer = StringComparer.Create(culture, false);
            return comparer.Compare(x as string, y as string);
        }

        return Comparer<object>.Default.Compare(x, y);
    }
}
