using System;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views
{
    /// <summary> 
    /// Calculates and stores <see cref="LayoutItem" /> objects for the rows or columns of a worksheet.
    /// </summary>
    internal sealed class LayoutModel : IntervalArray<LayoutItem>
    {
        Worksheet _worksheet;
        bool _isRowModel;
        double _totalSize;
        double _zoom;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutModel" /> class.
        /// </summary>
        /// <param name="sheet">Specifies Worksheet which are being visualized.</param>
        /// <param name="defaultSize">Specifies the default size of the column or row.</param>
        /// <param name="zoom">Specifies the zoom factor of the UI rendering.</param>
        /// <param name="isRow">Specifies whether this model works for rows or for columns.</param>
        /// <param name="maxSize">Specifies the maximum size of any column or row.</param>
        public LayoutModel(Worksheet sheet, int defaultSize, double zoom, bool isRow, double maxSize)
        {
            // NaN marks the total as not yet computed; TotalSize treats NaN as a request to derive
            // it from the last item.
            _totalSize = double.NaN;
            _worksheet = sheet;
            // At zoom 1 the default size is kept exact; otherwise it is scaled and rounded to
            // whole units, so 20 at zoom 1.25 gives 25.
            if (zoom == 1.0)
            {
                DefaultSize = defaultSize;
                _zoom = 1.0;
            }
            else
            {
                DefaultSize = Math.Round(defaultSize * zoom, MidpointRounding.AwayFromZero);
                _zoom = zoom;
            }
            _isRowModel = isRow;
            LoadData(maxSize);
        }

        /// <summary>
        /// Walks the sheet's layout runs in model order and packs only the visible runs into
        /// consecutive view indexes, so hidden rows or columns take no view index and no screen
        /// space.
        /// </summary>
        private void LoadData(double maxSize)
        {
            Worksheet sheet = _worksheet;
            LayoutManager layoutManager = sheet.LayoutManager;
            var zoom = _zoom;
            var viewPosition = 0.0;
            var viewIndex = 0;
            var count = _isRowModel ? sheet.RowCount : sheet.ColumnCount;
            layoutManager.GenerateUILayout(0, count - 1, _isRowModel, (startIndex, endIndex, sizeInt, resizable, mergePolicy) =>
            {
                // A run covers model indexes startIndex to endIndex inclusive, so 3 to 7 gives a
                // length of 5.
                int length = endIndex - startIndex + 1;
                // A zero size means the run is hidden, and it is skipped without advancing
                // viewIndex or viewPosition.
                if (sizeInt != 0)
                {
                    // The zoomed size is rounded to whole units and capped at maxSize; for
                    // example, 15 at zoom 1.5 is 22.5, which rounds to 23.
                    double size = Math.Min(maxSize, zoom == 1d ? sizeInt : Math.Round(sizeInt * zoom, MidpointRounding.AwayFromZero));
                    // Rounding can bring a small size down to zero at low zoom, and such a run is
                    // dropped as if it were hidden.
                    if (size > 0)
                    {
                        // One item is shared by the whole run; it records the run's first view
                        // index, first model index, uniform size and starting pixel position.
                        Fill(viewIndex, length, new LayoutItem(this, viewIndex, viewIndex + length - 1, startIndex, size, viewPosition, resizable, mergePolicy));
                        // Every element in a run has the same size, so the next run starts at
                        // length × size past this one; for example, 5 × 20 moves it on by 100.
                        viewPosition += length * size;
                        viewIndex += length;
                    }
                }
            });
            // Count is the number of visible elements, never more than the sheet's row or column
            // count.
            Count = Math.Min(viewIndex, count);
        }

        /// <summary>
        /// Gets or sets DefaultSize
        /// </summary>
        /// <value> DefaultSize. </value>
        public double DefaultSize { get; set; }

        /// <summary>
        /// Gets Count
        /// </summary>
        /// <value> Count. </value>
        public int Count { get; private set; }

        /// <summary>
        /// Returns the last view index held by the final interval, or -1 when nothing is visible.
        /// </summary>
        internal int GetMaxVisibleIndex()
        {
            int p = GetIntervalCount() - 1;
            if (p >= 0)
                return GetValueFromQuickAccessKey(p).Index2;
            return -1;
        }

        /// <summary>   Calculates total size of elements. </summary>
        /// <value> The total size. </value>
        public double TotalSize
        {
            get
            {
                // When the cached value is NaN, the total is rebuilt from the last element: its
                // run start plus the sizes of the elements before it in the run, plus its own
                // size.
                double value = _totalSize;
                if (double.IsNaN(value))
                {
                    int count = this.Count;
                    if (count == 0)
                    {
                        value = 0;
                    }
                    else
                    {
                        int last = count - 1;
                        LayoutItem l = this[last];
                        // For example, a run starting at 200 with Index 10 and Size 20 gives last
                        // = 12 and a total of 200 + 3 × 20 = 260.
                        value = l.BlockStartPosition + (last - l.Index + 1) * l.Size;
                    }
                }
                return value;
            }
        }
        /// <summary>   Gets the top row view index. </summary>
        /// <param name="paneRow"> The pane row. </param>
        /// <returns>   The top row view index. </returns>
        public int GetTopRowViewIndex(int paneRow)
        {
			int index = _worksheet.LayoutManager.GetPaneRow(paneRow);
			index = GetViewIndex(index);
			// When the pane's first model row is hidden, the complement of the miss gives the next
			// visible view index.
			return (index >= 0) ? index : ~index;
		}
        /// <summary>   Gets the left column view index. </summary>
        /// <param name="paneColumn">   The pane column. </param>
        /// <returns>   The left column view index. </returns>
        public int GetLeftColumnViewIndex(int paneColumn)
        {
			int index = _worksheet.LayoutManager.GetPaneColumn(paneColumn);
			index = GetViewIndex(index);
			return (index >= 0) ? index : ~index;
		}
        /// <summary>   Gets the view (display) index of element corresponding to the specified model element. </summary>
        /// <param name="modelIndex">   Zero-based index of the model. </param>
        /// <returns>   The view index. </returns>
        public int GetViewIndex(int modelIndex)
        {
            int low = 0;
            int high = ElementCount - 1;

            while (low <= high)
            {
                int middle = (low + high) >> 1;
                LayoutItem item;
                if (!TryGet(middle, out item))
                    break;

                // The bounds jump past the whole run instead of a single element, because TryGet
                // at any index within a run returns that same run.
                if (item.ModelIndex > modelIndex)
                    high = Math.Min(item.Index - 1, middle - 1);
                else if (item.ModelIndex2 < modelIndex)
                    low = Math.Max(item.Index2 + 1, middle + 1);
                else
                    return item.Index + (modelIndex - item.ModelIndex);
            }
            return ~low;
        }

        /// <summary>
        /// Converts a model range to a view range in place. It returns false when both ends fall
        /// into the same hidden gap, which leaves nothing visible. A hidden start moves to the next
        /// visible element, and a hidden end moves back to the previous one.
        /// </summary>
        public bool GetViewIndexes(ref int modelIndex, ref int modelIndex2)
        {
            modelIndex = GetViewIndex(modelIndex);
            modelIndex2 = GetViewIndex(modelIndex2);
            if (modelIndex < 0)
            {
                if (modelIndex2 < 0)
                {
                    // Equal negative results mean that no visible element lies between the two
                    // ends.
                    if (modelIndex == modelIndex2)
                        return false;
                    modelIndex = ~modelIndex;
                    modelIndex2 = ~modelIndex2 - 1;
                }
                else
                {
                    modelIndex = ~modelIndex;
                }
            }
            else if (modelIndex2 < 0)
            {
                modelIndex2 = ~modelIndex2 - 1;
            }
            return true;
        }

        /// <summary>   Gets the model (view model) index of element corresponding to the specified view element. </summary>
        /// <param name="viewIndex">Zero-based index of the view element. </param>
        /// <returns> The model index. </returns>
        public int GetModelIndex(int viewIndex)
        {
            // A negative view index has no matching model index, so -1 is returned.
            if (viewIndex < 0)
                return -1;
            var layoutItem = this[viewIndex];
            return layoutItem.ModelIndex + (viewIndex - layoutItem.Index);
        }

        /// <summary>   Gets the far estimate minimum model index generically corresponding to the specified view element. </summary>
        /// <param name="viewIndex">Zero-based index of the view element. </param>
        /// <returns>
        /// The far estimate minimum model index. </returns>
        public int GetFarestPreviousModelIndex(int viewIndex)
        {
            return viewIndex == 0 ? 0 : (GetModelIndex(viewIndex - 1) + 1);
        }

        /// <summary>   Gets the start position of element, with zero-based index, corresponding
        /// to the specified display. </summary>
        /// <param name="index">    Zero-based index of the display. </param>
        /// <returns>   The start position. </returns>
        internal double GetStartPostion(int index)
        {
            double dummy;
            return GetStartPostion(index, out dummy);
        }

        /// <summary>   Gets the start position of element, with zero-based index, corresponding
        /// to the specified display. </summary>
        /// <param name="index">    Zero-based index of the display. </param>
        /// <param name="size">     [out] The size of element at index. </param>
        /// <returns>   The start position. </returns>
        internal double GetStartPostion(int index, out double size)
        {
            if (index == Count)
            {
                size = 0;
                if (index == 0)
                    return 0;
                return GetEndPostion(index - 1);
            }
            LayoutItem layoutItem = this[index];
            size = layoutItem.Size;
            return layoutItem.BlockStartPosition + (index - layoutItem.Index) * layoutItem.Size;
        }

        /// <summary>   Gets the end position specified. </summary>
        /// <param name="index">    Zero-based index of the element. </param>
        /// <returns>   The end position. </returns>
        internal double GetEndPostion(int index)
        {
            LayoutItem layoutItem = this[index];
            return GetStartPostion(index) + layoutItem.Size;
        }

        /// <summary>   Searches for the first index backward. </summary>
        /// <param name="includeStartIndex">    Zero-based index of the include start. </param>
        /// <param name="offsetSize">           Size of the offset. </param>
        /// <param name="autoCorrect">          (optional) true to automatic correct. </param>
        /// <returns>   The found index backward. </returns>
        internal int FindIndexBackward(int includeStartIndex, double offsetSize, bool autoCorrect = true)
        {
            if (Count == 0)
                return -1;

            int startIndex = includeStartIndex;
            int key = GetQuickAccessKey(startIndex);
            if (key < 0)
                key = ~key;

            LayoutItem interval = GetValueFromQuickAccessKey(key);
            double remainSize = offsetSize;

            // Zero-sized intervals have no width to walk through, and dividing by their size
            // further on would fail, so they are skipped.
            while (interval.Size == 0)
            {
                if (--key < 0)
                {
                    if (!autoCorrect)
                        return -1;
                    return 0;
                }
                interval = GetValueFromQuickAccessKey(key);
                startIndex = interval.Index2;
            }
            // Only the part of the first interval up to includeStartIndex counts toward the
            // distance walked.
            int startIndex2 = Math.Min(interval.Index2, includeStartIndex);
            double itemsSize = (startIndex2 - interval.Index + 1) * interval.Size;
            while (remainSize > itemsSize)
            {
                remainSize -= itemsSize;
                if (--key < 0)
                {
                    if (!autoCorrect)
                        return -1;
                    return 0;
                }
                interval = GetValueFromQuickAccessKey(key);
                while (interval.Size == 0)
                {
                    if (--key < 0)
                    {
                        if (!autoCorrect)
                            return -1;
                        return 0;
                    }
                    interval = GetValueFromQuickAccessKey(key);
                }
                startIndex = interval.Index2;
                itemsSize = (interval.Index2 - interval.Index + 1) * interval.Size;
            }

            // The whole elements covered by the remaining distance are stepped back from the end
            // of the interval; for example, a remainder of 45 with a size of 20 steps back 2.
            includeStartIndex = startIndex - (int)(remainSize / interval.Size);

            return autoCorrect ? Math.Max(0, includeStartIndex) : includeStartIndex;
        }

        /// <summary>
        /// Reports whether any visible run that overlaps the model range has a merge policy. A
        /// negative modelIndex means the whole axis is checked.
        /// </summary>
        internal bool ContainsMergePolicy(int modelIndex, int modelIndex2)
        {
            int startIndex, endIndex;
            if (modelIndex < 0)
            {
                startIndex = 0;
                endIndex = Count;
            }
            else
            {
                startIndex = GetViewIndex(modelIndex);
                if (startIndex < 0)
                    startIndex = ~startIndex;
                if (modelIndex == modelIndex2)
                {
                    endIndex = startIndex;
                }
                else
                {
                    endIndex = GetViewIndex(modelIndex2);
                    if (endIndex < 0)
                        endIndex = ~endIndex - 1;
                }
            }

            int count = GetIntervalCount();
            int startKey = GetQuickAccessKey(startIndex);
            if (startKey >= 0)
            {
                do
                {
                    var val = GetValueFromQuickAccessKey(startKey);
                    if (val.MergePolicy != MergePolicy.None)
                        return true;
                    if (val.Index2 >= endIndex)
                        break;
                } while (++startKey < count);
            }
            return false;
        }

        /// <summary>   Searches for the first index forward. </summary>
        /// <param name="startIndex">   Zero-based index of the start. </param>
        /// <param name="offsetSize">   Size of the offset. </param>
        /// <param name="autoCorrect">  (optional) true to automatic correct. </param>
        /// <returns>   The found index forward. </returns>
        internal int FindIndex(int startIndex, double offsetSize, bool autoCorrect = true)
        {
            int i = Count;
            if (i == 0)
                return -1;
            if (offsetSize == 0)
                return startIndex;
            // The complement of Count tells the caller that the start lies beyond the visible
            // elements.
            if (startIndex >= i)
                return ~i;
            int count = GetIntervalCount();

            int key = GetQuickAccessKey(startIndex);
            LayoutItem interval = GetValueFromQuickAccessKey(key);
            double remainSize = offsetSize;
            while (interval.Size == 0)
            {
                if (++key >= count)
                {
                    if (!autoCorrect)
                        return Count;
                    return Count - 1;
                }
                interval = GetValueFromQuickAccessKey(key);
                startIndex = interval.Index;
            }
            double itemsSize = (interval.Index2 - startIndex + 1) * interval.Size;
            while (remainSize > itemsSize)
            {
                remainSize -= itemsSize;
                if (++key >= count)
                {
                    if (!autoCorrect)
                        return Count;
                    return Count - 1;
                }
                interval = GetValueFromQuickAccessKey(key);
                while (interval.Size == 0)
                {
                    if (++key >= count)
                    {
                        if (!autoCorrect)
                            return Count;
                        return Count - 1;
                    }
                    interval = GetValueFromQuickAccessKey(key);
                }
                startIndex = interval.Index;
                itemsSize = (interval.Index2 - startIndex + 1) * interval.Size;
            }
            // An offset that ends exactly on a boundary belongs to the earlier element. For
            // example, 40 / 20 is 2, which is reduced to 1.
            int correct = (int)Math.Floor(remainSize / interval.Size);
            if (correct * interval.Size == remainSize)
                --correct;
            startIndex += correct;

            return autoCorrect ? Math.Min(startIndex, Count - 1) : startIndex;
        }

        /// <summary>   Gets the distance between startIndex and endIndex. </summary>
        /// <param name="index">    Zero-based index of the start. </param>
        /// <param name="index2">   Zero-based index of the end. </param>
        /// <returns>   The distance. </returns>
        internal double GetDistance(int index, int index2)
        {
            return GetStartPostion(index2) - GetStartPostion(index);
        }

        /// <summary>   Gets the size of elements between index and index2. </summary>
        /// <param name="index">    Zero-based index of the start. </param>
        /// <param name="index2">   Zero-based index of the end. </param>
        /// <returns>   The size. </returns>
        internal double GetSize(int index, int index2)
        {
            return GetEndPostion(index2) - GetStartPostion(index);
        }

        internal double GetSize(int index)
        {
            return this[index].Size;
        }
    }
}
