/*
 * Picks the system cursor for each spreadsheet cursor kind with a single switch. Selection gets
 * the cross, move and moving get the four-way arrow, and both duplicate kinds get the up arrow.
 * Each resize kind gets the double arrow for its axis, the hand gesture gets the hand, and row and
 * column selection get the plain arrow.
 */
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Maps a <see cref="SpreadCursorType"/> to the system cursor that shows it.
    /// </summary>
    internal static class SpreadCursors
    {
        internal static Cursor GetCursor(SpreadCursorType type)
        {
            switch (type)
            {
                case SpreadCursorType.ExcelSelection:
                    return Cursors.Cross;
                case SpreadCursorType.Move:
                case SpreadCursorType.Moving:
                    return Cursors.SizeAll;
                case SpreadCursorType.Duplicate:
                case SpreadCursorType.DuplicateRange:
                    return Cursors.UpArrow;
                case SpreadCursorType.HResize:
                case SpreadCursorType.HShowResize:
                    return Cursors.SizeWE;
                case SpreadCursorType.VResize:
                case SpreadCursorType.VShowResize:
                    return Cursors.SizeNS;
                case SpreadCursorType.SelectColumn:
                case SpreadCursorType.SelectRow:
                    return Cursors.Arrow;
                case SpreadCursorType.HandGesture:
                    return Cursors.Hand;
                // Any enum value without its own case lands here, so an unmapped kind shows the
                // standard arrow and no exception is thrown.
                default:
                    return Cursors.Arrow;
            }
        }
    }
}
