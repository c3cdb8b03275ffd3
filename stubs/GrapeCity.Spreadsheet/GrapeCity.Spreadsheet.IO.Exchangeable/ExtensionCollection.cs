// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.Spreadsheet.IO.OpenXml;

namespace GrapeCity.Spreadsheet.IO.Exchangeable
{
    /// <summary>The extensions of one owner; adding attaches an extension, removing detaches it.</summary>
    public partial class ExtensionCollection<T> : IEnumerable<IExtension<T>>
    {
        private readonly T _owner;
        private readonly List<IExtension<T>> _items = new List<IExtension<T>>();

        public ExtensionCollection(T owner)
        {
            _owner = owner;
        }

        public IExtension<T> this[Guid key]
        {
            get { return _items.Find(e => e.Key == key); }
        }

        /// <summary>The first attached extension of a given kind, or null.</summary>
        public TExtension Find<TExtension>() where TExtension : class, IExtension<T>
        {
            foreach (var extension in _items)
            {
                if (extension is TExtension found)
                {
                    return found;
                }
            }
            return null;
        }

        public void Add(IExtension<T> extension)
        {
            if (this[extension.Key] != null)
            {
                throw new ArgumentException("An extension with key " + extension.Key + " is already attached.");
            }
            _items.Add(extension);
            extension.Attach(_owner);
        }

        public IEnumerator<IExtension<T>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
