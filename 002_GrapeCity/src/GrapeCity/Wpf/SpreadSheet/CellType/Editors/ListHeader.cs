using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The header of a <see cref="GcListBox"/> column: shows the column's header and sorts the
    /// list by the column when clicked (if the column lets the user sort).
    /// </summary>
    public class ListHeader : ButtonBase
    {
        static readonly DependencyPropertyKey SortDirectionPropertyKey = DependencyProperty.RegisterReadOnly(
            "SortDirection", typeof(ListSortDirection?), typeof(ListHeader), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty SortDirectionProperty = SortDirectionPropertyKey.DependencyProperty;

        ListColumn _column;

        static ListHeader()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListHeader), new FrameworkPropertyMetadata(typeof(ListHeader)));
            FocusableProperty.OverrideMetadata(typeof(ListHeader), new FrameworkPropertyMetadata(false));
        }

        public ListColumn Column
        {
            get { return _column; }
        }

        /// <summary>
        /// The direction the list is sorted by this header's column, for the template's arrow.
        /// </summary>
        public ListSortDirection? SortDirection
        {
            get { return (ListSortDirection?)GetValue(SortDirectionProperty); }
        }

        internal void Prepare(ListColumn column)
        {
            _column = column;
            Update();
        }

        /// <summary>
        /// Takes the column's header, header style and sort direction.
        /// </summary>
        internal void Update()
        {
            if (_column == null)
            {
                return;
            }
            Content = _column.Header;
            if (_column.HeaderStyle != null)
            {
                Style = _column.HeaderStyle;
            }
            else
            {
                ClearValue(StyleProperty);
            }
            SetValue(SortDirectionPropertyKey, _column.SortDirection);
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (_column != null && _column.Owner != null && _column.CanUserSort)
            {
                _column.Owner.SortByColumn(_column);
            }
        }
    }
}
