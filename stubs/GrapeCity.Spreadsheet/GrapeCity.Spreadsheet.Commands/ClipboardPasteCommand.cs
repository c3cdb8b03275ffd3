// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>Pasting from the system clipboard.</summary>
    public static partial class ClipboardPasteCommand
    {
        /// <summary>
        /// Reads the text on the system clipboard (rows by line, cells by tab) into a scratch
        /// worksheet of a new workbook set with the sheet's culture, each cell entered as if
        /// typed. The scratch sheet is as large as the text; row and column give where its data
        /// starts, the counts its size. Null when the clipboard holds no text (or can't be read); a formula
        /// ClosedXML can't parse or calculate throws InvalidOperationException with the reason.
        /// </summary>
        public static Worksheet LoadWorksheetFromClipboard_ReCheck(Worksheet worksheet, out int row, out int column, out int pasteRowCount, out int pasteColumnCount)
        {
            row = 0;
            column = 0;
            pasteRowCount = 0;
            pasteColumnCount = 0;
            string text = ReadText();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            int count = lines.Length > 1 && lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;
            WorkbookSet set = Factory.CreateWorkbookSet(worksheet?.WorkbookSet?.Culture);
            var scratch = (Worksheet)set.Workbooks.Add().ActiveSheet;
            for (int r = 0; r < count; r++)
            {
                string[] cells = lines[r].Split('\t');
                pasteColumnCount = Math.Max(pasteColumnCount, cells.Length);
                for (int c = 0; c < cells.Length; c++)
                {
                    if (cells[c].Length > 1 && cells[c][0] == '=')
                    {
                        // Entered as a typed formula is, so one ClosedXML can't parse or calculate is refused with its reason.
                        CommandResult result = set.CommandManager.Execute(new CellEditCommand(scratch, r, c, cells[c], true, false), scratch.Workbook);
                        if (!result.Success)
                        {
                            throw new InvalidOperationException(result.CustomData as string);
                        }
                    }
                    else if (cells[c].Length > 0)
                    {
                        scratch.Cells[r, c].Text = cells[c];
                    }
                }
            }
            pasteRowCount = count;
            scratch.RowCount = pasteRowCount;
            scratch.ColumnCount = pasteColumnCount;
            return scratch;
        }

        /// <summary>
        /// The text on the system clipboard; null when it holds none, or another program holds
        /// the clipboard so it can't be read.
        /// </summary>
        internal static string ReadText()
        {
            try
            {
                return System.Windows.Clipboard.ContainsText() ? System.Windows.Clipboard.GetText() : null;
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                return null;
            }
        }
    }
}
