/*
 * Describes the print-area choices offered on the print page, each with localized content text,
 * localized header text and an icon pack URI. CreatePrintAreaOptions builds a fresh list on every
 * call, so callers never share option instances.
 */
using System.Collections.Generic;

namespace GrapeCity.Wpf.SpreadSheet.Design.Common
{
    internal class PrintAreaOption
    {
        private string icon;

        private string header;

        private string content;

        /// <summary>
        /// Returns three options in this order: active sheet, entire workbook, current selection. A
        /// caller that picks by index depends on this order. Text is looked up through
        /// ResourceHelper each time the list is built.
        /// </summary>
        public static List<PrintAreaOption> CreatePrintAreaOptions()
        {
            var sCellTypes = new List<PrintAreaOption>();

            sCellTypes.Add(new PrintAreaOption
            {
                Content = ResourceHelper.GetUIElementName(nameof(Properties.Resources.Print_PrintArea_ActiveSheet)),
                Header = ResourceHelper.GetUIElementName(nameof(Properties.Resources.Print_PrintArea_ActiveSheet_Header)),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PrintSheet32.png"
            });
            sCellTypes.Add(new PrintAreaOption
            {
                Content = ResourceHelper.GetUIElementName(nameof(Properties.Resources.Print_PrintArea_Entire_Workbook)),
                Header = ResourceHelper.GetUIElementName(nameof(Properties.Resources.Print_PrintArea_Entire_Workbook_Header)),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PrintPageRange.png"
            });
            sCellTypes.Add(new PrintAreaOption
            {
                Content = ResourceHelper.GetUIElementName(nameof(Properties.Resources.Print_PrintArea_CurrentSelection_Content)),
                Header = ResourceHelper.GetUIElementName(nameof(Properties.Resources.Print_PrintArea_CurrentSelection_Header)),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PrintSelectionArea32.png"
            });
            return sCellTypes;
        }

        /// <summary>
        /// Icon, Header and Content are plain stored values with no change notification, so the
        /// class raises no event when they change.
        /// </summary>
        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        public string Header
        {
            get { return header; }
            set { header = value; }
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

    }
}
