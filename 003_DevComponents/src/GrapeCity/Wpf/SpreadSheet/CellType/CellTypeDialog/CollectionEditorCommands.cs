using System;
using System.Collections;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The commands of the collection editor's buttons. Each one changes the live collection and the
    /// editor's item list together and marks the layout as modified, so that a cancel restores it.
    /// </summary>
    public class CollectionEditorCommands
    {
        private readonly CollectionEditor editor;

        public CollectionEditorCommands(CollectionEditor editor)
        {
            this.editor = editor;
            this.AddCommand = new EditorCommand(p => this.Add(), p => this.CanChangeSize && this.editor.selectCombo.SelectedItem != null);
            this.RemoveCommand = new EditorCommand(p => this.Remove(), p => this.CanChangeSize && this.editor.itemList.SelectedItem != null);
            this.MoveUpCommand = new EditorCommand(p => this.Move(-1), p => this.CanMove(-1));
            this.MoveDownCommand = new EditorCommand(p => this.Move(1), p => this.CanMove(1));
        }

        public EditorCommand AddCommand { get; private set; }

        public EditorCommand RemoveCommand { get; private set; }

        public EditorCommand MoveUpCommand { get; private set; }

        public EditorCommand MoveDownCommand { get; private set; }

        private bool CanChangeSize
        {
            get
            {
                IList collection = this.editor.Collection;
                return collection != null && !collection.IsFixedSize && !collection.IsReadOnly;
            }
        }

        /// <summary>
        /// Adds a new instance of the type chosen in the combo box and selects it.
        /// </summary>
        private void Add()
        {
            Type type = (Type)((ComboBoxItem)this.editor.selectCombo.SelectedItem).Tag;
            object item = Activator.CreateInstance(type);
            this.editor.Collection.Add(item);
            ListBoxItem listItem = new ListBoxItem();
            listItem.Content = type.Name;
            listItem.Tag = item;
            this.editor.itemList.Items.Add(listItem);
            this.editor.CollectionLayoutModify = true;
            this.editor.itemList.SelectedItem = listItem;
        }

        private void Remove()
        {
            ListBoxItem listItem = (ListBoxItem)this.editor.itemList.SelectedItem;
            this.editor.Collection.RemoveAt(IndexOf(this.editor.Collection, listItem.Tag));
            this.editor.CollectionLayoutModify = true;
            this.editor.itemList.Items.Remove(listItem);
        }

        private bool CanMove(int offset)
        {
            IList collection = this.editor.Collection;
            int index = this.editor.itemList.SelectedIndex + offset;
            // A cancel copies the original order back with Clear and Add, which a fixed-size
            // collection refuses, so its items stay where they are.
            return collection != null && !collection.IsFixedSize && !collection.IsReadOnly && this.editor.itemList.SelectedIndex >= 0 &&
                index >= 0 && index < this.editor.itemList.Items.Count;
        }

        /// <summary>
        /// Swaps the selected item with its neighbour in the list and in the collection, where the
        /// two may stand at other indexes when the collection holds nulls.
        /// </summary>
        private void Move(int offset)
        {
            IList collection = this.editor.Collection;
            int index = this.editor.itemList.SelectedIndex;
            ListBoxItem listItem = (ListBoxItem)this.editor.itemList.Items[index];
            ListBoxItem other = (ListBoxItem)this.editor.itemList.Items[index + offset];
            int itemIndex = IndexOf(collection, listItem.Tag);
            int otherIndex = IndexOf(collection, other.Tag);
            collection[otherIndex] = listItem.Tag;
            collection[itemIndex] = other.Tag;
            this.editor.CollectionLayoutModify = true;
            this.editor.itemList.Items.RemoveAt(index);
            this.editor.itemList.Items.Insert(index + offset, listItem);
            this.editor.itemList.SelectedItem = listItem;
        }

        /// <summary>
        /// The index of the item itself, not of the first item equal to it; a value-type item,
        /// boxed anew on each read, is found by equality.
        /// </summary>
        private static int IndexOf(IList collection, object item)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                if (object.ReferenceEquals(collection[i], item))
                {
                    return i;
                }
            }
            return collection.IndexOf(item);
        }
    }
}
