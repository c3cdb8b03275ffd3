using System.Windows.Controls;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The scroll viewer in a text box's template that hosts the text and the editor's layers
    /// drawn over it (watermark, decorations).
    /// </summary>
    internal class MultiLayerScrollViewer : ScrollViewer
    {
        private TextEditorBase _editor;

        internal TextEditorBase Editor
        {
            get { return _editor; }
            set
            {
                _editor = value;
                InvalidateVisual();
            }
        }
    }
}
