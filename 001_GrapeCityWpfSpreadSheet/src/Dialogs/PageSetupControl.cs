/*
 * Reads the active sheet's page setup once in the constructor to seed four tabs of controls, built
 * with the small Tab, Stack, Row and Text helpers, and opens on the tab requested. Nothing is
 * written until Execute, which relies on ValidateValue having passed. ValidateValue checks the
 * margins against the chosen paper and orientation and checks that the print area parses. When a
 * check fails it shows a warning and switches to the tab holding the bad value. Execute then
 * writes every setting back and sets Value to true.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Controls;
using PageOrientation = GrapeCity.Spreadsheet.Printing.PageOrientation;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The tabs of the Page Setup dialog, in their order.
    /// </summary>
    public enum PageSetupTab
    {
        /// <summary>
        /// These values serve as tab indexes, both for the starting tab and for the tab
        /// ValidateValue switches to. Their order must therefore match the order in which the tabs
        /// are added.
        /// </summary>
        Page,
        Margins,
        HeaderFooter,
        Sheet,
    }

    /// <summary>
    /// The Page Setup dialog for the active sheet: orientation, scaling and paper size, the
    /// margins, the header and footer distances, and what of the sheet is printed. OK writes
    /// them to the sheet's page setup; the dialog's value is then true.
    /// </summary>
    internal class PageSetupControl : UserControl, IDialogControl
    {
        /// <summary>
        /// The sheet that was active when the dialog was made; all reads and writes use it, even if
        /// another sheet becomes active later.
        /// </summary>
        private readonly Worksheet _sheet;
        private readonly TabControl _tabs = new TabControl();
        private readonly RadioButton _portrait;
        private readonly RadioButton _landscape;
        private readonly RadioButton _adjustTo;
        private readonly RadioButton _fitTo;
        private readonly Spinner _zoom;
        private readonly Spinner _pagesWide;
        private readonly Spinner _pagesTall;
        private readonly ComboBox _paperSize;
        private readonly Spinner _top, _bottom, _left, _right, _header, _footer;
        private readonly TextBox _printArea;
        private readonly CheckBox _gridlines, _headings, _blackAndWhite, _draft;
        private readonly ComboBox _errors;

        private static ResourceManager Resources
        {
            get { return UI.ResourceManagers.PageSetup; }
        }

        internal PageSetupControl(BelnoRex spread, PageSetupTab activeTab)
        {
            _sheet = spread.ActiveSheet;
            IPageSetup setup = _sheet.PageSetup;

            // Any orientation other than Landscape shows as portrait.
            _portrait = new RadioButton { Content = Resources.GetString("Portrait"), GroupName = "Orientation", IsChecked = setup.Orientation != PageOrientation.Landscape };
            _landscape = new RadioButton { Content = Resources.GetString("Landscape"), GroupName = "Orientation", IsChecked = setup.Orientation == PageOrientation.Landscape, Margin = new Thickness(12, 0, 0, 0) };
            _adjustTo = new RadioButton { Content = Resources.GetString("AdjustTo"), GroupName = "Scaling", IsChecked = !setup.FitToPages };
            _fitTo = new RadioButton { Content = Resources.GetString("FitTo"), GroupName = "Scaling", IsChecked = setup.FitToPages };
            // Scaling is limited to 10–400 percent; a blank spinner is written back as 100.
            _zoom = new Spinner { Minimum = 10, Maximum = 400, Value = setup.Zoom, Width = 70 };
            // An automatic dimension (-4105) shows blank, and a blank one is written back as automatic.
            _pagesWide = new Spinner { Minimum = 1, Maximum = 32767, Value = setup.FitToPagesWide > 0 ? setup.FitToPagesWide : (double?)null, Width = 70 };
            _pagesTall = new Spinner { Minimum = 1, Maximum = 32767, Value = setup.FitToPagesTall > 0 ? setup.FitToPagesTall : (double?)null, Width = 70 };
            _paperSize = new ComboBox { MinWidth = 200 };
            foreach (Tuple<PaperSize, string> paper in GetPaperSizes())
            {
                // When the sheet's paper is not among the printer's sizes, no item is selected,
                // and SelectedPaperSize falls back to the sheet's own paper.
                _paperSize.Items.Add(new ComboBoxItem { Content = paper.Item2, Tag = paper.Item1, IsSelected = paper.Item1 == setup.PaperSize });
            }
            _top = Inches(setup.TopMargin);
            _bottom = Inches(setup.BottomMargin);
            _left = Inches(setup.LeftMargin);
            _right = Inches(setup.RightMargin);
            _header = Inches(setup.HeaderMargin);
            _footer = Inches(setup.FooterMargin);
            // An empty print area shows as an empty box; otherwise the box shows the range's
            // A1-style address.
            _printArea = new TextBox { Text = setup.PrintArea.IsEmpty() ? string.Empty : _sheet.Range(setup.PrintArea).Address(true, true, GrapeCity.CalcEngine.ReferenceStyle.A1, false, null), MinWidth = 200 };
            _gridlines = new CheckBox { Content = Resources.GetString("Gridlines"), IsChecked = setup.PrintGridlines };
            _headings = new CheckBox { Content = Resources.GetString("Headings"), IsChecked = setup.PrintHeadings };
            _blackAndWhite = new CheckBox { Content = Resources.GetString("BlackAndWhite"), IsChecked = setup.BlackAndWhite };
            _draft = new CheckBox { Content = Resources.GetString("Draft"), IsChecked = setup.Draft };
            _errors = new ComboBox { MinWidth = 120 };
            foreach (PrintErrors value in Enum.GetValues(typeof(PrintErrors)))
            {
                // Labels come from resources keyed "Errors." plus the enum name, falling back to
                // that name.
                _errors.Items.Add(new ComboBoxItem { Content = Resources.GetString("Errors." + value) ?? value.ToString(), Tag = value, IsSelected = value == setup.PrintErrors });
            }

            _tabs.Items.Add(Tab("Tab.Page", Stack(
                Row(Resources.GetString("Orientation"), _portrait, _landscape),
                Row(Resources.GetString("Scaling")),
                Row(null, _adjustTo, _zoom, new TextBlock { Text = "%", Margin = new Thickness(4, 0, 0, 0) }),
                Row(null, _fitTo, _pagesWide, Text("PagesWideBy"), _pagesTall, Text("PagesTall")),
                Row(Resources.GetString("PaperSize"), _paperSize))));
            _tabs.Items.Add(Tab("Tab.Margins", Stack(
                Row(Resources.GetString("Top"), _top), Row(Resources.GetString("Bottom"), _bottom),
                Row(Resources.GetString("Left"), _left), Row(Resources.GetString("Right"), _right),
                Row(Resources.GetString("InchesNote")))));
            _tabs.Items.Add(Tab("Tab.HeaderFooter", Stack(
                Row(Resources.GetString("Header"), _header), Row(Resources.GetString("Footer"), _footer),
                Row(Resources.GetString("InchesNote")))));
            _tabs.Items.Add(Tab("Tab.Sheet", Stack(
                Row(Resources.GetString("PrintArea"), _printArea),
                Row(null, _gridlines), Row(null, _headings), Row(null, _blackAndWhite), Row(null, _draft),
                Row(Resources.GetString("CellErrorsAs"), _errors))));
            // Casting the enum gives the tab index, since the tabs were just added in the enum's
            // order.
            _tabs.SelectedIndex = (int)activeTab;

            Content = _tabs;
        }

        /// <summary>
        /// The paper sizes of the default printer that a page setup knows, as the designer's Size
        /// list offers them; none when there is no printer.
        /// </summary>
        private static List<Tuple<PaperSize, string>> GetPaperSizes()
        {
            var sizes = new List<Tuple<PaperSize, string>>();
            // The PrintDialog is never shown; it is created only to reach the default print queue
            // and its print ticket.
            var printDialog = new PrintDialog();
            PrintQueue printQueue = printDialog.PrintQueue;
            if (printQueue == null)
            {
                return sizes;
            }
            foreach (PageMediaSize media in printQueue.GetPrintCapabilities(printDialog.PrintTicket).PageMediaSizeCapability)
            {
                // Sizes without a name, and names that PageSetupHelper maps to null, are skipped,
                // so the list may be shorter than the printer's capabilities or even empty.
                Tuple<PaperSize, string> size = media.PageMediaSizeName.HasValue ? PageSetupHelper.GetPaperSize(media.PageMediaSizeName.Value) : null;
                if (size != null)
                {
                    sizes.Add(size);
                }
            }
            return sizes;
        }

        /// <summary>
        /// The paper chosen, else the sheet's.
        /// </summary>
        private PaperSize SelectedPaperSize
        {
            get
            {
                var item = _paperSize.SelectedItem as ComboBoxItem;
                // The fallback keeps both validation and Execute working when the size list is
                // empty.
                return item != null ? (PaperSize)item.Tag : _sheet.PageSetup.PaperSize;
            }
        }

        /// <summary>
        /// The print area typed, without a leading "=".
        /// </summary>
        private string PrintAreaText
        {
            // For example, " =A1:D20 " becomes "A1:D20".
            get { return _printArea.Text.Trim().TrimStart('='); }
        }

        private static Spinner Inches(double value)
        {
            // Every margin spinner, including header and footer, allows 0 to 20 in quarter steps.
            return new Spinner { Minimum = 0, Maximum = 20, Increment = 0.25, Value = value, Width = 70 };
        }

        private static TextBlock Text(string key)
        {
            return new TextBlock { Text = Resources.GetString(key), Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center };
        }

        private static TabItem Tab(string key, UIElement content)
        {
            return new TabItem { Header = Resources.GetString(key), Content = content };
        }

        private static StackPanel Stack(params UIElement[] rows)
        {
            var panel = new StackPanel { Margin = new Thickness(8) };
            foreach (UIElement row in rows)
            {
                panel.Children.Add(row);
            }
            return panel;
        }

        /// <summary>
        /// A null label adds no label column; each item is centred vertically in the row.
        /// </summary>
        private static StackPanel Row(string label, params UIElement[] items)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 3) };
            if (label != null)
            {
                row.Children.Add(new TextBlock { Text = label, MinWidth = 110, VerticalAlignment = System.Windows.VerticalAlignment.Center });
            }
            foreach (UIElement item in items)
            {
                var element = item as FrameworkElement;
                if (element != null)
                {
                    element.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                }
                row.Children.Add(item);
            }
            return row;
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Margins must leave room on the page: top and bottom together under the height of the
        /// paper chosen, left and right under its width, as the orientation chosen turns it. A
        /// print area must be a range of the sheet.
        /// </summary>
        public bool ValidateValue()
        {
            PaperSize paper = SelectedPaperSize;
            bool landscape = _landscape.IsChecked == true;
            // The paper's width and height are divided by 100 and swapped in landscape. For
            // example, a paper of 850 by 1100 in landscape gives width 11 and height 8.5. Then top
            // 1 plus bottom 1 equals 2, which passes, while left 6 plus right 5 equals 11, which
            // is not under 11 and fails.
            double width = (landscape ? paper.Height : paper.Width) / 100d;
            double height = (landscape ? paper.Width : paper.Height) / 100d;
            // A blank spinner counts as 0. The header and footer distances are not checked.
            if ((_top.Value ?? 0) + (_bottom.Value ?? 0) >= height || (_left.Value ?? 0) + (_right.Value ?? 0) >= width)
            {
                MessageBox.Show(Resources.GetString("MarginsTooLarge"), UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                _tabs.SelectedIndex = (int)PageSetupTab.Margins;
                return false;
            }
            if (PrintAreaText.Length > 0)
            {
                try
                {
                    // Only the parse is tested and its result is discarded; only an
                    // ArgumentException counts as an invalid print area.
                    _sheet.Range(PrintAreaText);
                }
                catch (ArgumentException)
                {
                    MessageBox.Show(Resources.GetString("InvalidPrintArea"), UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    _tabs.SelectedIndex = (int)PageSetupTab.Sheet;
                    _printArea.Focus();
                    return false;
                }
            }
            return true;
        }

        public bool Execute()
        {
            IPageSetup setup = _sheet.PageSetup;
            setup.Orientation = _landscape.IsChecked == true ? PageOrientation.Landscape : PageOrientation.Portrait;
            setup.PaperSize = SelectedPaperSize;
            setup.FitToPages = _fitTo.IsChecked == true;
            setup.Zoom = (int)(_zoom.Value ?? 100);
            // A blank spinner writes -4105, the value the constructor shows as blank, so a blank
            // field round-trips.
            setup.FitToPagesWide = (int)(_pagesWide.Value ?? -4105);
            setup.FitToPagesTall = (int)(_pagesTall.Value ?? -4105);
            // A blank margin spinner keeps the sheet's current margin.
            setup.TopMargin = _top.Value ?? setup.TopMargin;
            setup.BottomMargin = _bottom.Value ?? setup.BottomMargin;
            setup.LeftMargin = _left.Value ?? setup.LeftMargin;
            setup.RightMargin = _right.Value ?? setup.RightMargin;
            setup.HeaderMargin = _header.Value ?? setup.HeaderMargin;
            setup.FooterMargin = _footer.Value ?? setup.FooterMargin;
            // The text is parsed again here, so this relies on ValidateValue having accepted it.
            IRange area = PrintAreaText.Length == 0 ? null : _sheet.Range(PrintAreaText);
            // The area is stored by its corner rows and columns; an empty box clears it to
            // Reference.Empty.
            setup.PrintArea = area == null ? Reference.Empty : new Reference(area.Row, area.Column, area.Row2, area.Column2);
            setup.PrintGridlines = _gridlines.IsChecked == true;
            setup.PrintHeadings = _headings.IsChecked == true;
            setup.BlackAndWhite = _blackAndWhite.IsChecked == true;
            setup.Draft = _draft.IsChecked == true;
            var error = _errors.SelectedItem as ComboBoxItem;
            // With no item selected, the sheet's PrintErrors setting is left unchanged.
            if (error != null)
            {
                setup.PrintErrors = (PrintErrors)error.Tag;
            }
            // Value is true whenever Execute runs, even if no setting actually differs.
            Value = true;
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
            dialog.Title = Resources.GetString("Title");
        }

        void IDialogControl.OnClosing()
        {
        }

        public void OnShown()
        {
        }
    }
}
