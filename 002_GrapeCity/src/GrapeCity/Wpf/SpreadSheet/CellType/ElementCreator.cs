using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Makes the factories through which a cell type keeps one element of a kind for its own
    /// formatting and measuring.
    /// </summary>
    internal static class ElementCreator
    {
        internal static ElementFactory<T> CreateFactory<T>() where T : FrameworkElement, new()
        {
            return new ElementFactory<T>();
        }
    }

    /// <summary>
    /// Builds elements of one kind, each behind a handle that says whether it may still be used.
    /// </summary>
    internal sealed class ElementFactory<T> where T : FrameworkElement, new()
    {
        internal ElementFactory()
        {
        }

        /// <summary>
        /// A new element on the calling thread, behind a new handle.
        /// </summary>
        internal ElementHandle<T> _vo()
        {
            return new ElementHandle<T>(new T());
        }
    }

    /// <summary>
    /// An element kept for reuse. An element belongs to the thread that made it, so the handle is
    /// valid only on that thread; a cell type used from another thread (another window) builds a
    /// new element there.
    /// </summary>
    internal sealed class ElementHandle<T> where T : FrameworkElement
    {
        private readonly T element;

        internal ElementHandle(T element)
        {
            this.element = element;
        }

        /// <summary>
        /// Whether the element may be used from the calling thread.
        /// </summary>
        internal bool IsUsable
        {
            get
            {
                return this.element.CheckAccess();
            }
        }

        /// <summary>
        /// The element.
        /// </summary>
        internal T Element
        {
            get
            {
                return this.element;
            }
        }
    }
}
