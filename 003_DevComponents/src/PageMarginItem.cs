/*
 * Supplies the item lists for the page-margin and print-scaling choices. CreateMarginPresets
 * returns four PageMarginItem entries: the last custom margins loaded from RegistrySettings, then
 * the Normal, Wide and Narrow presets. Each entry carries raw margin values for applying and
 * rounded text in centimeters or inches for display. ApplyMargins completes that cycle by storing
 * margins as the new last custom setting only when they match none of the three presets.
 * PrintScalingOption.CreateScalingOptions builds a fixed list of four scaling choices with icons
 * and localized text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Globalization;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using System.Windows;

/// <summary>
/// Display model for one margin choice, also exposed as an ICommandSource. Header and Icon label
/// it, and the six *Content strings show formatted distances beside the fixed *Header captions.
/// Margins, HeaderMargin and FooterMargin hold the values to apply. Icon, Header, Command,
/// CommandParameter and the three margin values change without any notification.
/// </summary>
class PageMarginItem : ICommandSource, INotifyPropertyChanged
{
    /// <summary>
    /// Compares two margin sets field by field after rounding each value to three decimals, so tiny
    /// floating-point differences don't block a match. For example, 67.19999999999999 and 67.2 both
    /// round to 67.2 and count as equal. All six values must match: the four sides plus the header
    /// and footer distances.
    /// </summary>
    private static bool CompareMargin(Thickness formatThickness, double formatHeaderDistance, double formatFooterDistance, Thickness margins1, double headerDistance1, double footerDistance1)
    {
        return (Math.Round(formatThickness.Left, 3) == Math.Round(margins1.Left, 3) &&
           Math.Round(formatThickness.Top, 3) == Math.Round(margins1.Top, 3) &&
           Math.Round(formatThickness.Right, 3) == Math.Round(margins1.Right, 3) &&
           Math.Round(formatThickness.Bottom, 3) == Math.Round(margins1.Bottom, 3) &&
           Math.Round(formatHeaderDistance, 3) == Math.Round(headerDistance1, 3) &&
           Math.Round(formatFooterDistance, 3) == Math.Round(footerDistance1, 3));
    }

    /// <summary>
    /// ApplyMargins compares incoming margins against these preset values, and CreateMarginPresets
    /// copies them into the Normal, Wide and Narrow items. Changing one therefore changes both the
    /// offered preset and which margins count as custom.
    /// </summary>
    private static Thickness NormalMargins = new Thickness(67.19999999999999, 72d, 67.19999999999999, 72d);
    private static double NormalHeaderMargin = 28.799999999999997;
    private static double NormalFooterMargin = 28.799999999999997;

    private static Thickness WideMargins = new Thickness(96d, 96d, 96d, 96d);
    private static double WideHeaderMargin = 48d;
    private static double WideFooterMargin = 48d;

    private static Thickness NarrowMargins = new Thickness(24.2d, 72.2d, 24.2d, 72.2d);
    private static double NarrowHeaderMargin = 28.8d;
    private static double NarrowFooterMargin = 28.8d;
    /// <summary>
    /// Records margins as the last custom setting unless they equal one of the Normal, Wide or
    /// Narrow presets within three-decimal rounding. For example, 96 on every side with header and
    /// footer distances of 48 matches Wide and is not saved. The same margins with a header
    /// distance of 50 are saved. Picking a preset therefore leaves the stored custom setting
    /// unchanged.
    /// </summary>
    public static void ApplyMargins(Thickness thickness, double headerDistance, double footerDistance)
    {
        if (!CompareMargin(thickness, headerDistance, footerDistance, NormalMargins, NormalHeaderMargin, NormalFooterMargin)
            && !CompareMargin(thickness, headerDistance, footerDistance, WideMargins, WideHeaderMargin, WideFooterMargin)
            && !CompareMargin(thickness, headerDistance, footerDistance, NarrowMargins, NarrowHeaderMargin, NarrowFooterMargin))
        {
            RegistrySettings.SaveLastMargins(thickness, headerDistance, footerDistance);
        }
    }

    /// <summary>
    /// Returns a new list on every call with four items. The first reflects whatever
    /// LoadLastMargins supplies, and the rest come from the static presets.
    /// </summary>
    public static List<PageMarginItem> CreateMarginPresets()
    {
        // These start at zero and are filled by LoadLastMargins through ref parameters. Whatever
        // they hold afterwards becomes the first, custom item.
        Thickness thickness = new Thickness();
        double headerDistance = 0;
        double footerDistance = 0;
        RegistrySettings.LoadLastMargins(ref thickness, ref headerDistance, ref footerDistance);

        var list = new List<PageMarginItem>();
        // The current region decides only the display unit: metric regions get centimeters with a
        // " cm" suffix, others get inches with a double-quote suffix. Both branches add the same
        // four items in the same order (custom, Normal, Wide, Narrow). The Margins, HeaderMargin
        // and FooterMargin values are identical across branches.
        if (RegionInfo.CurrentRegion.IsMetric)
        {
            // Display strings are rounded to two decimals and concatenated using the current
            // culture's number formatting, so the decimal separator follows the user's culture.
            // The unrounded values go into Margins, HeaderMargin and FooterMargin for applying.
            list.Add(new PageMarginItem()
            {
                Header = ResourceHelper.GetString("Print_PrintMargins_LastCustomSetting", false),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageMarginCustom48.png",
                TopContent = Math.Round(UnitConverter.PixelsToCentimeters(thickness.Top), 2) + " cm",
                BottomContent = Math.Round(UnitConverter.PixelsToCentimeters(thickness.Bottom), 2) + " cm",
                LeftContent = Math.Round(UnitConverter.PixelsToCentimeters(thickness.Left), 2) + " cm",
                RightContent = Math.Round(UnitConverter.PixelsToCentimeters(thickness.Right), 2) + " cm",
                HeaderContent = Math.Round(UnitConverter.PixelsToCentimeters(headerDistance), 2) + " cm",
                FooterContent = Math.Round(UnitConverter.PixelsToCentimeters(footerDistance), 2) + " cm",
                Margins = thickness,
                HeaderMargin = headerDistance,
                FooterMargin = footerDistance
            });
            // Its Header is the same resource string that HeaderSelected compares against to
            // choose the Normal-specific caption.
            list.Add(new PageMarginItem()
            {
                Header = ResourceHelper.GetString("Print_PrintMargins_Normal", false),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageMarginNormal48.png",
                TopContent = Math.Round(UnitConverter.PixelsToCentimeters(NormalMargins.Top), 2) + " cm",
                BottomContent = Math.Round(UnitConverter.PixelsToCentimeters(NormalMargins.Bottom), 2) + " cm",
                LeftContent = Math.Round(UnitConverter.PixelsToCentimeters(NormalMargins.Left), 2) + " cm",
                RightContent = Math.Round(UnitConverter.PixelsToCentimeters(NormalMargins.Right), 2) + " cm",
                HeaderContent = Math.Round(UnitConverter.PixelsToCentimeters(NormalHeaderMargin), 2) + " cm",
                FooterContent = Math.Round(UnitConverter.PixelsToCentimeters(NormalFooterMargin), 2) + " cm",
                Margins = NormalMargins,
                HeaderMargin = NormalHeaderMargin,
                FooterMargin = NormalFooterMargin
            });
            list.Add(new PageMarginItem()
            {
                Header = ResourceHelper.GetString("Print_PrintMargins_Wide", false),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageMarginWide48.png",
                TopContent = Math.Round(UnitConverter.PixelsToCentimeters(WideMargins.Top), 2) + " cm",
                BottomContent = Math.Round(UnitConverter.PixelsToCentimeters(WideMargins.Bottom), 2) + " cm",
                LeftContent = Math.Round(UnitConverter.PixelsToCentimeters(WideMargins.Left), 2) + " cm",
                RightContent = Math.Round(UnitConverter.PixelsToCentimeters(WideMargins.Right), 2) + " cm",
                HeaderContent = Math.Round(UnitConverter.PixelsToCentimeters(WideHeaderMargin), 2) + " cm",
                FooterContent = Math.Round(UnitConverter.PixelsToCentimeters(WideFooterMargin), 2) + " cm",
                Margins = WideMargins,
                HeaderMargin = WideHeaderMargin,
                FooterMargin = WideFooterMargin
            });
            list.Add(new PageMarginItem()
            {
                Header = ResourceHelper.GetString("Print_PrintMargins_Narrow", false),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageMarginNarrow48.png",
                TopContent = Math.Round(UnitConverter.PixelsToCentimeters(NarrowMargins.Top), 2) + " cm",
                BottomContent = Math.Round(UnitConverter.PixelsToCentimeters(NarrowMargins.Bottom), 2) + " cm",
                LeftContent = Math.Round(UnitConverter.PixelsToCentimeters(NarrowMargins.Left), 2) + " cm",
                RightContent = Math.Round(UnitConverter.PixelsToCentimeters(NarrowMargins.Right), 2) + " cm",
                HeaderContent = Math.Round(UnitConverter.PixelsToCentimeters(NarrowHeaderMargin), 2) + " cm",
                FooterContent = Math.Round(UnitConverter.PixelsToCentimeters(NarrowFooterMargin), 2) + " cm",
                Margins = NarrowMargins,
                HeaderMargin = NarrowHeaderMargin,
                FooterMargin = NarrowFooterMargin
            });
        }
        else
        {
            // Mirrors the metric custom item, with PixelsToInches in place of PixelsToCentimeters.
            // Keep the two branches in step when adding or changing an entry.
            list.Add(new PageMarginItem()
            {
                Header = ResourceHelper.GetString("Print_PrintMargins_LastCustomSetting", false),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageMarginCustom48.png",
                TopContent = Math.Round(UnitConverter.PixelsToInches(thickness.Top), 2) + "\"",
                BottomContent = Math.Round(UnitConverter.PixelsToInches(thickness.Bottom), 2) + "\"",
                LeftContent = Math.Round(UnitConverter.PixelsToInches(thickness.Left), 2) + "\"",
                RightContent = Math.Round(UnitConverter.PixelsToInches(thickness.Right), 2) + "\"",
                HeaderContent = Math.Round(UnitConverter.PixelsToInches(headerDistance), 2) + "\"",
                FooterContent = Math.Round(UnitConverter.PixelsToInches(footerDistance), 2) + "\"",
                Margins = thickness,
                HeaderMargin = headerDistance,
                FooterMargin = footerDistance
            });
            list.Add(new PageMarginItem()
            {
                Header = ResourceHelper.GetString("Print_PrintMargins_Normal", false),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageMarginNormal48.png",
                TopContent = Math.Round(UnitConverter.PixelsToInches(NormalMargins.Top), 2) + "\"",
                BottomContent = Math.Round(UnitConverter.PixelsToInches(NormalMargins.Bottom), 2) + "\"",
                LeftContent = Math.Round(UnitConverter.PixelsToInches(NormalMargins.Left), 2) + "\"",
                RightContent = Math.Round(UnitConverter.PixelsToInches(NormalMargins.Right), 2) + "\"",
                HeaderContent = Math.Round(UnitConverter.PixelsToInches(NormalHeaderMargin), 2) + "\"",
                FooterContent = Math.Round(UnitConverter.PixelsToInches(NormalFooterMargin), 2) + "\"",
                Margins = NormalMargins,
                HeaderMargin = NormalHeaderMargin,
                FooterMargin = NormalFooterMargin
            });
            list.Add(new PageMarginItem()
            {
                Header = ResourceHelper.GetString("Print_PrintMargins_Wide", false),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageMarginWide48.png",
                TopContent = Math.Round(UnitConverter.PixelsToInches(WideMargins.Top), 2) + "\"",
                BottomContent = Math.Round(UnitConverter.PixelsToInches(WideMargins.Bottom), 2) + "\"",
                LeftContent = Math.Round(UnitConverter.PixelsToInches(WideMargins.Left), 2) + "\"",
                RightContent = Math.Round(UnitConverter.PixelsToInches(WideMargins.Right), 2) + "\"",
                HeaderContent = Math.Round(UnitConverter.PixelsToInches(WideHeaderMargin), 2) + "\"",
                FooterContent = Math.Round(UnitConverter.PixelsToInches(WideFooterMargin), 2) + "\"",
                Margins = WideMargins,
                HeaderMargin = WideHeaderMargin,
                FooterMargin = WideFooterMargin
            });
            list.Add(new PageMarginItem()
            {
                Header = ResourceHelper.GetString("Print_PrintMargins_Narrow", false),
                Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageMarginNarrow48.png",
                TopContent = Math.Round(UnitConverter.PixelsToInches(NarrowMargins.Top), 2) + "\"",
                BottomContent = Math.Round(UnitConverter.PixelsToInches(NarrowMargins.Bottom), 2) + "\"",
                LeftContent = Math.Round(UnitConverter.PixelsToInches(NarrowMargins.Left), 2) + "\"",
                RightContent = Math.Round(UnitConverter.PixelsToInches(NarrowMargins.Right), 2) + "\"",
                HeaderContent = Math.Round(UnitConverter.PixelsToInches(NarrowHeaderMargin), 2) + "\"",
                FooterContent = Math.Round(UnitConverter.PixelsToInches(NarrowFooterMargin), 2) + "\"",
                Margins = NarrowMargins,
                HeaderMargin = NarrowHeaderMargin,
                FooterMargin = NarrowFooterMargin
            });
        }
        // Command and CommandParameter are left unset on every item, so callers attach them after
        // creating the list.
        return list;
    }

    private string icon;
    public string Icon
    {
        get
        {
            return icon;
        }
        set
        {
            icon = value;
        }
    }
    /// <summary>
    /// Holds the raw resource string, which may contain a format placeholder. HeaderSelected
    /// compares against this field, not against the formatted Header.
    /// </summary>
    private string header;
    public string Header
    {
        get
        {
            // The stored header is used as a format string. Reading it fills any {0} placeholder
            // with an empty string, while HeaderSelected fills the same placeholder with the
            // localized margins word. Text without placeholders comes back unchanged. A null
            // header makes string.Format throw, so Header must be set before it is read.
            return string.Format(header, "");
        }
        set
        {
            header = value;
        }
    }
    public string HeaderSelected
    {
        get
        {
            // Matching compares the raw header with freshly looked-up resource strings. The custom
            // and Normal items get dedicated captions from resource keys ending in 1. Any other
            // header, such as Wide or Narrow, is formatted with the margins word directly.
            if (ResourceHelper.GetString("Print_PrintMargins_LastCustomSetting", false) == this.header)
            {
                return string.Format(ResourceHelper.GetString("Print_PrintMargins_LastCustomSetting1", false), ResourceHelper.GetString("Ribbon_PageLayout_PageSetup_Margins", false));
            }
            else if (ResourceHelper.GetString("Print_PrintMargins_Normal", false) == this.header)
            {
                return string.Format(ResourceHelper.GetString("Print_PrintMargins_Normal1", false), ResourceHelper.GetString("Ribbon_PageLayout_PageSetup_Margins", false));
            }
            return string.Format(this.header, ResourceHelper.GetString("Ribbon_PageLayout_PageSetup_Margins", false));
        }
    }

    public string TopHeader
    {
        get
        {
            // Caption strings are looked up from resources on every read and never raise
            // PropertyChanged.
            return ResourceHelper.GetString("Print_PrintMargins_TopHeader", false);
        }
    }
    private string topContent;
    public string TopContent
    {
        get
        {
            return topContent;
        }
        set
        {
            // Each *Content setter raises PropertyChanged only when the string actually changes,
            // so assigning the same text again causes no binding refresh.
            if (topContent != value)
            {
                topContent = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("TopContent"));
            }
        }
    }
    public string BottomHeader
    {
        get
        {
            return ResourceHelper.GetString("Print_PrintMargins_BottomHeader", false);
        }
    }
    private string bottomContent;
    public string BottomContent
    {
        get
        {
            return bottomContent;
        }
        set
        {
            if (bottomContent != value)
            {
                bottomContent = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("BottomContent"));
            }
        }
    }
    public string LeftHeader
    {
        get
        {
            return ResourceHelper.GetString("Print_PrintMargins_LeftHeader", false);
        }
    }
    private string leftContent;
    public string LeftContent
    {
        get
        {
            return leftContent;
        }
        set
        {
            if (leftContent != value)
            {
                leftContent = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LeftContent"));
            }
        }
    }
    public string RightHeader
    {
        get
        {
            return ResourceHelper.GetString("Print_PrintMargins_RightHeader", false);
        }
    }
    private string rightContent;
    public string RightContent
    {
        get
        {
            return rightContent;
        }
        set
        {
            if (rightContent != value)
            {
                rightContent = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("RightContent"));
            }
        }
    }
    public string HeaderHeader
    {
        get
        {
            return ResourceHelper.GetString("Print_PrintMargins_HeaderHeader", false);
        }
    }
    private string headerContent;
    public string HeaderContent
    {
        get
        {
            return headerContent;
        }
        set
        {
            if (headerContent != value)
            {
                headerContent = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("HeaderContent"));
            }
        }
    }
    public string FooterHeader
    {
        get
        {
            return ResourceHelper.GetString("Print_PrintMargins_FooterHeader", false);
        }
    }
    private string footerContent;
    public string FooterContent
    {
        get
        {
            return footerContent;
        }
        set
        {
            if (footerContent != value)
            {
                footerContent = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("FooterContent"));
            }
        }
    }
    /// <summary>
    /// Command and CommandParameter are plain stored values; nothing in this class invokes the
    /// command or reports changes to either property.
    /// </summary>
    private ICommand command;
    public ICommand Command
    {
        get
        {
            return command;
        }
        set
        {
            command = value;
        }
    }
    private object commandParameter;
    public object CommandParameter
    {
        get
        {
            return commandParameter;
        }
        set
        {
            commandParameter = value;
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// These are the unrounded values behind the *Content text. CreateMarginPresets sets them from
    /// the stored custom margins or from a preset, and they raise no change notification.
    /// </summary>
    public Thickness Margins { get; set; }
    public double HeaderMargin { get; set; }
    public double FooterMargin { get; set; }
}

/// <summary>
/// One print-scaling choice: an icon pack URI plus a localized header and description.
/// </summary>
class PrintScalingOption
{
    /// <summary>
    /// Returns a new list on each call with four entries in a fixed order, identified by their
    /// resource keys: NoScaling, Fit_Sheet, FitColumn and FitRow. Header and content text are read
    /// from resources when the list is created.
    /// </summary>
    public static List<PrintScalingOption> CreateScalingOptions()
    {
        return new List<PrintScalingOption>
        {
            new PrintScalingOption { Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PrintNoScaling32.png", Header = ResourceHelper.GetString( "Print_IconHeader_NoScaling", false),  Content = ResourceHelper.GetString( "Print_IconHeader_NoScaling_Content", false)},
            new PrintScalingOption { Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PrintFitSheetOnOnePage32.png", Header = ResourceHelper.GetString( "Print_Fit_Sheet", false),  Content = ResourceHelper.GetString( "Print_Fit_Sheet_Content", false)},
            new PrintScalingOption { Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PrintFitAllColumnsOnPage32.png", Header = ResourceHelper.GetString("Print_FitColumn", false),  Content = ResourceHelper.GetString("Print_FitColumn_Content", false)},
            new PrintScalingOption { Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PrintFitAllRowsOnPage32.png", Header = ResourceHelper.GetString("Print_FitRow", false),  Content = ResourceHelper.GetString("Print_FitRow_Content", false)}
        };
    }
    public string Icon { get; set; }
    public string Header { get; set; }
    public string Content { get; set; }
}
