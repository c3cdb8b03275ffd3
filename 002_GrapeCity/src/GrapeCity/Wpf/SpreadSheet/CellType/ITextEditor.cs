using System.Windows;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// A cell editor that shows editable text: its text, caret and selection, where characters and
    /// lines lie, and the pointer event that started the edit.
    /// </summary>
    internal interface ITextEditor
    {
        ProcessNavigationKeys ProcessNavigationKeys { get; set; }

        MouseEventArgs MouseEventArgs { get; set; }

        TouchEventArgs TouchEventArgs { get; set; }

        TextWrapping TextWrappingForMeasure { get; }

        string Text { get; }

        TextAlignment TextAlignment { get; }

        FlowDirection FlowDirection { get; }

        int SelectionStart { get; }

        int SelectionLength { get; }

        int CaretIndex { get; }

        DependencyProperty CaretBrushDependenceProperty { get; }

        int LineCount { get; }

        bool CanGetCharacterIndexFromPoint { get; }

        bool CanGetLineIndexFromCharacterIndex { get; }

        int GetCharacterIndexFromPoint(Point point, bool snapToText);

        int GetLineIndexFromCharacterIndex(int charIndex);

        Rect GetRectFromCharacterIndex(int charIndex, bool trailingEdge);

        void Select(int start, int length);

        void SelectAll();
    }
}
