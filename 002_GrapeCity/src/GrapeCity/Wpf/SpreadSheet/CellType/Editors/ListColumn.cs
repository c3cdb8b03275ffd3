using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Xml;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A column of a <see cref="GcListBox"/>: which value of an item it shows (<see cref="MemberPath"/>),
    /// its header, width and styles, and how it builds the element of each row's sub item.
    /// </summary>
    public abstract class ListColumn : DependencyObject
    {
        #region フィールド

        /// <summary>
        /// The member path, the binding path of every element the column builds.
        /// </summary>
        internal string _memberPath = string.Empty;

        object _header;
        Style _headerStyle;
        Style _subItemStyle;
        Style _elementStyle;
        ListBoxLength _width = ListBoxLength.Auto;
        bool _canUserSort = true;
        ListSortDirection? _sortDirection;
        GcListBox _owner;

        #endregion フィールド

        #region プロパティ

        /// <summary>
        /// The path of the item's value the column shows; empty shows the item itself.
        /// </summary>
        public string MemberPath
        {
            get { return _memberPath; }
            set
            {
                value = value ?? string.Empty;
                if (_memberPath != value)
                {
                    _memberPath = value;
                    NotifyPropertyChanged("MemberPath");
                }
            }
        }

        /// <summary>
        /// What the column's header shows.
        /// </summary>
        public object Header
        {
            get { return _header; }
            set
            {
                if (!Equals(_header, value))
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        public Style HeaderStyle
        {
            get { return _headerStyle; }
            set
            {
                if (_headerStyle != value)
                {
                    _headerStyle = value;
                    NotifyPropertyChanged("HeaderStyle");
                }
            }
        }

        public Style SubItemStyle
        {
            get { return _subItemStyle; }
            set
            {
                if (_subItemStyle != value)
                {
                    _subItemStyle = value;
                    NotifyPropertyChanged("SubItemStyle");
                }
            }
        }

        public Style ElementStyle
        {
            get { return _elementStyle; }
            set
            {
                if (_elementStyle != value)
                {
                    _elementStyle = value;
                    NotifyPropertyChanged("ElementStyle");
                }
            }
        }

        /// <summary>
        /// The column's width; Auto sizes it to the wider of its header and sub items.
        /// </summary>
        [TypeConverter(typeof(ListBoxLengthConverter))]
        public ListBoxLength Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    NotifyPropertyChanged("Width");
                }
            }
        }

        /// <summary>
        /// Whether a click on the header sorts the list by this column.
        /// </summary>
        public bool CanUserSort
        {
            get { return _canUserSort && IsSortingSupported; }
            set
            {
                if (_canUserSort != value)
                {
                    _canUserSort = value;
                    NotifyPropertyChanged("CanUserSort");
                }
            }
        }

        /// <summary>
        /// The direction the list is sorted by this column; null when it is not sorted by it.
        /// </summary>
        public ListSortDirection? SortDirection
        {
            get { return _sortDirection; }
            internal set
            {
                if (_sortDirection != value)
                {
                    _sortDirection = value;
                    NotifyPropertyChanged("SortDirection");
                }
            }
        }

        internal virtual bool IsSortingSupported { get { return true; } }

        /// <summary>
        /// The list box the column belongs to.
        /// </summary>
        internal GcListBox Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// 要素を生成します。
        /// </summary>
        protected abstract FrameworkElement GenerateElement(SubItem subItem);

        /// <summary>
        /// Builds the element of one sub item and gives it the column's element style.
        /// </summary>
        internal FrameworkElement BuildElement(SubItem subItem)
        {
            FrameworkElement element = GenerateElement(subItem);
            if (element != null && _elementStyle != null)
            {
                element.Style = _elementStyle;
            }
            return element;
        }

        /// <summary>
        /// Applies a changed column property to an element the column built.
        /// </summary>
        internal virtual void ApplyValueToElement(FrameworkElement element, string propertyName)
        {
        }

        /// <summary>
        /// The value of an item this column shows, read along <see cref="MemberPath"/> (dot
        /// separated property names); null when a step of the path is missing.
        /// </summary>
        internal object GetCellValue(object item)
        {
            if (string.IsNullOrEmpty(_memberPath))
            {
                return item;
            }
            object value = item;
            foreach (string name in _memberPath.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                PropertyDescriptor property = TypeDescriptor.GetProperties(value).Find(name.Trim(), false);
                if (property == null)
                {
                    return null;
                }
                value = property.GetValue(value);
            }
            return value;
        }

        /// <summary>
        /// Tells the owner that a column property changed, so shown headers and sub items follow.
        /// </summary>
        internal void NotifyPropertyChanged(string propertyName)
        {
            if (_owner != null)
            {
                _owner.OnColumnPropertyChanged(this, propertyName);
            }
        }

        internal abstract void WriteContent(XmlWriter writer);

        internal abstract void ReadContent(XmlReader reader);

        /// <summary>
        /// Writes the attributes every column has; only values that differ from the defaults.
        /// </summary>
        internal void WriteColumnAttributes(XmlWriter writer)
        {
            if (!string.IsNullOrEmpty(_memberPath))
            {
                writer.WriteAttributeString("MemberPath", _memberPath);
            }
            if (_header != null)
            {
                writer.WriteAttributeString("Header", Convert.ToString(_header, CultureInfo.InvariantCulture));
            }
            if (!_canUserSort)
            {
                writer.WriteAttributeString("CanUserSort", XmlConvert.ToString(false));
            }
        }

        /// <summary>
        /// Writes the child elements every column has: the width unless it is Auto.
        /// </summary>
        internal void WriteColumnElements(XmlWriter writer)
        {
            if (_width != ListBoxLength.Auto)
            {
                _width.WriteXml(writer, "Width");
            }
        }

        /// <summary>
        /// Reads one attribute written by <see cref="WriteColumnAttributes"/>; others are ignored.
        /// </summary>
        internal void ReadColumnAttribute(XmlReader reader)
        {
            switch (reader.Name)
            {
                case "MemberPath": MemberPath = reader.Value; break;
                case "Header": Header = reader.Value; break;
                case "CanUserSort": CanUserSort = OpenXmlHelper.ReadAttributeAsBoolean(reader); break;
            }
        }

        /// <summary>
        /// Reads one child element written by <see cref="WriteColumnElements"/>, through to its own end; an
        /// unknown element is passed over.
        /// </summary>
        internal void ReadColumnElement(XmlReader reader)
        {
            if (reader.Name == "Width")
            {
                ListBoxLength width = new ListBoxLength();
                width.ReadXml(reader);
                Width = width;
                return;
            }
            if (reader.IsEmptyElement)
            {
                return;
            }
            int depth = reader.Depth;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
                {
                    return;
                }
            }
        }

        #endregion メソッド
    }
}
