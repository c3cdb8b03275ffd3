/*
 * Looks up item containers for a GcListBox by display index, translating each index through the
 * list's ListSorter. Callers therefore work in sorted order while the ItemContainerGenerator works
 * in source order. On request, it forces generation of containers that are not yet realized. A
 * GenerationCursor, created by BeginGeneration and cleared on Dispose, lets callers step through
 * containers one at a time with GetNextContainer. Only one cursor may exist at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class ListBoxContainerHelper
{
    /// <summary>
    /// Number of containers generated forward from the requested index when its container is not
    /// yet realized.
    /// </summary>
    const int deviation = 5;
    GcListBox owner;
    GenerationCursor cursor;

    public ListBoxContainerHelper(GcListBox s)
    {
        owner = s;
    }

    GcListBox ListBox { get { return owner; } }
    IItemContainerGenerator Generator { get { return owner.ItemContainerGenerator; } }
    ItemContainerGenerator ContainerGenerator { get { return owner.ItemContainerGenerator; } }
    ListSorter Sorter { get { return owner.Sorter; } }
    int ItemCount { get { return owner.Items.Count; } }

    public DependencyObject GetContainer(int index, bool notRealized)
    {
        return GetContainer(index, GeneratorDirection.Forward, notRealized);
    }

    public DependencyObject GetContainer(int index, GeneratorDirection direction, bool notRealized)
    {
        // Returns null for an index outside 0..Items.Count-1. When notRealized is false, an
        // unrealized item also yields null.
        if (index < 0 || index >= ListBox.Items.Count)
            return null;

        int realIndex = Sorter.ToSourceIndex(index);

        DependencyObject container = (DependencyObject)ContainerGenerator.ContainerFromIndex(realIndex);
        if (container != null || !notRealized)
            return container;

        IItemContainerGenerator fakeGenerator = Generator;
        // Generation starts at the source position and runs forward. It prepares only newly
        // created containers and stops early when the generator runs out of items. The
        // ContainerFromIndex call afterwards re-reads the requested container.
        using (fakeGenerator.StartAt(fakeGenerator.GeneratorPositionFromIndex(realIndex), GeneratorDirection.Forward, true))
        {
            for (int count = 0; count < deviation; count++)
            {
                bool isNewItem;
                container = (DependencyObject)fakeGenerator.GenerateNext(out isNewItem);

                if (container == null)
                    break;

                if (isNewItem)
                    fakeGenerator.PrepareItemContainer(container);
            }
        }

        container = (DependencyObject)ContainerGenerator.ContainerFromIndex(realIndex);

        return container;
    }

    public int GetIndex(DependencyObject container)
    {
        // Inverse of GetContainer: the generator returns a source index, or a negative value for
        // an unknown container, which becomes -1. The index is mapped to display order only while
        // a sort direction is set.
        int index = ContainerGenerator.IndexFromContainer(container);

        if (index < 0)
            return -1;

        if (Sorter.SortDirection != null)
            index = Sorter.ToDisplayIndex(index);

        return index;
    }

    public GenerationCursor BeginGeneration(int startAt, GeneratorDirection direction)
    {
        // Throws if a cursor is already active, so the returned cursor must be disposed, for
        // example with a using block, before another one is started.
        if (cursor != null)
        {
            throw new InvalidOperationException();
        }
        cursor = new GenerationCursor(this, startAt, direction);
        return cursor;
    }

    /// <summary>
    /// 获取一个item。
    /// </summary>
    /// <returns>一个item的容器</returns>
    public DependencyObject GetNextContainer()
    {
        return GetNextContainer(true);
    }

    /// <summary>
    /// 获取一个item。
    /// </summary>
    /// <returns>一个item的容器</returns>
    public DependencyObject GetNextContainer(bool notRealized)
    {
        if (cursor == null)
        {
            throw new NotSupportedException();
        }

        // The cursor moves one step after every call, even when the container is null, so stepping
        // past either end keeps returning null.
        var result = GetContainer(cursor.Position, cursor.Direction, notRealized);
        if (cursor.Direction == GeneratorDirection.Forward)
            cursor.Position++;
        else
            cursor.Position--;

        return result;
    }

    public class GenerationCursor : IDisposable
    {
        ListBoxContainerHelper owner;
        int position;
        GeneratorDirection direction;

        public int Position { get { return position; } set { position = value; } }
        public GeneratorDirection Direction { get { return direction; } }

        public GenerationCursor(ListBoxContainerHelper s, int startAt, GeneratorDirection direction)
        {
            owner = s;
            position = startAt;
            this.direction = direction;
        }

        public void Dispose()
        {
            // Clears the owner's cursor so that BeginGeneration can be called again.
            owner.cursor = null;
        }
    }
}
