using System.Linq;

namespace DevComponents.WPF.Controls
{
    public partial class PropertyGrid
    {
        /// <summary>
        /// The row at the end of item's category: the last generated top-level row whose property is in
        /// the same category (item itself when it is the last one).
        /// </summary>
        internal PropertyGridItem GetCategoryItem(PropertyGridItem item)
        {
            if (item == null || item.Property == null)
                return item;
            string category = item.Property.Category;
            PropertyGridItem last = item;
            foreach (PropertyGridItem candidate in GetPropertyGridItems().ToList())
            {
                if (candidate.Property != null && candidate.Property.Category == category)
                    last = candidate;
            }
            return last;
        }
    }
}
