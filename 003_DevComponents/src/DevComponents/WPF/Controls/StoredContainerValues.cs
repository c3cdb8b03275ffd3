/*
 * Keeps the locally set dependency property values of an item's container so they can later be
 * written back onto a container for the same item. Records are keyed by the item's hash code, hold
 * the item only weakly, and carry the parent's hash code so StoredItems can list the items stored
 * under one parent. The expected order is StoreValues while a container shows the item,
 * RestoreValues when a container is prepared for it again, and RemoveRecord once the item is gone.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

namespace DevComponents.WPF.Controls
{
    public class StoredContainerValues
    {
        #region Classes
        /// <summary>
        /// Maps each stored property to its value; the weak reference keeps the record from holding
        /// the item alive.
        /// </summary>
        private class ContainerRecord : Dictionary<DependencyProperty, object>
        {
            private WeakReference _weakRef;
            private int _parentHashCode;

            public ContainerRecord(object item, int parentHashCode)
            {
                _weakRef = new WeakReference(item);
                this.ParentHashCode = parentHashCode;
            }

            /// <summary>
            /// Yields null once the item has been garbage collected.
            /// </summary>
            public object Owner { get { return _weakRef.IsAlive ? _weakRef.Target : null; } }
            public int ParentHashCode { get { return _parentHashCode; } private set { _parentHashCode = value; } }
        }
        #endregion
        #region Public Members
        public IEnumerable<object> StoredItems(object itemsParent)
        {
            // A null parent maps to 0, the same key used by records stored without a parent.
            int parentHashCode = itemsParent != null ? itemsParent.GetHashCode() : 0;

            // Copied to an array first so the caller can change the store while enumerating.
            // Yields each record's owner, which is null once the item is collected.
            var values = _properties.Values.Where(h => h.ParentHashCode == parentHashCode).ToArray();
            foreach (ContainerRecord node in values)
                yield return node.Owner;
        }
        /// <summary>
        /// Stores with no parent, so the record's ParentHashCode is 0.
        /// </summary>
        public void StoreValues(object item, FrameworkElement container, params DependencyProperty[] properties)
        {
            StoreValues(item, null, container, properties);
        }
        public void StoreValues(object item, object itemParent, FrameworkElement itemContainer, params DependencyProperty[] properties)
        {
            ContainerRecord node = null;

            int hashCode = itemParent != null ? itemParent.GetHashCode() : 0;
            foreach (DependencyProperty property in properties)
            {
                // A value is kept only when the property has no binding and
                // DependencyExtensions.IsUnsetValue does not report it unset. The record is
                // fetched or created lazily on the first such value, so a call with nothing to
                // store creates none.
                bool storeValue = (
                    itemContainer.GetBindingExpression(property) == null && !DependencyExtensions.IsUnsetValue(property, itemContainer, false));

                if (storeValue)
                {
                    if (node == null)
                        node = GetValueNode(item, hashCode);
                    // GetValue reads the container's current effective value.
                    node[property] = itemContainer.GetValue(property);
                }
                else if (node != null && node.ContainsKey(property))
                    node.Remove(property);
            }

            // When no property had a storable value, the item's whole record is dropped; for
            // example, if every listed property is bound, nothing remains to restore.
            if (node == null)
            {
                int hash = item.GetHashCode();
                if (_properties.ContainsKey(hash))
                    _properties.Remove(hash);
            }
        }
        public void RestoreValues(object item, FrameworkElement container)
        {
            // Items are looked up by GetHashCode alone, so items with equal hash codes share one
            // record.
            int hashCode = item.GetHashCode();

            if (_properties.ContainsKey(hashCode))
            {
                ContainerRecord node = _properties[hashCode];
                // Only stored properties are written; other properties on the container keep their
                // current values.
                foreach (DependencyProperty property in node.Keys)
                    container.SetValue(property, node[property]);
            }
        }
        public void RemoveRecord(object item)
        {
            // A null item is ignored.
            if (item == null) return;

            int hash = item.GetHashCode();
            if (_properties.ContainsKey(hash))
                _properties.Remove(hash);
        }
        #endregion
        #region Private Members
        private ContainerRecord GetValueNode(object item, int parentHashCode)
        {
            // An existing record is returned as is, so its ParentHashCode stays the one given when
            // it was first created, even if a different parent is passed now.
            int valueKey = item.GetHashCode();
            if (_properties.ContainsKey(valueKey))
                return _properties[valueKey];

            ContainerRecord node = new ContainerRecord(item, parentHashCode);
            _properties[valueKey] = node;

            return node;
        }
        #endregion
        #region Private Variables
        /// <summary>
        /// Keyed by the item's hash code.
        /// </summary>
        private Dictionary<int, ContainerRecord> _properties = new Dictionary<int, ContainerRecord>();
        #endregion
    }
}
