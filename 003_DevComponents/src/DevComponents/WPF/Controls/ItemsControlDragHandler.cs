using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevComponents.WPF.Controls
{
	public class ItemsControlDragHandler : DragHandler
	{
		#region Private Variables
		private object _data;
		private UIElement _dataContainer;
		#endregion // Private Variables

		#region Public Properties
		/// <summary>
		/// Data being dragged
		/// </summary>
		public override object Data
		{
			get
			{
				// Computed lazily and cached until OnDragComplete clears it. A drag with no data
				// is worked out again on every read.
				if (_data == null)
					SetData();

				return _data;
			}
		}

		/// <summary>
		/// Gets the data container.
		/// </summary>
		/// <value>The data container.</value>
		public UIElement DataContainer
		{
			get { return _dataContainer; }
			private set { _dataContainer = value; }
		}

		#endregion // Public Properties

		#region Protected Methods
		protected override void OnDragComplete()
		{
			// Clears the cache so the next drag reads the selection again.
			_data = null;
 			base.OnDragComplete();
		}

		protected override void RemoveDataFromSource()
		{
			ItemsControl source = (ItemsControl)this.DragSource;

			// Selected items arrive as an array and are removed one by one; a single item is
			// removed directly.
			if (Data is IEnumerable && !(Data is string))
			{
				foreach (object item in (IEnumerable)Data)
					RemoveItem(source, item);
			}
			else
				RemoveItem(source, Data);
		}
		#endregion // Protected Methods

		#region Private Methods
		private static void RemoveItem(ItemsControl source, object item)
		{
			// Removes from the bound list when there is one, because Items cannot be changed while
			// ItemsSource is set.
			IList items = source.ItemsSource as IList;

			if (items == null)
				items = source.Items;

			// Skips items not in the list, so a missing item is ignored instead of failing.
			if (items.Contains(item))
				items.Remove(item);
		}

		/// <summary>
		/// Sets the data to drag.
		/// </summary>
		private void SetData()
		{
			ItemsControl itemsControl = (ItemsControl)this.DragSource;

			if (itemsControl is MultiSelector)
			{
				MultiSelector selector = (MultiSelector)itemsControl;

				if (selector.SelectedItems != null && selector.SelectedItems.Count > 0)
				{
					// The selection is copied into an array so that removing items later does not
					// change the collection being enumerated.
					object[] items = new object[selector.SelectedItems.Count];
					selector.SelectedItems.CopyTo(items, 0);
					_data = items;
					// An empty selection falls through to the container under the pointer.
					return; // Skip ListBox check 
				}
			}
			else if (itemsControl is ListBox)
			{
				ListBox selector = (ListBox)itemsControl;

				if (selector.SelectedItems != null && selector.SelectedItems.Count > 0)
				{
					object[] items = new object[selector.SelectedItems.Count];
					selector.SelectedItems.CopyTo(items, 0);
					_data = items;
					return;
				}
			}

			// Maps the element under the pointer to its item container; this is null when the
			// press was not on an item.
			DataContainer = itemsControl.ContainerFromElement(this.OriginalDragSource) as UIElement;

			// Only process if the drag originated from a container. If the
			// user clicked down on the ItemsControl itself, the drag can't go
			// anywhere because there is no data anyway
			if (DataContainer != null)
				_data = itemsControl.ItemContainerGenerator.ItemFromContainer(DataContainer);
		}
		#endregion // Private Methods
	}
}
