using System;
using System.ComponentModel;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Attribute look-up on property descriptors.
    /// </summary>
    public static class ReflectionExtensions
    {
        /// <summary>
        /// The property's attribute of type T (or derived from it); null when it has none.
        /// </summary>
        public static T GetAttribute<T>(this PropertyDescriptor property) where T : Attribute
        {
            if (property == null)
                return null;
            foreach (Attribute attribute in property.Attributes)
            {
                T match = attribute as T;
                if (match != null)
                    return match;
            }
            return null;
        }
    }
}
