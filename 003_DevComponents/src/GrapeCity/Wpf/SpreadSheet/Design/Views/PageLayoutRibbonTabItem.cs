/*
 * Builds the Page Layout ribbon tab and keeps it in step with the active worksheet's page setup.
 * The constructor localizes every caption and tooltip, binds gallery items, menu items and check
 * boxes to DesignerCommands, and fills the fit-to-page combo boxes so that an item's index equals
 * its page count. Each time a drop-down opens, its gallery selection is recomputed from the sheet,
 * and RefreshFromWorksheet pushes scale, fit, gridline and heading state back into the controls.
 * Edits to the width, height and scale inputs write to the sheet's page setup and then return
 * keyboard focus to the spreadsheet. Several handlers change template parts' opacity to control
 * which highlight is visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fluent;
using GrapeCity.Wpf.SpreadSheet.Design.Common;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    internal partial class PageLayoutRibbonTabItem : RibbonTabItem
    {
        private const int withInt = 9;
        /// <summary>
        /// Each of the three reset flags becomes true once Grid_Loaded has found at least one
        /// "pressedBorder" in that gallery's containers, so later Loaded events skip that gallery.
        /// </summary>
        private bool marginsBorderReset;
        private bool orientationBorderReset;
        private bool sizeBorderReset;
        /// <summary>
        /// Set by btnPageSetup_KeyUp while the menu item under the page size or margins gallery
        /// holds keyboard focus; the next key up outside that menu item uses the flag to restore
        /// the last gallery item's selected border.
        /// </summary>
        private bool pageSizeMenuItemFocused;
        private bool marginMenuItemFocused;
        /// <summary>
        /// Both properties look up the host window on every access. The direct cast throws
        /// InvalidCastException if the host is a Window of another type, and the result is null
        /// while the tab is not in any window's tree.
        /// </summary>
        private MainWindow? mainWindow => (MainWindow)Window.GetWindow(this);
        private BelnoRex? Spread => ((MainWindow)Window.GetWindow(this))?.MainSpread;
        /// <summary>
        /// Fit-to-pages values last applied from the combo boxes; -1 means none yet, and
        /// UpdatePageSetupFromInputNumber then falls back to index 0 (Automatic).
        /// </summary>
        private int lastPagesWide = -1;
        private int lastPagesTall = -1;
        /// <summary>
        /// Last scale accepted by scaleNumber_PreviewLostKeyboardFocus; -1 means none yet, so an
        /// out-of-range entry reverts to 10 instead.
        /// </summary>
        private double lastScale = -1d;

        public PageLayoutRibbonTabItem()
        {
            // Named XAML controls exist only after InitializeComponent, so it must run before any
            // of the setup calls that read or write them.
            InitializeComponent();
            InitRibbonDisplayText();

            InitCommands();

            // The scale handler is attached only after the controls have been filled, so the setup
            // itself sends no SetPagePrintScale command.
            ChangeScaleNumberHandlerSwitch();
        }

        /// <summary>
        /// Attaches or detaches scaleNumber_ValueChanged. Calls should alternate off and on, as in
        /// RefreshFromWorksheet, because attaching twice would run the handler twice for each
        /// change.
        /// </summary>
        private void ChangeScaleNumberHandlerSwitch(bool isEnable = true)
        {
            if (isEnable)
                this.scaleNumber.ValueChanged += scaleNumber_ValueChanged;
            else
                this.scaleNumber.ValueChanged -= scaleNumber_ValueChanged;
        }

        /// <summary>
        /// Fills every caption and tooltip from ResourceHelper keys. Where the XAML tooltip is not
        /// a ScreenTip, the `as` cast yields null and that tooltip is left unchanged.
        /// </summary>
        private void InitRibbonDisplayText()
        {
            grpPageSetup.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup");
            grpPageSetup.ToolTip = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup");
            // The group launcher has a separate tooltip from the group header, so it is localized
            // apart from the header's plain string tooltip.
            var screenTip = grpPageSetup.LauncherToolTip as ScreenTip;
            if (screenTip != null)
            {
                screenTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup");
                screenTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_ToolTip");
            }
            btnMargin.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Margins");
            screenTip = btnMargin.ToolTip as ScreenTip;
            if (screenTip != null)
            {
                screenTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Margins");
                screenTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Margins_ToolTip");
            }
            marginMenuItem.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Margins_Custom");
            btnOrientation.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Orientation");
            screenTip = btnOrientation.ToolTip as ScreenTip;
            if (screenTip != null)
            {
                screenTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Orientation_ToolTip_Title");
                screenTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Orientation_ToolTip_Text");
            }
            btnPageSize.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Size");
            screenTip = btnPageSize.ToolTip as ScreenTip;
            if (screenTip != null)
            {
                screenTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Size_ToolTip_Title");
                screenTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Size_ToolTip_Text");
            }
            sizeMenuItem.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Size_MoreSize");
            sizeMenuItem.ToolTip = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Size_More_Page_Sizes_ToolTip_Title");

            btnPrintArea.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_PrintAreaText");
            screenTip = btnPrintArea.ToolTip as ScreenTip;
            if (screenTip != null)
            {
                screenTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_PrintAreaText");
                screenTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_PrintArea_ToolTip_Text");
            }
            btnSetPrintArea.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_SetPrintArea");
            btnClearPrintArea.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_nClearPrintArea");
            btnAddToPrintArea.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_AddToPrintArea");

            btnBreaks.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Breaks");
            screenTip = btnBreaks.ToolTip as ScreenTip;
            if (screenTip != null)
            {
                screenTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Breaks");
                screenTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Breaks_ToolTip_Text");
            }
            insertPageBreakMenuItem.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_InsertPageBreak");
            removePageBreakMenuItem.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_RemovePageBreak");
            resetPageBreaksMenuItem.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_ResetAllPageBreaks");

            btnPrintTitles.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_PrintTitles");
            screenTip = btnPrintTitles.ToolTip as ScreenTip;
            if (screenTip != null)
            {
                screenTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_PrintTitles");
                screenTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_PrintTitles_ToolTip_Text");
            }

            grpScaletoFit.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit");
            grpScaletoFit.ToolTip = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit");
            // The launcher tooltip reuses the Page Setup strings; PageLayout_LauncherClick sends
            // the same "PageTabItem" parameter for both this group and grpPageSetup.
            var scaleGroupTip = grpScaletoFit.LauncherToolTip as ScreenTip;
            if (scaleGroupTip != null)
            {
                scaleGroupTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup");
                scaleGroupTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_ToolTip");
            }
            widthTextBlock.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Width") + ":";
            // One ScreenTip instance is shared by the image, label and combo box of each row, so
            // hovering over any part of the row shows the same tip.
            var newTip = new ScreenTip();
            newTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Width");
            newTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Width_ToolTip");
            widthImage.ToolTip = newTip;
            widthTextBlock.ToolTip = newTip;
            cmbWidth.ToolTip = newTip;
            mniWidth.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Height_MorePages");
            heightTextBlock.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Height") + ":";
            newTip = new ScreenTip();
            newTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Height");
            newTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Height_ToolTip");
            heightImage.ToolTip = newTip;
            heightTextBlock.ToolTip = newTip;
            cmbHeight.ToolTip = newTip;
            mniHeight.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Height_MorePages");
            scaleTextBlock.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Scale") + ":";
            newTip = new ScreenTip();
            newTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Scale");
            newTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Scale_ToolTip");
            Row_Scale.ToolTip = newTip;

            grpOptions.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_SheetOptionsText");
            grpOptions.ToolTip = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_SheetOptionsText");
            var optionsTip = grpOptions.LauncherToolTip as ScreenTip;
            if (optionsTip != null)
            {
                optionsTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_ToolTip_Title");
                optionsTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_ToolTip_Text");
            }
            lblGridlines.Content = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_Gridlines");
            chkViewGridlines.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_View");
            optionsTip = chkViewGridlines.ToolTip as ScreenTip;
            if (optionsTip != null)
            {
                optionsTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_ViewGridlines_ToolTip_Title");
                optionsTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_ViewGridlines_ToolTip_Text");
            }
            chkPrintGridlines.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_Print");
            optionsTip = chkPrintGridlines.ToolTip as ScreenTip;
            if (optionsTip != null)
            {
                optionsTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_PrintGridlines_ToolTip_Title");
                optionsTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_PrintGridlines_ToolTip_Text");
            }
            lblHeadings.Content = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_Headings");
            chkViewHeadings.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_View");
            optionsTip = chkViewHeadings.ToolTip as ScreenTip;
            if (optionsTip != null)
            {
                optionsTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_ViewHeadings_ToolTip_Title");
                optionsTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_ViewHeadings_ToolTip_Text");
            }
            printHeadingsCheckBox.Header = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_Print");
            optionsTip = printHeadingsCheckBox.ToolTip as ScreenTip;
            if (optionsTip != null)
            {
                optionsTip.Title = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_PrintHeadings_ToolTip_Title");
                optionsTip.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_Options_PrintHeadings_ToolTip_Text");
            }
        }

        /// <summary>
        /// Only entries 0 to 3 get the SetPagePrintMargins command, with the item itself as
        /// parameter. The list must therefore hold at least four items, or indexing throws
        /// ArgumentOutOfRangeException. A fifth custom entry, appended by
        /// PageLayout_DropDownOpened, is left without a command.
        /// </summary>
        private void InitMargingsGallery(List<PageMarginItem> galleryItems)
        {
            for (int i = 0, count = 4; i < count; i++)
            {
                PageMarginItem gallery = galleryItems[i];
                gallery.Command = DesignerCommands.SetPagePrintMargins;
                gallery.CommandParameter = gallery;
            }
            // Clearing the property first drops the previous list, so the new list replaces it
            // even when the gallery is rebuilt from PageLayout_DropDownOpened or dialog_Closed.
            this.marginsGallery.ClearValue(ItemsControl.ItemsSourceProperty);
            this.marginsGallery.ItemsSource = galleryItems;
            // Gallery containers are generated after ItemsSource changes. This subscription lets
            // ItemContainerGenerator_StatusChanged copy each item's command onto its container
            // once the containers exist.
            this.marginsGallery.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
        }

        /// <summary>
        /// Each gallery option carries its own Command and uses itself as CommandParameter, so the
        /// command receives the whole option object. Menu items and check boxes pass fixed strings
        /// that the commands match on.
        /// </summary>
        private void InitCommands()
        {
            InitMargingsGallery(PageMarginItem.CreateMarginPresets());
            this.marginMenuItem.Click += marginMenuItem_Click;

            // Orientation options follow the same pattern as the margin presets: command on the
            // data item, copied to the container when the generator reports containers ready.
            List<PrintOrientationOption> orientationItems = PrintOrientationOption.CreateOrientationOptions();
            foreach (PrintOrientationOption item in orientationItems)
            {
                item.Command = DesignerCommands.SetPagePrintOrientation;
                item.CommandParameter = item;
            }
            this.orientationGallery.ItemsSource = orientationItems;
            this.orientationGallery.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
            // With no printer there are no paper sizes (null), and the Size list is empty.
            List<PaperSizeOption> sizeItems = PaperSizeOption.GetAvailablePaperSizes() ?? new List<PaperSizeOption>();
            foreach (PaperSizeOption item in sizeItems)
            {
                item.Command = DesignerCommands.SetPagePrintSize;
                item.CommandParameter = item;
            }
            this.sizeGallery.ItemsSource = sizeItems;
            this.sizeGallery.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
            // Parameters such as "PabItem", "PageTabItem" and "SheetTabItem" are passed to
            // ShowPrintDialog unchanged.
            this.sizeMenuItem.Command = DesignerCommands.ShowPrintDialog;
            this.sizeMenuItem.CommandParameter = "PabItem";

            this.insertPageBreakMenuItem.Command = DesignerCommands.SetPageBreak;
            this.insertPageBreakMenuItem.CommandParameter = "Insert";
            this.removePageBreakMenuItem.Command = DesignerCommands.SetPageBreak;
            this.removePageBreakMenuItem.CommandParameter = "Remove";
            this.resetPageBreaksMenuItem.Command = DesignerCommands.SetPageBreak;
            this.resetPageBreaksMenuItem.CommandParameter = "Reset";
            this.btnPrintTitles.Command = DesignerCommands.ShowPrintDialog;
            this.btnPrintTitles.CommandParameter = "SheetTabItem";

            // Both lists are built so that an item's index equals its page count: 0 is Automatic,
            // 1 is "1 page", and 2 to 9 are "n pages". RefreshFromWorksheet and
            // UpdatePageSetupFromInputNumber convert between SelectedIndex and FitToPages values
            // directly through this mapping.
            this.cmbHeight.Items.Add(GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Automatic"));
            this.cmbHeight.Items.Add("1 " + GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_page"));
            this.cmbWidth.Items.Add(GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Automatic"));
            this.cmbWidth.Items.Add("1 " + GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_page"));
            // The loop stops before 10. Counts above 9 have no list entry and are shown only as
            // free text.
            for (int i = 2; i < 10; i++)
            {
                this.cmbHeight.Items.Add(i.ToString() + " " + GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_pages"));
                this.cmbWidth.Items.Add(i.ToString() + " " + GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_pages"));
            }
            this.mniWidth.Command = DesignerCommands.ShowPrintDialog;
            this.mniWidth.CommandParameter = "PageTabItem";
            this.mniHeight.Command = DesignerCommands.ShowPrintDialog;
            this.mniHeight.CommandParameter = "PageTabItem";

            this.chkViewGridlines.Command = DesignerCommands.SetSheetOptions;
            this.chkViewGridlines.CommandParameter = "ViewGridlines";
            this.chkViewHeadings.Command = DesignerCommands.SetSheetOptions;
            this.chkViewHeadings.CommandParameter = "ViewHeadings";
            this.chkPrintGridlines.Command = DesignerCommands.SetSheetOptions;
            this.chkPrintGridlines.CommandParameter = "PrintGridlines";
            this.printHeadingsCheckBox.Command = DesignerCommands.SetSheetOptions;
            this.printHeadingsCheckBox.CommandParameter = "PrintHeadings";
        }

        /// <summary>
        /// Opens the built-in page setup dialog on its Margins tab and shows it modelessly, with
        /// NaN for both position arguments. The Closed handler is attached before Show so the
        /// result is handled when the user closes the dialog.
        /// </summary>
        private void marginMenuItem_Click(object sender, RoutedEventArgs e)
        {
            GrapeCity.Wpf.SpreadSheet.Dialogs.IDialog dialog = GrapeCity.Wpf.SpreadSheet.Dialogs.BuiltInDialogs.PageSetup(Spread, GrapeCity.Wpf.SpreadSheet.Dialogs.PageSetupTab.Margins, false);
            if (dialog != null)
            {
                ((Window)dialog).Closed += dialog_Closed;
                dialog.Show(double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Runs once per dialog, because it unsubscribes itself first. If the spreadsheet has no
        /// window, nothing else happens.
        /// </summary>
        private void dialog_Closed(object? sender, EventArgs e)
        {
            Window window = Window.GetWindow(Spread);
            var dialog = sender as GrapeCity.Wpf.SpreadSheet.Dialogs.IDialog;
            ((Window)sender).Closed -= dialog_Closed;
            if (window != null)
            {
                // A bool Value counts as accepted only when true; any other Value counts as
                // accepted when it is non-null.
                if (dialog.Value is bool ? (bool)dialog.Value : dialog.Value != null)
                {
                    SelectionUtilities.ExecuteOnWindow(Spread);
                    // Margins are read back in inches from the sheet and converted with a
                    // resolution argument of 96 before PageMarginItem.ApplyMargins receives them.
                    // The header and footer margins are converted separately from the four page
                    // margins.
                    var pageSetup = (Spread.Workbook.ActiveSheet as GrapeCity.Spreadsheet.Worksheet).PageSetup;
                    Thickness margin = new Thickness(
                        GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.LeftMargin, 96),
                        GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.TopMargin, 96),
                        GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.RightMargin, 96),
                        GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.BottomMargin, 96));

                    PageMarginItem.ApplyMargins(margin,
                        GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.HeaderMargin, 96),
                        GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.FooterMargin, 96));

                    // Five items means PageLayout_DropDownOpened appended a custom entry at index
                    // 4. The gallery is then rebuilt from the presets alone before the next
                    // drop-down recomputes its selection.
                    if ((this.marginsGallery.Items).Count == 5)
                    {
                        this.InitMargingsGallery(PageMarginItem.CreateMarginPresets());
                        this.marginsGallery.SelectedItem = 0;
                    }
                }
                // Focus goes back to the main window and the spreadsheet whether the dialog was
                // accepted or not.
                window.Activate();
                Spread.Focus();
            }
        }

        /// <summary>
        /// Copies the active sheet's scale, fit-to-pages, gridline and heading settings into the
        /// tab's controls. The scale handler stays detached while scaleNumber.Value is set, so
        /// refreshing the display does not send SetPagePrintScale back to the sheet.
        /// </summary>
        internal void RefreshFromWorksheet(BelnoRex spread)
        {
            this.ChangeScaleNumberHandlerSwitch(false);
            GrapeCity.Spreadsheet.IWorksheet sheet = spread.Workbook.ActiveSheet;
            if (sheet == null)
            {
                return;
            }
            GrapeCity.Spreadsheet.Printing.IPageSetup pageSetup = (sheet as GrapeCity.Spreadsheet.Worksheet).PageSetup;
            this.scaleNumber.Value = pageSetup.Zoom;
            // Zoom and fit-to-pages exclude each other here: the scale box is editable only while
            // FitToPages is false.
            this.scaleNumber.IsEnabled = !pageSetup.FitToPages;
            // Counts above 9 have no list entry, so the text is written directly; for example
            // FitToPagesWide 12 shows "12 pages" and leaves SelectedIndex unchanged. Counts 1 to 9
            // select the entry with the same index, so 3 selects "3 pages".
            if (pageSetup.FitToPages && pageSetup.FitToPagesWide > 9)
            {
                this.cmbWidth.Text = pageSetup.FitToPagesWide.ToString() + " " + GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_pages");
            }
            else if (pageSetup.FitToPages && pageSetup.FitToPagesWide >= 1)
            {
                this.cmbWidth.SelectedIndex = pageSetup.FitToPagesWide;
                this.cmbWidth.Text = this.cmbWidth.Text;
            }
            else
            {
                // Automatic (index 0) is shown when fit-to-pages is off or the width is below 1.
                this.cmbWidth.SelectedIndex = 0;
                this.cmbWidth.Text = this.cmbWidth.Text;
            }

            // Height follows the same mapping as width. When FitToPages is off, both combos are
            // reset together to Automatic in the final branch.
            if (pageSetup.FitToPages && pageSetup.FitToPagesTall > 9)
            {
                this.cmbHeight.Text = pageSetup.FitToPagesTall.ToString() + " " + GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_pages");
            }
            else if (pageSetup.FitToPages && pageSetup.FitToPagesTall >= 1)
            {
                this.cmbHeight.SelectedIndex = pageSetup.FitToPagesTall;
                this.cmbHeight.Text = this.cmbHeight.Text;
            }
            else if (pageSetup.FitToPages)
            {
                this.cmbHeight.SelectedIndex = 0;
                this.cmbHeight.Text = this.cmbHeight.Text;
            }
            else
            {
                // The chained assignment sets both combos to index 0 and then writes the Automatic
                // string into both texts.
                this.cmbHeight.SelectedIndex = this.cmbWidth.SelectedIndex = 0;
                this.cmbHeight.Text = this.cmbWidth.Text = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_Automatic");
            }

            this.chkViewGridlines.IsChecked = sheet.View.DisplayGridlines;
            this.chkViewHeadings.IsChecked = sheet.View.DisplayHeadings;
            this.chkPrintGridlines.IsChecked = pageSetup.PrintGridlines;
            this.printHeadingsCheckBox.IsChecked = pageSetup.PrintHeadings;

            this.btnMargin.IsEnabled = true;
            this.btnOrientation.IsEnabled = true;
            this.btnPageSize.IsEnabled = true;
            // The scale label and image are enabled only when both combos show Automatic, which
            // matches the rule UpdatePageSetupFromInputNumber applies when it computes FitToPages.
            if (this.cmbWidth.SelectedIndex == 0 && this.cmbHeight.SelectedIndex == 0)
            {
                this.scaleImage.IsEnabled = true;
                this.scaleTextBlock.IsEnabled = true;
            }
            else
            {
                this.scaleImage.IsEnabled = false;
                this.scaleTextBlock.IsEnabled = false;
            }
            this.ChangeScaleNumberHandlerSwitch();
            // Clear Print Area is enabled only while the sheet has a non-empty print area.
            // btnSetPrintArea_Click recomputes this after every print-area change.
            this.btnClearPrintArea.IsEnabled = !(Spread.Workbook.ActiveSheet as GrapeCity.Spreadsheet.Worksheet).PageSetup.PrintArea.IsEmpty();
        }

        /// <summary>
        /// Shared by all three galleries, so a status change from any one of them checks all three
        /// and rewires each one whose containers are already generated.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object? sender, EventArgs e)
        {
            if (this.marginsGallery.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                this.UpdateButtonCommand(this.marginsGallery);
            }
            if (this.orientationGallery.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                this.UpdateButtonCommand(this.orientationGallery);
            }
            if (this.sizeGallery.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                this.UpdateButtonCommand(this.sizeGallery);
            }
        }

        /// <summary>
        /// Copies Command and CommandParameter from each data item to its GalleryItem container so
        /// that clicking the container runs the item's command. The typed foreach casts every item
        /// to ICommandSource and throws InvalidCastException for an item that is not one; items
        /// whose container is not generated yet are skipped.
        /// </summary>
        private void UpdateButtonCommand(Gallery gallery)
        {
            foreach (global::ICommandSource item in gallery.Items)
            {
                GalleryItem? container = gallery.ItemContainerGenerator.ContainerFromItem(item) as GalleryItem;
                if (container != null)
                {
                    container.Command = item.Command;
                    container.CommandParameter = item.CommandParameter;
                }
            }
        }

        /// <summary>
        /// Sets Opacity 0 on every item in the gallery's list, then 1 on the item at SelectedIndex,
        /// so only the selected item stays visible. The list must be a List of UniqueRule.RuleItem
        /// and SelectedIndex must be within its range.
        /// </summary>
        private void Gallery_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Gallery? gallery = sender as Gallery;
            if (gallery != null)
            {
                List<UniqueRule.RuleItem> items = gallery.ItemsSource as List<UniqueRule.RuleItem>;
                foreach (var item in items)
                {
                    item.Opacity = 0;
                }
                items[gallery.SelectedIndex].Opacity = 1;
            }
        }

        /// <summary>
        /// Before a drop-down shows, its gallery's selection is recomputed from the active sheet.
        /// The sender must be a DropDownButton whose first item is a Gallery, and the branch is
        /// chosen by that gallery's Name.
        /// </summary>
        private void PageLayout_DropDownOpened(object? sender, EventArgs e)
        {
            GrapeCity.Spreadsheet.Printing.IPageSetup pageSetup = (Spread.Workbook.ActiveSheet as GrapeCity.Spreadsheet.Worksheet).PageSetup;
            Gallery gallery = (sender as DropDownButton).Items[0] as Gallery;
            if (pageSetup != null)
            {
                int index = 0;
                switch (gallery.Name)
                {
                    case "marginsGallery":
                        // The preset list is built fresh each time, so a custom entry left over
                        // from an earlier opening is dropped unless the sheet still needs one.
                        List<PageMarginItem> marginsItems = PageMarginItem.CreateMarginPresets();
                        int selectedIndex = -1;
                        for (index = 0; index < marginsItems.Count; index++)
                        {
                            PageMarginItem item = marginsItems[index];
                            // A preset matches only when all six values match: header, footer,
                            // top, left, right and bottom. Each preset value is converted from
                            // pixels to inches, rounded to two decimals and compared with
                            // MarginUtils.AreApproximatelyEqual. The first matching preset wins.
                            if (MarginUtils.AreApproximatelyEqual(Math.Round(GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.PixelsToInches(item.HeaderMargin), 2), pageSetup.HeaderMargin) && MarginUtils.AreApproximatelyEqual(Math.Round(GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.PixelsToInches(item.FooterMargin), 2), pageSetup.FooterMargin))
                            {
                                if (MarginUtils.AreApproximatelyEqual(Math.Round(GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.PixelsToInches(item.Margins.Top), 2), pageSetup.TopMargin))
                                {
                                    if (MarginUtils.AreApproximatelyEqual(Math.Round(GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.PixelsToInches(item.Margins.Left), 2), pageSetup.LeftMargin))
                                    {
                                        if (MarginUtils.AreApproximatelyEqual(Math.Round(GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.PixelsToInches(item.Margins.Right), 2), pageSetup.RightMargin))
                                        {
                                            if (MarginUtils.AreApproximatelyEqual(Math.Round(GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.PixelsToInches(item.Margins.Bottom), 2), pageSetup.BottomMargin))
                                            {
                                                selectedIndex = index;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // When no preset matches, a custom item built from the sheet's margins is
                        // appended and selected at index 4. This is the five-item state that
                        // dialog_Closed checks for.
                        if (selectedIndex == -1)
                        {
                            PageMarginItem customItem = new PageMarginItem();
                            MarginUtils.ApplyPageSetupMargins(ref customItem, pageSetup);
                            marginsItems.Add(customItem);
                            selectedIndex = 4;
                        }
                        this.InitMargingsGallery(marginsItems);
                        gallery.SelectedIndex = selectedIndex;
                        break;
                    case "orientationGallery":
                        // Landscape selects index 1 and Portrait index 0; any other orientation
                        // clears the selection with -1.
                        if (pageSetup.Orientation == GrapeCity.Spreadsheet.Printing.PageOrientation.Landscape)
                            gallery.SelectedIndex = 1;
                        else if (pageSetup.Orientation == GrapeCity.Spreadsheet.Printing.PageOrientation.Portrait)
                            gallery.SelectedIndex = 0;
                        else
                            gallery.SelectedIndex = -1;
                        break;
                    case "sizeGallery":
                        // The first paper size equal to the sheet's is selected. If none matches,
                        // including when no sizes are available, the gallery keeps its previous
                        // selection.
                        List<PaperSizeOption> paperSizeItems = PaperSizeOption.GetAvailablePaperSizes() ?? new List<PaperSizeOption>();
                        for (int i = 0; i < paperSizeItems.Count; i++)
                        {
                            if (pageSetup.PaperSize == paperSizeItems[i].PaperSize)
                            {
                                gallery.SelectedIndex = i;
                                break;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Ignores an empty value. Otherwise it truncates to an int (55.7 becomes 55) and sends the
        /// scale only when it lies between 10 and 400 inclusive; values outside that range are
        /// silently ignored here.
        /// </summary>
        private void scaleNumber_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (!this.scaleNumber.Value.HasValue)
                return;
            int persent = (int)this.scaleNumber.Value.Value;
            if ((persent >= 10) && (persent <= 400))
            {
                DesignerCommands.SetPagePrintScale.Execute(persent, sender as IInputElement);
            }
        }

        /// <summary>
        /// Each group's launcher opens the print dialog on a tab chosen by the group's Name. Page
        /// Setup and Scale to Fit both open "PageTabItem", Sheet Options opens "SheetTabItem", and
        /// any other name does nothing.
        /// </summary>
        private void PageLayout_LauncherClick(object sender, RoutedEventArgs e)
        {
            switch ((sender as RibbonGroupBox).Name)
            {
                case "grpPageSetup":
                    DesignerCommands.ShowPrintDialog.Execute("PageTabItem", sender as IInputElement);
                    break;
                case "grpScaletoFit":
                    DesignerCommands.ShowPrintDialog.Execute("PageTabItem", sender as IInputElement);
                    break;
                case "grpOptions":
                    DesignerCommands.ShowPrintDialog.Execute("SheetTabItem", sender as IInputElement);
                    break;
            }
        }

        /// <summary>
        /// Shared by the three print-area menu items and dispatched by the sender's Name. Each
        /// action passes SetPageArea an object array of an action string and a Reference.
        /// </summary>
        private void btnSetPrintArea_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as Fluent.MenuItem).Name)
            {
                case "btnSetPrintArea":
                    {
                        GrapeCity.Spreadsheet.IRange range = Spread.Workbook.ActiveSheet.Selection;
                        // The confirmation box appears only for a single-cell selection, because
                        // of short-circuit evaluation. Choosing Cancel skips the command, and
                        // larger selections are set without asking.
                        if ((range != null) && !(range.RowCount == 1 && range.ColumnCount == 1 && System.Windows.MessageBox.Show(GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_PageSetup_Confirm_PrintArea_SingleCell"), GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Message_Title"), MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel))
                            DesignerCommands.SetPageArea.Execute((object)(new object[] { "Set", new GrapeCity.Spreadsheet.Reference(range.Row, range.Column, range.Row2, range.Column2) }), sender as IInputElement);
                    }
                    break;
                case "btnClearPrintArea":
                    // Clear sends Reference.Empty, so no selection is needed.
                    DesignerCommands.SetPageArea.Execute((object)(new object[] { "Clear", GrapeCity.Spreadsheet.Reference.Empty}), sender as IInputElement);
                    break;
                case "btnAddToPrintArea":
                    {
                        GrapeCity.Spreadsheet.IRange range = Spread.Workbook.ActiveSheet.Selection;
                        if (range != null)
                            DesignerCommands.SetPageArea.Execute((object)(new object[] { "Add", new GrapeCity.Spreadsheet.Reference(range.Row, range.Column, range.Row2, range.Column2) }), sender as IInputElement);
                    }
                    break;
            }
            // Recomputed after every branch, including a cancelled Set, so the Clear button
            // follows the sheet's actual print area.
            this.btnClearPrintArea.IsEnabled = !(Spread.Workbook.ActiveSheet as GrapeCity.Spreadsheet.Worksheet).PageSetup.PrintArea.IsEmpty();
        }

        /// <summary>
        /// Returns the index of the first combo item whose string equals key exactly, using ordinal
        /// comparison, or -1 if none does. For example "3 pages" returns 3, which by the list
        /// layout is also its page count.
        /// </summary>
        private int GetPaperNumberIndex(Fluent.ComboBox combobox, string key)
        {
            for (int i = combobox.Items.Count, num = 0; num < i; ++num)
            {
                if ((combobox.Items[num] as string) == key)
                    return num;
            }
            return -1;
        }

        private void txtWidth_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // No update is made while cmbWidth._isLostFocusIgnored is set. Focus moves to the spreadsheet only if
            // Enter is down when focus leaves.
            if (!this.cmbWidth._isLostFocusIgnored)
                this.UpdatePageSetupFromInputNumber(this.cmbWidth, Keyboard.IsKeyDown(Key.Enter));
            e.Handled = true;
        }

        /// <summary>
        /// Closing either drop-down applies the chosen entry and, through the default isFocus,
        /// moves focus to the spreadsheet.
        /// </summary>
        private void cmbWidth_DropDownClosed(object? sender, EventArgs e)
        {
            this.UpdatePageSetupFromInputNumber(this.cmbWidth);
        }
        private void cmbHeight_DropDownClosed(object? sender, EventArgs e)
        {
            this.UpdatePageSetupFromInputNumber(this.cmbHeight);
        }

        private void txtHeight_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!cmbHeight._isLostFocusIgnored)
                this.UpdatePageSetupFromInputNumber(this.cmbHeight, Keyboard.IsKeyDown(Key.Enter));
            e.Handled = true;
        }

        /// <summary>
        /// Applies the width or height combo to the sheet and then recomputes FitToPages. Text that
        /// matches no list entry is never parsed. It is replaced by the sheet's current count when
        /// that count is above 9, otherwise by the last applied index, or Automatic if none. So a
        /// typed "15 pages" is reverted, not applied.
        /// </summary>
        private void UpdatePageSetupFromInputNumber(object sender, bool isFocus = true)
        {
            GrapeCity.Spreadsheet.Printing.IPageSetup pageSetup = (Spread.Workbook.ActiveSheet as GrapeCity.Spreadsheet.Worksheet).PageSetup;

            if (sender == this.cmbWidth)
            {
                int currentWidthIndex = this.GetPaperNumberIndex(this.cmbWidth, this.cmbWidth.Text);
                if (currentWidthIndex == -1 && pageSetup.FitToPagesWide > 9)
                {
                    this.cmbWidth.Text = pageSetup.FitToPagesWide.ToString() + " " + GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_pages");
                    this.lastPagesWide = pageSetup.FitToPagesWide;
                }
                else
                {
                    // The resolved index doubles as the page count. Choosing "2 pages" stores 2 in
                    // lastPagesWide and in FitToPagesWide.
                    this.cmbWidth.SelectedIndex = this.lastPagesWide = (currentWidthIndex == -1 ? (this.lastPagesWide == -1 ? 0 : this.lastPagesWide) : currentWidthIndex);
                    this.cmbWidth.Text = this.cmbWidth.Text;
                }
                pageSetup.FitToPagesWide = this.lastPagesWide;
                // While fit-to-pages is still off, the other dimension is given -4105 before
                // FitToPages is recomputed below.
                if (!pageSetup.FitToPages)
                    pageSetup.FitToPagesTall = -4105;
                this.mainWindow.IsDirtied = true;
            }
            else
            {
                int currentHeightIndex = this.GetPaperNumberIndex(this.cmbHeight, this.cmbHeight.Text);
                if (currentHeightIndex == -1 && pageSetup.FitToPagesTall > 9)
                {
                    this.cmbHeight.Text = pageSetup.FitToPagesTall.ToString() + " " + GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetStringValue("Ribbon_PageLayout_ScaletoFit_pages");
                    this.lastPagesTall = pageSetup.FitToPagesTall;
                }
                else
                {
                    this.cmbHeight.SelectedIndex = this.lastPagesTall = (currentHeightIndex == -1 ? (this.lastPagesTall == -1 ? 0 : this.lastPagesTall) : currentHeightIndex);
                    this.cmbHeight.Text = this.cmbHeight.Text;
                }
                pageSetup.FitToPagesTall = this.lastPagesTall;
                if (!pageSetup.FitToPages)
                    pageSetup.FitToPagesWide = -4105;
                this.mainWindow.IsDirtied = true;
            }
            // FitToPages is false only when both dimensions are Automatic. Index -1 with a stored
            // value of 0 also counts as Automatic. Any page count in either combo turns fitting
            // on, resets the scale to 100 and disables the scale controls; for example width "2
            // pages" with height Automatic gives FitToPages true.
            var flag = false;
            if (this.cmbWidth.SelectedIndex == 0 || (this.cmbWidth.SelectedIndex == -1 && this.lastPagesWide == 0))
            {
                if (this.cmbHeight.SelectedIndex == 0 || (this.cmbHeight.SelectedIndex == -1 && this.lastPagesTall == 0))
                {
                    this.scaleImage.IsEnabled = true;
                    this.scaleTextBlock.IsEnabled = true;
                    this.scaleNumber.IsEnabled = true;
                    flag = false;
                }
                else
                {
                    this.scaleImage.IsEnabled = false;
                    this.scaleTextBlock.IsEnabled = false;
                    this.scaleNumber.Value = 100;
                    this.scaleNumber.IsEnabled = false;
                    flag = true;
                }
            }
            else
            {
                this.scaleImage.IsEnabled = false;
                this.scaleTextBlock.IsEnabled = false;
                this.scaleNumber.Value = 100;
                this.scaleNumber.IsEnabled = false;
                flag = true;
            }
            pageSetup.FitToPages = flag;

            // Focus is moved to the spreadsheet after the update, unless a focus-loss call passed
            // false because Enter was not down.
            if (isFocus)
            {
                Keyboard.ClearFocus();
                Keyboard.Focus(Spread);
            }
        }

        /// <summary>
        /// Commits a scale between 10 and 400 when the box loses focus and remembers it. An
        /// out-of-range entry such as 450 reverts to the last committed value, or to 10 if none was
        /// committed yet.
        /// </summary>
        private void scaleNumber_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.scaleNumber.Value >= 10 && this.scaleNumber.Value <= 400)
            {
                lastScale = this.scaleNumber.Value.Value;
                DesignerCommands.SetPagePrintScale.Execute((int)lastScale, sender as IInputElement);
            }
            else
                this.scaleNumber.Value = lastScale != -1 ? lastScale : 10;
        }

        /// <summary>
        /// Hides the "pressedBorder" template part of each gallery's generated containers.
        /// Containers not yet generated are skipped, and a gallery's flag stays false until at
        /// least one border is found, so a later Loaded event retries.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.marginsBorderReset)
            {
                for (var index = 0; index < this.marginsGallery.Items.Count; index++)
                {
                    GalleryItem? item = this.marginsGallery.ItemContainerGenerator.ContainerFromIndex(index) as GalleryItem;
                    if (item != null)
                    {
                        Border? border = item.Template.FindName("pressedBorder", item) as Border;
                        if (border != null)
                        {
                            border.Opacity = 0;
                            this.marginsBorderReset = true;
                        }
                    }
                }
            }
            if (!this.orientationBorderReset)
            {
                for (var index = 0; index < this.orientationGallery.Items.Count; index++)
                {
                    GalleryItem? item = this.orientationGallery.ItemContainerGenerator.ContainerFromIndex(index) as GalleryItem;
                    if (item != null)
                    {
                        Border? border = item.Template.FindName("pressedBorder", item) as Border;
                        if (border != null)
                        {
                            border.Opacity = 0;
                            this.orientationBorderReset = true;
                        }
                    }
                }
            }
            if (!this.sizeBorderReset)
            {
                for (var index = 0; index < this.sizeGallery.Items.Count; index++)
                {
                    GalleryItem? item = this.sizeGallery.ItemContainerGenerator.ContainerFromIndex(index) as GalleryItem;
                    if (item != null)
                    {
                        Border? border = item.Template.FindName("pressedBorder", item) as Border;
                        if (border != null)
                        {
                            border.Opacity = 0;
                            this.sizeBorderReset = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Up and Down move the selection within bounds and mark the key handled so the default
        /// navigation does not also run. Enter runs the selected preset's command only if
        /// CanExecute allows it, then focuses the main spreadsheet. The orientation and size
        /// handlers below follow the same pattern.
        /// </summary>
        private void marginsGallery_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    if (this.marginsGallery.SelectedIndex > 0)
                        this.marginsGallery.SelectedIndex--;
                    e.Handled = true;
                    break;
                case Key.Enter:
                    PageMarginItem? gallery = this.marginsGallery.SelectedItem as PageMarginItem;
                    if (gallery != null && gallery.Command != null && gallery.Command.CanExecute(gallery.CommandParameter))
                    {
                        gallery.Command.Execute(gallery.CommandParameter);
                        e.Handled = true;
                        MainWindow? window = Window.GetWindow(sender as DependencyObject) as MainWindow;
                        window?.MainSpread.Focus();
                    }
                    break;
                case Key.Down:
                    if (this.marginsGallery.SelectedIndex < this.marginsGallery.Items.Count - 1)
                        this.marginsGallery.SelectedIndex++;
                    e.Handled = true;
                    break;
            }
        }

        private void orientationGallery_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    if (this.orientationGallery.SelectedIndex > 0)
                        this.orientationGallery.SelectedIndex--;
                    e.Handled = true;
                    break;
                case Key.Enter:
                    PrintOrientationOption? gallery = this.orientationGallery.SelectedItem as PrintOrientationOption;
                    if (gallery != null && gallery.Command != null && gallery.Command.CanExecute(gallery.CommandParameter))
                    {
                        gallery.Command.Execute(gallery.CommandParameter);
                        e.Handled = true;
                        MainWindow? window = Window.GetWindow(sender as DependencyObject) as MainWindow;
                        window?.MainSpread.Focus();
                    }
                    break;
                case Key.Down:
                    if (this.orientationGallery.SelectedIndex < this.orientationGallery.Items.Count - 1)
                        this.orientationGallery.SelectedIndex++;
                    e.Handled = true;
                    break;
            }
        }

        private void sizeGallery_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    if (this.sizeGallery.SelectedIndex > 0)
                        this.sizeGallery.SelectedIndex--;
                    e.Handled = true;
                    break;
                case Key.Enter:
                    PaperSizeOption? gallery = this.sizeGallery.SelectedItem as PaperSizeOption;
                    if (gallery != null && gallery.Command != null && gallery.Command.CanExecute(gallery.CommandParameter))
                    {
                        gallery.Command.Execute(gallery.CommandParameter);
                        e.Handled = true;
                        MainWindow? window = Window.GetWindow(sender as DependencyObject) as MainWindow;
                        window?.MainSpread.Focus();
                    }
                    break;
                case Key.Down:
                    if (this.sizeGallery.SelectedIndex < this.sizeGallery.Items.Count - 1)
                        this.sizeGallery.SelectedIndex++;
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Shows the menu item's "border" template part while it has focus; MenuItem_LostFocus
        /// hides it again. Items without a template or that part are left unchanged.
        /// </summary>
        private void MenuItem_GotFocus(object sender, RoutedEventArgs e)
        {
            Fluent.MenuItem? marginMenuItem = sender as Fluent.MenuItem;
            if (marginMenuItem != null && marginMenuItem.Template != null)
            {
                Border? border = marginMenuItem.Template.FindName("border", sender as FrameworkElement) as Border;
                if (border != null)
                {
                    border.Opacity = 1;
                }
            }
        }

        private void MenuItem_LostFocus(object sender, RoutedEventArgs e)
        {
            Fluent.MenuItem? marginMenuItem = sender as Fluent.MenuItem;
            if (marginMenuItem != null && marginMenuItem.Template != null)
            {
                Border? border = marginMenuItem.Template.FindName("border", sender as FrameworkElement) as Border;
                if (border != null)
                {
                    border.Opacity = 0;
                }
            }
        }

        /// <summary>
        /// Enter in the text box sends keyboard focus back to the spreadsheet.
        /// </summary>
        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.Spread.Focus();
            }
        }

        /// <summary>
        /// Hides the last gallery item's "selectedBorder" while a key up comes from a menu item in
        /// the drop-down, and restores it on the next key up from elsewhere. The state is stored
        /// per drop-down only for btnMargin and btnPageSize; for any other sender it starts false
        /// each time and is not kept.
        /// </summary>
        private void btnPageSetup_KeyUp(object sender, KeyEventArgs e)
        {
            DropDownButton marginsDropDown = sender as DropDownButton;
            Gallery marginsGallery1 = marginsDropDown.Items[0] as Gallery;
            bool submenuSelected = false;
            if (marginsDropDown == this.btnMargin)
            {
                submenuSelected = this.marginMenuItemFocused;
            }
            else if (marginsDropDown == this.btnPageSize)
            {
                submenuSelected = this.pageSizeMenuItemFocused;
            }
            // The last container is the item directly above the menu item, so it is the one whose
            // highlight is swapped out.
            int index = marginsGallery1.Items.Count - 1;
            if (e.OriginalSource is Fluent.MenuItem)
            {

                var container = marginsGallery1.ItemContainerGenerator.ContainerFromIndex(index) as GalleryItem;
                if (container != null)
                {
                    var child = container.Template.FindName("selectedBorder", container) as Border;
                    if (child != null)
                    {
                        child.Opacity = 0;
                        submenuSelected = true;
                    }
                }
            }
            else if (submenuSelected)
            {
                var container = marginsGallery1.ItemContainerGenerator.ContainerFromIndex(index) as GalleryItem;
                if (container != null)
                {
                    var child = container.Template.FindName("selectedBorder", container) as Border;
                    if (child != null)
                    {
                        child.Opacity = 1;
                        submenuSelected = false;
                    }
                }
            }
            if (marginsDropDown == this.btnMargin)
            {
                this.marginMenuItemFocused = submenuSelected;
            }
            else if (marginsDropDown == this.btnPageSize)
            {
                this.pageSizeMenuItemFocused = submenuSelected;
            }
        }

        /// <summary>
        /// Marks the right-button press handled so no element further along the route receives it.
        /// </summary>
        private void Template_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// When the released mouse button was inside a RepeatButton, found through
        /// TreeHelper.FindVisualParrent, focus moves back to the spreadsheet so spinning the scale
        /// does not leave focus in the box.
        /// </summary>
        private void scaleNumber_PreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            var upButton = TreeHelper.FindVisualParrent<System.Windows.Controls.Primitives.RepeatButton>(eventArgs.OriginalSource as FrameworkElement);
            if(upButton != null && Spread != null)
            {
                Spread.Focus();
            }
        }
    }
}
