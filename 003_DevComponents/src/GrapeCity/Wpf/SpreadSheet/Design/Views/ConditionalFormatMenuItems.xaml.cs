/*
 * Populates and handles a ribbon's conditional-formatting menu for a WPF spreadsheet. It fills the
 * menu headers with localized text and loads three galleries with RuleItemData entries for data
 * bars, icon sets and color scales. Tooltips and click handlers can only be attached once each
 * gallery's ItemContainerGenerator reports generated containers, so that wiring happens in
 * StatusChanged handlers. A gallery click maps its item, by Name or by the IconSetType in
 * CommandParameter, to a CfRuleData template; the template is created for the active sheet's
 * selection from GetSelection and executed on the workbook. The other menu items clear rules or
 * open dialogs from BuiltInDialogs, and closing a dialog reactivates the host's window.
 */
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// ConditionalFormatMenuItems.xaml 的交互逻辑
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class ConditionalFormatMenuItems : UserControl
    {
        /// <summary>
        /// The control that owns this menu. The Spread property and the owner window of the
        /// highlight and top/bottom dialogs are both found through Window.GetWindow on it, so it
        /// must sit inside a MainWindow by the time any handler runs.
        /// </summary>
        private Control _host;

        /// <summary>
        /// Keeps the host for later window lookups, then loads the XAML-declared menu items and
        /// galleries before InitConditionalFormatting fills them, since that method writes to the
        /// named elements InitializeComponent creates.
        /// </summary>
        public ConditionalFormatMenuItems(Control host)
        {
            _host = host;
            InitializeComponent();
            InitConditionalFormatting();
        }
        /// <summary>
        /// Repeats the full InitConditionalFormatting pass whenever the control's Loaded event is
        /// routed here.
        /// </summary>
        private void ConditionalFormatMenuItems_Loaded(object sender, RoutedEventArgs e)
        {
            InitConditionalFormatting();
        }
        /// <summary>
        /// Resolved on every access rather than cached: it finds the window containing _host, casts
        /// it to MainWindow and returns its MainSpread, so handlers that read Spread several times
        /// repeat the lookup each time. The host must be inside a MainWindow for this to yield a
        /// spread.
        /// </summary>
        private BelnoRex Spread
        {
            get
            {
                return (Window.GetWindow(_host) as MainWindow).MainSpread;
            }
        }
        /// <summary>
        /// Fills every menu header with text from ResourceHelper and loads the three galleries:
        /// twelve data-bar items, the twenty icon-set items from GetIconSetItems and twelve
        /// color-scale items. Each gallery is made non-selectable and subscribes to its generator's
        /// StatusChanged event, because the GalleryItem containers needed for tooltips and click
        /// handlers do not exist yet at this point.
        /// </summary>
        private void InitConditionalFormatting()
        {
            menuItemHighLight.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_HilightCellsRules");
            menuItemMoreRules2.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_MoreRules");

            // These element names (GreaterThan, LessThan, Between, EqualTo, TextContains,
            // DateOccurring, DuplicateValues) double as the dispatch keys in
            // CustomFormatTypeItem_Click, which compares the clicked item's Name to them.
            GreaterThan.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_HilightCellsRules_GreaterThan");
            LessThan.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_HilightCellsRules_LessThan");
            Between.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_HilightCellsRules_Between");
            EqualTo.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_HilightCellsRules_EqualTo");
            TextContains.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_HilightCellsRules_TextThatContains");
            DateOccurring.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_HilightCellsRules_ADateOccurring");
            DuplicateValues.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_HilightCellsRules_DuplicateValues");
            menuItemMoreRules1.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_MoreRules");


            menuITemTopBottom.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_TopBottomRules");

            // Top10Items, Top10PercentageItems, Bottom10Items, Bottom10PercentageItems,
            // AboveAverage and BelowAverage are likewise matched by name in Top_Item_Click to
            // choose the dialog arguments.
            Top10Items.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_TopBottomRules_Top10Items");
            Top10PercentageItems.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_TopBottomRules_Top10PerItems");
            Bottom10Items.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_TopBottomRules_Bottom10Items");
            Bottom10PercentageItems.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_TopBottomRules_Bottom10PerItems");
            AboveAverage.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_TopBottomRules_AboveAverage");
            BelowAverage.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_TopBottomRules_BelowAverage");
            menuItemMoreRules2.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_MoreRules");

            menuItemDataBar.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_DataBars");
            // The first constructor argument is the key DataBarFormatGalleryItem_Click switches
            // on, so each name here must match a branch there. Group separates these six
            // gradient-fill items from the six solid-fill items that follow.
            var item1 = new RuleItemData("GradientBlueItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsGradientBlue.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_GradientFill") };
            var item2 = new RuleItemData("GradientGreenItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsGradientGreen.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_GradientFill") };
            var item3 = new RuleItemData("GradientRedItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsGradientRed.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_GradientFill") };
            var item4 = new RuleItemData("GradientOrangeItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsGradientOrange.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_GradientFill") };
            var item5 = new RuleItemData("GradientLightBlueItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsGradientLightBlue.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_GradientFill") };
            var item6 = new RuleItemData("GradientPurplItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsGradientPurple.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_GradientFill") };
            var item7 = new RuleItemData("SolidBlueItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsSolidBlue.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_SolidFill") };
            var item8 = new RuleItemData("SolidGreenItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsSolidGreen.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_SolidFill") };
            var item9 = new RuleItemData("SolidRedItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsSolidRed.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_SolidFill") };
            var item10 = new RuleItemData("SolidOrangeItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsSolidOrange.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_SolidFill") };
            var item11 = new RuleItemData("SolidLightBlueItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsSolidLightBlue.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_SolidFill") };
            var item12 = new RuleItemData("SolidPurplItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\DataBarsSolidPurple.png", "") { Group = ResourceHelper.GetText("Ribbon_Home_SolidFill") };

            // One body text is shared by all data bars, while each title is positional:
            // toolTipTitles[i] belongs to the i-th item added below, so the array order must
            // follow item1 through item12.
            string toolTipBodyText = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_DataBars_Tooltip");
            string[] toolTipTitles = {
                ResourceHelper.GetText("BlueDataBar_Tooltip"),ResourceHelper.GetText("GreenDataBar_Tooltip"),ResourceHelper.GetText("RedDataBar_Tooltip"),ResourceHelper.GetText("OrangeDataBar_Tooltip") ,
                ResourceHelper.GetText("LightBlueDataBar_Tooltip"),ResourceHelper.GetText("PurpleDataBar_Tooltip"),ResourceHelper.GetText("BlueSolidDataBar_Tooltip"),ResourceHelper.GetText("GreenSolidDataBar_Tooltip"),
                ResourceHelper.GetText("RedSolidDataBar_Tooltip"),ResourceHelper.GetText("OrangeSolidDataBar_Tooltip") ,
                ResourceHelper.GetText("LightBlueSolidDataBar_Tooltip") ,
                ResourceHelper.GetText("PurpleSolidDataBar_Tooltip")
            };
            // Adding in this order places item1 at index 0 through item12 at index 11, the indices
            // the tooltip loop relies on.
            galleryDataBars.Items.Add(item1);
            galleryDataBars.Items.Add(item2);
            galleryDataBars.Items.Add(item3);
            galleryDataBars.Items.Add(item4);
            galleryDataBars.Items.Add(item5);
            galleryDataBars.Items.Add(item6);
            galleryDataBars.Items.Add(item7);
            galleryDataBars.Items.Add(item8);
            galleryDataBars.Items.Add(item9);
            galleryDataBars.Items.Add(item10);
            galleryDataBars.Items.Add(item11);
            galleryDataBars.Items.Add(item12);
            // The bound 12 matches both the twelve adds above and the twelve titles; for example,
            // index 6 pairs SolidBlueItem with the BlueSolidDataBar_Tooltip text. Changing the
            // number of items means changing the array and this bound together, or the indexer
            // reads past the end of the array.
            for (int i = 0; i < 12; i++)
            {
                // Items are read back from the gallery rather than from the local variables and
                // cast to RuleItemData, so the loop depends on the gallery holding exactly these
                // items at indices 0 to 11.
                RuleItemData menuItem = galleryDataBars.Items[i] as RuleItemData;
                menuItem.TooltipTitle = toolTipTitles[i];
                menuItem.TooltipBodyText = toolTipBodyText;
            }
            // Items are not kept selected; a click only triggers the handlers attached later to
            // each container.
            galleryDataBars.Selectable = false;
            // The gallery generates its containers later, during layout, so tooltips and click
            // handlers are attached in the StatusChanged handler once ContainerFromItem can return
            // them.
            galleryDataBars.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChangedDataBars;

            menuItemMoreRules2_1.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_MoreRules");

            menuITemIconSet.Header = ResourceHelper.GetText("ConditionalFormatMenu_IconSetRule");


            menuItemMoreRules4.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_MoreRules");

            // Icon-set items already carry their IconSetType, group and title from
            // GetIconSetItems; only the shared tooltip body is added here.
            var iconSetItems = GetIconSetItems();
            int iconCount = iconSetItems.Count;
            foreach (var iconItem in iconSetItems)
            {
                iconItem.TooltipBodyText = ResourceHelper.GetText("IconSetItem_TooltipBodyText");
            }
            // Added in list order, so the gallery shows the directional, shape, indicator and
            // rating groups in that sequence.
            for (int i = 0; i < iconCount; i++)
            {
                RuleItemData menuItem = iconSetItems[i];
                galleryIconSet.Items.Add(menuItem);
            }
            galleryIconSet.Selectable = false;
            galleryIconSet.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChangedIconSet;
            menuItemColorScales.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales");

            menuItemMoreRules3.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_MoreRules");

            var bodyText = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_Tooltip");
            // Color-scale items get their tooltip title and the shared body text inline, unlike
            // the data bars. Names such as GYRScaleItem are the keys
            // ColorScaleFomatGalleryItem_Click matches to a CfRuleData scale template.
            var item13 = new RuleItemData("GYRScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\GreenYellowRedScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_GeenYellowRed"), TooltipBodyText = bodyText };
            var item14 = new RuleItemData("RYGScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\RedYellowGreenScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_RedYellowGreen"), TooltipBodyText = bodyText };
            var item15 = new RuleItemData("GWRScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\GreenWhiteRedScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_GreenWhiteRed"), TooltipBodyText = bodyText };
            var item16 = new RuleItemData("RWGScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\RedWhiteGreenScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_RedWhiteGreen"), TooltipBodyText = bodyText };
            var item17 = new RuleItemData("BWRScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\BlueWhiteRedScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_BlueWhiteRed"), TooltipBodyText = bodyText };
            var item18 = new RuleItemData("RWBScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\RedWhiteBlueScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_RedWhiteBlue"), TooltipBodyText = bodyText };
            var item19 = new RuleItemData("WRScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\WhiteRedScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_WhiteRed"), TooltipBodyText = bodyText };
            var item20 = new RuleItemData("RWScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\RedWhiteScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_RedWhite"), TooltipBodyText = bodyText };
            var item21 = new RuleItemData("GWScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\GreenWhiteScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_GreenWhite"), TooltipBodyText = bodyText };
            var item22 = new RuleItemData("WGScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\WhiteGreenScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_WhiteGreen"), TooltipBodyText = bodyText };
            var item23 = new RuleItemData("GYScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\GreenYellowScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_GreenYellow"), TooltipBodyText = bodyText };
            var item24 = new RuleItemData("YGScaleItem", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\YellowGreenScale32.png", "") { TooltipTitle = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ColorScales_YellowGreen"), TooltipBodyText = bodyText };

            galleryColorScales.Items.Add(item13);
            galleryColorScales.Items.Add(item14);
            galleryColorScales.Items.Add(item15);
            galleryColorScales.Items.Add(item16);
            galleryColorScales.Items.Add(item17);
            galleryColorScales.Items.Add(item18);
            galleryColorScales.Items.Add(item19);
            galleryColorScales.Items.Add(item20);
            galleryColorScales.Items.Add(item21);
            galleryColorScales.Items.Add(item22);
            galleryColorScales.Items.Add(item23);
            galleryColorScales.Items.Add(item24);
            // Same setup as the other galleries: no persistent selection, with handler wiring
            // deferred to ItemContainerGenerator_StatusChangedColorScales.
            galleryColorScales.Selectable = false;
            galleryColorScales.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChangedColorScales;


            // Remaining plain menu commands: new rule, clear rules from the selection or from the
            // whole sheet, and manage rules; their click handlers are further down.
            menuItemNewRule.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_NewRule");


            menuItemClearRules.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ClearRules");

            menuItemClearSelectionRules.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ClearRules_ClearRulesFromSelectedCells");

            menuItemClearSheetRules.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ClearRules_ClearAllRules");
            menuItemMangeRule.Header = ResourceHelper.GetText("Ribbon_Home_Styles_ConditionalFormatting_ManageRules");
        }
        /// <summary>
        /// Builds the twenty icon-set entries in four groups: seven directional sets, five shape
        /// sets, three indicator sets and five rating sets. Each entry's CommandParameter holds the
        /// IconSetType that IconSetFormatGalleryItem_Click turns into a rule, so the click path
        /// reads that value and not the Name strings.
        /// </summary>
        private List<RuleItemData> GetIconSetItems()
        {
            // Fetched once and reused for items two through seven; the first item reads the same
            // resource key directly.
            var directionalGroup = ResourceHelper.GetText("ConditionalFormatMenu_DirectionalIconSet");
            var iconSetItem1 = new RuleItemData("directionalItem1", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet3ArrowsColored.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_DirectionalIconSet"), CommandParameter = IconSetType.ThreeArrowsColored, TooltipTitle = ResourceHelper.GetText("IconSet_3ArrowsColored_TooltipTitle") };

            var iconSetItem2 = new RuleItemData("directionalItem2", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet3ArrowsGray.png", "") { Group = directionalGroup, CommandParameter = IconSetType.ThreeArrowsGray, TooltipTitle = ResourceHelper.GetText("IconSet_3ArrowsGray_TooltipTitle") };
            var iconSetItem3 = new RuleItemData("directionalItem3", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet3Triangles.png", "") { Group = directionalGroup, CommandParameter = IconSetType.ThreeTriangles, TooltipTitle = ResourceHelper.GetText("IconSet_3Triangles_TooltipTitle") };
            var iconSetItem4 = new RuleItemData("directionalItem4", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet4ArrowsGray.png", "") { Group = directionalGroup, CommandParameter = IconSetType.FourArrowsGray, TooltipTitle = ResourceHelper.GetText("IconSet_4ArrowsGray_TooltipTitle") };
            var iconSetItem5 = new RuleItemData("directionalItem5", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet4ArrowsColored.png", "") { Group = directionalGroup, CommandParameter = IconSetType.FourArrowsColored, TooltipTitle = ResourceHelper.GetText("IconSet_4ArrowsColored_TooltipTitle") };
            var iconSetItem6 = new RuleItemData("directionalItem6", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet5ArrowsGray.png", "") { Group = directionalGroup, CommandParameter = IconSetType.FiveArrowsGray, TooltipTitle = ResourceHelper.GetText("IconSet_5ArrowsGray_TooltipTitle") };
            var iconSetItem7 = new RuleItemData("directionalItem7", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet5ArrowsColored.png", "") { Group = directionalGroup, CommandParameter = IconSetType.FiveArrowsColored, TooltipTitle = ResourceHelper.GetText("IconSet_5ArrowsColored_TooltipTitle") };
            // Shape items start here; their Group text comes from
            // ConditionalFormatMenu_ShapesIconSet and each TooltipTitle from its own resource key.
            var iconSetItem8 = new RuleItemData("shapeItem1", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet3TrafficLightsUnrimmed.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_ShapesIconSet"), CommandParameter = IconSetType.ThreeTrafficLightsUnrimmed, TooltipTitle = ResourceHelper.GetText("IconSet_3TraficLightsUnrimmed_TooltipTitle") };
            var iconSetItem9 = new RuleItemData("shapeItem2", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet3TrafficLightsRimmed.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_ShapesIconSet"), CommandParameter = IconSetType.ThreeTrafficLightsRimmed, TooltipTitle = ResourceHelper.GetText("IconSet_3TraficLightsRimmed_TooltipTitle") };
            var iconSetItem10 = new RuleItemData("shapeItem2", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet3Signs.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_ShapesIconSet"), CommandParameter = IconSetType.ThreeSigns, TooltipTitle = ResourceHelper.GetText("IconSet_3Signs_TooltipTitle") };
            var iconSetItem11 = new RuleItemData("shapeItem2", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet4TrafficLights.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_ShapesIconSet"), CommandParameter = IconSetType.FourTrafficLights, TooltipTitle = ResourceHelper.GetText("IconSet_4TraficLights_TooltipTitle") };
            var iconSetItem12 = new RuleItemData("shapeItem2", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSetRedToBlack.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_ShapesIconSet"), CommandParameter = IconSetType.FourRedToBlack, TooltipTitle = ResourceHelper.GetText("IconSet_RedToBlack_ToolTipTitle") };
            var iconSetItem13 = new RuleItemData("indicatorsItem1", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet3SymbolsCircled.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_IndicatorsIconSet"), CommandParameter = IconSetType.ThreeSymbolsCircled, TooltipTitle = ResourceHelper.GetText("IconSet_3SymbolsCircled_TooltipTitle") };
            var iconSetItem14 = new RuleItemData("indicatorsItem2", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet3SymbolsUncircled.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_IndicatorsIconSet"), CommandParameter = IconSetType.ThreeSymbolsUncircled, TooltipTitle = ResourceHelper.GetText("IconSet_3SymbolsUncircled_TooltipTitle") };
            var iconSetItem15 = new RuleItemData("indicatorsItem3", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet3Flags.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_IndicatorsIconSet"), CommandParameter = IconSetType.ThreeFlags, TooltipTitle = ResourceHelper.GetText("IconSet_3Flags_TooltipTitle") };
            var iconSetItem16 = new RuleItemData("ratingsItem1", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet3Stars.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_RatingsIconSet"), CommandParameter = IconSetType.ThreeStars, TooltipTitle = ResourceHelper.GetText("IconSet_3Stars_TooltipTitle") };
            var iconSetItem17 = new RuleItemData("ratingsItem2", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet4Ratings.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_RatingsIconSet"), CommandParameter = IconSetType.FourRatings, TooltipTitle = ResourceHelper.GetText("IconSet_4Ratings_TooltipTitle") };
            var iconSetItem18 = new RuleItemData("ratingsItem3", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet5Quarters.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_RatingsIconSet"), CommandParameter = IconSetType.FiveQuarters, TooltipTitle = ResourceHelper.GetText("IconSet_5Quarters_TooltipTitle") };
            var iconSetItem19 = new RuleItemData("ratingsItem4", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet5Ratings.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_RatingsIconSet"), CommandParameter = IconSetType.FiveRatings, TooltipTitle = ResourceHelper.GetText("IconSet_5Ratings_TooltipTitle") };
            var iconSetItem20 = new RuleItemData("ratingsItem5", "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Home\\ConditionalFormat\\IconSet5Boxes.png", "") { Group = ResourceHelper.GetText("ConditionalFormatMenu_RatingsIconSet"), CommandParameter = IconSetType.FiveBoxes, TooltipTitle = ResourceHelper.GetText("IconSet_5Boxes_TooltipTitle") };
            // The list order here becomes the gallery order, since InitConditionalFormatting adds
            // the items by index from 0 to Count - 1.
            var items = new List<RuleItemData>();
            items.Add(iconSetItem1);
            items.Add(iconSetItem2);
            items.Add(iconSetItem3);
            items.Add(iconSetItem4);
            items.Add(iconSetItem5);
            items.Add(iconSetItem6);
            items.Add(iconSetItem7);
            items.Add(iconSetItem8);
            items.Add(iconSetItem9);
            items.Add(iconSetItem10);
            items.Add(iconSetItem11);
            items.Add(iconSetItem12);
            items.Add(iconSetItem13);
            items.Add(iconSetItem14);
            items.Add(iconSetItem15);
            items.Add(iconSetItem16);
            items.Add(iconSetItem17);
            items.Add(iconSetItem18);
            items.Add(iconSetItem19);
            items.Add(iconSetItem20);
            return items;
        }
        /// <summary>
        /// Fires on every generator status change but acts only once containers exist. For each
        /// color-scale item it attaches ColorScaleFomatGalleryItem_Click with handledEventsToo set
        /// to true, so the handler still runs when Click has already been marked handled. After
        /// that it copies commands and tooltips onto the containers.
        /// </summary>
        private void ItemContainerGenerator_StatusChangedColorScales(object? sender, EventArgs e)
        {
            if (galleryColorScales.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                foreach (RuleItemData item in galleryColorScales.Items)
                {
                    // Unlike SetTooltip, this loop does not check for null, so it requires a
                    // container for every item once the status is ContainersGenerated.
                    GalleryItem galleryItem = galleryColorScales.ItemContainerGenerator.ContainerFromItem(item) as GalleryItem;
                    galleryItem.AddHandler(GalleryItem.ClickEvent, new RoutedEventHandler(ColorScaleFomatGalleryItem_Click), true);                    
                }
                SetTooltip(galleryColorScales);
            }
        }
        /// <summary>
        /// Same pattern as the color-scale handler, but tooltips are set first and the data-bar
        /// click handler is attached afterwards. The two steps touch separate parts of each
        /// container, so their order does not change the result.
        /// </summary>
        private void ItemContainerGenerator_StatusChangedDataBars(object? sender, EventArgs e)
        {
            if (galleryDataBars.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                SetTooltip(galleryDataBars);
                foreach (RuleItemData item in galleryDataBars.Items)
                {
                    // ContainerFromItem maps the data item back to the GalleryItem generated for
                    // it. The handler is attached to that container, which is why e.Source in the
                    // click handler is a GalleryItem.
                    GalleryItem dataBarItem = galleryDataBars.ItemContainerGenerator.ContainerFromItem(item) as GalleryItem;
                    dataBarItem.AddHandler(GalleryItem.ClickEvent, new RoutedEventHandler(DataBarFormatGalleryItem_Click), true);
                }
            }
        }
        /// <summary>
        /// Returns every range of the active sheet's current selection, in selection order. When
        /// the view reports no ranges it falls back to a single-cell reference at the active cell,
        /// replacing a row or column of -1 with 0; for example, an active cell reported as row -1,
        /// column 3 becomes Reference(0, 3, 0, 3).
        /// </summary>
        private Reference[] GetSelection(BelnoRex spread)
        {
            var view1 = (spread.Workbook.ActiveSheet.View as WorksheetView);
            var curseletion = view1.GetSelection(0);
            var count = view1.SelectionCount;
            Reference[] references;
            if (count > 0)
            {
                references = new Reference[count];
                for (int i = 0; i < count; i++)
                {
                    // GetSelection(i) returns the i-th range, so two selected ranges yield a
                    // two-element array in the view's order.
                    references[i] = view1.GetSelection(i);
                }
            }
            else
            {
                // The active cell comes back as a row and a column; a -1 in either coordinate
                // becomes the first row or column.
                view1.GetActiveCell(out var row, out var col);
                if (row == -1)
                {
                    row = 0;
                }
                if (col == -1)
                {
                    col = 0;
                }
                references = new Reference[1];
                references[0] = new Reference(row, col, row, col);
            }
            return references;
        }
        /// <summary>
        /// Applies the color-scale rule matching the clicked item's Name. Each branch picks a
        /// CfRuleData scale template, calls Create with the active worksheet and the ranges from
        /// GetSelection, and executes the result on the workbook. The handler is attached to each
        /// GalleryItem, so e.Source is that container and its Content is the RuleItemData added in
        /// InitConditionalFormatting. An unmatched name applies nothing, but
        /// SelectionUtilities.ExecuteOnWindow still runs at the end.
        /// </summary>
        private void ColorScaleFomatGalleryItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GalleryItem galleryItem = e.Source as GalleryItem;
            RuleItemData iconInfo = galleryItem.Content as RuleItemData;
            // The spread's workbook is cast to the concrete Workbook passed to Execute; each
            // branch casts the active sheet to Worksheet in the same way.
            Workbook workbook = (Workbook)Spread.Workbook;
            // String.Equals compares exactly and case-sensitively, so for example "gyrscaleitem"
            // would match no branch.
            if (iconInfo.Name.Equals("GYRScaleItem"))
            {
                var cf = CfRuleData.GYR_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("RYGScaleItem"))
            {
                var cf = CfRuleData.RYG_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("GWRScaleItem"))
            {
                var cf = CfRuleData.GWR_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("RWGScaleItem"))
            {
                var cf = CfRuleData.RWG_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("BWRScaleItem"))
            {
                var cf = CfRuleData.BWR_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("RWBScaleItem"))
            {
                var cf = CfRuleData.RWB_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("WRScaleItem"))
            {
                var cf = CfRuleData.WR_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("RWScaleItem"))
            {
                var cf = CfRuleData.RW_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("GWScaleItem"))
            {
                var cf = CfRuleData.GW_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("WGScaleItem"))
            {
                var cf = CfRuleData.WG_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("GYScaleItem"))
            {
                var cf = CfRuleData.GY_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("YGScaleItem"))
            {
                var cf = CfRuleData.YG_SCALE_RULE.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            SelectionUtilities.ExecuteOnWindow(Spread);
        }
        /// <summary>
        /// Same dispatch as the color-scale handler, with the twelve data-bar names mapped to
        /// gradient-fill and solid-fill CfRuleData templates. The mapping is by name only, so the
        /// item names set in InitConditionalFormatting and the strings compared here must be
        /// changed together.
        /// </summary>
        private void DataBarFormatGalleryItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GalleryItem galleryItem = e.Source as GalleryItem;
            RuleItemData iconInfo = galleryItem.Content as RuleItemData;
            Workbook workbook = (Workbook)Spread.Workbook;
            if (iconInfo.Name.Equals("GradientBlueItem"))
            {
                var cf = CfRuleData.GradienFillBlue.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("GradientGreenItem"))
            {
                var cf = CfRuleData.GradienFillGreen.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("GradientRedItem"))
            {
                var cf = CfRuleData.GradienFillRed.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("GradientOrangeItem"))
            {
                var cf = CfRuleData.GradienFillYellow.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("GradientLightBlueItem"))
            {
                var cf = CfRuleData.GradienFillLightBlue.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("GradientPurplItem"))
            {
                var cf = CfRuleData.GradienFillPurple.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("SolidBlueItem"))
            {
                var cf = CfRuleData.SolidFillBlue.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("SolidGreenItem"))
            {
                var cf = CfRuleData.SolidFillGreen.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("SolidRedItem"))
            {
                var cf = CfRuleData.SolidFillRed.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("SolidOrangeItem"))
            {
                var cf = CfRuleData.SolidFillYellow.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("SolidLightBlueItem"))
            {
                var cf = CfRuleData.SolidFillLightBlue.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            else if (iconInfo.Name.Equals("SolidPurplItem"))
            {
                var cf = CfRuleData.SolidFillPurple.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread));
                cf.Execute(workbook);
            }
            // As in the color-scale handler, this runs after every click, whether or not a branch
            // matched the name.
            SelectionUtilities.ExecuteOnWindow(Spread);
        }
        /// <summary>
        /// Icon-set version of the container hook. It copies commands and tooltips first, then
        /// attaches IconSetFormatGalleryItem_Click to every container, again with handledEventsToo
        /// set so that an already handled Click still reaches it.
        /// </summary>
        private void ItemContainerGenerator_StatusChangedIconSet(object? sender, EventArgs e)
        {
            if (galleryIconSet.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                SetTooltip(galleryIconSet);
                foreach (RuleItemData item in galleryIconSet.Items)
                {
                    GalleryItem iconItem = galleryIconSet.ItemContainerGenerator.ContainerFromItem(item) as GalleryItem;
                    iconItem.AddHandler(GalleryItem.ClickEvent, new RoutedEventHandler(IconSetFormatGalleryItem_Click), true);
                }
            }
        }
        /// <summary>
        /// Copies each item's Command, CommandParameter and tooltip text from its RuleItemData onto
        /// the generated GalleryItem. Items without a container, for which ContainerFromItem
        /// returns null, are skipped, so a call made before generation finishes does nothing for
        /// those items.
        /// </summary>
        private void SetTooltip(Gallery gallery)
        {
            foreach (RuleItemData item in gallery.Items)
            {
                GalleryItem galleryItem = gallery.ItemContainerGenerator.ContainerFromItem(item) as GalleryItem;
                if (galleryItem != null)
                {
                    // For icon-set items this also puts their IconSetType on the container's
                    // CommandParameter.
                    galleryItem.Command = item.Command;
                    galleryItem.CommandParameter = item.CommandParameter;
                    // A Fluent ScreenTip not aligned to the ribbon, titled per item, with its
                    // width limited to 300 device-independent pixels.
                    var toolTip = new ScreenTip();
                    toolTip.IsRibbonAligned = false;
                    toolTip.Title = item.TooltipTitle;
                    toolTip.Text = item.TooltipBodyText;
                    toolTip.MaxWidth = 300;
                    galleryItem.ToolTip = toolTip;
                }
            }
        }
        /// <summary>
        /// Unlike the other two galleries, this handler does not branch on names. The IconSetType
        /// that GetIconSetItems stored in CommandParameter is cast back and passed to
        /// CfRuleData.CreateIconSetRule, and the resulting template is created for the active
        /// sheet's selection and executed on the workbook in one chain.
        /// </summary>
        private void IconSetFormatGalleryItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GalleryItem galleryItem = e.Source as GalleryItem;
            RuleItemData iconInfo = galleryItem.Content as RuleItemData;

            // The cast requires every icon-set item to carry an IconSetType; a missing or
            // different CommandParameter makes this line throw.
            IconSetType i = (IconSetType)iconInfo.CommandParameter;
            // The two false arguments are the same for every icon set, so all sets in the gallery
            // get identical options and only the IconSetType varies.
            ICfRuleData cf = CfRuleData.CreateIconSetRule(i, false, false);
            Workbook workbook = (Workbook)Spread.Workbook;
            cf.Create((Worksheet)Spread.Workbook.ActiveSheet, GetSelection(Spread)).Execute(workbook);
            SelectionUtilities.ExecuteOnWindow(Spread);
        }
        /// <summary>
        /// Pairs a WPF fill color with a flag saying whether the fill is a gradient; both are
        /// public mutable fields assigned by the constructor.
        /// </summary>
        public class ColorOption
        {
            public System.Windows.Media.Color FillColor;
            public bool isGradient;
            public ColorOption(System.Windows.Media.Color color, bool gradient)
            {
                FillColor = color;
                isGradient = gradient;
            }
        }
        // Clears all conditional formatting rules from the active sheet.
        private void ClearSheetRules_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The reference runs from cell (0, 0) to the last row and column of the active sheet,
            // so it spans the whole sheet; with 1000 rows and 26 columns it is Reference(0, 0,
            // 999, 25).
            Spread.Workbook.ActiveSheet.Range(new Reference(0, 0, Spread.Workbook.ActiveSheet.RowCount - 1, Spread.Workbook.ActiveSheet.ColumnCount - 1)).FormatConditions.Delete();
            SelectionUtilities.ExecuteOnWindow(Spread);
        }

        /// <summary>
        /// Removes conditional formats only from the ranges GetSelection returns, so when there are
        /// no selection ranges it clears the single active cell instead.
        /// </summary>
        private void ClearSelectionRules_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IRange range = Spread.Workbook.ActiveSheet.Range(GetSelection(Spread));
            range.FormatConditions.Delete();
            SelectionUtilities.ExecuteOnWindow(Spread);
        }

        // Opens the dialog for the chosen Highlight Cells rule.
        private void CustomFormatTypeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Dispatches on the sender's Name. The second argument false differs from the true
            // passed in ShowConditionalFormatDialog, and the condition type and operator select
            // which rule the dialog is for. The text, date and duplicate rules pass a fixed
            // operator alongside their own condition type. A name with no branch leaves cfDialog
            // null, and nothing opens.
            Fluent.MenuItem item = sender as Fluent.MenuItem;
            IDialog cfDialog = null;
            if (item.Name.Equals("GreaterThan"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, false, FormatConditionType.CellValue, FormatConditionOperator.GreaterThan);
            }
            else if (item.Name.Equals("LessThan"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, false, FormatConditionType.CellValue, FormatConditionOperator.LessThan);
            }
            else if (item.Name.Equals("Between"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, false, FormatConditionType.CellValue, FormatConditionOperator.Between);
            }
            else if (item.Name.Equals("EqualTo"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, false, FormatConditionType.CellValue, FormatConditionOperator.EqualTo);
            }
            else if (item.Name.Equals("TextContains"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                     Spread, false, FormatConditionType.SpecificText, FormatConditionOperator.EqualTo);
            }
            else if (item.Name.Equals("DateOccurring"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(Spread, false, FormatConditionType.TimePeriod, FormatConditionOperator.GreaterThan);
            }
            else if (item.Name.Equals("DuplicateValues"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(Spread, false, FormatConditionType.DuplicateValues, FormatConditionOperator.GreaterThan);
            }
            // When a dialog was created it is owned by the host's window, shown, and hooked so
            // that closing it reactivates that window through ConditionalFormatMenuItems_Closed.
            if (cfDialog != null)
            {
                cfDialog.Owner = Window.GetWindow(_host);
                cfDialog.Show();
                ((Window)cfDialog).Closed += ConditionalFormatMenuItems_Closed;
            }
        }

        /// <summary>
        /// Shared Closed handler for every dialog opened here. It detaches itself from the closing
        /// window, so the dialog no longer references this control through the event. It then
        /// activates the window containing _host so that focus returns to the main window.
        /// </summary>
        private void ConditionalFormatMenuItems_Closed(object? sender, EventArgs e)
        {
            ((Window)sender).Closed -= ConditionalFormatMenuItems_Closed;
            // Looks up the host's window again at close time instead of using the dialog's Owner.
            Window.GetWindow(_host).Activate();
        }

        // Opens the dialog for the chosen Top/Bottom rule.
        private void Top_Item_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reads e.Source, the element that raised the routed Click, rather than sender, so the
            // clicked menu item is found even if this handler is attached to a parent element.
            Fluent.MenuItem item = e.Source as Fluent.MenuItem;
            IDialog cfDialog = null;
            if (item.Name.Equals("Top10Items"))
            {
                // Top10Items passes only the type and operator and leaves the remaining parameters
                // at their defaults. The percentage variants pass true with TopBottom.Top or
                // TopBottom.Bottom, and Bottom10Items passes false with TopBottom.Bottom.
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, false, FormatConditionType.TopBottom, FormatConditionOperator.EqualTo);

            }
            else if (item.Name.Equals("Top10PercentageItems"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, false, FormatConditionType.TopBottom, FormatConditionOperator.EqualTo, true, TopBottom.Top);

            }
            else if (item.Name.Equals("Bottom10PercentageItems"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, false, FormatConditionType.TopBottom, FormatConditionOperator.EqualTo, true, TopBottom.Bottom);

            }
            else if (item.Name.Equals("Bottom10Items"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, false, FormatConditionType.TopBottom, FormatConditionOperator.EqualTo, false, TopBottom.Bottom);
            }
            else if (item.Name.Equals("AboveAverage"))
            {
                // Above and below average share FormatConditionType.Averages and the true flag.
                // BelowAverage additionally passes TopBottom.Top and a trailing false, which is
                // the only difference between the two calls.
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, false, FormatConditionType.Averages, FormatConditionOperator.EqualTo, true);

            }
            else if (item.Name.Equals("BelowAverage"))
            {
                cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, false, FormatConditionType.Averages, FormatConditionOperator.EqualTo, true,
                    TopBottom.Top, false);

            }
            if (cfDialog != null)
            {
                cfDialog.Owner = Window.GetWindow(_host);
                cfDialog.Show();
                ((Window)cfDialog).Closed += ConditionalFormatMenuItems_Closed;
            }
        }

        /// <summary>
        /// Each More Rules entry opens the general dialog on a rule category: this one on
        /// FormattingRuleCategory.CellValueContains, the next one on TopBottom.
        /// </summary>
        private void MenuItemMoreRules1_Click(object sender, RoutedEventArgs e)
        {
            ShowConditionalFormatDialog(FormattingRuleCategory.CellValueContains);
        }

        private void MenuItemMoreRules2_Click(object sender, RoutedEventArgs e)
        {
            ShowConditionalFormatDialog(FormattingRuleCategory.TopBottom);
        }

        /// <summary>
        /// Shared by More Rules entries that may carry a subcategory in Tag. With no Tag the dialog
        /// opens with category 0 and subcategory 0; otherwise the Tag's text is parsed as the
        /// subcategory, so Tag "2" gives subcategory 2 with category 0. A Tag whose text is not an
        /// integer makes int.Parse throw a FormatException.
        /// </summary>
        private void MenuItemMoreRules2_1_Click(object sender, RoutedEventArgs e)
        {
            Fluent.MenuItem item = (Fluent.MenuItem)sender;
            if (item.Tag == null)
            {
                ShowConditionalFormatDialog();
            }
            else
            {
                ShowConditionalFormatDialog(null, int.Parse(item.Tag.ToString()));
            }
        }
        /// <summary>
        /// Opens the full rule dialog with true as its second argument and fixed values for the
        /// condition type, operator and flags, so only the category and subcategory vary. A null
        /// category is sent as 0, otherwise as the enum's integer value; MenuItemMoreRules2_Click,
        /// for example, passes (int)FormattingRuleCategory.TopBottom with subcategory 0. The owner
        /// here is the spread's window rather than the host's, and the shared Closed handler still
        /// reactivates the host's window afterwards.
        /// </summary>
        private void ShowConditionalFormatDialog(FormattingRuleCategory? category = null, int subCategory = 0)
        {
            IDialog cfDialog = null;
            cfDialog = BuiltInDialogs.ConditionalFormatting(
                    Spread, true, FormatConditionType.CellValue, FormatConditionOperator.GreaterThan, false, TopBottom.Bottom, false,
                    category == null ? 0 : (int)category.Value,
                    subCategory);
            cfDialog.Owner = Window.GetWindow(Spread);
            cfDialog.Show();
            ((Window)cfDialog).Closed += ConditionalFormatMenuItems_Closed;
        }

        /// <summary>
        /// Opens the rule manager for the spread, owned by the spread's window and hooked to the
        /// shared Closed handler. Unlike the rule menus, it is given only the spread, with no
        /// selection or rule type.
        /// </summary>
        private void MenuItemMangeRule_Click(object sender, RoutedEventArgs e)
        {
            IDialog cfDialog = null;
            cfDialog = BuiltInDialogs.FormatConditinalManager(Spread);
            cfDialog.Owner = Window.GetWindow(Spread);
            cfDialog.Show();
            ((Window)cfDialog).Closed += ConditionalFormatMenuItems_Closed;
        }
    }
}
