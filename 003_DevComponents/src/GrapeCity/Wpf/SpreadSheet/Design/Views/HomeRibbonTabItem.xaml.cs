/*
 * Drives the home tab of a spreadsheet designer ribbon. It turns clicks, drop-down choices and
 * typed values into commands on the main spreadsheet control, which the Spread property fetches
 * from the hosting MainWindow on every access. Setup runs in stages: the constructor fills
 * localized text and binds the routed merge and cell-type commands, OnApplyTemplate assigns
 * command objects and hooks every drop-down in the logical tree, and the load handlers wire
 * clicks, colour galleries and the number-format lists. Font-name, size and border edits all
 * funnel through FontFamilyChanged, while merges, cell types and named styles run through the
 * workbook set's CommandManager. Shared state is a handful of flags: the gallery-built flags, the
 * named-style reload flag, and the combos' own _isFormArrow and _isActiveChange.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Controls;
using GrapeCity.Wpf.SpreadSheet.Design.Dialogs;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using SpreadSheetDesigner;
using Reference = GrapeCity.Spreadsheet.Reference;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
  [DesignTimeVisible(false)]
  partial class HomeRibbonTabItem : RibbonTabItem, INotifyPropertyChanged
  {
    #region Methods of button action

    public HomeRibbonTabItem()
    {
      InitializeComponent();
      // Takes the en-US entry of the system message font's family-name dictionary; when there is
      // no such entry, the family's ToString result is shown instead.
      string familyName = SystemFonts.MessageFontFamily.FamilyNames.TryGetValue(XmlLanguage.GetLanguage("en-US"), out familyName) ? familyName : SystemFonts.MessageFontFamily.ToString();
      cmbFontName.Text = familyName;
      // With the tab as data context, bindings inside the font combo resolve against this
      // instance, which exposes FontFamilies and raises PropertyChanged.
      cmbFontName.DataContext = this;
      // Must come after InitializeComponent, because it writes headers and ScreenTips into the
      // named controls that call creates.
      InitializeLocalization();
      // The conditional-formatting menu starts empty and is filled the first time it opens.
      buttonConditionalFormatting.DropDownOpened += ButtonConditionalFormatting_DropDownOpened;
      // Click wiring and the combo commands wait for Loaded, because Spread needs the hosting
      // window, which does not exist yet inside the constructor.
      this.Loaded += OnLoaded;
      // Routed commands raised by buttons inside the tab bubble up to these bindings. The
      // cell-type toggles raise SplitCells and the clear button raises UnmergeCells; both are
      // assigned in OnApplyTemplate. The merge buttons raise Merge or UnmergeRange, and each
      // command lands in the handler named here.
      this.CommandBindings.Add(new CommandBinding(DesignerCommands.SplitCells, OnCellTypeDropdownCommand));
      this.CommandBindings.Add(new CommandBinding(DesignerCommands.UnmergeCells, OnClearCellTypeCommand));
      this.CommandBindings.Add(new CommandBinding(RangeCommands.Merge, OnMergeCommand));
      this.CommandBindings.Add(new CommandBinding(RangeCommands.UnmergeRange, OnUnMergeCommand));
    }

    /// <summary>
    /// A null property name signals that every property changed, so all bindings against this tab
    /// re-read their values.
    /// </summary>
    public void RaisePropertyChanged()
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }

    /// <summary>
    /// Loaded can fire more than once for the same element, so each Click handler is removed before
    /// it is added again. Without this, one click would run the command twice after a second load.
    /// </summary>
    void OnLoaded(object sender, RoutedEventArgs e)
    {
      // GetWindow returns null while the tab is not inside a window, and the deactivation hook is
      // then skipped.
      Window window = Window.GetWindow(this);
      if (window != null)
      {
        window.Deactivated += OnWindowDeactivated;
      }

      buttonBold.Click -= OnCommonButtonClick;
      buttonBold.Click += OnCommonButtonClick;
      buttonItalic.Click -= OnCommonButtonClick;
      buttonItalic.Click += OnCommonButtonClick;
      buttonTop.Click -= OnCommonButtonClick;
      buttonTop.Click += OnCommonButtonClick;
      buttonMiddle.Click -= OnCommonButtonClick;
      buttonMiddle.Click += OnCommonButtonClick;
      buttonBottom.Click -= OnCommonButtonClick;
      buttonBottom.Click += OnCommonButtonClick;
      buttonLeft.Click -= OnCommonButtonClick;
      buttonLeft.Click += OnCommonButtonClick;
      buttonCenter.Click -= OnCommonButtonClick;
      buttonCenter.Click += OnCommonButtonClick;
      buttonRight.Click -= OnCommonButtonClick;
      buttonRight.Click += OnCommonButtonClick;
      buttonWrapText.Click -= OnButtonWrapTextClick;
      buttonWrapText.Click += OnButtonWrapTextClick;
      // New ValueCommand objects are built on every load, each bound to the Spread current at that
      // moment.
      cmbFontName.Command = new ValueCommand(BuiltInCommands.FontCommand, Spread, true);
      cmbFontSize.Command = new ValueCommand(BuiltInCommands.FontCommand, Spread, true);
      cmbNumberFormat.Command = new ValueCommand(BuiltInCommands.NumberFormat, Spread, true);

      cmbFontName.PreviewKeyDown += OnCmbFontNamePreviewKeyDown;
      cmbNumberFormat.PreviewKeyDown += OnCmbNumberFormatPreviewKeyDown;
    }

    private void OnCmbNumberFormatPreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Enter only sends focus back to the sheet and is marked handled, so the combo itself does
      // not act on the key.
      if (e.Key == Key.Enter)
      {
        Keyboard.Focus(Spread);
        e.Handled = true;
      }
    }

    void cmbNumberFormat_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      var textBox = sender as System.Windows.Controls.TextBox;
      // Only an empty box whose list is open reacts to the 8 key. It opens Format Cells on the
      // Number tab and swallows the key so that no digit is typed.
      if (string.IsNullOrEmpty(textBox.Text) && e.Key == Key.D8 && cmbNumberFormat.IsDropDownOpen)
      {
        ShowFormatCellsControl(FormatCellsTabs.NumberTab, 0);
        e.Handled = true;
      }
    }

    void cmbFontName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      // _isFormArrow is true only while a drop-down close handler is applying the value itself, so
      // a focus loss in that window does not apply it a second time. The last argument, true,
      // reaches FontSizeIsValid as its message switch.
      if (!cmbFontName._isFormArrow)
      {
        FontFamilyChanged(cmbFontName, false, true);
      }
      e.Handled = true;
    }

    void cmbFontSize_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      // Same guard as the font name. A size typed outside the allowed range is reverted, and a
      // message is shown because isActiveSpread is true.
      if (!cmbFontSize._isFormArrow)
      {
        FontFamilyChanged(cmbFontSize, false, true);
      }
      e.Handled = true;
    }

    void cmbNumberFormat_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      if (!cmbNumberFormat._isFormArrow)
      {
        FontFamilyChanged(cmbNumberFormat, false, true);
      }
      e.Handled = true;
    }

    private void OnCmbFontNamePreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Enter)
      {
        Keyboard.Focus(Spread);
        e.Handled = true;
      }
    }

    internal string ResolveFontName(IWorkbook workbook)
    {
      // Name and size stay empty unless the workbook has an active sheet with an active cell whose
      // font supplies them.
      string name = null;
      double size = 0;
      var sheet = workbook.ActiveSheet;
      if (sheet != null)
      {
        var activeCell = sheet.ActiveCell;
        if (activeCell != null)
        {
          size = activeCell.Font.Size;
          name = activeCell.Font.Name;
        }
      }
      // Any missing part is taken from the workbook's Normal style. For example, an active cell
      // with an empty font name yields the Normal style's font name. The cast requires the
      // concrete Workbook type, and only the name is returned.
      if (size <= 0 || string.IsNullOrEmpty(name))
      {
        var normalFont = ((Workbook)workbook).Styles.NormalStyle.Font;
        size = size <= 0 ? normalFont.Size : size;
        name = string.IsNullOrEmpty(name) ? normalFont.Name : name;
      }
      return name;
    }

    void OnButtonWrapTextClick(object sender, RoutedEventArgs e)
    {
      // IsChecked is read after the click has toggled it, so the command receives the button's new
      // state along with the sheet and the WrapText option.
      var worksheet = (Worksheet)Spread.Workbook.ActiveSheet;
      var command = new StyleActionsCommand(
                            buttonWrapText.IsChecked,
                            worksheet,
                            FormatOption.WrapText
      );
      // Runs through the workbook set's CommandManager, like the merge and cell-style commands
      // here, and then returns keyboard focus to the sheet.
      worksheet.WorkbookSet.CommandManager.Execute(command, worksheet.Workbook, true);
      Keyboard.Focus(Spread);
    }

    void OnCommonButtonClick(object sender, RoutedEventArgs e)
    {
      // Only the ribbon library's toggle buttons are handled; any other sender returns at once.
      // Buttons are told apart by comparing Name strings, so each one needs a distinct name.
      var button = sender as Fluent.ToggleButton;
      if (button == null) return;
      ICommand cmd = null;
      object parameter = null;
      if (button.Name.Equals(buttonBold.Name) || button.Name.Equals(buttonItalic.Name))
      {
        // Bold and italic share one path: a ValueCommand around the matching built-in font
        // command, executed with a null parameter.
        cmd = new ValueCommand(button.Name.Equals(buttonBold.Name) ? BuiltInCommands.FontBoldCommand : BuiltInCommands.FontItalicCommand, Spread, true);
      }
      else
      {
        if (button.Name.Equals(buttonTop.Name))
        {
          // Each alignment button runs AlignCells through GroupToggleButtonCommand. The tuple
          // holds the sheet, the button itself, the alignment it sets and a fourth value, which is
          // Bottom for the three vertical buttons and General for the three horizontal ones.
          cmd = new GroupToggleButtonCommand(BuiltInCommands.AlignCells);
          parameter = new Tuple<UIElement, UIElement, object, object>(Spread, buttonTop, GrapeCity.Spreadsheet.VerticalAlignment.Top, GrapeCity.Spreadsheet.VerticalAlignment.Bottom);
        }
        else if (button.Name.Equals(buttonMiddle.Name))
        {
          cmd = new GroupToggleButtonCommand(BuiltInCommands.AlignCells);
          parameter = new Tuple<UIElement, UIElement, object, object>(Spread, buttonMiddle, GrapeCity.Spreadsheet.VerticalAlignment.Center, GrapeCity.Spreadsheet.VerticalAlignment.Bottom);
        }
        else if (button.Name.Equals(buttonBottom.Name))
        {
          cmd = new GroupToggleButtonCommand(BuiltInCommands.AlignCells);
          parameter = new Tuple<UIElement, UIElement, object, object>(Spread, buttonBottom, GrapeCity.Spreadsheet.VerticalAlignment.Bottom, GrapeCity.Spreadsheet.VerticalAlignment.Bottom);
        }
        else if (button.Name.Equals(buttonLeft.Name))
        {
          cmd = new GroupToggleButtonCommand(BuiltInCommands.AlignCells);
          parameter = new Tuple<UIElement, UIElement, object, object>(Spread, buttonLeft, GrapeCity.Spreadsheet.HorizontalAlignment.Left, GrapeCity.Spreadsheet.HorizontalAlignment.General);
        }
        else if (button.Name.Equals(buttonCenter.Name))
        {
          cmd = new GroupToggleButtonCommand(BuiltInCommands.AlignCells);
          parameter = new Tuple<UIElement, UIElement, object, object>(Spread, buttonCenter, GrapeCity.Spreadsheet.HorizontalAlignment.Center, GrapeCity.Spreadsheet.HorizontalAlignment.General);
        }
        else if (button.Name.Equals(buttonRight.Name))
        {
          cmd = new GroupToggleButtonCommand(BuiltInCommands.AlignCells);
          parameter = new Tuple<UIElement, UIElement, object, object>(Spread, buttonRight, GrapeCity.Spreadsheet.HorizontalAlignment.Right, GrapeCity.Spreadsheet.HorizontalAlignment.General);
        }
      }
      // A toggle that matches none of the names leaves cmd null, and nothing runs.
      if (cmd != null)
      {
        cmd.Execute(parameter);
      }
    }

    void OnFontRibbonLoaded(object sender, RoutedEventArgs e)
    {
      // Fill defaults to yellow and font colour to red; both are converted from ARGB system
      // colours into the spreadsheet colour type.
      GrapeCity.Spreadsheet.Color defaultBackgroundColor = GrapeCity.Spreadsheet.Color.FromArgb(System.Drawing.Color.Yellow.ToArgb());
      GrapeCity.Spreadsheet.Color defaultForeColor = GrapeCity.Spreadsheet.Color.FromArgb(System.Drawing.Color.Red.ToArgb());
      // Each gallery generates its colour collection only once, guarded by the flags that
      // InitBackgroundColor sets.
      InitBackgroundColor(btnFillColorGallery);
      InitBackgroundColor(btnFontColorGallery);

      // The font box is refreshed from the active cell, or from the Normal style when the cell has
      // no font name.
      cmbFontName.Text = ResolveFontName(Spread.Workbook);
      btnFillColorGallery.SelectedColor = defaultBackgroundColor;
      buttonFillColor.SelectedColor = defaultBackgroundColor;
      // Key handlers are detached before they are attached, so repeated loads do not forward each
      // key press twice.
      buttonFillColor.PreviewKeyDown -= OnButtonFillColorPreviewKeyDown;
      buttonFillColor.PreviewKeyDown += OnButtonFillColorPreviewKeyDown;

      buttonFontColor.PreviewKeyDown -= OnButtonForeColorPreviewKeyDown;
      buttonFontColor.PreviewKeyDown += OnButtonForeColorPreviewKeyDown;
      btnFontColorGallery.SelectedColor = defaultForeColor;
      // IsForeColor marks the second gallery as the font-colour one. The split buttons get the
      // same defaults so their main part applies them before any pick.
      btnFontColorGallery.IsForeColor = true;

      buttonFontColor.SelectedColor = defaultForeColor;
    }

    private void OnButtonForeColorPreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Key presses on the split button are handed to the gallery's ProcessKeyDown, so the
      // keyboard drives the gallery while focus stays on the button.
      this.btnFontColorGallery.ProcessKeyDown(sender, e);
    }

    private void OnButtonFillColorPreviewKeyDown(object sender, KeyEventArgs e)
    {
      this.btnFillColorGallery.ProcessKeyDown(sender, e);
    }

    private void InitCommandBinding()
    {
      // Here the sheet comes from SelectionUtilities.GetDesignSurfaceSheet rather than Spread.
      // Each button gets a tuple of that sheet and an argument as its CommandParameter, plus a
      // wrapper around a built-in command.
      var spread = SelectionUtilities.GetDesignSurfaceSheet(this);

      btnEditingClearContents.CommandParameter = new Tuple<UIElement, object>(spread, null);
      btnEditingClearContents.Command = new WrapperCommand(BuiltInCommands.Delete);
      sortAscMenuItem.CommandParameter = new Tuple<UIElement, object>(spread, SortOrder.Ascending);
      // Both sort items use SingleSelectionCommand around SortSelection and differ only in the
      // SortOrder argument.
      sortAscMenuItem.Command = new SingleSelectionCommand(BuiltInCommands.SortSelection);
      sortDescMenuItem.CommandParameter = new Tuple<UIElement, object>(spread, SortOrder.Descending);
      sortDescMenuItem.Command = new SingleSelectionCommand(BuiltInCommands.SortSelection);
      sortCustomMenuItem.CommandParameter = new Tuple<UIElement, object>(spread, null);
      // Custom sort wraps CheckAutoFilterAvailability in CustomSortWrapperCommand rather than
      // wrapping SortSelection.
      sortCustomMenuItem.Command = new CustomSortWrapperCommand(BuiltInCommands.CheckAutoFilterAvailability);
      btnEditingApplyFilter.CommandParameter = new Tuple<UIElement, object>(spread, null);
      btnEditingApplyFilter.Command = new SingleSelectionCommand(BuiltInCommands.ApplyFilterSelection);
      btnEditingReapplyFilter.CommandParameter = new Tuple<UIElement, object>(spread, null);
      btnEditingReapplyFilter.Command = new WrapperCommand(BuiltInCommands.ReApplySortFilterSelection);
      btnEditingClearFilter.CommandParameter = new Tuple<UIElement, object>(spread, null);
      btnEditingClearFilter.Command = new WrapperCommand(BuiltInCommands.ClearSortFilterSelection);

      // One InsertIndent command serves both indent buttons: the increase button passes true and
      // the decrease button passes false.
      buttonIncreaseIndent.CommandParameter = new Tuple<UIElement, object>(spread, true);
      buttonIncreaseIndent.Command = new WrapperCommand(BuiltInCommands.InsertIndent);
      buttonDecreaseIndent.CommandParameter = new Tuple<UIElement, object>(spread, false);
      buttonDecreaseIndent.Command = new WrapperCommand(BuiltInCommands.InsertIndent);

      // Percent and comma apply built-in cell styles named by BuiltInStyle, rather than setting a
      // number format code directly.
      percentNFButton.CommandParameter = new Tuple<UIElement, object>(spread, BuiltInStyle.Percent);
      percentNFButton.Command = new WrapperCommand(BuiltInCommands.ApplyBuiltInCellStyle);
      commaNFButton.CommandParameter = new Tuple<UIElement, object>(spread, BuiltInStyle.Comma);
      commaNFButton.Command = new WrapperCommand(BuiltInCommands.ApplyBuiltInCellStyle);
    }
    private void InitializeLocalization()
    {
      // Each ScreenTip is filled only when the control's ToolTip actually is a ScreenTip; any
      // other tooltip is left untouched.
      Clipboard.Header = ResourceHelper.GetString("Ribbon_Home_Clipboard");
      Clipboard.ToolTip = ResourceHelper.GetString("Ribbon_Home_Clipboard");
      pasteButton.Header = ResourceHelper.GetString("Ribbon_Home_Clipboard_Paste");
      var tooltip = pasteButton.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Clipboard_Paste_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Clipboard_Paste_ToolTip_Text");
      }
      btnPasteAll.Header = ResourceHelper.GetString("Ribbon_Home_Paste_MenuItem_All");
      btnPasteValues.Header = ResourceHelper.GetString("Ribbon_Home_Paste_MenuItem_Values");
      btnPasteValuesAndNumberFormatting.Header = ResourceHelper.GetString("Ribbon_Home_Paste_MenuItem_Values_NumberFormatting");
      btnPasteFormating.Header = ResourceHelper.GetString("Ribbon_Home_Paste_MenuItem_Formatting");
      btnPasteFormulas.Header = ResourceHelper.GetString("Ribbon_Home_Paste_MenuItem_Formulas");

      cutButton.Header = ResourceHelper.GetString("Ribbon_Home_Clipboard_Cut");
      tooltip = cutButton.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Clipboard_Cut_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Clipboard_Cut_ToolTip_Text");
      }

      copyButton.Header = ResourceHelper.GetString("Ribbon_Home_Clipboard_Copy");
      tooltip = copyButton.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Clipboard_Copy_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Clipboard_Copy_ToolTip_Text");
      }

      grpFont.Header = ResourceHelper.GetString("Ribbon_Home_Font");
      grpFont.ToolTip = ResourceHelper.GetString("Ribbon_Home_Font");
      tooltip = grpFont.LauncherToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_Launcher_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_Launcher_Tooltip_Text");
      }

      tooltip = cmbFontName.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_FontFace_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_FontFace_Tooltip_Text");
      }

      tooltip = cmbFontSize.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_FontSize_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_FontSize_Tooltip_Text");
      }

      tooltip = buttonGrowFont.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_IncreaseFontSize_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_IncreaseFontSize_Tooltip_Text");
      }

      tooltip = buttonShrinkFont.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_DecreaseFontSize_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_DecreaseFontSize_Tooltip_Text");
      }

      tooltip = buttonBold.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_Bold_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_Bold_Tooltip_Text");
      }

      tooltip = buttonItalic.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_Italic_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_Italic_Tooltip_Text");
      }

      tooltip = buttonUnderline.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_Underline_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_Underline_Tooltip_Text");
      }

      tooltip = buttonBorder.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_Border_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_Border_Tooltip_Text");
      }

      tooltip = buttonFillColor.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_FillColor_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_FillColor_Tooltip_Text");
      }

      tooltip = buttonFontColor.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Font_FontColor_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Font_FontColor_Tooltip_Text");
      }

      btnBorder_BottomBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_BottomBorder");
      btnBorder_TopBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_TopBorder");
      btnBorder_LeftBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_LeftBorder");
      btnBorder_RightBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_RightBorder");
      btnBorder_NoBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_NoBorder");
      btnBorder_AllBorders.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_AllBorders");
      btnBorder_OutsideBorders.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_OutsideBorders");
      btnBorder_ThickBoxBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_ThickBoxBorder");
      btnBorder_BottomDoubleBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_BottomDoubleBorder");
      btnBorder_ThickBottomBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_ThickBottomBorder");
      btnBorder_TopAndBottomBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_TopAndBottomBorder");
      btnBorder_TopAndThickBottomBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_TopAndThickBottomBorder");
      btnBorder_TTopAndDoubleBottomBorder.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_TopAndDoubleBottomBorder");
      btnBorder_MoreBorders.Header = ResourceHelper.GetString("Ribbon_Home_Font_Border_MoreBorders");

      grpAlignment.Header = ResourceHelper.GetString("Ribbon_Home_Alignment");
      grpAlignment.ToolTip = ResourceHelper.GetString("Ribbon_Home_Alignment");
      tooltip = grpAlignment.LauncherToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_Launcher_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_Launcher_Tooltip_Text");
      }

      tooltip = buttonTop.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_Top_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_Top_Tooltip_Text");
      }

      tooltip = buttonMiddle.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_Middle_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_Middle_Tooltip_Text");
      }

      tooltip = buttonBottom.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_Bottom_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_Bottom_Tooltip_Text");
      }

      tooltip = buttonLeft.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_Left_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_Left_Tooltip_Text");
      }

      tooltip = buttonCenter.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_Center_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_Center_Tooltip_Text");
      }

      tooltip = buttonRight.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_Right_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_Right_Tooltip_Text");
      }

      buttonWrapText.Header = ResourceHelper.GetString("Ribbon_Home_Alignment_WrapText");
      tooltip = buttonWrapText.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_WrapText_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_WrapText_Tooltip_Text");
      }

      buttonMergeCenter.Header = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeAndCenter");
      tooltip = buttonMergeCenter.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeAndCenter_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeAndCenter_Tooltip_Text");
      }

      buttonMergeCenter_Child.Header = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeAndCenter_Child_Header");
      tooltip = buttonMergeCenter_Child.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeAndCenter_Tooltip_Text");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeAndCenter_Tooltip_Title");
      }

      buttonMergeAcross.Header = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeAcross");
      tooltip = buttonMergeAcross.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeAcross_Tooltip_Text");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeAcross_Tooltip_Title");
      }

      buttonMergeCells.Header = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeCells");
      tooltip = buttonMergeCells.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeCells_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_MergeCells_Tooltip_Text");
      }

      buttonUnmergeCells.Header = ResourceHelper.GetString("Ribbon_Home_Alignment_UnmergeCells");
      tooltip = buttonUnmergeCells.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Alignment_UnmergeCells_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Alignment_UnmergeCells_Tooltip_Text");
      }

      tooltip = buttonIncreaseIndent.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_IncreaseIndent_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_IncreaseIndent_Tooltip_Text");
      }

      tooltip = buttonDecreaseIndent.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_DecreaseIndent_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_DecreaseIndent_Tooltip_Text");
      }

      tooltip = cmbNumberFormat.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_NumberFormat_NumberFormatComboBox_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_NumberFormat_NumberFormatComboBox_Tooltip_Text");
      }

      tooltip = accountingNFSplitButton.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_NumberFormat_Accounting_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_NumberFormat_Accounting_Tooltip_Text");
      }

      tooltip = percentNFButton.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_NumberFormat_PercentStyle_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_NumberFormat_PercentStyle_Tooltip_Text");
      }

      tooltip = commaNFButton.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_NumberFormat_CommaStyle_Tooltip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_NumberFormat_CommaStyle_Tooltip_Text");
      }

      grpNumber.Header = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Number");
      grpNumber.ToolTip = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.Number");

      grpCellType.Header = ResourceHelper.GetString("Ribbon_Home_CellType");
      grpCellType.ToolTip = ResourceHelper.GetString("Ribbon_Home_CellType");

      tooltip = grpCellType.LauncherToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_Text");
      }

      tooltip = CellType_General.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_General_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_General_ToolTip_Text");
      }

      tooltip = CellType_Button.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_Button_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_Button_ToolTip_Text");
      }

      tooltip = CellType_CheckBox.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_CheckBox_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_CheckBox_ToolTip_Text");
      }

      tooltip = CellType_RadioGroup.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_Radio_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_Radio_ToolTip_Text");
      }

      tooltip = CellType_Image.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_Image_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_Image_ToolTip_Text");
      }

      tooltip = CellType_TextBox.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_Text_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_Text_ToolTip_Text");
      }

      tooltip = CellType_DateTime.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_DateTime_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_DateTime_ToolTip_Text");
      }

      tooltip = CellType_ComboBox.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_ComboBox_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_ComboBox_ToolTip_Text");
      }

      tooltip = CellType_Mask.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_Mask_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_Mask_ToolTip_Text");
      }

      tooltip = CellType_Number.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_Number_ToolTip_Title");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_Number_ToolTip_Text");
      }

      ClearCellTypeButton.Header = ResourceHelper.GetString("Ribbon_Home_CellType_ClearCellType");
      tooltip = ClearCellTypeButton.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_CellType_ClearCellType");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_CellType_ClearCellType_ToolTip_Text");
      }

      grpStyles.Header = ResourceHelper.GetString("Ribbon_Home_Styles");
      grpStyles.ToolTip = ResourceHelper.GetString("Ribbon_Home_Styles");
      buttonConditionalFormatting.Header = ResourceHelper.GetString("Ribbon_Home_Styles_ConditionalFormatting");
      tooltip = buttonConditionalFormatting.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Styles_ConditionalFormatting");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Styles_ConditionalFormatting_Tooltip");
      }
      btnNamedStyle.Header = ResourceHelper.GetString("Ribbon_Home_Styles_NamedStyleInfo");
      var styleTooltip = btnNamedStyle.ToolTip as ScreenTip;
      if(styleTooltip != null)
      {
        styleTooltip.Title = ResourceHelper.GetString("Ribbon_Home_Styles_NamedStyleInfo");
        styleTooltip.Text = ResourceHelper.GetString("Ribbon_Home_Styles_NamedStyleInfo_ToolTip");
      }

      tabEditing.Header = ResourceHelper.GetString("Ribbon_Home_Editing");
      tabEditing.ToolTip = ResourceHelper.GetString("Ribbon_Home_Editing");
      btnEditingClear.Header = ResourceHelper.GetString("Ribbon_Home_Editing_Clear");
      tooltip = btnEditingClear.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Editing_Clear");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Editing_Clear_ToolTip");
      }

      btnEditingClearAll.Header = ResourceHelper.GetString("Ribbon_Home_Editing_Clear_All");
      btnEditingClearFormats.Header = ResourceHelper.GetString("Ribbon_Home_Editing_Clear_Formats");
      btnEditingClearContents.Header = ResourceHelper.GetString("Ribbon_Home_Editing_Clear_Contents");

      btnEditingSortFilter.Header = ResourceHelper.GetString("Ribbon_Home_Editing_SortAndFilter");
      tooltip = btnEditingSortFilter.ToolTip as ScreenTip;
      if (tooltip != null)
      {
        tooltip.Title = ResourceHelper.GetString("Ribbon_Home_Editing_SortAndFilter");
        tooltip.Text = ResourceHelper.GetString("Ribbon_Home_Editing_SortAndFilter_ToolTip");
      }

      sortAscMenuItem.Header = ResourceHelper.GetString("Ribbon_Home_Editing_SortASC");
      sortDescMenuItem.Header = ResourceHelper.GetString("Ribbon_Home_Editing_SortDES");
      sortCustomMenuItem.Header = ResourceHelper.GetString("Ribbon_Home_Editing_SortCustom");
      btnEditingApplyFilter.Header = ResourceHelper.GetString("Ribbon_Home_Editing_ApplyFilter");
      btnEditingClearFilter.Header = ResourceHelper.GetString("Ribbon_Home_Editing_ClearFilter");
      btnEditingReapplyFilter.Header = ResourceHelper.GetString("Ribbon_Home_Editing_ReapplyFilter");
    }

    /// <summary>
    /// The three group launchers open Format Cells on the tab that matches their group, with
    /// executedKind 0.
    /// </summary>
    void OnShowFormatCellsFontTabClick(object sender, RoutedEventArgs e)
    {
      ShowFormatCellsControl(FormatCellsTabs.FontTab, 0);
    }

    void OnShowFormatCellsAlignTabClick(object sender, RoutedEventArgs e)
    {
      ShowFormatCellsControl(FormatCellsTabs.AlignmentTab, 0);
    }

    void OnShowFormatCellsNumberTabClick(object sender, RoutedEventArgs e)
    {
      ShowFormatCellsControl(FormatCellsTabs.NumberTab, 0);
    }
    /// <summary>
    /// The cell-type launcher opens the dialog without the popup menu and without a preselected
    /// type.
    /// </summary>
    void OnOpenCellTypeDialog(object sender, RoutedEventArgs e)
    {
      ShowCellTypeDialog(false, null);
    }

    private void ShowFormatCellsControl(FormatCellsTabs kind = FormatCellsTabs.NumberTab, int executedKind = 0)
    {
      // The ContextMenuCommand wraps the main window and is passed as the first item of the
      // FormatCells tuple.
      var cmd = new ContextMenuCommand(this.MainWindow);
      // A nonzero executedKind replaces the tab as the second item, but only for the Number tab.
      // For example, MenuItem_Click passes 2, so FormatCells receives the integer 2 instead of
      // NumberTab; for other tabs executedKind is ignored.
      if (executedKind != 0 && kind == FormatCellsTabs.NumberTab)
      {
        BuiltInCommands.FormatCells.Execute(new Tuple<ICommand, object>(cmd, executedKind), Spread);
      }
      else
      {
        BuiltInCommands.FormatCells.Execute(new Tuple<ICommand, object>(cmd, kind), Spread);
      }

      // Focus returns to the sheet after FormatCells has been executed.
      Keyboard.Focus(Spread);
    }

    #endregion

    #region Font methods
    /// <summary>
    /// Picking from the list applies the font at once, with both flags true, while the lost-focus
    /// guard is held.
    /// </summary>
    private void cmbFontName_DropDownClosed(object sender, EventArgs e)
    {
      this.cmbFontName._isFormArrow = true;
      FontFamilyChanged((System.Windows.Controls.Control)sender, true, true);
      this.cmbFontName._isFormArrow = false;
    }

    private void cmbFontSize_DropDownClosed(object sender, EventArgs e)
    {
      this.cmbFontSize._isFormArrow = true;
      FontFamilyChanged((System.Windows.Controls.Control)sender, true, true);
      this.cmbFontSize._isFormArrow = false;
    }

    void buttonIncreaseOrDecrease_Click(object sender, RoutedEventArgs e)
    {
      // The grow and shrink buttons are recognised by their names in FontFamilyChanged, which
      // steps the size box and applies the new size.
      FontFamilyChanged((System.Windows.Controls.Control)sender, true, true);
      Keyboard.Focus(Spread);
    }

    void buttonBorder_Click(object sender, RoutedEventArgs e)
    {
      var spread = this.Spread;
      // Border choices are ignored while a cell is in edit mode; focus is not moved in that case
      // either.
      if (spread.IsEditing)
        return;
      var menu = sender as Fluent.MenuItem;
      if (menu != null)
      {
        // The picked item becomes the split button's icon and remembered Tag, so
        // ButtonBorder_BorderClick repeats the last choice when the main part is clicked.
        buttonBorder.Icon = menu.Icon;
        buttonBorder.Tag = menu.Tag;
        if (menu.Tag != null)
        {
          // moreborders opens Format Cells on the Border tab directly. A remembered moreborders
          // tag reaches the same dialog through FontFamilyChanged.
          if ((string)menu.Tag == "moreborders")
          {
            var cmd = new ContextMenuCommand(this.MainWindow);
            BuiltInCommands.FormatCells.Execute(new Tuple<ICommand, object>(cmd, FormatCellsTabs.BorderTab), Spread);
          }
          else
          {
            // Other tags are applied by FontFamilyChanged, which recognises the item because its
            // Parent is buttonBorder.
            FontFamilyChanged(menu, true, true);
          }
        }
      }
      Keyboard.Focus(Spread);
    }
    private void ButtonBorder_BorderClick(object sender, RoutedEventArgs e)
    {
      // Until a border has been chosen from the menu, the Tag is null and clicking the main part
      // does nothing.
      if (buttonBorder.Tag != null)
      {
        FontFamilyChanged(buttonBorder, true, true);
        Keyboard.Focus(Spread);
      }
    }
    /// <summary>
    /// Central apply step for the font-name box, the size box, the grow and shrink buttons and the
    /// border items. isActiveCmd goes into every ValueCommand built here, and isActiveSpread only
    /// switches the out-of-range message.
    /// </summary>
    private void FontFamilyChanged(System.Windows.Controls.Control control, bool isActiveCmd = true, bool isActiveSpread = true)
    {
      // Nothing happens unless the active sheet is a Worksheet with a selection and no cell is
      // being edited.
      var worksheet = Spread.Workbook.ActiveSheet as Worksheet;
      if (worksheet == null)
        return;
      var activeSheet = worksheet.Selection;

      if (Spread.IsEditing || activeSheet == null)
        return;
      ICommand cmd;
      Boolean isIncrease = false;
      // The font name is applied only when it differs from the selection's font, comparing the
      // family's Source with Font.Name; with no family selected nothing is sent.
      if (control.Name == cmbFontName.Name)
      {
        var family = cmbFontName.SelectedItem as System.Windows.Media.FontFamily;
        if (family != null)
        {
          if (activeSheet.Font.Name != family.Source)
          {
            cmd = new ValueCommand(BuiltInCommands.FontCommand, Spread, isActiveCmd);
            cmd.Execute(family.ToString());
          }
        }
      }
      else if (control.Name == cmbFontSize.Name)
      {
        // A size outside 1 to 409 writes the active cell's size back into the box and applies
        // nothing. For example, typing 500 restores the current size, and a message appears only
        // when isActiveSpread is true.
        if (cmbFontSize.Text != null)
        {
          var size = cmbFontSize.GetFontSize();
          if (!FontSizeIsValid(size, isActiveSpread))
          {
            cmbFontSize.Text = worksheet.ActiveCell.Font.Size.ToString();
            return;
          }
          if (activeSheet.Font.Size != size)
          {
            cmd = new ValueCommand(BuiltInCommands.FontCommand, Spread, isActiveCmd);
            cmd.Execute(size);
          }
        }
      }
      else if ((isIncrease = control.Name == buttonGrowFont.Name) || control.Name == buttonShrinkFont.Name)
      {
        // The size is read before and after StepFontSize, and the command runs only if the step
        // changed it. isIncrease was set inside the condition above, so it is false for the shrink
        // button.
        var size = cmbFontSize.GetFontSize();
        cmbFontSize.StepFontSize(isIncrease);
        var changedValue = cmbFontSize.GetFontSize();
        if (changedValue != size)
        {
          cmd = new ValueCommand(BuiltInCommands.FontCommand, Spread, isActiveCmd);
          cmd.Execute(changedValue);
        }
      }
      // The border test runs independently of the branches above. It matches the split button
      // itself, or any item whose Parent is that button.
      var ctrl = control.Parent as System.Windows.Controls.Control;
      if (control.Name == this.buttonBorder.Name || (ctrl != null && ctrl.Name.Equals(buttonBorder.Name)))
      {
        var ctrl2 = control;
        if (ctrl2.Tag != null)
        {
          var category = (string)ctrl2.Tag;
          object value = null;
          BorderLineStyle top = BorderLineStyle.None;
          BorderLineStyle bottom = BorderLineStyle.None;
          BorderLineStyle left = BorderLineStyle.None;
          BorderLineStyle right = BorderLineStyle.None;
          BorderLineStyle diagonal = BorderLineStyle.None;
          BorderLineStyle diagonalUp = BorderLineStyle.None;
          BorderLineStyle inlineHorizontal = BorderLineStyle.None;
          BorderLineStyle inlineVertical = BorderLineStyle.None;

          // The selection's corners are checked against merged cells. A non-empty result makes the
          // loop below run a second pass.
          var mergeRange = worksheet.LayoutManager.FindOverlapMergedCell(activeSheet.Row, activeSheet.Column, activeSheet.Row2, activeSheet.Column2);
          bool isMerge = !mergeRange.IsEmpty();
          do
          {
            // A single-edge tag puts a thin line on that side only. For example, top gives [None,
            // None, Thin, None, None, None, None, None] in the list order used below.
            if (category == "bottom" || category == "top" || category == "left" || category == "right")
            {
              if (category == "top")
              {
                top = BorderLineStyle.Thin;
              }
              else if (category == "right")
              {
                right = BorderLineStyle.Thin;
              }
              else if (category == "bottom")
              {
                bottom = BorderLineStyle.Thin;
              }
              else if (category == "left")
              {
                left = BorderLineStyle.Thin;
              }
            }
            else if (category == "no")
            {
              // The tag no sends Border.NoBorder instead of a list of line styles.
              value = GrapeCity.Spreadsheet.Border.NoBorder;
            }
            else if (category == "all")
            {
              // The tag all sets thin lines on the four outer edges and also on the inner
              // horizontal and vertical lines.
              top = BorderLineStyle.Thin;
              right = BorderLineStyle.Thin;
              bottom = BorderLineStyle.Thin;
              left = BorderLineStyle.Thin;
              inlineHorizontal = BorderLineStyle.Thin;
              inlineVertical = BorderLineStyle.Thin;
            }
            else if (category == "outside" || category == "thickbox")
            {
              // outside and thickbox differ only in weight, Thin versus Thick, applied to all four
              // outer edges.
              var style = category == "outside" ? BorderLineStyle.Thin : BorderLineStyle.Thick;
              top = style;
              right = style;
              bottom = style;
              left = style;
            }
            else if (category == "bottomdouble" || category == "thickbottom")
            {
              var double2 = category == "bottomdouble" ? BorderLineStyle.Double : BorderLineStyle.Thick;
              bottom = double2;
            }
            else if (category == "topandbottom" || category == "topandthickbottom" || category == "topanddoublebottom")
            {
              // All three tags draw a thin top. The bottom is Thin, Thick or Double; for example,
              // topanddoublebottom gives a Thin top and a Double bottom.
              var double2 = category == "topandbottom" ? BorderLineStyle.Thin : category == "topandthickbottom" ? BorderLineStyle.Thick : BorderLineStyle.Double;
              top = BorderLineStyle.Thin;
              bottom = double2;
            }
            else if (category == "moreborders")
            {
              // moreborders opens Format Cells on the Border tab and returns before any border
              // command runs.
              var cmd2 = new ContextMenuCommand(this.MainWindow);
              BuiltInCommands.FormatCells.Execute(new Tuple<ICommand, object>(cmd2, FormatCellsTabs.BorderTab), Spread);
              return;
            }
            if (category != "no")
            {
              // The list is positional: diagonal, diagonal up, top, right, bottom, left, inner
              // horizontal, inner vertical. A tag that matches no branch sends all eight as None.
              value = new List<BorderLineStyle>
              {
                  diagonal,
                  diagonalUp,
                  top,
                  right,
                  bottom,
                  left,
                  inlineHorizontal,
                  inlineVertical
              };
            }

            // The command receives the tag string together with its value as a tuple.
            cmd = new ValueCommand(BuiltInCommands.FontCommand, Spread, isActiveCmd);
            cmd.Execute(new Tuple<string, object>(category, value));
            // Without a merged overlap the loop ends after one pass. Otherwise activeSheet is set
            // to the merged range's first cell, isMerge is cleared, and the same command runs once
            // more.
            if (!isMerge)
              break;
            activeSheet = worksheet.Cells[mergeRange.Row, mergeRange.Column];
            isMerge = false;
          } while (true);
        }
      }
    }

    void ColorGallery_SelectedColorChanged(object sender, RoutedEventArgs e)
    {
      // Only ComboxColorControl senders are handled. The control's Parent is taken to be the split
      // button, and its drop-down is closed first.
      var ctrl = sender as ComboxColorControl;
      if (ctrl != null)
      {
        var splitBtn = (sender as ComboxColorControl).Parent as Fluent.SplitButton;
        splitBtn.IsDropDownOpen = false;
        var cmd = new ValueCommand(BuiltInCommands.FontCommand, Spread, true);
        var selectedColor = (GrapeCity.Spreadsheet.Color)ctrl.SelectedColor;
        // For the fill gallery, an empty colour clears the fill with NoFill, and any other colour
        // becomes a solid Fill that carries the colour as its last argument. The font gallery
        // sends the colour itself. The split button keeps the colour so ColorDropdown_Click can
        // reapply it.
        if (ctrl.Name.Equals(btnFillColorGallery.Name))
        {
          cmd.Execute(selectedColor.IsEmpty() ? Fill.NoFill : new Fill(PatternType.Solid, GrapeCity.Spreadsheet.Color.Empty, selectedColor));
          buttonFillColor.SelectedColor = selectedColor;
        }
        else
        {
          cmd.Execute(selectedColor);
          buttonFontColor.SelectedColor = selectedColor;
        }
      }
    }

    void InitBackgroundColor(ComboxColorControl ctrl)
    {
      // Each gallery builds its colour collection only while its flag is false and then sets the
      // flag. ResetGalleryFlags clears both flags, so the next call builds them again.
      if (ctrl != null)
      {
        if (ctrl.Name.Equals(btnFillColorGallery.Name) && !_hasBackgroundColorInitialized)
        {
          // The two boolean arguments are swapped between the fill gallery and the font gallery.
          btnFillColorGallery.GenerateColorCollection(Spread, false, true);
          _hasBackgroundColorInitialized = true;
        }
        else if (ctrl.Name.Equals(btnFontColorGallery.Name) && !_hasForeColorInitialized)
        {
          btnFontColorGallery.GenerateColorCollection(Spread, true, false);
          _hasForeColorInitialized = true;
        }
      }
    }

    void Color_DropDownOpened(object sender, EventArgs e)
    {
      // On opening, the gallery's highlighted colour is synced to the common style of the current
      // selection.
      var btn = sender as Fluent.SplitButton;
      if (btn != null)
      {
        var styleFormat = GetCommonStyle();
        if (btn.Name.Equals(buttonFillColor.Name))
        {
          // A solid fill shows its PatternColor; any other pattern type shows BackgroundColor.
          btnFillColorGallery.SelectedColor = styleFormat.Fill.PatternType == PatternType.Solid ? styleFormat.Fill.PatternColor : styleFormat.Fill.BackgroundColor;
        }
        else if (btn.Name.Equals(buttonFontColor.Name))
        {
          btnFontColorGallery.SelectedColor = GetCommonStyle().Font.Color;
        }
      }
    }

    internal void ResetGalleryFlags()
    {
      // The flags are cleared only when the tab is hosted in a MainWindow with a main spreadsheet.
      // The galleries are rebuilt later, when InitBackgroundColor runs again.
      if (this.MainWindow != null && Spread != null)
      {
        _hasForeColorInitialized = false;
        _hasBackgroundColorInitialized = false;
      }
    }

    public void SetDirty(bool value)
    {
      // Without a main spreadsheet the call is ignored; otherwise the main window's IsDirtied flag
      // takes the given value.
      if (Spread == null)
        return;

      this.MainWindow.IsDirtied = value;
    }

    private void ColorDropdown_Click(object sender, RoutedEventArgs e)
    {
      // The main part of a colour split button reapplies its remembered SelectedColor. It uses the
      // same rule as the galleries: an empty colour on the fill button means NoFill.
      var ctrl = sender as GrapecitySplitButton;
      if (ctrl != null)
      {
        ICommand cmd;
        var selectedColor = ctrl.SelectedColor;
        if (ctrl.Name.Equals(buttonFillColor.Name))
        {
          cmd = new ValueCommand(BuiltInCommands.FontCommand, Spread, true);
          cmd.Execute(selectedColor.IsEmpty() ? Fill.NoFill : new Fill(PatternType.Solid, GrapeCity.Spreadsheet.Color.Empty, selectedColor));
        }
        else
        {
          cmd = new ValueCommand(BuiltInCommands.FontCommand, Spread, true);
          cmd.Execute(selectedColor);
        }
      }
    }

    /// <summary>
    /// 現在選択しているセルの設定から共通の書式設定情報を返す
    /// </summary>
    private StyleFormat GetCommonStyle()
    {
      // The common style covers the selection's bounds on the active sheet, Row to Row2 and Column
      // to Column2. The isCommon result is discarded here.
      var selection = Spread.Workbook.ActiveSheet.Selection;
      bool? isCommon;
      return GrapeCity.Spreadsheet.Styles.GetCommonStyle(Spread.Workbook.ActiveSheet as Worksheet, selection.Row, selection.Column, selection.Row2, selection.Column2, out isCommon, false);
    }
    #endregion

    #region General Methods
    /// <summary>
    /// フォントのサイズが有効か？
    /// </summary>
    /// <param name="size">サイズ(pt)</param>
    /// <returns>サイズの値が有効ならtrue</returns>
    private bool FontSizeIsValid(double size, bool showMessageBox = false)
    {
      // Both bounds are inclusive: 1 and 409 pass, while 0.5 or 410 fail. The message fills the
      // resource string's placeholders with the minimum and maximum, and focus returns to the
      // sheet once it closes.
      if (size < MinFontSize || size > MaxFontSize)
      {
        if (showMessageBox)
        {
          System.Windows.MessageBox.Show(
                                string.Format(ResourceHelper.GetString("Ribbon_Home_Font_Font_Size_Invalid"), MinFontSize, MaxFontSize),
                                ResourceHelper.GetString("Message_Title"),
                                MessageBoxButton.OK
            );
          Keyboard.Focus(Spread);
        }
        return false;
      }
      return true;
    }
    #endregion

    #region Ribbon FontFamily
    /// <summary>
    /// Sorted cache of the installed font families, filled on the first read of FontFamilies.
    /// </summary>
    private System.Windows.Media.FontFamily[] fontFamilyCollection;
    private const double MinFontSize = 1;
    private const double MaxFontSize = 409;
    /// <summary>
    /// True once the font-colour gallery has generated its colours; ResetGalleryFlags clears it.
    /// </summary>
    private bool _hasForeColorInitialized;
    /// <summary>
    /// True once the fill gallery has generated its colours; ResetGalleryFlags clears it.
    /// </summary>
    private bool _hasBackgroundColorInitialized;
    /// <summary>
    /// True means the named-style gallery must reload its list the next time it opens.
    /// btnNamedStyle_DropDownOpened clears it, and ResetNamedStyleRefresh sets it again.
    /// </summary>
    private bool _loaded = true;
    private IWorkbook _workbook;
    /// <summary>
    /// Raised only by RaisePropertyChanged, always with a null property name.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    public System.Windows.Media.FontFamily[] FontFamilies
    {
      get
      {
        // The list is rebuilt only when the cache is null or empty, so fonts installed later are
        // not listed while the array has entries.
        if (fontFamilyCollection == null || fontFamilyCollection.Length == 0)
        {
          var fontFamilyList = new List<System.Windows.Media.FontFamily>(System.Windows.Media.Fonts.SystemFontFamilies);
          fontFamilyList.Sort(new FontFamilyComparer());
          fontFamilyCollection = fontFamilyList.ToArray();
        }
        return fontFamilyCollection;
      }
    }

    private void OnWindowDeactivated(object sender, EventArgs e)
    {
      // When the window loses activation, both colour split buttons close their drop-downs.
      buttonFillColor.IsDropDownOpen = false;
      buttonFontColor.IsDropDownOpen = false;
    }

    private void ButtonConditionalFormatting_DropDownOpened(object sender, EventArgs e)
    {
      // The menu is built only while it has no items, which means only on its first opening.
      if (buttonConditionalFormatting.Items.Count == 0)
      {
        var conditionalFormatMenuItems = new ConditionalFormatMenuItems(buttonConditionalFormatting);
        // Items are moved one at a time from the helper's menu. Each item is removed from its old
        // owner before it is added, because a WPF element can have only one logical parent at a
        // time.
        while (conditionalFormatMenuItems.menuItems.Items.Count > 0)
        {
          var item = conditionalFormatMenuItems.menuItems.Items[0];
          conditionalFormatMenuItems.menuItems.Items.RemoveAt(0);
          buttonConditionalFormatting.Items.Add(item);
        }
      }
    }

    /// <summary>
    /// Opening the sort and filter menu asks each of its commands that implements
    /// IInvokableCanExecuteChanged to invalidate its state, so the items reflect the current
    /// selection.
    /// </summary>
    private void OnSortFilterDropDownOpened(object sender, EventArgs e)
    {
      (sortAscMenuItem.Command as IInvokableCanExecuteChanged)?.InvalidateState();
      (sortDescMenuItem.Command as IInvokableCanExecuteChanged)?.InvalidateState();
      (sortCustomMenuItem.Command as IInvokableCanExecuteChanged)?.InvalidateState();
      (btnEditingApplyFilter.Command as IInvokableCanExecuteChanged)?.InvalidateState();
      (btnEditingReapplyFilter.Command as IInvokableCanExecuteChanged)?.InvalidateState();
      (btnEditingClearFilter.Command as IInvokableCanExecuteChanged)?.InvalidateState();
    }

    private BelnoRex Spread
    {
      // Resolved from the hosting window on every access. With no window, or a window that is not
      // a MainWindow, the as-cast gives null and reading MainSpread throws.
      get { return (Window.GetWindow(this) as MainWindow).MainSpread; }
    }

    private MainWindow MainWindow
    {
      // A direct cast: it yields null when there is no window and throws InvalidCastException for
      // any other window type.
      get { return (MainWindow)Window.GetWindow(this); }
    }

    internal void ResetNamedStyleRefresh()
    {
      // Makes the next opening of the named-style gallery reload the styles from scratch.
      _loaded = true;
    }

    void btnNamedStyle_DropDownOpened(object sender, EventArgs e)
    {
      // The gallery loads with the reload flag and marks the selection's style, if there is one.
      // The flag is then cleared, so later openings reuse the list until ResetNamedStyleRefresh
      // runs.
      namedStyleViewControl.LoadStyles(Spread, _loaded, "");
      namedStyleViewControl.SelectStyle(Spread.Workbook.ActiveSheet.Selection.Style?.Name, true);
      _loaded = false;
      namedStyleViewControl.StopAsyncCreateThumbnail();
    }

    public override void OnApplyTemplate()
    {
      // Spread is read here, so the tab must already be inside a MainWindow when its template is
      // applied.
      buttonUnderline.Command = new ValueCommand(BuiltInCommands.FontUnderlineCommand, Spread, true);

      // All three merge buttons raise the same routed Merge command, and OnMergeCommand tells them
      // apart by these parameter strings.
      buttonMergeCenter_Child.CommandParameter = "MergeCenter";
      buttonMergeCenter_Child.Command = RangeCommands.Merge;
      buttonMergeAcross.CommandParameter = "MergeAcross";
      buttonMergeAcross.Command = RangeCommands.Merge;
      buttonMergeCells.CommandParameter = "MergeCells";
      buttonMergeCells.Command = RangeCommands.Merge;
      buttonUnmergeCells.Command = RangeCommands.UnmergeRange;

      // Clipboard buttons pass the sheet plus an argument. The paste variants differ only in their
      // ManipulationOptions flags; for example, values with number formatting combines Value and
      // NumberFormat.
      cutButton.CommandParameter = new Tuple<UIElement, object>(Spread, true);
      cutButton.Command = new WrapperCommand(BuiltInCommands.CutSelectedCells);
      copyButton.CommandParameter = new Tuple<UIElement, object>(Spread, null);
      copyButton.Command = new WrapperCommand(BuiltInCommands.CopySelectedCells);
      btnPasteAll.CommandParameter = new Tuple<UIElement, object>(Spread, ManipulationOptions.All);
      btnPasteAll.Command = new WrapperCommand(BuiltInCommands.PasteContentFromClipboard);
      btnPasteValues.CommandParameter = new Tuple<UIElement, object>(Spread, ManipulationOptions.Value);
      btnPasteValues.Command = new WrapperCommand(BuiltInCommands.PasteContentFromClipboard);
      btnPasteValuesAndNumberFormatting.CommandParameter = new Tuple<UIElement, object>(Spread, ManipulationOptions.Value | ManipulationOptions.NumberFormat);
      btnPasteValuesAndNumberFormatting.Command = new WrapperCommand(BuiltInCommands.PasteContentFromClipboard);
      btnPasteFormating.CommandParameter = new Tuple<UIElement, object>(Spread, ManipulationOptions.NumberFormat | ManipulationOptions.Formatting);
      btnPasteFormating.Command = new WrapperCommand(BuiltInCommands.PasteContentFromClipboard);
      btnPasteFormulas.CommandParameter = new Tuple<UIElement, object>(Spread, ManipulationOptions.Formulas);
      btnPasteFormulas.Command = new WrapperCommand(BuiltInCommands.PasteContentFromClipboard);

      // Every cell-type toggle raises SplitCells, which the constructor's binding routes to
      // OnCellTypeDropdownCommand. The clear button raises UnmergeCells, which is routed to
      // OnClearCellTypeCommand.
      CellType_General.Command = DesignerCommands.SplitCells;
      CellType_Button.Command = DesignerCommands.SplitCells;
      CellType_CheckBox.Command = DesignerCommands.SplitCells;
      CellType_RadioGroup.Command = DesignerCommands.SplitCells;
      CellType_Image.Command = DesignerCommands.SplitCells;
      CellType_TextBox.Command = DesignerCommands.SplitCells;
      CellType_DateTime.Command = DesignerCommands.SplitCells;
      CellType_ComboBox.Command = DesignerCommands.SplitCells;
      CellType_Mask.Command = DesignerCommands.SplitCells;
      CellType_Number.Command = DesignerCommands.SplitCells;
      ClearCellTypeButton.Command = DesignerCommands.UnmergeCells;

      // The extra commands are set first, then the base template handling runs, and then the whole
      // logical tree is walked to attach drop-down tracking.
      InitCommandBinding();
      base.OnApplyTemplate();
      SetItemsSource(this);
    }

    /// <summary>
    /// Static, so every instance shares it; each CreateNamedStyleContextMenu call replaces it with
    /// that menu's delete item.
    /// </summary>
    internal static System.Windows.Controls.MenuItem deleteMenu;
    /// <summary>
    /// Set only when a menu is built with isCreateByStyle; otherwise it keeps the item from an
    /// earlier call.
    /// </summary>
    static System.Windows.Controls.MenuItem setAsDefaultMenu;

    internal static System.Windows.Controls.ContextMenu CreateNamedStyleContextMenu(RoutedEventHandler clickEvent, bool isCreateByStyle = false)
    {
      // All items share one Click handler and differ only by their PopupAction CommandParameter.
      // With isCreateByStyle the order is Apply, Choice0, separator, Choice2, Choice3, Delete,
      // separator, Choice5, and the shared items take TableNamedStyle resource keys. Otherwise the
      // order is Apply, separator, Choice2, Choice3, Delete.
      var menu = new System.Windows.Controls.ContextMenu();
      //apply
      var applyMenuItem = new System.Windows.Controls.MenuItem { Header = ResourceHelper.GetString(isCreateByStyle ? "Ribbon_Home_TableNamedStyle_Menu_Apply" : "Ribbon_Home_NamedStyle_Menu_Apply"), CommandParameter = PopupAction.Apply };
      applyMenuItem.Click += clickEvent;
      menu.Items.Add(applyMenuItem);
      if (isCreateByStyle)
      {
        //apply and maintain
        var maintainMenuItem = new System.Windows.Controls.MenuItem { Header = ResourceHelper.GetString("Ribbon_Home_TableNamedStyle_Menu_Apply_Maintain"), CommandParameter = PopupAction.Choice0 };
        maintainMenuItem.Click += clickEvent;
        menu.Items.Add(maintainMenuItem);
      }
      menu.Items.Add(new System.Windows.Controls.Separator());
      //modify
      var modifyMenuItem = new System.Windows.Controls.MenuItem { Header = ResourceHelper.GetString(isCreateByStyle ? "Ribbon_Home_TableNamedStyle_Menu_Modify" : "Ribbon_Home_NamedStyle_Menu_Modify"), CommandParameter = PopupAction.Choice2 };
      modifyMenuItem.Click += clickEvent;
      menu.Items.Add(modifyMenuItem);
      //duplicate
      var dupMenu = new System.Windows.Controls.MenuItem { Header = ResourceHelper.GetString(isCreateByStyle ? "Ribbon_Home_TableNamedStyle_Menu_Duplicate" : "Ribbon_Home_NamedStyle_Menu_Duplicate"), CommandParameter = PopupAction.Choice3 };
      dupMenu.Click += clickEvent;
      menu.Items.Add(dupMenu);
      //delete
      var delMenuItem = new System.Windows.Controls.MenuItem { Header = ResourceHelper.GetString(isCreateByStyle ? "Ribbon_Home_TableNamedStyle_Menu_Delete" : "Ribbon_Home_NamedStyle_Menu_Delete"), CommandParameter = PopupAction.Delete };
      delMenuItem.Click += clickEvent;
      menu.Items.Add(delMenuItem);
      deleteMenu = delMenuItem;
      if (isCreateByStyle)
      {
        menu.Items.Add(new System.Windows.Controls.Separator());
        //set as default
        var defaultMenuItem = new System.Windows.Controls.MenuItem { Header = ResourceHelper.GetString("Ribbon_Home_NamedStyle_Menu_SetAsDefault"), CommandParameter = PopupAction.Choice5 };
        defaultMenuItem.Click += clickEvent;
        menu.Items.Add(defaultMenuItem);
        setAsDefaultMenu = defaultMenuItem;
      }
      return menu;
    }

    private bool ShowCreateStyleDialog(Tuple<BelnoRex, StateKind, string> param)
    {
      // The dialog is modal. param carries the sheet control, the StateKind and the style name,
      // all handed to NamedStyleCreateConrol.
      var dialog = new DialogWindow();
      var content = new NamedStyleCreateConrol(param.Item1, param.Item2, param.Item3);
      dialog.Title = ResourceHelper.GetString("Ribbon_Style_Text");
      ((IDialogHost)dialog).DialogControl = content;
      var ret = dialog.ShowDialog();
      // Value reads the dialog's nullable result, and only true changes anything; any other
      // outcome returns false.
      if (ret.Value)
      {
        // Kind1 gathers the Include switches into IncludeStyle flags. For example, checking
        // alignment and font gives Alignment | Font. It then runs a CellStyleCommand that carries
        // both the original and the new style name.
        if (param.Item2 == StateKind.Kind1)
        {
          var wb = param.Item1.Workbook;
          var ctrl = (NamedStyleSpec)dialog.DialogControl.Value;
          var kind = CellStyleCommand.IncludeStyle.None;
          if (ctrl.IncludeAlignment) kind |= CellStyleCommand.IncludeStyle.Alignment;
          if (ctrl.IncludeBorder) kind |= CellStyleCommand.IncludeStyle.Border;
          if (ctrl.IncludeFont) kind |= CellStyleCommand.IncludeStyle.Font;
          if (ctrl.IncludeNumber) kind |= CellStyleCommand.IncludeStyle.Number;
          if (ctrl.IncludeFill) kind |= CellStyleCommand.IncludeStyle.Patterns;
          if (ctrl.IncludeProtection) kind |= CellStyleCommand.IncludeStyle.Protection;
          var cmd = new CellStyleCommand(wb, content.OriginalStyleName, ctrl.StyleFormat, content.txtStyleName.Text, kind);
          wb.WorkbookSet.CommandManager.Execute(cmd, wb, true);
          // The same change then runs a second time, against the workbook of the gallery control's
          // own spreadsheet.
          wb = namedStyleViewControl.spread.Workbook;
          cmd = new CellStyleCommand(wb, content.OriginalStyleName, ctrl.StyleFormat, content.txtStyleName.Text, kind);
          wb.WorkbookSet.CommandManager.Execute(cmd, wb, true);
        }
        else
        {
          // Other kinds go through CreateModifycStyle, which adds or edits the style directly on
          // the workbook.
          CreateModifycStyle(param.Item1, param.Item2, (NamedStyleSpec)dialog.DialogControl.Value);
        }
        return true;
      }
      return false;
    }

    static void CreateModifycStyle(BelnoRex spread, StateKind dialogType, NamedStyleSpec info)
    {
      // A null spec does nothing. Kind0 and Kind2 add a new style with the spec's name and
      // description; any other kind edits the existing style with that name.
      if (info != null)
      {
        IStyle style;
        if (dialogType == StateKind.Kind0 || dialogType == StateKind.Kind2)
        {
          style = spread.Workbook.Styles.Add(info.Name, info.Description);
        }
        else
        {
          style = spread.Workbook.Styles[info.Name];
        }
        ((GrapeCity.Spreadsheet.Styles)spread.Workbook.Styles).Modify(info.Name, info.StyleFormat, false);
        // Modify sets the format first. The include switches are then copied one by one, with
        // IncludeFill mapped to IncludePatterns.
        style.IncludeNumber = info.IncludeNumber;
        style.IncludeAlignment = info.IncludeAlignment;
        style.IncludeFont = info.IncludeFont;
        style.IncludeBorder = info.IncludeBorder;
        style.IncludePatterns = info.IncludeFill;
        style.IncludeProtection = info.IncludeProtection;
      }
    }

    private void namedStyleViewControl_OnExecuteHoveredItem(object sender, EventArgs e)
    {
      // The drop-down closes before any action runs.
      btnNamedStyle.IsDropDownOpen = false;
      if (Spread != null)
      {
        CellStyleCommand cmd;
        // The sender is the chosen PopupAction value itself, not a control.
        var menuItem = (PopupAction)sender;
        var name = namedStyleViewControl.PendingStyleName;
        switch (menuItem)
        {
          case PopupAction.Apply:
            var worksheet = (Worksheet)this.MainWindow.MainSpread.Workbook.ActiveSheet;
            var ws = worksheet;
            // Apply targets every selected range on the active sheet, not only the active cell.
            cmd = CellStyleCommand.Apply(worksheet, ws.View.GetSelections(false), name);
            ws.Workbook.WorkbookSet.CommandManager.Execute(cmd, ws.Workbook, true);
            break;
          case PopupAction.Choice2:
          case PopupAction.Choice3:
            // With no pending style name, both actions open the dialog as Kind0, seeded with the
            // Normal style's name.
            if (string.IsNullOrEmpty(name))
            {
              name = Spread.Workbook.Styles[BuiltInStyle.Normal].Name;
              var param = new Tuple<BelnoRex, StateKind, string>(Spread, StateKind.Kind0, name);
              var ret = ShowCreateStyleDialog(new Tuple<BelnoRex, StateKind, string>(Spread, StateKind.Kind0, name));
              if (ret)
              {
                // After a successful dialog, the workbook set's CommandManager is cleared and the
                // gallery reloads the next time it opens.
                Spread.Workbook.WorkbookSet.CommandManager.Clear();
                ResetNamedStyleRefresh();
              }
            }
            else
            {
              // Choice2 opens the dialog as Kind1 and Choice3 as Kind2.
              var type = menuItem == PopupAction.Choice2 ? StateKind.Kind1 : StateKind.Kind2;
              var ret = ShowCreateStyleDialog(new Tuple<BelnoRex, StateKind, string>(Spread, type, name));
              if (ret)
              {
                Spread.Workbook.WorkbookSet.CommandManager.Clear();
                // A duplicate, or a style renamed in the dialog (gone under its old name), is listed once the gallery is
                // built anew on its next opening.
                if (type == StateKind.Kind2 || Spread.Workbook.Styles[name] == null)
                {
                  ResetNamedStyleRefresh();
                }
                else
                {
                  // When the style still exists under its old name, the gallery reloads in place,
                  // passing that name, instead of waiting for the next opening.
                  namedStyleViewControl.LoadStyles(Spread, false, name);
                }
              }
            }
            break;
          case PopupAction.Delete:
            // The style is deleted at once. The CommandManager is then cleared, the gallery is
            // marked for reload, and the window is marked dirty.
            Spread.Workbook.Styles[name].Delete();
            Spread.Workbook.WorkbookSet.CommandManager.Clear();
            ResetNamedStyleRefresh();
            MainWindow.IsDirtied = true;
            break;
        }
      }
    }
    #endregion

    private void OnCellTypeDropdownCommand(object sender, ExecutedRoutedEventArgs e)
    {
      Type type = null;
      // The parameter is cast to string; any name that the switch does not list leaves type null.
      var cellTypeName = (string)e.Parameter;

      switch (cellTypeName)
      {
        case "Button":
          type = typeof(CellType.ButtonCellType);
          break;
        case "CheckBox":
          type = typeof(CellType.CheckBoxCellType);
          break;
        case "Text":
          type = typeof(CellType.TextCellType);
          break;
        case "DateTime":
          type = typeof(CellType.DateTimeCellType);
          break;
        case "ComboBox":
          type = typeof(CellType.ComboBoxCellType);
          break;
        case "Mask":
          type = typeof(CellType.MaskCellType);
          break;
        case "Number":
          type = typeof(CellType.NumberCellType);
          break;
        case "Image":
          type = typeof(CellType.ImageCellType);
          break;
      }

      // The dialog is modal, so the selection read below already reflects what it applied.
      // General and RadioGroup name no type, so the dialog opens with none chosen.
      ShowCellTypeDialog(type != null, type);
      var cellType = Spread.Workbook.ActiveSheet.Selection.CellType;
      // Every toggle is reset to null (indeterminate) first, the one just clicked among them (its click checked it, and a
      // cancelled dialog changes nothing), so only the selection's own type shows checked (the toggles are no group).
      CellType_Button.IsChecked = CellType_CheckBox.IsChecked = CellType_TextBox.IsChecked = CellType_DateTime.IsChecked = CellType_ComboBox.IsChecked =
        CellType_Number.IsChecked = CellType_Mask.IsChecked = CellType_Image.IsChecked = CellType_General.IsChecked = CellType_RadioGroup.IsChecked = null;

      // Only the eight typed toggles can be set back to true here; the General and RadioGroup
      // toggles stay null after every run.
      if (cellType is CellType.ButtonCellType)
      {
        CellType_Button.IsChecked = true;
      }
      else if (cellType is CellType.CheckBoxCellType)
      {
        CellType_CheckBox.IsChecked = true;
      }
      else if (cellType is CellType.TextCellType)
      {
        CellType_TextBox.IsChecked = true;
      }
      else if (cellType is CellType.DateTimeCellType)
      {
        CellType_DateTime.IsChecked = true;
      }
      else if (cellType is CellType.ComboBoxCellType)
      {
        CellType_ComboBox.IsChecked = true;
      }
      else if (cellType is CellType.NumberCellType)
      {
        CellType_Number.IsChecked = true;
      }
      else if (cellType is CellType.MaskCellType)
      {
        CellType_Mask.IsChecked = true;
      }
      else if (cellType is CellType.ImageCellType)
      {
        CellType_Image.IsChecked = true;
      }
    }

    private void OnClearCellTypeCommand(object sender, ExecutedRoutedEventArgs e)
    {
      // Clears cell types with RangeActionsCommand and ManipulationOptions.CellType, applied to
      // the selected ranges, or to the active cell when nothing is selected.
      var workSheet = (Worksheet)this.Spread.Workbook.ActiveSheet;
      var ranges = GetSelectedRanges();
      var cmd = new RangeActionsCommand(workSheet, ranges, ManipulationOptions.CellType);
      workSheet.WorkbookSet.CommandManager.Execute(cmd, workSheet.Workbook, true);
    }

    private void OnMergeAllCellsClick(object sender, RoutedEventArgs e)
    {
      var sheet = (Worksheet)this.Spread.Workbook.ActiveSheet;
      var ranges = GetSelectedRanges();
      // Applies merge-and-center to the ranges that GetSelectedRanges returns.
      var cmd = new RangeActionsCommand(sheet, ranges, RangeActionsCommand.MergeOption.MergeCenter);
      sheet.WorkbookSet.CommandManager.Execute(cmd, sheet.Workbook, true);
    }

    Reference[] GetSelectedRanges()
    {
      var sheet = (Worksheet)this.Spread.Workbook.ActiveSheet;
      var ranges = sheet.View.GetSelections(false);
      // With no selection, the active cell is used as a one-cell range. For example, an active
      // cell at row 4, column 2 gives Reference(4, 2, 4, 2).
      if (ranges == null || ranges.Length == 0)
      {
        int activeRow, activeCol;
        sheet.View.GetActiveCell(out activeRow, out activeCol);
        ranges = new Reference[] { new Reference(activeRow, activeCol, activeRow, activeCol) };
      }
      return ranges;
    }

    private void OnMergeCommand(object sender, ExecutedRoutedEventArgs e)
    {
      var type = (string)e.Parameter;
      var sheet = (Worksheet)this.Spread.Workbook.ActiveSheet;
      RangeActionsCommand.MergeOption option;
      // MergeAcross and MergeCells pick their own options. Any other parameter, including
      // MergeCenter and null, falls back to merge-and-center.
      switch (type)
      {
        case "MergeAcross":
          option = RangeActionsCommand.MergeOption.Across;
          break;
        case "MergeCells":
          option = RangeActionsCommand.MergeOption.Cells;
          break;
        default:
          option = RangeActionsCommand.MergeOption.MergeCenter;
          break;
      }
      // Same fallback to the active cell as GetSelectedRanges, written inline.
      var ranges = sheet.View.GetSelections(false);
      if (ranges == null || ranges.Length == 0)
      {
        int activeRow, activeCol;
        sheet.View.GetActiveCell(out activeRow, out activeCol);
        ranges = new Reference[] { new Reference(activeRow, activeCol, activeRow, activeCol) };
      }
      var command = new RangeActionsCommand(sheet, ranges, option);
      sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook, true);
    }

    private void OnUnMergeCommand(object sender, ExecutedRoutedEventArgs e)
    {
      var sheet = (Worksheet)this.Spread.Workbook.ActiveSheet;
      var ranges = sheet.View.GetSelections(false);
      if (ranges == null || ranges.Length == 0)
      {
        int activeRow, activeCol;
        sheet.View.GetActiveCell(out activeRow, out activeCol);
        ranges = new Reference[] { new Reference(activeRow, activeCol, activeRow, activeCol) };
      }
      var command = new RangeActionsCommand(sheet, ranges, RangeActionsCommand.MergeOption.Unmerge);
      sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook, true);
      // After unmerging, the merge-and-center toggle is unchecked so it does not stay pressed.
      this.buttonMergeCenter.IsChecked = false;
    }

    private void pasteButton_Click(object sender, RoutedEventArgs e)
    {
      // Unlike the paste menu items, the main paste button passes ManipulationOptions.All alone
      // rather than a tuple, and it checks CanExecute first.
      if ((BuiltInCommands.PasteContentFromClipboard.CanExecute(ManipulationOptions.All, Spread)))
      {
        BuiltInCommands.PasteContentFromClipboard.Execute(ManipulationOptions.All, Spread);
      }
    }

    private void ColorGallery_ItemClicked(object sender, RoutedEventArgs e)
    {
      // Same apply rule as ColorGallery_SelectedColorChanged, but the split buttons' remembered
      // colours are left unchanged.
      var ctrl = sender as ComboxColorControl;
      if (ctrl != null)
      {
        var splitBtn = (sender as ComboxColorControl).Parent as Fluent.SplitButton;
        splitBtn.IsDropDownOpen = false;
        var cmd = new ValueCommand(BuiltInCommands.FontCommand, Spread, true);
        var selectedColor = (GrapeCity.Spreadsheet.Color)ctrl.SelectedColor;
        if (ctrl.Name.Equals(btnFillColorGallery.Name))
        {
          cmd.Execute(selectedColor.IsEmpty() ? Fill.NoFill : new Fill(PatternType.Solid, GrapeCity.Spreadsheet.Color.Empty, selectedColor));
        }
        else
        {
          cmd.Execute(selectedColor);
        }
      }
    }

    private void ShowCellTypeDialog(bool showPopupMenu = false, Type cellTypeType = null)
    {
      // The dialog is modal. showPopupMenu and the optional preselected type are handed to
      // CellTypeControl.
      var cellTypeDialogWindow = new CellTypeDialogWindow();
      var cellTypeDialogTaskPaneControl = new CellTypeControl(Spread, showPopupMenu, cellTypeType);
      ((ICellTypeDesignerDialog)cellTypeDialogWindow).DialogControl = cellTypeDialogTaskPaneControl;

      cellTypeDialogWindow.ShowDialog();
    }

    private void OnHomeTabItemIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // When the tab becomes enabled, the formatting, clipboard, indent and style commands that
      // implement IInvokableCanExecuteChanged re-evaluate their state. Becoming disabled does
      // nothing here.
      if (IsEnabled)
      {
        (buttonBold.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (buttonItalic.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (buttonUnderline.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (buttonTop.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (buttonMiddle.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (buttonBottom.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (buttonLeft.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (buttonCenter.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (buttonRight.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (buttonWrapText.Command as IInvokableCanExecuteChanged)?.InvalidateState();

        (cutButton.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (copyButton.Command as IInvokableCanExecuteChanged)?.InvalidateState();

        (buttonIncreaseIndent.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (buttonDecreaseIndent.Command as IInvokableCanExecuteChanged)?.InvalidateState();

        (percentNFButton.Command as IInvokableCanExecuteChanged)?.InvalidateState();
        (commaNFButton.Command as IInvokableCanExecuteChanged)?.InvalidateState();
      }
    }

    private void homeTabItem_Loaded(object sender, RoutedEventArgs e)
    {
      // Both lists are filled once, because each init returns when its control already has items.
      InitComboBoxNumberFormat();
      InitAccountingNFSplitButton();
    }

    internal void InitComboBoxNumberFormat()
    {
      // Returns when the list already has items, so later loads keep the existing entries.
      if (cmbNumberFormat.Items.Count > 0)
        return;
      var worksheet = Spread.Workbook.ActiveSheet as Worksheet;
      if (worksheet == null)
        return;

      // The active cell's value is read once for the format previews;
      // numberFormatComboBox_DropDownOpened refreshes them later.
      worksheet.View.GetActiveCell(out var row, out var col);
      var tempValue = worksheet.Cells[row, col]?.Value;
      // Item 0 is NumberFormatItem(false). Then comes one item per predefined format from Standard
      // through Special2, and last a NumberFormatItem(true) with format None. The list therefore
      // holds the number of predefined values plus two.
      cmbNumberFormat.Items.Add(new NumberFormatItem(false));

      IFormatter formatter;
      for (var i = PredefinedNumberFormats.Standard; i <= PredefinedNumberFormats.Special2; i++)
      {
        formatter = GetPredefinedFormat(worksheet, i).GetFormatter(_workbook, CultureInfo.CurrentCulture);
        // Each formatter uses the current culture. The last argument tells the item whether that
        // culture's calendar is the JapaneseCalendar.
        cmbNumberFormat.Items.Add(new NumberFormatItem(i, formatter, tempValue, CultureInfo.CurrentCulture.Calendar is JapaneseCalendar));
      }
      cmbNumberFormat.Items.Add(new NumberFormatItem(true) { PredefinedFormat = PredefinedNumberFormats.None });
      // The box starts on item 0 and shows the General text from the resources.
      cmbNumberFormat.SelectedIndex = 0;
      cmbNumberFormat.Text = ResourceHelper.GetString("HomeRibbonNumberFormat.Category.General");
    }

    internal void InitAccountingNFSplitButton()
    {
      if (accountingNFSplitButton.Items.Count > 0)
        return;
      var worksheet = Spread.Workbook.ActiveSheet as Worksheet;
      if (worksheet == null)
        return;

      string nf = null;
      // The workbook set's culture, not the UI culture, decides which set of codes is used.
      bool isJapaneseCulture = worksheet.WorkbookSet.Culture.Name == "ja-JP";
      // One CurrencyItem is added for each CurrencyLocale value, in enum order.
      foreach (CurrencyItem.CurrencyLocale accountingType in Enum.GetValues(typeof(CurrencyItem.CurrencyLocale)))
      {
        // The ja-JP culture uses single-section codes; other cultures use four-section codes
        // separated by semicolons.
        if (isJapaneseCulture)
        {
          switch (accountingType)
          {
            case CurrencyItem.CurrencyLocale.EnUs:
              nf = "[$$-en-US]#,##0.00";
              break;
            case CurrencyItem.CurrencyLocale.JaJp:
              nf = "[$¥-ja-JP]#,##0.00";
              break;
            case CurrencyItem.CurrencyLocale.ZhCn:
              nf = "[$¥-zh-CN]#,##0.00";
              break;
            case CurrencyItem.CurrencyLocale.KoKr:
              nf = "[$₩-ko-KR]#,##0.00";
              break;
          }
        }
        else
        {
          switch (accountingType)
          {
            case CurrencyItem.CurrencyLocale.EnUs:
              nf = "_([$$-en-US]* #,##0.00_);_([$$-en-US]* (#,##0.00);_([$$-en-US]* \"-\"??_);_(@_)";
              break;
            case CurrencyItem.CurrencyLocale.JaJp:
              nf = "_-[$¥-ja-JP]* #,##0.00_-;-[$¥-ja-JP]* #,##0.00_-;_-[$¥-ja-JP]* \"-\"??_-;_-@_-";
              break;
            case CurrencyItem.CurrencyLocale.ZhCn:
              nf = "_ [$¥-zh-CN]* #,##0.00_ ;_ [$¥-zh-CN]* -#,##0.00_ ;_ [$¥-zh-CN]* \"-\"??_ ;_ @_ ";
              break;
            case CurrencyItem.CurrencyLocale.KoKr:
              nf = "_-[$₩-ko-KR]* #,##0.00_-;-[$₩-ko-KR]* #,##0.00_-;_-[$₩-ko-KR]* \"-\"??_-;_-@_-";
              break;
          }
        }

        // A null or empty nf becomes NumberFormat.Empty.
        var data = new CurrencyItem(accountingType, string.IsNullOrEmpty(nf) ? NumberFormat.Empty : new NumberFormat(nf));
        accountingNFSplitButton.Items.Add(data);
      }
    }

    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
      // The clicked element's DataContext is taken to be its CurrencyItem.
      var accountingType = ((CurrencyItem)(sender as FrameworkElement).DataContext);
      // A locale other than None applies that item's format. None closes the drop-down and opens
      // Format Cells with executedKind 2 in place of the Number tab.
      if (accountingType.SelectedLocale != CurrencyItem.CurrencyLocale.None)
      {
        var command = new ValueCommand(BuiltInCommands.NumberFormat, Spread, true);
        command.Execute(accountingType.FormatDefinition);
      }
      else
      {
        accountingNFSplitButton.IsDropDownOpen = false;
        ShowFormatCellsControl(FormatCellsTabs.NumberTab, 2);
      }
      // In both cases the number-format box moves to index 3.
      cmbNumberFormat.SelectedIndex = 3;
    }

    private void accountingNFSplitButton_Click(object sender, RoutedEventArgs e)
    {
      var worksheet = Spread.Workbook.ActiveSheet as Worksheet;
      var isJaJP = worksheet.WorkbookSet.Culture.Name == "ja-JP";
      // Built-in format 8 is used under a ja-JP workbook culture and 44 otherwise. It is wrapped
      // in an EnUs CurrencyItem and applied through that item's FormatDefinition.
      var format = isJaJP ? 8 : 44;
      var accountingType = new CurrencyItem(CurrencyItem.CurrencyLocale.EnUs, BuiltInNumberFormats.GetBuiltInNumberFormat(format, null));
      var command = new ValueCommand(BuiltInCommands.NumberFormat, Spread, true);
      command.Execute(accountingType.FormatDefinition);
      cmbNumberFormat.SelectedIndex = 3;
    }

    private void numberFormatComboBox_DropDownOpened(object sender, EventArgs e)
    {
      // Each item's preview is refreshed with the active cell's current value; with no active
      // cell, nothing changes.
      var combo = sender as NumberFormatCombobox;
      var activeCell = Spread.Workbook.ActiveSheet.ActiveCell;
      if (activeCell != null)
      {
        var vaue = activeCell.Value;
        for (int j = 0; j < combo.Items.Count; j++)
        {
          var item = combo.Items[j] as NumberFormatItem;
          if (item != null)
          {
            item.SetPreviewValue(vaue);
          }
        }
        // The box is cleared under _isActiveChange, the same flag cmbNumberFormat_DropDownClosed
        // raises around its own text change. On close, the empty selection then resyncs the box to
        // the cell's format.
        combo._isActiveChange = true;
        combo.Text = string.Empty;
        combo.SelectedItem = null;
        combo._isActiveChange = false;
      }
    }

    internal GrapeCity.Spreadsheet.NumberFormat GetPredefinedFormat(Worksheet worksheet, PredefinedNumberFormats predefinedNumberFormats, CultureInfo canculture = null)
    {
      // A null culture falls back to the workbook set's culture, and the third argument is always
      // 2.
      var culture = canculture == null ? worksheet.WorkbookSet.Culture : canculture;
      return BuiltInNumberFormats.GetPredefinedNumberFormat(predefinedNumberFormats, culture, 2);
    }

    internal GrapeCity.Spreadsheet.NumberFormat GetPredefinedFormat(Worksheet worksheet, PredefinedNumberFormats predefinedNumberFormats, CurrencyItem.CurrencyLocale accountingType)
    {
      // Each locale maps to its culture name; None and any unlisted value give NumberFormat.Empty.
      switch (accountingType)
      {
        case CurrencyItem.CurrencyLocale.EnUs:
          return GetPredefinedFormat(worksheet, predefinedNumberFormats, new CultureInfo("en-US"));
        case CurrencyItem.CurrencyLocale.JaJp:
          return GetPredefinedFormat(worksheet, predefinedNumberFormats, new CultureInfo("ja-JP"));
        case CurrencyItem.CurrencyLocale.ZhCn:
          return GetPredefinedFormat(worksheet, predefinedNumberFormats, new CultureInfo("zh-CN"));
        case CurrencyItem.CurrencyLocale.KoKr:
          return GetPredefinedFormat(worksheet, predefinedNumberFormats, new CultureInfo("ko-KR"));
        case CurrencyItem.CurrencyLocale.None:
          return NumberFormat.Empty;
      }
      return NumberFormat.Empty;
    }
    internal void SelectNumberFormatByCode(string numberFormatString)
    {
      // Every item is cast to NumberFormatItem, which is all that InitComboBoxNumberFormat adds.
      // The first item whose code equals the string exactly is selected, and no match selects item
      // 0.
      foreach (NumberFormatItem item in (IEnumerable)cmbNumberFormat.Items)
      {
        if (item.CurrentFormatCode == numberFormatString)
        {
          cmbNumberFormat.SelectedItem = item;
          return;
        }
      }
      cmbNumberFormat.SelectedIndex = 0;
    }

    #region Ribbon States & Enabling methods

    private void DropDownClosed(object sender, EventArgs e)
    {
      SetDropDownOpened(false);
    }

    private void DropDownOpened(object sender, EventArgs e)
    {
      SetDropDownOpened(true);
    }

    /// <summary>
    /// Every drop-down hooked by SetItemsSource reports here, and the most recent open or close
    /// event decides MainWindow.HasDropDownOpened.
    /// </summary>
    private void SetDropDownOpened(bool value)
    {
      this.MainWindow.HasDropDownOpened = value;
    }

    private void cmbNumberFormat_DropDownClosed(object sender, EventArgs e)
    {
      var comboBox = sender as Fluent.ComboBox;
      // The sheet is found from the combo itself through SelectionUtilities.GetDesignSurfaceSheet.
      var spread = SelectionUtilities.GetDesignSurfaceSheet(comboBox);
      // Closing with nothing chosen, as after numberFormatComboBox_DropDownOpened cleared the box,
      // reselects the item that matches the active cell's format.
      if (comboBox?.SelectedItem == null)
      {
        SelectNumberFormatByCode(spread.Workbook.ActiveSheet.ActiveCell.NumberFormat);
        return;
      }
      if (comboBox.SelectedItem is NumberFormatItem item)
      {
        // A regular item shows its text under _isActiveChange and applies its format code only if
        // the command can execute.
        if (!item.IsMoreFormat)
        {
          var combo = comboBox as NumberFormatCombobox;
          combo._isActiveChange = true;
          comboBox.Text = item.Text;
          combo._isActiveChange = false;
          var command = new ValueCommand(BuiltInCommands.NumberFormat, spread, true);
          var nf = new NumberFormat(item.CurrentFormatCode);
          if (command.CanExecute(nf))
          {
            command.Execute(nf);
          }
        }
        else
        {
          // The more-formats item opens Format Cells, and the box is then resynced to whatever
          // format the active cell has afterwards.
          ShowFormatCellsControl(FormatCellsTabs.NumberTab, 0);
          SelectNumberFormatByCode(spread.Workbook.ActiveSheet.ActiveCell.NumberFormat);
        }
      }
    }

    private void percentNFButton_Click(object sender, RoutedEventArgs e)
    {
      // Index 7 is selected only when the workbook has a style named Percent.
      if (Spread.Workbook.Styles["Percent"] != null)
        cmbNumberFormat.SelectedIndex = 7;
    }

    private void commaNFButton_Click(object sender, RoutedEventArgs e)
    {
      // Comma always selects index 1.
      cmbNumberFormat.SelectedIndex = 1;
    }

    private void OnCellStyleNamedStylekeyDown(object sender, KeyEventArgs e)
    {
      // Focus moves to the named-style view before the key is handed to it.
      Keyboard.Focus(namedStyleViewControl);
      namedStyleViewControl.HandleKeyDown(sender, e);
    }

    private void OnEditingClearAllClick(object sender, RoutedEventArgs e)
    {
      // The box resets to item 0 first; ClearAll then receives a tuple of the sheet and a null
      // argument.
      cmbNumberFormat.SelectedIndex = 0;
      var command = new ValueCommand(BuiltInCommands.ClearAll, Spread, true);
      command.Execute(new Tuple<UIElement, object>(Spread, null));
    }

    private void OnEditingClearFormatsClick(object sender, RoutedEventArgs e)
    {
      // Same as clear-all, but runs ClearFormat after resetting the box to item 0.
      cmbNumberFormat.SelectedIndex = 0;
      var command = new ValueCommand(BuiltInCommands.ClearFormat, Spread, true);
      command.Execute(new Tuple<UIElement, object>(Spread, null));
    }

    void SetItemsSource(DependencyObject d)
    {
      IEnumerable children;
      // Split buttons, combo boxes and drop-down buttons all report their opening and closing to
      // SetDropDownOpened through DropDownOpened and DropDownClosed.
      if (d is IDropDownControl)
      {
        if (d is Fluent.SplitButton splitBtn)
        {
          splitBtn.DropDownOpened += DropDownOpened;
          splitBtn.DropDownClosed += DropDownClosed;
        }
        else if (d is Fluent.ComboBox dropDd)
        {
          dropDd.DropDownOpened += DropDownOpened;
          dropDd.DropDownClosed += DropDownClosed;
        }
        else if (d is Fluent.DropDownButton dropBtn)
        {
          dropBtn.DropDownOpened += DropDownOpened;
          dropBtn.DropDownClosed += DropDownClosed;
        }
      }
      // The walk recurses through the logical tree, so drop-downs nested inside groups and menus
      // are reached. Children that are not DependencyObjects, such as plain strings, are skipped.
      children = LogicalTreeHelper.GetChildren(d);
      foreach (var child in children)
      {
        var c = child as DependencyObject;
        if (c != null)
        {
          SetItemsSource(c);
        }
      }
    }
    #endregion
  }
}
