using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// An adorner part that knows its own bounds, so the panel holding it can lay it out there.
    /// </summary>
    internal interface IRect
    {
        Rect Bounds { get; }
    }
}
