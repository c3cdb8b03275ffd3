using System.Globalization;
using System.Windows;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Settings shared by the editors.
    /// </summary>
    public static class EditorsSettings
    {
        /// <summary>
        /// Keys of the editors' brushes: the theme dictionary gives their defaults, a skin dictionary merged into
        /// the resources of the application or a window overrides them.
        /// </summary>
        public static readonly ComponentResourceKey EditorBackgroundKey = new ComponentResourceKey(typeof(EditorsSettings), "EditorBackground");
        public static readonly ComponentResourceKey EditorBorderBrushKey = new ComponentResourceKey(typeof(EditorsSettings), "EditorBorderBrush");
        public static readonly ComponentResourceKey EditorForegroundKey = new ComponentResourceKey(typeof(EditorsSettings), "EditorForeground");
        public static readonly ComponentResourceKey EditorButtonBackgroundKey = new ComponentResourceKey(typeof(EditorsSettings), "EditorButtonBackground");
        public static readonly ComponentResourceKey EditorButtonGlyphBrushKey = new ComponentResourceKey(typeof(EditorsSettings), "EditorButtonGlyphBrush");
        public static readonly ComponentResourceKey EditorSelectionBackgroundKey = new ComponentResourceKey(typeof(EditorsSettings), "EditorSelectionBackground");
        public static readonly ComponentResourceKey TabStripBackgroundKey = new ComponentResourceKey(typeof(EditorsSettings), "TabStripBackground");
        public static readonly ComponentResourceKey TabSelectedBackgroundKey = new ComponentResourceKey(typeof(EditorsSettings), "TabSelectedBackground");
        public static readonly ComponentResourceKey TabBorderBrushKey = new ComponentResourceKey(typeof(EditorsSettings), "TabBorderBrush");

        /// <summary>
        /// Culture the editors format dates and numbers in: the thread's current culture.
        /// </summary>
        public static CultureInfo GetActiveCulture()
        {
            return CultureInfo.CurrentCulture;
        }
    }
}
