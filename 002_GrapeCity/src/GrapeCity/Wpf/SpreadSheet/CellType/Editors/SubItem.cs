using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// One cell of a <see cref="GcListBox"/> row: the element its column builds for the row's item.
    /// </summary>
    public class SubItem : ContentControl
    {
        ListColumn _column;

        static SubItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SubItem), new FrameworkPropertyMetadata(typeof(SubItem)));
            FocusableProperty.OverrideMetadata(typeof(SubItem), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// The column the sub item belongs to.
        /// </summary>
        public ListColumn Column
        {
            get { return _column; }
        }

        /// <summary>
        /// The element the column built; null for a column that builds none.
        /// </summary>
        internal FrameworkElement Element
        {
            get { return Content as FrameworkElement; }
        }

        /// <summary>
        /// Fills the sub item for a column and the row's item: the column builds the element,
        /// whose bindings read the item (the sub item's data context).
        /// </summary>
        internal void Prepare(ListColumn column, object item)
        {
            _column = column;
            DataContext = item;
            if (column.SubItemStyle != null)
            {
                Style = column.SubItemStyle;
            }
            else
            {
                ClearValue(StyleProperty);
            }
            Content = column.BuildElement(this);
        }

        /// <summary>
        /// Follows a changed column property: styles and the member path rebuild the element, the
        /// others go to the element as they are.
        /// </summary>
        internal void OnColumnPropertyChanged(string propertyName)
        {
            if (_column == null)
            {
                return;
            }
            switch (propertyName)
            {
                case "MemberPath":
                case "ElementStyle":
                case "SubItemStyle":
                    Prepare(_column, DataContext);
                    break;
                case "Header":
                case "HeaderStyle":
                case "Width":
                case "CanUserSort":
                case "SortDirection":
                    break;
                default:
                    if (Element != null)
                    {
                        _column.ApplyValueToElement(Element, propertyName);
                    }
                    break;
            }
        }
    }
}
