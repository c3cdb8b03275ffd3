using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Which cell editor type an edit element stands for; an element registers itself when it is
    /// initialized. Elements are held weakly.
    /// </summary>
    internal static class EditElementRegistry
    {
        static readonly ConditionalWeakTable<FrameworkElement, Type> _registered = new ConditionalWeakTable<FrameworkElement, Type>();

        public static void Register(FrameworkElement element, Type editElementType)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            _registered.AddOrUpdate(element, editElementType);
        }
    }
}
