/*
 * Builds the list of paper-size choices a page-setup dialog can show, and gives the printed
 * dimensions of each PaperKind in the unit that suits the user's region. GetAvailablePaperSizes
 * asks the default print queue which media sizes it supports. It keeps the sizes that
 * PageSetupHelper can map to a PaperSize, labels each with a localized size string, and caches the
 * list in a static field. GetPaperDimensions maps a PaperKind to fixed millimeter or inch sizes.
 * It then converts them through FromMillimeters or FromInches, which pick centimeters or inches
 * based on RegionInfo.CurrentRegion.IsMetric.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

#nullable disable
/// <summary>
/// One selectable paper size. Header is the name from PageSetupHelper, Content is the formatted
/// width x height text, and PaperSize is the spreadsheet value the choice stands for.
/// </summary>
internal class PaperSizeOption : ICommandSource
{
  /// <summary>
  /// Shared by every caller once built. It stays null while no print queue or capabilities are
  /// found, so a later call tries again.
  /// </summary>
  private static List<PaperSizeOption> availableSizes;
  private string header;
  private string content;
  private PaperSize paperSize;
  private ICommand command;
  private object commandParameter;

  /// <summary>
  /// Returns the same list instance on every call after the first success. Returns null when no
  /// printer queue or capabilities are available. An empty list is cached as well, so a printer
  /// with no mappable sizes is never queried again.
  /// </summary>
  public static List<PaperSizeOption> GetAvailablePaperSizes()
  {
    checked
    {
      if (PaperSizeOption.availableSizes == null)
      {
        // The PrintDialog is only used to reach the default PrintQueue and PrintTicket; it is
        // never shown.
        PrintDialog printDialog = new PrintDialog();
        PrintQueue printQueue = printDialog.PrintQueue;
        PrintCapabilities printCapabilities = null;
        // With no queue there are no capabilities, so the method falls through and returns the
        // still-null cache.
        if (printQueue != null)
        {
          PrintTicket printTicket = printDialog.PrintTicket;
          printCapabilities = printQueue.GetPrintCapabilities(printTicket);
        }
        if (printCapabilities != null)
        {
          PaperSizeOption.availableSizes = new List<PaperSizeOption>();
          // The capability collection is copied to a list before iterating. The try/finally
          // disposes the enumerator the way a foreach would.
          IEnumerator<System.Printing.PageMediaSize> enumerator = ((IEnumerable<System.Printing.PageMediaSize>) printCapabilities.PageMediaSizeCapability).ToList<System.Printing.PageMediaSize>().GetEnumerator();
          try
          {
            while (enumerator.MoveNext())
            {
              System.Printing.PageMediaSize current = enumerator.Current;
              // Sizes lacking a name or either dimension cannot be labelled or measured, so they
              // are left out.
              if (!current.PageMediaSizeName.HasValue || !current.Width.HasValue || !current.Height.HasValue)
                continue;
              // A null result means the media name has no PaperSize counterpart, and that size is
              // not offered.
              Tuple<PaperSize, string> paperSize = PageSetupHelper.GetPaperSize(current.PageMediaSizeName.Value);
              if (paperSize != null)
              {
                PaperSizeOption option = new PaperSizeOption();
                Size size;
                // PageMediaSize Width and Height are in WPF device-independent units of 1/96 inch.
                // They are converted and rounded to two decimals away from zero, so 21.595 becomes
                // 21.6, not 21.59.
                if (RegionInfo.CurrentRegion.IsMetric)
                {
                  size = new Size(Math.Round(GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.PixelsToCentimeters(current.Width.Value), 2, MidpointRounding.AwayFromZero), Math.Round(GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.PixelsToCentimeters(current.Height.Value), 2, MidpointRounding.AwayFromZero));
                  // string.Format with no provider uses the current culture, so decimals may be
                  // written with a comma, such as "21,59 cm x 27,94 cm".
                  option.Content = string.Format("{0} cm x {1} cm", (object) size.Width, (object) size.Height);
                }
                else
                {
                  size = new Size(Math.Round(GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.PixelsToInches(current.Width.Value), 2, MidpointRounding.AwayFromZero), Math.Round(GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.PixelsToInches(current.Height.Value), 2, MidpointRounding.AwayFromZero));
                  // Non-metric regions show inches, marked with a double-quote sign after each
                  // number.
                  option.Content = string.Format("{0} \" x {1} \"", (object) size.Width, (object) size.Height);
                }
                // Item2 of the helper's tuple is the display name and Item1 the PaperSize value.
                option.Header = paperSize.Item2;
                option.PaperSize = paperSize.Item1;
                PaperSizeOption.availableSizes.Add(option);
              }
            }
          }
          finally
          {
            if (enumerator != null)
              enumerator.Dispose();
          }
        }
      }
      return PaperSizeOption.availableSizes;
    }
  }

  /// <summary>
  /// Display name of the size, as taken from PageSetupHelper.
  /// </summary>
  public string Header
  {
    get => header;
    set => header = value;
  }

  /// <summary>
  /// Dimension text, built once when the list is created. It does not follow later region changes
  /// because the list is cached.
  /// </summary>
  public string Content
  {
    get => content;
    set => content = value;
  }

  /// <summary>
  /// Spreadsheet paper size this option selects.
  /// </summary>
  public PaperSize PaperSize
  {
    get => paperSize;
    set => paperSize = value;
  }

  /// <summary>
  /// isInches true multiplies by about 2.54, and false treats the value as millimeters and divides
  /// by 10. Math.Round here uses the default to-even rounding, unlike the away-from-zero rounding
  /// in GetAvailablePaperSizes. For example, 8.5 inches gives 21.59 and 297 mm gives 29.7.
  /// </summary>
  private static double ConvertToCentimeters(double value, bool isInches)
  {
    return isInches ? Math.Round(value * 2.5399999618530273, 2) : Math.Round(value / 10.0, 2);
  }

  /// <summary>
  /// isInches true only rounds, and false divides millimeters by about 25.4. For example, 210 mm
  /// gives 8.2677 and rounds to 8.27, and 297 mm gives 11.69.
  /// </summary>
  private static double ConvertToInches(double value, bool isInches)
  {
    return isInches ? Math.Round(value, 2) : Math.Round(value / 25.399999618530273, 2);
  }

  /// <summary>
  /// Converts a millimeter pair to centimeters in metric regions or inches elsewhere, each part
  /// rounded to two decimals.
  /// </summary>
  private static Size FromMillimeters(double width, double height)
  {
    return RegionInfo.CurrentRegion.IsMetric ? new Size(PaperSizeOption.ConvertToCentimeters(width, false), PaperSizeOption.ConvertToCentimeters(height, false)) : new Size(PaperSizeOption.ConvertToInches(width, false), PaperSizeOption.ConvertToInches(height, false));
  }

  /// <summary>
  /// Converts an inch pair to centimeters in metric regions or inches elsewhere. For example, (8.5,
  /// 11) becomes (21.59, 27.94) in a metric region and stays (8.5, 11) otherwise.
  /// </summary>
  private static Size FromInches(double width, double height)
  {
    return RegionInfo.CurrentRegion.IsMetric ? new Size(PaperSizeOption.ConvertToCentimeters(width, true), PaperSizeOption.ConvertToCentimeters(height, true)) : new Size(PaperSizeOption.ConvertToInches(width, true), PaperSizeOption.ConvertToInches(height, true));
  }

  /// <summary>
  /// Gives the width and height of a kind in the region's display unit, with no printer query and
  /// no caching. The first number passed is the width, so kinds listed with the larger value first
  /// come out wider than tall.
  /// </summary>
  internal static Size GetPaperDimensions(PaperKind kind)
  {
    switch (kind)
    {
      // Custom has no fixed size and returns Size.Empty, whose width and height are negative
      // infinity. Callers can tell it apart from the 0 x 0 size some other kinds return.
      case PaperKind.Custom:
        return Size.Empty;
      case PaperKind.Size1:
        return PaperSizeOption.FromInches(8.5, 11.0);
      case PaperKind.Size5:
        return PaperSizeOption.FromInches(8.5, 14.0);
      case PaperKind.Size9:
        // Kinds given in millimeters go through FromMillimeters. A metric region sees 210 x 297 as
        // 21 x 29.7 cm, and other regions see 8.27 x 11.69 inches.
        return PaperSizeOption.FromMillimeters(210.0, 297.0);
      case PaperKind.CSheet:
        return PaperSizeOption.FromInches(17.0, 22.0);
      case PaperKind.DSheet:
        return PaperSizeOption.FromInches(22.0, 34.0);
      case PaperKind.ESheet:
        return PaperSizeOption.FromInches(34.0, 44.0);
      case PaperKind.Size2:
        return PaperSizeOption.FromInches(8.5, 11.0);
      case PaperKind.Size3:
        return PaperSizeOption.FromInches(11.0, 17.0);
      case PaperKind.Size4:
        // Same pair as Size3 with width and height swapped, so the result is 17 x 11.
        return PaperSizeOption.FromInches(17.0, 11.0);
      case PaperKind.Size6:
        return PaperSizeOption.FromInches(5.5, 8.5);
      case PaperKind.Size7:
        return PaperSizeOption.FromInches(7.25, 10.5);
      case PaperKind.Size8:
        return PaperSizeOption.FromMillimeters(297.0, 420.0);
      case PaperKind.A4Small:
        return PaperSizeOption.FromMillimeters(210.0, 297.0);
      case PaperKind.Size11:
        return PaperSizeOption.FromMillimeters(148.0, 210.0);
      case PaperKind.Size12:
        return PaperSizeOption.FromMillimeters(250.0, 353.0);
      case PaperKind.Size13:
        return PaperSizeOption.FromMillimeters(176.0, 250.0);
      case PaperKind.Size14:
        return PaperSizeOption.FromInches(8.5, 13.0);
      case PaperKind.Size15:
        return PaperSizeOption.FromMillimeters(215.0, 275.0);
      case PaperKind.Standard10x14:
        return PaperSizeOption.FromInches(10.0, 14.0);
      case PaperKind.Standard11x17:
        return PaperSizeOption.FromInches(11.0, 17.0);
      case PaperKind.Size18:
        return PaperSizeOption.FromInches(8.5, 11.0);
      case PaperKind.Size19:
        return PaperSizeOption.FromInches(3.875, 8.875);
      case PaperKind.Size20:
        return PaperSizeOption.FromInches(4.125, 9.5);
      case PaperKind.Size21:
        return PaperSizeOption.FromInches(4.5, 10.375);
      case PaperKind.Size22:
        return PaperSizeOption.FromInches(4.75, 11.0);
      case PaperKind.Size23:
        return PaperSizeOption.FromInches(5.0, 11.5);
      case PaperKind.Size27:
        return PaperSizeOption.FromMillimeters(110.0, 220.0);
      case PaperKind.Size28:
        return PaperSizeOption.FromMillimeters(162.0, 229.0);
      case PaperKind.Size29:
        return PaperSizeOption.FromMillimeters(324.0, 458.0);
      case PaperKind.Size30:
        return PaperSizeOption.FromMillimeters(229.0, 324.0);
      case PaperKind.Size31:
        return PaperSizeOption.FromMillimeters(114.0, 162.0);
      case PaperKind.Size32:
        return PaperSizeOption.FromMillimeters(114.0, 229.0);
      case PaperKind.Size33:
        return PaperSizeOption.FromMillimeters(250.0, 353.0);
      case PaperKind.Size34:
        return PaperSizeOption.FromMillimeters(176.0, 250.0);
      case PaperKind.Size35:
        return PaperSizeOption.FromMillimeters(176.0, 125.0);
      case PaperKind.Size36:
        return PaperSizeOption.FromMillimeters(110.0, 230.0);
      case PaperKind.Size37:
        return PaperSizeOption.FromInches(3.875, 7.5);
      case PaperKind.Size38:
        return PaperSizeOption.FromInches(3.625, 6.5);
      case PaperKind.Size39:
        return PaperSizeOption.FromInches(14.875, 11.0);
      case PaperKind.Size40:
        return PaperSizeOption.FromInches(8.5, 12.0);
      case PaperKind.Size41:
        return PaperSizeOption.FromInches(8.5, 13.0);
      case PaperKind.Size42:
        return PaperSizeOption.FromMillimeters(250.0, 353.0);
      case PaperKind.Size43:
        return PaperSizeOption.FromMillimeters(100.0, 148.0);
      case PaperKind.Standard9x11:
        return PaperSizeOption.FromInches(9.0, 11.0);
      case PaperKind.Standard10x11:
        return PaperSizeOption.FromInches(10.0, 11.0);
      case PaperKind.Standard15x11:
        return PaperSizeOption.FromInches(15.0, 11.0);
      case PaperKind.Size47:
        return PaperSizeOption.FromMillimeters(220.0, 220.0);
      case PaperKind.Size50:
        return PaperSizeOption.FromInches(9.275, 12.0);
      case PaperKind.Size51:
        return PaperSizeOption.FromInches(9.275, 15.0);
      case PaperKind.Size52:
        return PaperSizeOption.FromInches(11.69, 18.0);
      case PaperKind.Size53:
        return PaperSizeOption.FromMillimeters(236.0, 322.0);
      case PaperKind.Size54:
        return PaperSizeOption.FromInches(8.275, 11.0);
      case PaperKind.Size55:
        return PaperSizeOption.FromMillimeters(210.0, 297.0);
      case PaperKind.Size56:
        return PaperSizeOption.FromInches(9.275, 12.0);
      case PaperKind.Size57:
        return PaperSizeOption.FromMillimeters(227.0, 356.0);
      case PaperKind.Size58:
        return PaperSizeOption.FromMillimeters(305.0, 487.0);
      case PaperKind.Size59:
        return PaperSizeOption.FromInches(8.5, 12.69);
      case PaperKind.Size60:
        return PaperSizeOption.FromMillimeters(210.0, 330.0);
      case PaperKind.Size61:
        return PaperSizeOption.FromMillimeters(148.0, 210.0);
      case PaperKind.Size62:
        return PaperSizeOption.FromMillimeters(182.0, 257.0);
      case PaperKind.Size63:
        return PaperSizeOption.FromMillimeters(322.0, 445.0);
      case PaperKind.Size64:
        return PaperSizeOption.FromMillimeters(174.0, 235.0);
      case PaperKind.Size65:
        return PaperSizeOption.FromMillimeters(201.0, 276.0);
      case PaperKind.Size66:
        return PaperSizeOption.FromMillimeters(420.0, 594.0);
      case PaperKind.Size67:
        return PaperSizeOption.FromMillimeters(297.0, 420.0);
      case PaperKind.Size68:
        return PaperSizeOption.FromMillimeters(322.0, 445.0);
      case PaperKind.Size69:
        return PaperSizeOption.FromMillimeters(200.0, 148.0);
      case PaperKind.Size70:
        return PaperSizeOption.FromMillimeters(105.0, 148.0);
      // These kinds return a real Size of 0 x 0, not Size.Empty, so code testing IsEmpty will
      // treat them as having a size.
      case PaperKind.Size71:
        return PaperSizeOption.FromMillimeters(0.0, 0.0);
      case PaperKind.Size72:
        return PaperSizeOption.FromMillimeters(0.0, 0.0);
      case PaperKind.Size73:
        return PaperSizeOption.FromMillimeters(0.0, 0.0);
      case PaperKind.Size74:
        return PaperSizeOption.FromMillimeters(0.0, 0.0);
      case PaperKind.Size75:
        return PaperSizeOption.FromInches(11.0, 8.5);
      case PaperKind.Size76:
        return PaperSizeOption.FromMillimeters(420.0, 297.0);
      case PaperKind.Size77:
        return PaperSizeOption.FromMillimeters(297.0, 210.0);
      case PaperKind.Size78:
        return PaperSizeOption.FromMillimeters(210.0, 148.0);
      case PaperKind.Size79:
        return PaperSizeOption.FromMillimeters(364.0, 257.0);
      case PaperKind.Size80:
        return PaperSizeOption.FromMillimeters(257.0, 182.0);
      case PaperKind.Size81:
        return PaperSizeOption.FromMillimeters(148.0, 100.0);
      case PaperKind.Size82:
        return PaperSizeOption.FromMillimeters(148.0, 200.0);
      case PaperKind.Size83:
        return PaperSizeOption.FromMillimeters(148.0, 105.0);
      case PaperKind.Size84:
        return PaperSizeOption.FromMillimeters(0.0, 0.0);
      case PaperKind.Size85:
        return PaperSizeOption.FromMillimeters(0.0, 0.0);
      case PaperKind.Size86:
        return PaperSizeOption.FromMillimeters(0.0, 0.0);
      case PaperKind.Size87:
        return PaperSizeOption.FromMillimeters(0.0, 0.0);
      case PaperKind.Size88:
        return PaperSizeOption.FromMillimeters(128.0, 182.0);
      case PaperKind.Size89:
        return PaperSizeOption.FromMillimeters(182.0, 128.0);
      case PaperKind.Standard12x11:
        return PaperSizeOption.FromInches(12.0, 11.0);
      case PaperKind.Size91:
        return PaperSizeOption.FromMillimeters(0.0, 0.0);
      case PaperKind.Size92:
        return PaperSizeOption.FromMillimeters(0.0, 0.0);
      case PaperKind.Size93:
        return PaperSizeOption.FromMillimeters(146.0, 215.0);
      case PaperKind.Size94:
        return PaperSizeOption.FromMillimeters(97.0, 151.0);
      case PaperKind.Size95:
        return PaperSizeOption.FromMillimeters(97.0, 151.0);
      case PaperKind.Size96:
        return PaperSizeOption.FromMillimeters(102.0, 165.0);
      case PaperKind.Size97:
        return PaperSizeOption.FromMillimeters(102.0, 176.0);
      case PaperKind.Size98:
        return PaperSizeOption.FromMillimeters(125.0, 176.0);
      case PaperKind.Size99:
        return PaperSizeOption.FromMillimeters(110.0, 208.0);
      case PaperKind.Size100:
        return PaperSizeOption.FromMillimeters(110.0, 220.0);
      case PaperKind.Size101:
        return PaperSizeOption.FromMillimeters(120.0, 230.0);
      case PaperKind.Size102:
        return PaperSizeOption.FromMillimeters(160.0, 230.0);
      case PaperKind.Size103:
        return PaperSizeOption.FromMillimeters(120.0, 309.0);
      case PaperKind.Size104:
        return PaperSizeOption.FromMillimeters(229.0, 324.0);
      case PaperKind.Size105:
        return PaperSizeOption.FromMillimeters(324.0, 458.0);
      case PaperKind.Size106:
        return PaperSizeOption.FromMillimeters(146.0, 215.0);
      case PaperKind.Size107:
        return PaperSizeOption.FromMillimeters(97.0, 151.0);
      case PaperKind.Size108:
        return PaperSizeOption.FromMillimeters(97.0, 151.0);
      case PaperKind.Size109:
        return PaperSizeOption.FromMillimeters(165.0, 102.0);
      case PaperKind.Size110:
        return PaperSizeOption.FromMillimeters(176.0, 102.0);
      case PaperKind.Size111:
        return PaperSizeOption.FromMillimeters(176.0, 125.0);
      case PaperKind.Size112:
        return PaperSizeOption.FromMillimeters(208.0, 110.0);
      case PaperKind.Size113:
        return PaperSizeOption.FromMillimeters(220.0, 110.0);
      case PaperKind.Size114:
        return PaperSizeOption.FromMillimeters(230.0, 120.0);
      case PaperKind.Size115:
        return PaperSizeOption.FromMillimeters(230.0, 160.0);
      case PaperKind.Size116:
        return PaperSizeOption.FromMillimeters(309.0, 120.0);
      case PaperKind.Size117:
        return PaperSizeOption.FromMillimeters(324.0, 229.0);
      case PaperKind.Size118:
        return PaperSizeOption.FromMillimeters(458.0, 324.0);
      // Any PaperKind not listed, including an integer cast to the enum, throws instead of
      // returning a size.
      default:
        throw new ArgumentOutOfRangeException(nameof (kind));
    }
  }

  /// <summary>
  /// Command and CommandParameter are plain stored values for the ICommandSource contract. Nothing
  /// in this class invokes the command.
  /// </summary>
  public ICommand Command
  {
    get => command;
    set => command = value;
  }

  public object CommandParameter
  {
    get => commandParameter;
    set => commandParameter = value;
  }
}
