/*
 * Builds the border page and edits the Border of a shared FormatCellStyleInfo in place. Edge
 * toggles and the two presets write lines through SetEdge and ApplyPreset, taking the line from
 * CurrentLine. Each write then reloads every toggle from the stored border through LoadEdges, so
 * the buttons show what was stored rather than what was clicked. The _changing flag wraps each
 * reload, and _isChanged records that a line was written. For conditional formats (isCf or isDxf)
 * the style list is cut down and the diagonal toggles are disabled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GcBorder = GrapeCity.Spreadsheet.Border;
using GcColor = GrapeCity.Spreadsheet.Color;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The Border tab of Format Cells: a line style and colour, the None and Outline presets and
    /// one toggle per edge of the cell format (four sides and two diagonals). Turning an edge on
    /// sets it to the chosen style and colour; turning it off sets no line.
    /// </summary>
    internal class BorderView : UserControl
    {
        /// <summary>
        /// The sides the Outline preset sets; diagonals and inside lines are left alone.
        /// </summary>
        private static readonly BordersIndex[] OutlineEdges = { BordersIndex.EdgeTop, BordersIndex.EdgeBottom, BordersIndex.EdgeLeft, BordersIndex.EdgeRight };

        private readonly FormatCellStyleInfo _info;
        private readonly ListBox _lineStyles;
        private readonly ComboColorGallery _color;
        /// <summary>
        /// One toggle per edge, keyed by edge; the keys are also the edges that None clears.
        /// </summary>
        private readonly Dictionary<BordersIndex, ToggleButton> _edges = new Dictionary<BordersIndex, ToggleButton>();
        private bool _changing;
        /// <summary>
        /// Set by any edge or preset write and read through IsChanged; choosing a style or colour
        /// on its own does not set it.
        /// </summary>
        private bool _isChanged;

        private System.Resources.ResourceManager resourceManager => UI.ResourceManagers.BorderView;

        public BorderView(BelnoRex spread, IRange range, FormatCellStyleInfo info, bool isCf, bool isDxf)
        {
            _info = info;

            _lineStyles = new ListBox { Height = 200, MinWidth = 110 };
            foreach (BorderLineStyle style in Enum.GetValues(typeof(BorderLineStyle)))
            {
                // Conditional formats take thin lines only.
                if (style == BorderLineStyle.Empty || ((isCf || isDxf) && style != BorderLineStyle.None && style != BorderLineStyle.Thin && style != BorderLineStyle.Dotted && style != BorderLineStyle.Dashed && style != BorderLineStyle.Hair))
                {
                    continue;
                }
                // Empty is never offered; each item keeps its style in Tag, and its text falls
                // back to the enum name.
                _lineStyles.Items.Add(new ListBoxItem { Content = resourceManager.GetString("LineStyle." + style) ?? style.ToString(), Tag = style });
            }
            // Preselects the second entry, or the only one if just one is left; with no entries
            // the index is -1 and CurrentLine falls back to Thin.
            _lineStyles.SelectedIndex = Math.Min(1, _lineStyles.Items.Count - 1);
            _color = new ComboColorGallery();
            _color.AttachSpread(spread, true);
            _color.SelectedColor = GcColor.Auto;

            var left = new StackPanel { Margin = new Thickness(0, 0, 12, 0) };
            left.Children.Add(new Label { Content = resourceManager.GetString("lblStyle.Text"), Target = _lineStyles });
            left.Children.Add(_lineStyles);
            left.Children.Add(new Label { Content = resourceManager.GetString("lblColor.Text"), Target = _color });
            left.Children.Add(_color);

            var presets = new StackPanel { Orientation = Orientation.Horizontal };
            presets.Children.Add(CreateButton("btnNone.Text", (s, e) => ApplyPreset(false)));
            presets.Children.Add(CreateButton("btnOutline.Text", (s, e) => ApplyPreset(true)));

            var edges = new UniformGrid { Columns = 3, Margin = new Thickness(0, 8, 0, 0) };
            // In this order the three-column grid shows top, bottom and diagonal up on the first
            // row, and left, right and diagonal down on the second.
            foreach (BordersIndex index in new[] { BordersIndex.EdgeTop, BordersIndex.EdgeBottom, BordersIndex.DiagonalUp,
                BordersIndex.EdgeLeft, BordersIndex.EdgeRight, BordersIndex.DiagonalDown })
            {
                var toggle = new ToggleButton { Content = resourceManager.GetString("Edge." + index) ?? index.ToString(), Margin = new Thickness(2), Padding = new Thickness(4, 2, 4, 2) };
                bool isDiagonal = index == BordersIndex.DiagonalUp || index == BordersIndex.DiagonalDown;
                // Diagonals cannot be edited for conditional formats.
                toggle.IsEnabled = !(isDiagonal && (isCf || isDxf));
                BordersIndex edge = index;
                // The toggle's new checked state decides whether the edge gets the current line or
                // no line.
                toggle.Click += (s, e) => SetEdge(edge, toggle.IsChecked == true);
                _edges[index] = toggle;
                edges.Children.Add(toggle);
            }

            var right = new StackPanel();
            right.Children.Add(new Label { Content = resourceManager.GetString("lblPresets.Text") });
            right.Children.Add(presets);
            right.Children.Add(new Label { Content = resourceManager.GetString("lblBorder.Text"), Margin = new Thickness(0, 8, 0, 0) });
            right.Children.Add(edges);
            right.Children.Add(new TextBlock { Text = resourceManager.GetString("Description"), TextWrapping = TextWrapping.Wrap, MaxWidth = 300, Margin = new Thickness(0, 8, 0, 0) });

            var root = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(left, Dock.Left);
            root.Children.Add(left);
            root.Children.Add(right);
            Content = root;

            // Loading runs under the guard, as every reload after a write does.
            _changing = true;
            LoadEdges();
            _changing = false;
        }

        internal bool IsChanged()
        {
            return _isChanged;
        }

        private Button CreateButton(string key, RoutedEventHandler click)
        {
            var button = new Button { Content = resourceManager.GetString(key), Margin = new Thickness(0, 0, 6, 0), Padding = new Thickness(8, 2, 8, 2) };
            button.Click += click;
            return button;
        }

        private void LoadEdges()
        {
            if (_info == null)
            {
                return;
            }
            GcBorder border = _info.Border;
            foreach (KeyValuePair<BordersIndex, ToggleButton> pair in _edges)
            {
                BorderLine line = border[pair.Key];
                // An edge counts as on for any style other than None or Empty, whatever its
                // colour.
                pair.Value.IsChecked = line.Style != BorderLineStyle.None && line.Style != BorderLineStyle.Empty;
            }
        }

        /// <summary>
        /// The line the toggles set: the chosen style and colour.
        /// </summary>
        private BorderLine CurrentLine
        {
            get
            {
                var item = _lineStyles.SelectedItem as ListBoxItem;
                var style = item != null ? (BorderLineStyle)item.Tag : BorderLineStyle.Thin;
                // With the None style chosen, an edge toggled on stores no line, so after the
                // reload its toggle shows off again.
                if (style == BorderLineStyle.None)
                {
                    return BorderLine.NoLine;
                }
                // The colour is read from the gallery at the time of the click, so later colour
                // changes do not alter lines already set.
                return new BorderLine(style, _color.GetGCSelectedColor());
            }
        }

        private void SetEdge(BordersIndex index, bool on)
        {
            // Ignored when there is no info object or while a reload is running.
            if (_changing || _info == null)
            {
                return;
            }
            _info.SetBorderLine(index, on ? CurrentLine : BorderLine.NoLine);
            _isChanged = true;
            _changing = true;
            // Reloading every toggle makes each button match the stored border rather than the
            // click.
            LoadEdges();
            _changing = false;
        }

        /// <summary>
        /// Outline sets the four sides to the chosen line; None clears every line, diagonals and
        /// the lines inside a range included.
        /// </summary>
        private void ApplyPreset(bool outline)
        {
            if (_info == null)
            {
                return;
            }
            // None walks all six toggle edges, diagonals included; Outline walks only the four
            // sides.
            foreach (BordersIndex index in outline ? OutlineEdges : new List<BordersIndex>(_edges.Keys).ToArray())
            {
                _info.SetBorderLine(index, outline ? CurrentLine : BorderLine.NoLine);
            }
            // Clearing also removes the inside lines, which have no toggle, so a range also loses
            // its lines between cells.
            if (!outline)
            {
                _info.SetBorderLine(BordersIndex.InsideHorizontal, BorderLine.NoLine);
                _info.SetBorderLine(BordersIndex.InsideVertical, BorderLine.NoLine);
            }
            _isChanged = true;
            _changing = true;
            LoadEdges();
            _changing = false;
        }

        public bool ValidateValue()
        {
            // The page has no check of its own and always reports valid.
            return true;
        }
    }
}
