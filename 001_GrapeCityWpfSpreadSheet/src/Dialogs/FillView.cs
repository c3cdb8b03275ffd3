/*
 * Edits the fill held in a FormatCellStyleInfo shared with the rest of Format Cells. Every user
 * action goes through Change, which writes a new Fill into _info, marks the view changed and
 * reloads the controls from _info. The _changing flag is set during that reload, so the control
 * updates LoadState makes do not fire back into Change. The background colour, pattern colour and
 * pattern style rebuild the fill through BuildFill, while No Color and the Fill Effects dialog set
 * it directly. GetFill lets the caller keep the old fill when nothing here was touched.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.Services;
using GcColor = GrapeCity.Spreadsheet.Color;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The Fill tab of Format Cells: the background colour, a pattern with its colour, and the
    /// gradient of the Fill Effects dialog. No Color takes the fill away.
    /// </summary>
    internal class FillView : UserControl
    {
        private readonly BelnoRex _spread;
        private readonly FormatCellStyleInfo _info;
        private readonly ComboColorGallery _background;
        private readonly ComboColorGallery _patternColor;
        private readonly ComboBox _patternStyle;
        private readonly System.Windows.Shapes.Rectangle _sample;
        /// <summary>
        /// Guard for the time the view is loading its controls: while set, Change ignores the
        /// selection events those updates raise.
        /// </summary>
        private bool _changing;
        /// <summary>
        /// True once any user change has been written to the shared info; GetFill uses it to decide
        /// which fill to keep.
        /// </summary>
        private bool _isChanged;

        private System.Resources.ResourceManager resourceManager => UI.ResourceManagers.FillView;

        public FillView(BelnoRex spread, IRange range, FormatCellStyleInfo info, bool isCf, bool isDxf)
        {
            _spread = spread;
            _info = info;
            _background = new ComboColorGallery();
            _background.AttachSpread(spread, false);
            _patternColor = new ComboColorGallery();
            _patternColor.AttachSpread(spread, true);
            _patternStyle = new ComboBox();
            // One item per PatternType value, tagged with the value so SelectPattern and BuildFill
            // match by Tag; a missing resource string shows the enum name.
            foreach (PatternType type in Enum.GetValues(typeof(PatternType)))
            {
                _patternStyle.Items.Add(new ComboBoxItem { Content = resourceManager.GetString("Pattern." + type) ?? type.ToString(), Tag = type });
            }
            _sample = new System.Windows.Shapes.Rectangle { Height = 40, Stroke = Brushes.Gray, Margin = new Thickness(0, 8, 0, 0) };

            var noColor = new Button { Content = resourceManager.GetString("btnNoColor.Text"), Margin = new Thickness(0, 0, 0, 6), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Padding = new Thickness(8, 2, 8, 2) };
            noColor.Click += (s, e) => Change(() => _info.Fill = Fill.NoFill);
            var effects = new Button { Content = resourceManager.GetString("btnFillEffects.Text"), Margin = new Thickness(0, 6, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Padding = new Thickness(8, 2, 8, 2) };
            effects.Click += FillEffects_Click;

            var left = new StackPanel { Margin = new Thickness(0, 0, 12, 0), MinWidth = 180 };
            left.Children.Add(new Label { Content = resourceManager.GetString("lblBackgroundColor.Text"), Target = _background });
            left.Children.Add(noColor);
            left.Children.Add(_background);
            left.Children.Add(effects);

            var right = new StackPanel { MinWidth = 180 };
            right.Children.Add(new Label { Content = resourceManager.GetString("lblPatternColor.Text"), Target = _patternColor });
            right.Children.Add(_patternColor);
            right.Children.Add(new Label { Content = resourceManager.GetString("lblPatternStyle.Text"), Target = _patternStyle });
            right.Children.Add(_patternStyle);

            var columns = new StackPanel { Orientation = Orientation.Horizontal };
            columns.Children.Add(left);
            columns.Children.Add(right);
            var root = new StackPanel { Margin = new Thickness(8) };
            root.Children.Add(columns);
            root.Children.Add(new Label { Content = resourceManager.GetString("lblSample.Text") });
            root.Children.Add(_sample);
            Content = root;

            // Loaded under the guard so the initial selection does not count as a change; the
            // change handlers are also attached only afterwards.
            _changing = true;
            LoadState();
            _changing = false;

            _background.SelectedColorChanged += (s, e) => Change(() => _info.Fill = BuildFill());
            _patternColor.SelectedColorChanged += (s, e) => Change(() => _info.Fill = BuildFill());
            _patternStyle.SelectionChanged += (s, e) => Change(() => _info.Fill = BuildFill());
        }

        internal bool IsChanged()
        {
            return _isChanged;
        }

        /// <summary>
        /// The fill to keep for a format that had <paramref name="oldFill"/>: the fill made here
        /// when the user changed it, the old one otherwise.
        /// </summary>
        internal Fill GetFill(Fill oldFill)
        {
            return _isChanged && _info != null ? _info.Fill : oldFill;
        }

        private void LoadState()
        {
            // Without style info the controls keep their defaults.
            if (_info == null)
            {
                return;
            }
            Fill fill = _info.Fill;
            // No fill shows no background colour, an automatic pattern colour and no pattern.
            if (fill.IsEmpty() || fill.IsNoFill())
            {
                _background.SelectedColor = null;
                _patternColor.SelectedColor = GcColor.Auto;
                SelectPattern(PatternType.None);
            }
            else if (fill.PatternType == PatternType.Solid)
            {
                // A solid fill is shown as its colour with no pattern, which BuildFill turns back
                // into a solid fill.
                _background.SelectedColor = SolidColorOf(fill);
                _patternColor.SelectedColor = GcColor.Auto;
                SelectPattern(PatternType.None);
            }
            else
            {
                _background.SelectedColor = fill.BackgroundColor;
                _patternColor.SelectedColor = fill.PatternColor;
                SelectPattern(fill.PatternType);
            }
            UpdateSample();
        }

        private void SelectPattern(PatternType type)
        {
            foreach (ComboBoxItem item in _patternStyle.Items)
            {
                // Tag holds a boxed PatternType, so Equals compares the values; if no item
                // matches, the selection is left as it was.
                if (item.Tag.Equals(type))
                {
                    _patternStyle.SelectedItem = item;
                    return;
                }
            }
        }

        /// <summary>
        /// Without a pattern the background colour is a solid fill (made as the ribbon's fill
        /// colour makes it); with one, the pattern is
        /// drawn in its colour over the background colour.
        /// </summary>
        private Fill BuildFill()
        {
            var item = _patternStyle.SelectedItem as ComboBoxItem;
            PatternType type = item != null ? (PatternType)item.Tag : PatternType.None;
            GcColor background = _background.GetGCSelectedColor();
            // No pattern and Solid both make a plain solid background: red gives a Solid fill with
            // an empty pattern colour and a red background, while no background colour gives
            // NoFill.
            if (type == PatternType.None || type == PatternType.Solid)
            {
                return background.IsEmpty() ? Fill.NoFill : new Fill(PatternType.Solid, GcColor.Empty, background);
            }
            return new Fill(type, _patternColor.GetGCSelectedColor(), background);
        }

        /// <summary>
        /// A solid fill is made with its colour as the background (as the ribbon's fill colour
        /// does); one read from a file may carry it as the pattern colour instead.
        /// </summary>
        private static GcColor SolidColorOf(Fill fill)
        {
            return fill.BackgroundColor.IsEmpty() ? fill.PatternColor : fill.BackgroundColor;
        }

        /// <summary>
        /// After the change, LoadState normalizes the controls to the stored fill; choosing Solid
        /// in the style list, for example, builds a solid fill that reloads with no pattern
        /// selected.
        /// </summary>
        private void Change(Action apply)
        {
            if (_changing || _info == null)
            {
                return;
            }
            _changing = true;
            apply();
            _isChanged = true;
            LoadState();
            _changing = false;
        }

        private void FillEffects_Click(object sender, RoutedEventArgs e)
        {
            // The Fill Effects dialog starts from the current fill, and its result is applied only
            // when it returns a Fill.
            var control = new FillEffectsControl(_spread, _info.Fill);
            var dialog = new DesignerDialog(control) { Title = resourceManager.GetString("btnFillEffects.Text") };
            DialogOwner.Assign(dialog, this);
            if (dialog.ShowDialog() && dialog.Value is Fill)
            {
                Change(() => _info.Fill = (Fill)dialog.Value);
            }
        }

        private void UpdateSample()
        {
            Fill fill = _info.Fill;
            Workbook workbook = _spread != null ? (Workbook)_spread.Workbook : null;
            if (fill.IsEmpty() || fill.IsNoFill())
            {
                _sample.Fill = Brushes.White;
            }
            else if (fill.PatternType == PatternType.Solid)
            {
                _sample.Fill = new SolidColorBrush(SpreadsheetHelper.ToPlatformColor(SolidColorOf(fill), workbook));
            }
            else if (fill.HasGradientEffect && _spread != null)
            {
                // A gradient is drawn with a brush from the spread's shared objects, which needs
                // the spread; without one a gradient falls through to the pattern branch.
                _sample.Fill = _spread.SharedObjects.RequireBrush(ref fill);
            }
            else
            {
                // A pattern is shown as the mix of its two colours.
                var a = SpreadsheetHelper.ToPlatformColor(fill.PatternColor, workbook);
                var b = SpreadsheetHelper.ToPlatformColor(fill.BackgroundColor, workbook);
                // Each channel is the integer average of the two colours, so black and white give
                // (127, 127, 127).
                _sample.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)((a.R + b.R) / 2), (byte)((a.G + b.G) / 2), (byte)((a.B + b.B) / 2)));
            }
        }

        public bool ValidateValue()
        {
            return true;
        }
    }
}
