using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Applies a control's VisualStyle by merging a VisualStylesDictionary into its resources, and finds
    /// the style in force for an element.
    /// </summary>
    public static class VisualStyleManager
    {
        /// <summary>
        /// Raised after a visual style has been set on any element.
        /// </summary>
        public static readonly WeakEvent<EventArgs> VisualStyleChanged = new WeakEvent<EventArgs>();

        /// <summary>
        /// Merges a dictionary for style into the element's resources (replacing one merged before), or
        /// removes it for VisualStyle.Default, and raises VisualStyleChanged.
        /// </summary>
        public static void SetVisualStyle(DependencyObject element, VisualStyle style)
        {
            ResourceDictionary resources = GetResources(element);
            if (resources == null)
                return;
            VisualStylesDictionary current = resources.MergedDictionaries.OfType<VisualStylesDictionary>().FirstOrDefault();
            if (style == VisualStyle.Default)
            {
                if (current != null)
                    resources.MergedDictionaries.Remove(current);
            }
            else if (current == null)
            {
                resources.MergedDictionaries.Add(new VisualStylesDictionary() { VisualStyle = style });
            }
            else
            {
                current.VisualStyle = style;
            }
            VisualStyleChanged.Raise(element, EventArgs.Empty);
        }

        /// <summary>
        /// Walks from element up the tree, then to the application, to the nearest merged
        /// VisualStylesDictionary; returns its style, or Default (and null) when there is none.
        /// </summary>
        public static VisualStyle GetCurrentVisualStyle(DependencyObject element, out VisualStylesDictionary dictionary)
        {
            DependencyObject current = element;
            while (current != null)
            {
                ResourceDictionary resources = GetResources(current);
                if (resources != null)
                {
                    dictionary = resources.MergedDictionaries.OfType<VisualStylesDictionary>().FirstOrDefault();
                    if (dictionary != null)
                        return dictionary.VisualStyle;
                }
                DependencyObject parent = (current is Visual || current is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(current) : null;
                current = parent ?? LogicalTreeHelper.GetParent(current);
            }
            if (Application.Current != null)
            {
                dictionary = Application.Current.Resources.MergedDictionaries.OfType<VisualStylesDictionary>().FirstOrDefault();
                if (dictionary != null)
                    return dictionary.VisualStyle;
            }
            dictionary = null;
            return VisualStyle.Default;
        }

        /// <summary>
        /// The skin colour of an Office 2010 style; Unknown for any other style.
        /// </summary>
        public static Office2010SkinColor GetOffice2010SkinColor(VisualStyle style)
        {
            switch (style)
            {
                case VisualStyle.Office2010Blue:
                    return Office2010SkinColor.Blue;
                case VisualStyle.Office2010Silver:
                    return Office2010SkinColor.Silver;
                case VisualStyle.Office2010Black:
                    return Office2010SkinColor.Black;
                default:
                    return Office2010SkinColor.Unknown;
            }
        }

        private static ResourceDictionary GetResources(DependencyObject element)
        {
            FrameworkElement fe = element as FrameworkElement;
            if (fe != null)
                return fe.Resources;
            FrameworkContentElement fce = element as FrameworkContentElement;
            return fce != null ? fce.Resources : null;
        }
    }
}
