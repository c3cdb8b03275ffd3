/*
 * Fills a resource dictionary with frozen, opaque solid brushes under the resource keys that the
 * tree, grid, column header, grid row and editing controls expose, so merging it gives those
 * controls this style's colours. The constructor adds every entry at once, and a small helper
 * builds and freezes each brush.
 */
using System.Windows;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Colours of the Visual Studio 2010 visual style; VisualStylesDictionary merges it when that style
    /// is chosen.
    /// </summary>
    public class VisualStudio2010VisualStyleResources : ResourceDictionary
    {
        public VisualStudio2010VisualStyleResources()
        {
            // Each key may be added only once, because ResourceDictionary.Add throws
            // ArgumentException for a key already present. AdvTree and AdvGrid receive the same
            // three values, and one border value is shared by AdvTree, AdvGrid and
            // ColumnsPresenter, so change them together to keep the controls matched.
            Add(AdvTree.BackgroundKey, Brush(0xFF, 0xFF, 0xFF));
            Add(AdvTree.BorderBrushKey, Brush(0x8E, 0x9B, 0xBC));
            Add(AdvTree.GridLineBrushKey, Brush(0xE0, 0xE3, 0xE6));
            Add(AdvGrid.BackgroundKey, Brush(0xFF, 0xFF, 0xFF));
            Add(AdvGrid.BorderBrushKey, Brush(0x8E, 0x9B, 0xBC));
            Add(AdvGrid.GridLineBrushKey, Brush(0xE0, 0xE3, 0xE6));
            Add(ColumnsPresenter.HeaderBackgroundKey, Brush(0xBC, 0xC7, 0xD8));
            Add(ColumnsPresenter.BorderBrushKey, Brush(0x8E, 0x9B, 0xBC));
            Add(AdvGridRow.SelectedBackgroundKey, Brush(0xFF, 0xF2, 0x9D));
            Add(AdvGridRow.HighlightBackgroundKey, Brush(0xFF, 0xFC, 0xF4));
            Add(AdvGridRow.SelectedInactiveBackgroundKey, Brush(0xE8, 0xEC, 0xF2));
            Add(EditingContentControl.EditingBorderBrushKey, Brush(0xE5, 0xC3, 0x65));
            Add(EditingContentControl.EditingBackgroundKey, Brush(0xFF, 0xFF, 0xFF));
            Add(EditingContentControl.EditingForegroundKey, Brush(0x1E, 0x1E, 0x1E));
        }

        /// <summary>
        /// Color.FromRgb sets alpha to 255, so every brush is fully opaque. Every element that
        /// looks up a key gets this same instance. Freezing makes it immutable and usable from any
        /// thread, so an attempt to change it throws instead of recolouring every user of the key.
        /// </summary>
        private static SolidColorBrush Brush(byte r, byte g, byte b)
        {
            SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(r, g, b));
            brush.Freeze();
            return brush;
        }
    }
}
