/*
 * Builds a resource dictionary of frozen solid brushes for one Office 2010 skin colour. The
 * brushes are stored under the keys of the tree, grid, column header, row and editing controls.
 * Black and Silver have their own colours. Blue, Unknown and any other value take the default set.
 * The background, selected and highlight colours are the same in every variant; the variants
 * differ in border, header, inactive and text colours.
 */
using System.Windows;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Colours of the Office 2010 visual style in one of its skin colours; VisualStylesDictionary merges
    /// it when an Office 2010 style is chosen.
    /// </summary>
    public class Office2010VisualStyleResources : ResourceDictionary
    {
        public Office2010VisualStyleResources(Office2010SkinColor skinColor)
        {
            Color back, border, header, selected, highlight, inactive, text;
            // Unknown falls to the default case along with Blue, so a style that is not Office
            // 2010 still gets a full set of brushes.
            switch (skinColor)
            {
                case Office2010SkinColor.Black:
                    back = Color.FromRgb(0xFF, 0xFF, 0xFF);
                    border = Color.FromRgb(0x6A, 0x6A, 0x6A);
                    header = Color.FromRgb(0xD4, 0xD4, 0xD4);
                    selected = Color.FromRgb(0xFD, 0xE6, 0x8B);
                    highlight = Color.FromRgb(0xFF, 0xF4, 0xC2);
                    inactive = Color.FromRgb(0xDD, 0xDD, 0xDD);
                    text = Color.FromRgb(0x1E, 0x1E, 0x1E);
                    break;
                case Office2010SkinColor.Silver:
                    back = Color.FromRgb(0xFF, 0xFF, 0xFF);
                    border = Color.FromRgb(0xA5, 0xAC, 0xB5);
                    header = Color.FromRgb(0xE9, 0xED, 0xF1);
                    selected = Color.FromRgb(0xFD, 0xE6, 0x8B);
                    highlight = Color.FromRgb(0xFF, 0xF4, 0xC2);
                    inactive = Color.FromRgb(0xE2, 0xE5, 0xEA);
                    text = Color.FromRgb(0x3B, 0x3B, 0x3B);
                    break;
                default:
                    back = Color.FromRgb(0xFF, 0xFF, 0xFF);
                    border = Color.FromRgb(0x8D, 0xB2, 0xE3);
                    header = Color.FromRgb(0xDF, 0xE9, 0xF5);
                    selected = Color.FromRgb(0xFD, 0xE6, 0x8B);
                    highlight = Color.FromRgb(0xFF, 0xF4, 0xC2);
                    inactive = Color.FromRgb(0xDA, 0xE3, 0xEF);
                    text = Color.FromRgb(0x1E, 0x39, 0x5B);
                    break;
            }
            // Each key gets its own brush instance, even where keys share a colour.
            Add(AdvTree.BackgroundKey, Brush(back));
            Add(AdvTree.BorderBrushKey, Brush(border));
            // Grid lines reuse the header colour rather than a colour of their own.
            Add(AdvTree.GridLineBrushKey, Brush(header));
            Add(AdvGrid.BackgroundKey, Brush(back));
            Add(AdvGrid.BorderBrushKey, Brush(border));
            Add(AdvGrid.GridLineBrushKey, Brush(header));
            Add(ColumnsPresenter.HeaderBackgroundKey, Brush(header));
            Add(ColumnsPresenter.BorderBrushKey, Brush(border));
            // Row states use three colours: selected, highlighted (hover) and selected while the
            // control lacks focus.
            Add(AdvGridRow.SelectedBackgroundKey, Brush(selected));
            Add(AdvGridRow.HighlightBackgroundKey, Brush(highlight));
            Add(AdvGridRow.SelectedInactiveBackgroundKey, Brush(inactive));
            // The editing border matches the grid border, so a cell in edit mode keeps the grid's
            // outline colour.
            Add(EditingContentControl.EditingBorderBrushKey, Brush(border));
            Add(EditingContentControl.EditingBackgroundKey, Brush(back));
            Add(EditingContentControl.EditingForegroundKey, Brush(text));
        }

        private static SolidColorBrush Brush(Color color)
        {
            SolidColorBrush brush = new SolidColorBrush(color);
            // A frozen brush is read-only, so it can be shared by every element that uses the
            // resource and across threads, and WPF need not track changes to it.
            brush.Freeze();
            return brush;
        }
    }
}
