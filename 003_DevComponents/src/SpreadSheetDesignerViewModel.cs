/*
 * Builds the view model behind the spreadsheet designer's ribbon and file menu. It exposes a fixed
 * palette of theme colors, a large set of ICommand properties for ribbon buttons to bind to, and
 * four observable collections of recent and pinned files and places. Every setter is private and
 * all assignments happen in the constructor, so the values a binding reads are the ones set there.
 * Commands come from WPF's ApplicationCommands (wrapped in RoutedCommandAdapter) and
 * EditingCommands, from DesignerCommands, and from GroupController. The four file-menu lists are
 * loaded from RegistrySettings, registered with the shared SpreadContext, and then read back from
 * it.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// DesignerのViewModel
/// </summary>
internal class SpreadSheetDesignerViewModel : ModelItem
{
    /// <summary>
    /// テーマカラーを取得または設定します。
    /// </summary>
    public Color[] ThemeColors { get; private set; }

    /// <summary>
    /// 新規ブック作成
    /// </summary>
    public ICommand New { get; private set; }

    /// <summary>
    /// 現在のブック上書き保存
    /// </summary>
    public ICommand Save { get; private set; }

    // Save As
    public ICommand SaveAs { get; private set; }
    /// <summary>
    /// The constructor takes this directly from DesignerCommands. Save and SaveAs differ: they wrap
    /// WPF's ApplicationCommands in a RoutedCommandAdapter.
    /// </summary>
    public ICommand SaveAsPDF { get; private set; }

    public ICommand Apply { get; private set; }
    public ICommand Reload { get; private set; }

    // application
    public ICommand Open { get; private set; }

    public ICommand Close { get; private set; }

    public ICommand Print { get; private set; }

    public ICommand PrintSetup { get; private set; }

    public ICommand PageSetup { get; private set; }

    // Excel Ribbon - Home Tab
    public ICommand IncreaseFontSize { get; private set; }

    public ICommand DecreaseFontSize { get; private set; }

    /// <summary>
    /// In the constructor, Bold, Italic and UnderLine get DesignerCommands' toggle commands, not
    /// WPF's EditingCommands toggles.
    /// </summary>
    public ICommand Bold { get; private set; }

    public ICommand Italic { get; private set; }

    public ICommand UnderLine { get; private set; }

    public ICommand FillColor { get; private set; }

    public ICommand FontColor { get; private set; }

    public ICommand Border { get; private set; }

    public ICommand BorderColor { get; private set; }

    public ICommand HorizontalAlign { get; private set; }

    public ICommand VerticalAlign { get; private set; }

    public ICommand WrapText { get; private set; }

    public ICommand MergeCenter { get; private set; }

    public ICommand IncreaseIndent { get; private set; }

    public ICommand DecreaseIndent { get; private set; }

    public ICommand TextRotation { get; private set; }

    public ICommand NumberFormat { get; private set; }

    public ICommand PercentFormat { get; private set; }

    public ICommand CurrencyFormat { get; private set; }

    // Excel Ribbon - Insert/Delete
    public ICommand Insert { get; private set; }
    /// <summary>
    /// Like most ribbon commands here, the insert and delete commands in this block are read from
    /// static members of DesignerCommands.
    /// </summary>
    public ICommand InsertRow { get; private set; }
    public ICommand InsertColumn { get; private set; }
    public ICommand Delete { get; private set; }
    public ICommand DeleteRow { get; private set; }
    public ICommand DeleteColumn { get; private set; }
    public ICommand HideRow { get; private set; }
    public ICommand ShowRow { get; private set; }
    public ICommand HideColumn { get; private set; }
    public ICommand ShowColumn { get; private set; }

    // Excel Ribbon - Review(Protect)
    public ICommand ProtectSheet { get; private set; }

    public ICommand UnprotectSheet { get; private set; }

    public ICommand ProtectWorkbook { get; private set; }

    public ICommand UnprotectWorkbook { get; private set; }

    // Excel Ribbon - Clear
    public ICommand ClearAll { get; private set; }

    public ICommand ClearFormats { get; private set; }

    public ICommand ClearContents { get; private set; }

    // Excel Ribbon - Sort/Filter
    public ICommand Sort { get; private set; }

    public ICommand UnSort { get; private set; }

    public ICommand Filter { get; private set; }

    public ICommand ClearFilter { get; private set; }

    // Excel Ribbon - Edit
    public ICommand Cut { get; private set; }

    public ICommand Copy { get; private set; }

    public ICommand Paste { get; private set; }

    public ICommand Validation { get; private set; }

    public ICommand ClearValidation { get; private set; }

    // Excel Ribbon - Group
    public ICommand GroupDesigner { get; private set; }
    public ICommand CollapseGroup { get; private set; }
    public ICommand ExpandGroup { get; private set; }
    public ICommand HeaderDesigner { get; private set; }
    public ICommand AddGroup { get; private set; }
    public ICommand InsertGroup { get; private set; }
    public ICommand DeleteGroup { get; private set; }
    public ICommand CollapseAll { get; private set; }
    public ICommand ExpandAll { get; private set; }

    // Excel Ribbon - Conditional format
    public ICommand ConditionalFormat { get; private set; }
    public ICommand NewRule { get; private set; }
    public ICommand EditRule { get; private set; }
    public ICommand ClearRules { get; private set; }
    public ICommand DeleteRule { get; private set; }
    public ICommand HighlightCells { get; private set; }
    public ICommand TopBottomRules { get; private set; }
    public ICommand DataBars { get; private set; }
    public ICommand ColorScales { get; private set; }
    public ICommand IconSets { get; private set; }
    public ICommand NewRuleFromTemplate { get; private set; }
    public ICommand ManageRules { get; private set; }
    public ICommand ShowRulesDialog { get; private set; }
    public ICommand ApplyStyle { get; private set; }
    public ICommand CellStyles { get; private set; }
    public ICommand CopyFormat { get; private set; }

    // CellFormat
    public ICommand FormatasTable { get; private set; }

    // Excel Ribbon - Insert
    public ICommand InsertTable { get; private set; }
    public ICommand DeleteTable { get; private set; }
    public ICommand Hyperlink { get; private set; }
    public ICommand InsertChart { get; private set; }
    public ICommand InsertPicture { get; private set; }
    public ICommand InsertShape { get; private set; }
    public ICommand InsertTextBox { get; private set; }
    public ICommand InsertSymbol { get; private set; }

    // Excel Ribbon - PageLayout
    public ICommand SetPageBackground { get; private set; }

    public ICommand PageMargins { get; private set; }

    public ICommand PrintGridLine { get; private set; }

    public ICommand ShowPrintDialog { get; private set; }

    public ICommand PageOrientation { get; private set; }

    public ICommand PaperSize { get; private set; }

    public ICommand PrintArea { get; private set; }

    public ICommand PrintTitles { get; private set; }

    public ICommand PageBreaks { get; private set; }

    public ICommand HeaderFooter { get; private set; }

    // Excel Ribbon - view
    public ICommand ZoomIn { get; private set; }

    public ICommand ZoomOut { get; private set; }

    public ICommand FreezePanes { get; private set; }

    // FileMenu
    /// <summary>
    /// つづきから開始する ファイル一覧
    /// </summary>
    public ObservableCollection<RecentFileInfo> RecentFiles { get; private set; }

    /// <summary>
    /// つづきから開始する 場所一覧
    /// </summary>
    public ObservableCollection<RecentDirectory> RecentPlaces { get; private set; }

    /// <summary>
    /// ピン留めされた ファイル一覧
    /// </summary>
    public ObservableCollection<RecentFileInfo> PinnedFiles { get; private set; }

    /// <summary>
    /// ピン留めされた 場所一覧
    /// </summary>
    public ObservableCollection<RecentDirectory> PinnedPlaces { get; private set; }

    /// <summary>
    /// Works in three stages: fill the theme palette, point each ribbon command property at its
    /// source command, then load the four file-menu lists. Each list follows the same pattern. Its
    /// backing object is filled from RegistrySettings, wrapped in a binding type and stored in
    /// SpreadContext with SetValue. It is then read back with GetValue of that same type, which
    /// relies on the store having happened first.
    /// </summary>
    public SpreadSheetDesignerViewModel()
    {
        // Holds ten colors. The first and third are read from SystemColors and the rest are fixed
        // RGB values. Color is a struct and the array is filled once, so later changes to the
        // system colors do not reach this palette. A consumer sees only what the system reported
        // when the view model was built.
        this.ThemeColors = new Color[]
        {
            SystemColors.WindowTextColor,
            Color.FromRgb(031, 073, 125),
            SystemColors.WindowColor,
            Color.FromRgb(238, 236, 225),
            Color.FromRgb(079, 129, 189),
            Color.FromRgb(192, 080, 077),
            Color.FromRgb(155, 187, 089),
            Color.FromRgb(128, 100, 162),
            Color.FromRgb(075, 172, 198),
            Color.FromRgb(247, 150, 070),
        };

        //ApplicationCommands
        New = new RoutedCommandAdapter(ApplicationCommands.New, null);
        // RoutedCommandAdapter takes the WPF routed command plus a second argument. Every wrapped
        // application command here passes null for it, and the same pattern repeats for New,
        // SaveAs, Open, Close and Print.
        Save = new RoutedCommandAdapter(ApplicationCommands.Save, null);
        SaveAs = new RoutedCommandAdapter(ApplicationCommands.SaveAs, null);
        // The PDF export and Apply come from DesignerCommands, the designer's own command set,
        // rather than from WPF's application commands.
        SaveAsPDF = DesignerCommands.SaveAsPDF;
        Apply = DesignerCommands.Apply;
        Reload = DesignerCommands.BorderOutline;
        Open = new RoutedCommandAdapter(ApplicationCommands.Open, null);
        Close = new RoutedCommandAdapter(ApplicationCommands.Close, null);
        // This is the last of the six WPF application commands wrapped here. The page-layout print
        // commands later in the constructor come from DesignerCommands instead.
        Print = new RoutedCommandAdapter(ApplicationCommands.Print, null);
        PrintSetup = DesignerCommands.DecreaseIndent;
        PageSetup = DesignerCommands.WrapText;

        // HomeTab
        IncreaseFontSize = EditingCommands.IncreaseFontSize;
        // Both font-size commands are WPF's EditingCommands, which is why System.Windows.Documents
        // is imported. Being routed commands, they go to whichever element in the route handles
        // them rather than to DesignerCommands.
        DecreaseFontSize = EditingCommands.DecreaseFontSize;
        Bold = DesignerCommands.ToggleBold;
        Italic = DesignerCommands.ToggleItalic;
        UnderLine = DesignerCommands.ToggleUnderLine;
        FillColor = DesignerCommands.FillColor;
        FontColor = DesignerCommands.FontColor;
        Border = DesignerCommands.Border;
        BorderColor = DesignerCommands.FormatPainter;
        HorizontalAlign = DesignerCommands.HorizontalAlign;
        VerticalAlign = DesignerCommands.VerticalAlign;
        WrapText = DesignerCommands.WrapCellText;
        MergeCenter = DesignerCommands.MergeCenter;
        IncreaseIndent = DesignerCommands.ShrinkToFit;
        DecreaseIndent = DesignerCommands.ChangeNumberFormat;
        TextRotation = DesignerCommands.SetPercentFormat;
        NumberFormat = DesignerCommands.MergeAll;
        PercentFormat = DesignerCommands.SplitCells;
        CurrencyFormat = DesignerCommands.UnmergeCells;

        // InsertDeleteTab
        Insert = DesignerCommands.Insert;
        InsertRow = DesignerCommands.InsertRow;
        InsertColumn = DesignerCommands.ResizeRows;
        Delete = DesignerCommands.Delete;
        DeleteRow = DesignerCommands.DeleteRow;
        DeleteColumn = DesignerCommands.ResizeColumns;
        HideRow = DesignerCommands.HideRow;
        ShowRow = DesignerCommands.SortAscending;
        HideColumn = DesignerCommands.HideColumn;
        ShowColumn = DesignerCommands.SortDescending;

        // ReviewTab
        ProtectSheet = DesignerCommands.ProtectSheet;
        UnprotectSheet = DesignerCommands.FilterRows;
        ProtectWorkbook = DesignerCommands.ProtectWorkbook;
        UnprotectWorkbook = DesignerCommands.UnprotectWorkbook;

        // Excel Ribbon - Clear
        ClearAll = DesignerCommands.ClearAll;
        ClearFormats = DesignerCommands.ClearFormats;
        ClearContents = DesignerCommands.ClearContents;

        // Excel Ribbon - Edit
        Cut = DesignerCommands.Cut;
        Copy = DesignerCommands.Copy;
        Paste = DesignerCommands.Paste;

        // Excel Ribbon - Data validation
        Validation = DesignerCommands.SetValidation;
        ClearValidation = DesignerCommands.ClearCircles;

        // Excel Ribbon - Group
        GroupDesigner = DesignerCommands.GroupDesigner;
        CollapseGroup = DesignerCommands.FreezeRows;

        HeaderDesigner = DesignerCommands.HeaderDesigner;

        // The group add, insert and delete commands and the collapse-all and expand-all commands
        // come from GroupController, not DesignerCommands. A change to their behaviour belongs
        // there.
        AddGroup = GroupController.Add;
        InsertGroup = GroupController.Insert;
        DeleteGroup = GroupController.Delete;
        CollapseAll = GroupController.CollapseAll;
        ExpandAll = GroupController.ExpandAll;

        // Excel Ribbon - Conditional format
        ClearRules = DesignerCommands.ClearRules;
        NewRule = DesignerCommands.NewRule;
        EditRule = DesignerCommands.EditRule;
        DeleteRule = DesignerCommands.ShowGridLines;
        HighlightCells = DesignerCommands.HideGridLines;
        TopBottomRules = DesignerCommands.SetRowHeight;
        DataBars = DesignerCommands.SetColumnWidth;
        ColorScales = DesignerCommands.AutoFitRows;
        IconSets = DesignerCommands.AutoFitColumns;
        NewRuleFromTemplate = DesignerCommands.ZoomIn;
        ManageRules = DesignerCommands.ZoomOut;
        ShowRulesDialog = DesignerCommands.SetZoom;
        ApplyStyle = DesignerCommands.ChangeFontSize;
        CopyFormat = DesignerCommands.IncreaseIndent;

        // Excel Ribbon - CellFormat
        FormatasTable = DesignerCommands.FormatasTable;

        // Excel Ribbon - Insert
        InsertTable = DesignerCommands.InsertTable;
        DeleteTable = DesignerCommands.DeleteTable;
        Hyperlink = DesignerCommands.Hyperlink;
        InsertChart = DesignerCommands.InsertChart;
        InsertPicture = DesignerCommands.InsertPicture;
        InsertShape = DesignerCommands.InsertShape;
        InsertTextBox = DesignerCommands.InsertTextBox;
        InsertSymbol = DesignerCommands.InsertSymbol;

        // Excel Ribbon - Page layout
        PageMargins = DesignerCommands.PageMargins;
        PrintGridLine = DesignerCommands.PrintGridLine;
        ShowPrintDialog = DesignerCommands.ShowPrintDialog;
        PageOrientation = DesignerCommands.PageOrientation;
        PaperSize = DesignerCommands.PaperSize;
        PrintArea = DesignerCommands.SetPageMargins;
        PrintTitles = DesignerCommands.SetPageOrientation;
        PageBreaks = DesignerCommands.SetPageSize;
        HeaderFooter = DesignerCommands.SetRowHeaderOptions;

        // Excel Ribbon - view
        ZoomIn = DesignerCommands.SetColumnHeaderOptions;
        ZoomOut = DesignerCommands.SetPrintArea;
        FreezePanes = DesignerCommands.FreezePanes;

        // つづきから開始する ファイル一覧
        RecentFileList recentFileList = new RecentFileList();
        // The false flag selects the ordinary recent-file entries. The pinned block below calls
        // the same loader with true, so the loader itself is what tells the two lists apart.
        RegistrySettings.LoadRecentFiles(recentFileList.RecentFiles, false);
        // Registers the list with the shared SpreadContext, wrapped in a RecentFilesBinding. Other
        // code can then reach it by asking the context for that type.
        AppServices.Services.SpreadContext.SetValue(new RecentFilesBinding(recentFileList));
        // Reads the binding back by type instead of using recentFileList directly. The property
        // therefore holds the collection of whatever RecentFilesBinding the context returns, which
        // depends on the SetValue above having stored it.
        this.RecentFiles = AppServices.Services.SpreadContext.GetValue<RecentFilesBinding>().FileList.RecentFiles;

        // つづきから開始する 場所一覧
        RecentPlaceTracker recentPlaceTracker = new RecentPlaceTracker();
        // Recent directories use the same load pattern. False again selects non-pinned entries,
        // which are filled into the tracker's Places collection before it is registered.
        RegistrySettings.LoadRecentPlaces(recentPlaceTracker.Places, false);
        AppServices.Services.SpreadContext.SetValue(new RecentPlacesBinding(recentPlaceTracker));
        // As with the files, the exposed Places collection comes from the binding fetched back by
        // its RecentPlacesBinding type, not from the local tracker variable.
        this.RecentPlaces = AppServices.Services.SpreadContext.GetValue<RecentPlacesBinding>().Tracker.Places;

        // ピン留めされた ファイル一覧
        SortedRecentFileList pinnedFileList = new SortedRecentFileList();
        // Pinned files use SortedRecentFileList rather than RecentFileList. They load through the
        // same RegistrySettings call, this time with true, and expose a RecentFiles member, so
        // both file properties hold RecentFileInfo items.
        RegistrySettings.LoadRecentFiles(pinnedFileList.RecentFiles, true);
        AppServices.Services.SpreadContext.SetValue(new PinnedFilesBinding(pinnedFileList));
        // Fetches the binding by the PinnedFilesBinding type, so this property is filled from the
        // pinned registration rather than the recent one stored earlier.
        this.PinnedFiles = AppServices.Services.SpreadContext.GetValue<PinnedFilesBinding>().FileList.RecentFiles;

        // ピン留めされた 場所一覧
        PinnedPlaceTracker pinnedPlaceTracker = new PinnedPlaceTracker();
        // The last of the four loads covers pinned places. The true flag again chooses pinned
        // entries, which are filled into a PinnedPlaceTracker before registration.
        RegistrySettings.LoadRecentPlaces(pinnedPlaceTracker.Places, true);
        AppServices.Services.SpreadContext.SetValue(new PinnedPlacesBinding(pinnedPlaceTracker));
        // After this line all four file-menu collections are assigned, each from the binding the
        // context returns for its own binding type.
        this.PinnedPlaces = AppServices.Services.SpreadContext.GetValue<PinnedPlacesBinding>().Tracker.Places;
    }
}
