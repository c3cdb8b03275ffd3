using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Res.Dialogs;
using GcColor = GrapeCity.Spreadsheet.Color;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// A drop-down of colours for a spreadsheet: Automatic (when asked for), the workbook's theme
    /// colours in six shades, the standard colours and No Color. A colour that is none of these
    /// is added at the end when it is selected, so every colour can be shown.
    /// </summary>
    internal class ComboColorGallery : ComboBox
    {
        /// <summary>
        /// Shades shown for each theme colour: the colour itself, three lighter and two darker.
        /// </summary>
        private static readonly double[] ThemeTints = { 0, 0.8, 0.6, 0.4, -0.25, -0.5 };

        private static readonly GcColor[] StandardColors =
        {
            GcColor.FromArgb(192, 0, 0), GcColor.FromArgb(255, 0, 0), GcColor.FromArgb(255, 192, 0),
            GcColor.FromArgb(255, 255, 0), GcColor.FromArgb(146, 208, 80), GcColor.FromArgb(0, 176, 80),
            GcColor.FromArgb(0, 176, 240), GcColor.FromArgb(0, 112, 192), GcColor.FromArgb(0, 32, 96),
            GcColor.FromArgb(112, 48, 160),
        };

        private BelnoRex _spread;
        private bool _updating;

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboColorGallery));

        public ComboColorGallery()
        {
            MinWidth = 120;
            ItemTemplate = CreateItemTemplate();
            SelectionChanged += OnSelectionChanged;
        }

        public event RoutedEventHandler SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        /// <summary>
        /// Fills the list from the spread's workbook theme; <paramref name="showAutomatic"/> puts
        /// Automatic first (font and line colours), otherwise No Color is offered (fills).
        /// </summary>
        internal void AttachSpread(BelnoRex spread, bool showAutomatic)
        {
            _spread = spread;
            _updating = true;
            FillColorItems(Items, spread, showAutomatic, !showAutomatic);
            _updating = false;
        }

        /// <summary>
        /// Puts the gallery's colours into <paramref name="items"/>: Automatic and No Color when
        /// asked for, then the theme colours in their shades and the standard colours, each group
        /// under its header. <see cref="ComboxColorControl"/> fills its palette the same way.
        /// </summary>
        internal static void FillColorItems(ItemCollection items, BelnoRex spread, bool showAutomatic, bool showNoColor)
        {
            items.Clear();
            if (showAutomatic)
            {
                items.Add(new ColorGalleryItem(GcColor.Auto, ColorPickerDropDown.ColorPickerDropDown_Automatic, Colors.Black));
            }
            if (showNoColor)
            {
                items.Add(new ColorGalleryItem(GcColor.Empty, CustomColorPicker.CustomColorPicker_NoColor, Colors.Transparent));
            }
            items.Add(new ColorGalleryHeader(ColorPickerDropDown.ColorPickerDropDown_ThemeColors));
            // Each theme colour once (some have two names), hyperlink colours left out as the
            // theme palette shows them.
            var themes = new List<GrapeCity.Core.ThemeColors>();
            foreach (GrapeCity.Core.ThemeColors theme in Enum.GetValues(typeof(GrapeCity.Core.ThemeColors)))
            {
                if (!themes.Contains(theme) && theme.ToString().IndexOf("Hyperlink", StringComparison.Ordinal) < 0)
                {
                    themes.Add(theme);
                }
            }
            foreach (double tint in ThemeTints)
            {
                foreach (GrapeCity.Core.ThemeColors theme in themes)
                {
                    items.Add(CreateColorItem(spread, GcColor.FromThemeColor(theme, tint), theme + (tint == 0 ? "" : (tint > 0 ? ", lighter " : ", darker ") + Math.Abs(tint * 100) + "%")));
                }
            }
            items.Add(new ColorGalleryHeader(ColorPickerDropDown.ColorPickerDropDown_StandardColors));
            foreach (GcColor color in StandardColors)
            {
                items.Add(CreateColorItem(spread, color, null));
            }
        }

        private ColorGalleryItem AddColor(GcColor color, string name)
        {
            ColorGalleryItem item = CreateColorItem(_spread, color, name);
            Items.Add(item);
            return item;
        }

        /// <summary>
        /// One colour entry, shown as the spread's workbook resolves it; unnamed colours are
        /// named by their RGB values.
        /// </summary>
        internal static ColorGalleryItem CreateColorItem(BelnoRex spread, GcColor color, string name)
        {
            Workbook workbook = spread != null ? (Workbook)spread.Workbook : null;
            System.Windows.Media.Color shown = SpreadsheetHelper.ToPlatformColor(color, workbook);
            return new ColorGalleryItem(color, name ?? string.Format("RGB({0}, {1}, {2})", shown.R, shown.G, shown.B), shown);
        }

        /// <summary>
        /// The selected colour; null when nothing is selected.
        /// </summary>
        internal GcColor? SelectedColor
        {
            get
            {
                var item = SelectedItem as ColorGalleryItem;
                return item != null ? (GcColor?)item.Color : null;
            }
            set
            {
                if (!value.HasValue)
                {
                    SelectedIndex = -1;
                    return;
                }
                foreach (object entry in Items)
                {
                    var item = entry as ColorGalleryItem;
                    if (item != null && item.Color.Equals(value.Value))
                    {
                        SelectedItem = item;
                        return;
                    }
                }
                SelectedItem = AddColor(value.Value, null);
            }
        }

        /// <summary>
        /// The selected spreadsheet colour, or Empty when nothing is selected.
        /// </summary>
        internal GcColor GetGCSelectedColor()
        {
            return SelectedColor ?? GcColor.Empty;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Headers cannot be chosen: the selection goes back to what it was.
            if (SelectedItem is ColorGalleryHeader)
            {
                SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                return;
            }
            e.Handled = true;
            if (!_updating)
            {
                RaiseEvent(new RoutedEventArgs(SelectedColorChangedEvent, this));
            }
        }

        internal static DataTemplate CreateItemTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(FrameworkElement.WidthProperty, 14.0);
            swatch.SetValue(FrameworkElement.HeightProperty, 14.0);
            swatch.SetValue(Shape.StrokeProperty, Brushes.Gray);
            swatch.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("Brush"));
            swatch.SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding("SwatchVisibility"));
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Text"));
            text.SetBinding(TextBlock.FontWeightProperty, new System.Windows.Data.Binding("Weight"));
            panel.AppendChild(swatch);
            panel.AppendChild(text);
            return new DataTemplate { VisualTree = panel };
        }
    }

    /// <summary>
    /// One colour of the gallery.
    /// </summary>
    internal class ColorGalleryItem
    {
        public ColorGalleryItem(GcColor color, string text, System.Windows.Media.Color shown)
        {
            Color = color;
            Text = text;
            Brush = new SolidColorBrush(shown);
            Brush.Freeze();
        }

        public GcColor Color { get; private set; }

        public string Text { get; private set; }

        public SolidColorBrush Brush { get; private set; }

        public Visibility SwatchVisibility
        {
            get { return Visibility.Visible; }
        }

        public FontWeight Weight
        {
            get { return FontWeights.Normal; }
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// A group title in the gallery; it cannot be selected.
    /// </summary>
    internal class ColorGalleryHeader
    {
        public ColorGalleryHeader(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public Brush Brush
        {
            get { return null; }
        }

        public Visibility SwatchVisibility
        {
            get { return Visibility.Collapsed; }
        }

        public FontWeight Weight
        {
            get { return FontWeights.Bold; }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
