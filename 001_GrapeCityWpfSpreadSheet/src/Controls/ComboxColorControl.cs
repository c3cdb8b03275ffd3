using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GcColor = GrapeCity.Spreadsheet.Color;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The colour palette shown inside a colour drop-down button (fill colour, font colour): the
    /// same entries as <see cref="ComboColorGallery"/>, listed open. Choosing another colour raises
    /// SelectedColorChanged; every click on a colour raises ItemClicked. Setting SelectedColor from
    /// code raises neither. While the button has the focus, ProcessKeyDown moves through the colours
    /// with the arrow keys and applies the highlighted one with Enter.
    /// </summary>
    public class ComboxColorControl : ListBox
    {
        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboxColorControl));

        public static readonly RoutedEvent ItemClickedEvent = EventManager.RegisterRoutedEvent(
            "ItemClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboxColorControl));

        private BelnoRex _spread;
        private bool _updating;

        public ComboxColorControl()
        {
            MaxHeight = 360;
            SelectionMode = SelectionMode.Single;
            ItemTemplate = ComboColorGallery.CreateItemTemplate();
            SelectionChanged += OnSelectionChanged;
            AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnItemMouseUp), true);
        }

        public event RoutedEventHandler SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        public event RoutedEventHandler ItemClicked
        {
            add { AddHandler(ItemClickedEvent, value); }
            remove { RemoveHandler(ItemClickedEvent, value); }
        }

        /// <summary>
        /// Whether the palette picks a text colour: an empty or automatic colour then selects the
        /// Automatic entry rather than No Color.
        /// </summary>
        public bool IsForeColor { get; set; }

        /// <summary>
        /// The selected colour; null when nothing is selected. A colour that is not in the palette
        /// is added at the end when set.
        /// </summary>
        public GcColor? SelectedColor
        {
            get
            {
                var item = SelectedItem as ColorGalleryItem;
                return item != null ? (GcColor?)item.Color : null;
            }
            set
            {
                _updating = true;
                try
                {
                    SelectedItem = value.HasValue ? FindOrAddItem(value.Value) : null;
                }
                finally
                {
                    _updating = false;
                }
            }
        }

        /// <summary>
        /// Fills the palette from the spread's workbook theme. <paramref name="showAutomatic"/> adds
        /// Automatic (text colours), <paramref name="showNoColor"/> adds No Color (fills).
        /// </summary>
        public void GenerateColorCollection(BelnoRex spread, bool showAutomatic, bool showNoColor)
        {
            GcColor? selected = SelectedColor;
            _updating = true;
            try
            {
                _spread = spread;
                ComboColorGallery.FillColorItems(Items, spread, showAutomatic, showNoColor);
                SelectedItem = selected.HasValue ? FindOrAddItem(selected.Value) : null;
            }
            finally
            {
                _updating = false;
            }
        }

        /// <summary>
        /// Keys pressed on the drop-down button while the palette is open: Up and Down (Left and
        /// Right alike) move the highlight over the colours, Home and End go to the first and last,
        /// Enter applies the highlighted colour as a click would.
        /// </summary>
        public void ProcessKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible || Items.Count == 0)
            {
                return;
            }
            switch (e.Key)
            {
                case Key.Up:
                case Key.Left:
                    MoveHighlight(SelectedIndex < 0 ? Items.Count : SelectedIndex, -1);
                    break;
                case Key.Down:
                case Key.Right:
                    MoveHighlight(SelectedIndex, 1);
                    break;
                case Key.Home:
                    MoveHighlight(-1, 1);
                    break;
                case Key.End:
                    MoveHighlight(Items.Count, -1);
                    break;
                case Key.Enter:
                    if (SelectedItem is ColorGalleryItem)
                    {
                        RaiseEvent(new RoutedEventArgs(SelectedColorChangedEvent, this));
                        RaiseEvent(new RoutedEventArgs(ItemClickedEvent, this));
                    }
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Highlights the next colour from <paramref name="from"/> in the direction
        /// <paramref name="step"/>, passing over headers; stays put at either end.
        /// </summary>
        private void MoveHighlight(int from, int step)
        {
            for (int i = from + step; i >= 0 && i < Items.Count; i += step)
            {
                if (Items[i] is ColorGalleryItem)
                {
                    _updating = true;
                    try
                    {
                        SelectedIndex = i;
                    }
                    finally
                    {
                        _updating = false;
                    }
                    ScrollIntoView(Items[i]);
                    return;
                }
            }
        }

        private ColorGalleryItem FindOrAddItem(GcColor color)
        {
            bool automatic = IsForeColor && color.IsNoDefinedColor();
            foreach (object entry in Items)
            {
                var item = entry as ColorGalleryItem;
                if (item != null && (item.Color.Equals(color) || (automatic && item.Color.IsAutoColor())))
                {
                    return item;
                }
            }
            ColorGalleryItem added = ComboColorGallery.CreateColorItem(_spread, color, null);
            Items.Add(added);
            return added;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Headers cannot be chosen: the selection goes back to what it was, quietly.
            if (SelectedItem is ColorGalleryHeader)
            {
                _updating = true;
                try
                {
                    SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                }
                finally
                {
                    _updating = false;
                }
                return;
            }
            e.Handled = true;
            if (!_updating && SelectedItem is ColorGalleryItem)
            {
                RaiseEvent(new RoutedEventArgs(SelectedColorChangedEvent, this));
            }
        }

        private void OnItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            var container = source != null ? ContainerFromElement(source) as ListBoxItem : null;
            if (container != null && ItemContainerGenerator.ItemFromContainer(container) is ColorGalleryItem)
            {
                RaiseEvent(new RoutedEventArgs(ItemClickedEvent, this));
            }
        }
    }
}
