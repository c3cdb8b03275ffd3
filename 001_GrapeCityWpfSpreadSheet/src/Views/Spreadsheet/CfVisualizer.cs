using System;
using System.Windows;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using Color = System.Windows.Media.Color;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Draws the data bar a conditional format gives a cell, from the cell's left as long as the
    /// rule's ratio of the width, and the icon of an icon set, at the cell's left in the space the
    /// cell's text leaves for it (as wide as the font is high, plus 2). The icons are drawn as
    /// round marks coloured from red for the lowest values through amber to green for the highest.
    /// </summary>
    internal sealed class CfVisualizer : FrameworkElement, IIndexedControlPresenter
    {
        private readonly CellData _cellData;
        private readonly double _iconWidth;
        private int _index;

        private readonly Workbook _workbook;

        internal CfVisualizer(PaintingContext context, CellData cellData)
        {
            _cellData = cellData;
            _workbook = context.Workbook;
            var format = cellData.CellFormatInternal;
            _iconWidth = context.Spread.SharedObjects.GetCfIconWidth(context, format.Format.Font.Size, false);
            IsHitTestVisible = false;
        }

        public int Index => _index;

        public void SetIndex(int index)
        {
            _index = index;
        }

        /// <summary>
        /// The colour of icon iconId of a set with count icons: red, amber and green for three;
        /// sets of four or five get the shades between.
        /// </summary>
        internal static Color GetIconColor(int iconId, int count)
        {
            double t = count <= 1 ? 1 : Math.Max(0, Math.Min(1, iconId / (double)(count - 1)));
            // Red (0xE0,0x30,0x30) to amber (0xF0,0xC0,0x20) to green (0x30,0xA0,0x40).
            if (t <= 0.5)
            {
                double u = t * 2;
                return Color.FromRgb((byte)(0xE0 + (0xF0 - 0xE0) * u), (byte)(0x30 + (0xC0 - 0x30) * u), (byte)(0x30 + (0x20 - 0x30) * u));
            }
            double v = (t - 0.5) * 2;
            return Color.FromRgb((byte)(0xF0 + (0x30 - 0xF0) * v), (byte)(0xC0 + (0xA0 - 0xC0) * v), (byte)(0x20 + (0x40 - 0x20) * v));
        }

        /// <summary>
        /// How many icons a set has: five, four or three, as its name says.
        /// </summary>
        internal static int GetIconCount(IconSet iconSet)
        {
            string name = ((IconSetType)iconSet).ToString();
            if (name.StartsWith("Five", StringComparison.Ordinal))
            {
                return 5;
            }
            return name.StartsWith("Four", StringComparison.Ordinal) ? 4 : 3;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(0, 0);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var format = _cellData.CellFormatInternal;
            DatabarCfRule bar = format.DatabarRule;
            if (bar != null && bar.Ratio > 0)
            {
                var barBrush = new SolidColorBrush(bar.Color.ToPlatformColor(_workbook));
                barBrush.Freeze();
                drawingContext.DrawRectangle(barBrush, null, new Rect(1, 2, Math.Max(0, (RenderSize.Width - 2) * Math.Min(1, bar.Ratio)), Math.Max(0, RenderSize.Height - 4)));
            }
            CfIcon icon = format.Icon;
            if (format.IconSetRule == null || icon.IconSet >= IconSet.NotSet || icon.IconId < 0)
            {
                return;
            }
            double size = Math.Min(_iconWidth - 2, RenderSize.Height);
            if (size <= 0)
            {
                return;
            }
            // The icon follows the cell's vertical alignment, like the text beside it.
            double y;
            switch (format.Format.Alignment.VAlignment)
            {
                case GrapeCity.Spreadsheet.VerticalAlignment.Top:
                    y = 0;
                    break;
                case GrapeCity.Spreadsheet.VerticalAlignment.Center:
                    y = (RenderSize.Height - size) / 2;
                    break;
                default:
                    y = RenderSize.Height - size;
                    break;
            }
            var brush = new SolidColorBrush(GetIconColor(icon.IconId, GetIconCount(icon.IconSet)));
            brush.Freeze();
            double radius = size / 2;
            drawingContext.DrawEllipse(brush, null, new Point(1 + radius, y + radius), radius, radius);
        }
    }
}
