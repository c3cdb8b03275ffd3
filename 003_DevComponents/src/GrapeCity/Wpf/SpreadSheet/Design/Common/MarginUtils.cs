/*
 * Reads and applies character formatting on a RichTextBox selection, and moves rich text between a
 * RichTextBox, a TextBlock and a flat format-code string. The instance methods work through the
 * RichTextBox passed to the constructor. The static methods take their elements as arguments and
 * keep no state. CopyDocumentToTextBlock and CopyTextBlockToDocument map paragraphs to
 * LineBreak-separated runs and back, and both go through CloneRun. ToFormattedString encodes
 * either kind of element as codes for font, size, style toggles and color. The margin helpers copy
 * page-setup margins into a PageMarginItem as pixels at 96 per inch, with display labels in
 * centimeters or inches depending on region.
 */
namespace GrapeCity.Wpf.SpreadSheet.Design.Common
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Resources;

    internal class MarginUtils
    {
        /// <summary>
        /// The editor whose current Selection every instance method reads or formats; it is set
        /// only by the constructor.
        /// </summary>
        private RichTextBox _rtb;

        public MarginUtils(RichTextBox _rtb)
        {
            this._rtb = _rtb;
        }

        /// <summary>
        /// The Set methods write through TextSelection.ApplyPropertyValue, so only the selected
        /// range of the document changes.
        /// </summary>
        public void SetSelectionFontFamily(FontFamily fontType)
        {
            _rtb.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, fontType);
        }

        public FontFamily GetSelectionFontFamily()
        {
            var fontType = _rtb.Selection.GetPropertyValue(TextElement.FontFamilyProperty);
            // GetPropertyValue yields UnsetValue when the selection mixes fonts; returning a
            // default FontFamily then avoids casting UnsetValue.
            if (fontType != DependencyProperty.UnsetValue) return (FontFamily)fontType;
            else return new FontFamily();
        }

        public void SetSelectionFontSize(double fontSize)
        {
            _rtb.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, fontSize);
        }

        public double GetSelectionFontSize()
        {
            var fontSize = _rtb.Selection.GetPropertyValue(TextElement.FontSizeProperty);
            // A mixed-size selection falls back to 11, so a selection covering text sized 10 and
            // 14 reports 11.
            if (fontSize != DependencyProperty.UnsetValue) return (double)fontSize;
            return 11;
        }

        public void SetSelectionFontWeight(FontWeight fontWeight)
        {
            _rtb.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, fontWeight);
        }

        public FontWeight GetSelectionFontWeight()
        {
            var fontWeight = _rtb.Selection.GetPropertyValue(TextElement.FontWeightProperty);
            // Mixed weights report Normal, so a partly bold selection reads as not bold.
            if (fontWeight != DependencyProperty.UnsetValue) return (FontWeight)fontWeight;
            return FontWeights.Normal;
        }

        public void SetSelectionFontStyle(FontStyle fontStyle)
        {
            _rtb.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, fontStyle);
        }

        public FontStyle GetSelectionFontStyle()
        {
            var fontStyle = _rtb.Selection.GetPropertyValue(TextElement.FontStyleProperty);
            // Mixed styles report Normal in the same way.
            if (fontStyle != DependencyProperty.UnsetValue) return (FontStyle)fontStyle;
            return FontStyles.Normal;
        }

        public void SetSelectionForeground(Brush brush)
        {
            _rtb.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, brush);
        }

        public Brush GetSelectionForeground()
        {
            var brush = _rtb.Selection.GetPropertyValue(TextElement.ForegroundProperty);
            // A selection spanning differently colored text reports Black.
            if (brush != DependencyProperty.UnsetValue) return (Brush)brush;
            return Brushes.Black;
        }

        public bool IsSelectionUnderlined()
        {
            // Underline is found by scanning for any decoration at the Underline location, so text
            // that is also struck through still counts. Mixed decorations give UnsetValue and read
            // as not underlined.
            var value = _rtb.Selection.GetPropertyValue(Inline.TextDecorationsProperty);
            if (value == DependencyProperty.UnsetValue) return false;
            TextDecorationCollection currentTextDecorations = value as TextDecorationCollection;

            foreach (TextDecoration item in currentTextDecorations)
            {
                if (item.Location == TextDecorationLocation.Underline)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsSelectionStrikethrough()
        {
            // Uses the same scan as IsSelectionUnderlined, but matches the Strikethrough location
            // instead.
            var value = _rtb.Selection.GetPropertyValue(Inline.TextDecorationsProperty);
            if (value == DependencyProperty.UnsetValue) return false;
            TextDecorationCollection currentTextDecorations = value as System.Windows.TextDecorationCollection;

            foreach (TextDecoration item in currentTextDecorations)
            {
                if (item.Location == TextDecorationLocation.Strikethrough)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Encodes the element's text as one string. Each nonempty Run becomes a font-family code,
        /// a size code, any needed style toggles, a color code and then its text. LineBreaks and
        /// paragraph ends become CRLF. Only a RichTextBox, whose blocks are read as Paragraphs, and
        /// a TextBlock are handled; any other element gives an empty string.
        /// </summary>
        public static string ToFormattedString(FrameworkElement element)
        {
            InlineCollection[] ice;
            if (element is RichTextBox richTextBox)
            {
                FlowDocument fd = richTextBox.Document;
                // Holds one inline collection per block, in document order.
                ice = new InlineCollection[fd.Blocks.Count];
                int i = 0;
                foreach (Block block in fd.Blocks)
                    ice[i++] = (block as Paragraph).Inlines;
            }
            else if (element is TextBlock tb)
            {
                ice = new InlineCollection[1];
                ice[0] = tb.Inlines;
            }
            else
            {
                return string.Empty;
            }

            // Style state carries across runs and paragraphs. A code is written when a style turns
            // on and again when it turns off, so the codes act as toggles. For example, bold "A",
            // bold "B", then plain "C" emit &B before A, nothing before B, and &B before C.
            Boolean hadB = false;
            Boolean hadI = false;
            Boolean hadU = false;
            Boolean hadS = false;
            string resultText = string.Empty;
            foreach (InlineCollection ic in ice)
            {
                // Set after a run whose whole text is "&" and reset at each paragraph start. A
                // following run of exactly P, N, D or T is then appended bare, so runs "&" then
                // "P" end the string in "&P" with no codes between.
                Boolean isAnd = false;
                foreach (Inline inline in ic)
                {
                    if (inline is Run)
                    {
                        string text = (inline as Run).Text;
                        if (!string.IsNullOrEmpty(text))
                        {
                            if (isAnd)
                            {
                                if (text == "P" || text == "N" || text == "D" || text == "T")
                                {
                                    resultText += text;
                                    continue;
                                }
                            }
                            string str = string.Empty;
                            // The effective font family and size are written for every run, even
                            // when they match the previous run.
                            str = "&\"" + inline.FontFamily.ToString() + ",-\"";
                            str += "&" + inline.FontSize.ToString();
                            // Any locally set weight other than Normal counts as bold.
                            if (inline.ReadLocalValue(Inline.FontWeightProperty) != DependencyProperty.UnsetValue
                                && inline.FontWeight != FontWeights.Normal)
                            {
                                if (!hadB)
                                {
                                    str += "&B";
                                    hadB = true;
                                }
                            }
                            else
                            {
                                if (hadB)
                                {
                                    str += "&B";
                                }
                                hadB = false;
                            }
                            // Italic follows the same toggle rule as bold and counts any locally
                            // set style other than Normal.
                            if (inline.ReadLocalValue(Inline.FontStyleProperty) != DependencyProperty.UnsetValue
                                && inline.FontStyle != FontStyles.Normal)
                            {
                                if (!hadI)
                                {
                                    str += "&I";
                                    hadI = true;
                                }
                            }
                            else
                            {
                                if (hadI)
                                {
                                    str += "&I";
                                }
                                hadI = false;
                            }

                            // Underline uses the run's effective TextDecorations. The break exits
                            // once the on-toggle is written; if underline was already on, the scan
                            // finds it but adds nothing.
                            Boolean hadUnderline = false;
                            foreach (var item in inline.TextDecorations)
                            {
                                if (item.Location == TextDecorationLocation.Underline)
                                {
                                    hadUnderline = true;
                                    if (!hadU)
                                    {
                                        str += "&U";
                                        hadU = true;
                                        break;
                                    }
                                }
                            }
                            // A run without underline writes &U only when underline was on, which
                            // closes it.
                            if (!hadUnderline)
                            {
                                if (hadU)
                                {
                                    str += "&U";
                                }
                                hadU = false;
                            }
                            // Strikethrough repeats the underline logic for the Strikethrough
                            // location.
                            Boolean hadStrikethrough = false;
                            foreach (var item in inline.TextDecorations)
                            {
                                if (item.Location == TextDecorationLocation.Strikethrough)
                                {
                                    hadStrikethrough = true;
                                    if (!hadS)
                                    {
                                        str += "&S";
                                        hadS = true;
                                        break;
                                    }
                                }
                            }
                            if (!hadStrikethrough)
                            {
                                if (hadS)
                                {
                                    str += "&S";
                                }
                                hadS = false;
                            }

                            // Color.ToString() gives "#AARRGGBB", and Substring(3) drops "#" and
                            // the alpha byte. For example, opaque red "#FFFF0000" becomes
                            // "FF0000".
                            str += "&K" + (inline.Foreground as SolidColorBrush).Color.ToString().Substring(3);
                            str += text;
                            resultText += str;
                            if (text == "&")
                            {
                                isAnd = true;
                            }
                            else
                            {
                                isAnd = false;
                            }
                        }
                    }
                    else if (inline is LineBreak)
                    {
                        // A LineBreak inside a paragraph becomes CRLF without closing any open
                        // style toggles.
                        resultText += "\r\n";
                    }
                }
                // Each paragraph also ends in CRLF; the style flags are not reset here, so toggles
                // stay open across paragraphs.
                resultText += "\r\n";
            }
            // Drops all trailing CR and LF, so the last paragraph's CRLF and any empty trailing
            // paragraphs or breaks leave nothing at the end.
            resultText = resultText.TrimEnd('\r', '\n');
            return resultText;
        }


        /// <summary>
        /// Flattens the document into the TextBlock: each paragraph's Runs are cloned in order and
        /// followed by a LineBreak. LineBreaks inside paragraphs are dropped. For example,
        /// paragraphs "a" and "b" give Run a, LineBreak, Run b. Nothing happens if either argument
        /// is null.
        /// </summary>
        public static void CopyDocumentToTextBlock(RichTextBox richTextBox, TextBlock textBlock)
        {
            if (textBlock == null || richTextBox == null) return;
            // Existing inlines are cleared first, so the copy replaces the TextBlock's content
            // rather than appending to it.
            textBlock.Inlines.Clear();
            FlowDocument fd = richTextBox.Document;
            foreach (Block block in fd.Blocks)
            {
                Paragraph paragraph = block as Paragraph;
                foreach (Inline inline in paragraph.Inlines)
                {
                    if (inline is LineBreak) continue;
                    if (inline is System.Windows.Documents.Run)
                    {
                        textBlock.Inlines.Add(CloneRun(inline as System.Windows.Documents.Run));
                    }
                }
                textBlock.Inlines.Add(new LineBreak());
            }
            // Removes the LineBreak added after the last paragraph, so the text does not end in an
            // empty line.
            textBlock.Inlines.Remove(textBlock.Inlines.LastInline);
        }

        /// <summary>
        /// Does the reverse of CopyDocumentToTextBlock. Each LineBreak in the TextBlock starts a
        /// new paragraph, and Runs are cloned into the current one, so paragraph boundaries survive
        /// a round trip. Nothing happens if either argument is null.
        /// </summary>
        public static void CopyTextBlockToDocument(TextBlock textBlock, RichTextBox richTextBox)
        {
            if (textBlock == null || richTextBox == null) return;
            FlowDocument fd = richTextBox.Document;
            // Reuses the first paragraph of the document, clears its inlines and removes the
            // blocks after it; the document must start with a Paragraph.
            Paragraph paragraph = fd.Blocks.FirstBlock as Paragraph;
            paragraph.Inlines.Clear();
            while (fd.Blocks.LastBlock != paragraph)
                fd.Blocks.Remove(fd.Blocks.LastBlock);
            foreach (Inline inline in textBlock.Inlines)
            {
                if (inline is LineBreak)
                {
                    paragraph = new Paragraph();
                    // Paragraphs after the first are appended after the reused one.
                    fd.Blocks.Add(paragraph);
                }
                else if (inline is Run)
                {
                    paragraph.Inlines.Add(CloneRun(inline as Run));
                }
            }
        }

        /// <summary>
        /// Copies a Run's text plus only the font family, style, weight, foreground and size values
        /// set locally on it. Anything inherited is taken again from the clone's new parent.
        /// TextDecorations is assigned in every case, which makes the source's effective
        /// decorations a local value on the clone.
        /// </summary>
        public static Run CloneRun(Run inline)
        {
            Run run = new Run();
            run.Text = inline.Text;
            if (inline.ReadLocalValue(Inline.FontFamilyProperty) != DependencyProperty.UnsetValue)
                run.FontFamily = inline.FontFamily;
            if (inline.ReadLocalValue(Inline.FontStyleProperty) != DependencyProperty.UnsetValue)
                run.FontStyle = inline.FontStyle;
            if (inline.ReadLocalValue(Inline.FontWeightProperty) != DependencyProperty.UnsetValue)
                run.FontWeight = inline.FontWeight;
            if (inline.ReadLocalValue(Inline.ForegroundProperty) != DependencyProperty.UnsetValue)
                run.Foreground = inline.Foreground;
            if (inline.ReadLocalValue(Inline.FontSizeProperty) != DependencyProperty.UnsetValue)
                run.FontSize = inline.FontSize;
            run.TextDecorations = inline.TextDecorations;
            return run;
        }

        /// <summary>
        /// Empties the TextBlock's inlines. ClearHeaderInlines, ClearFooterInlines,
        /// ClearMarginInlines, ClearContentInlines and ClearTitleInlines below have the same body.
        /// </summary>
        public static void ClearPreviewInlines(TextBlock textBlock, TextBlockTarget target)
        {
            textBlock.Inlines.Clear();
        }

        public static void ClearHeaderInlines(TextBlock textBlock, TextBlockTarget target)
        {
            textBlock.Inlines.Clear();
        }

        public static void ClearFooterInlines(TextBlock textBlock, TextBlockTarget target)
        {
            textBlock.Inlines.Clear();
        }

        public static void ClearMarginInlines(TextBlock textBlock, TextBlockTarget target)
        {
            textBlock.Inlines.Clear();
        }

        public static void ClearContentInlines(TextBlock textBlock, TextBlockTarget target)
        {
            textBlock.Inlines.Clear();
        }

        public static void ClearTitleInlines(TextBlock textBlock, TextBlockTarget target)
        {
            textBlock.Inlines.Clear();
        }

        /// <summary>
        /// Compares relatively: y matches when it lies within 0.01% of |x|. For example, x = 100
        /// accepts y from 99.99 to 100.01. The tolerance comes from x alone, so x = 0 matches only
        /// y = 0.
        /// </summary>
        public static bool AreApproximatelyEqual(double x, double y)
        {
            double ax = Math.Abs(x * 0.0001);
            return Math.Abs(x - y) <= ax;
        }

        /// <summary>
        /// Builds a new PageMarginItem from the page setup's margins and appends it to the list.
        /// ApplyPageSetupMargins does the same to an existing item.
        /// </summary>
        public static void AddCustomMarginPreset(ref System.Collections.Generic.List<PageMarginItem> margins, GrapeCity.Spreadsheet.Printing.IPageSetup pageSetup)
        {
            var localmargin = new PageMarginItem();
            localmargin.Header = ResourceHelper.GetUIElementName(nameof(Properties.Resources.Print_PrintMargins_LastCustomSetting));
            localmargin.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageMarginCustom48.png";
            // Thickness is a struct, so Margins is read into a local copy, edited, and then
            // assigned back.
            var marginsd = localmargin.Margins;
            // Page-setup margins are in inches. The converter is given 96, the same per-inch pixel
            // count that SetMarginPresetValues divides by to build its labels.
            marginsd.Top = GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.TopMargin, 96);
            marginsd.Left = GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.LeftMargin, 96);
            marginsd.Right = GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.RightMargin, 96);
            marginsd.Bottom = GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.BottomMargin, 96);
            localmargin.Margins = marginsd;
            // Header and footer distances are converted the same way and passed with the margins
            // so that all six labels get filled.
            SetMarginPresetValues(localmargin, marginsd,
                GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.HeaderMargin, 96),
                GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.FooterMargin, 96));
            margins.Add(localmargin);
        }

        /// <summary>
        /// Refreshes an existing item with the same header text, icon, margins and labels that
        /// AddCustomMarginPreset gives a new one.
        /// </summary>
        public static void ApplyPageSetupMargins(ref PageMarginItem localmargin, GrapeCity.Spreadsheet.Printing.IPageSetup pageSetup)
        {
            localmargin.Header = ResourceHelper.GetUIElementName(nameof(Properties.Resources.Print_PrintMargins_LastCustomSetting));
            localmargin.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images/PageMarginCustom48.png";
            var marginsd = localmargin.Margins;
            marginsd.Top = GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.TopMargin, 96);
            marginsd.Left = GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.LeftMargin, 96);
            marginsd.Right = GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.RightMargin, 96);
            marginsd.Bottom = GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.BottomMargin, 96);
            localmargin.Margins = marginsd;
            SetMarginPresetValues(localmargin, marginsd,
                GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.HeaderMargin, 96),
                GrapeCity.Spreadsheet.IO.OpenXml.UnitConverter.InchesToPixels(pageSetup.FooterMargin, 96));
        }

        /// <summary>
        /// Stores the pixel margins and the header and footer distances, then writes a label for
        /// each one, rounded to two decimals. Labels are in centimeters when the current region is
        /// metric and in inches otherwise. For example, 48 px is 0.5 in, shown as 0.5" or 1.27 cm.
        /// </summary>
        public static void SetMarginPresetValues(PageMarginItem localmargin, Thickness margins, double header, double footer)
        {
            localmargin.Margins = margins;
            localmargin.HeaderMargin = header;
            localmargin.FooterMargin = footer;
            // RegionInfo.CurrentRegion follows the user's regional settings, and the numbers are
            // joined to their units with current-culture formatting.
            if (System.Globalization.RegionInfo.CurrentRegion.IsMetric)
            {
                localmargin.LeftContent = Math.Round(margins.Left / 96.0 * 2.54, 2) + " cm";
                localmargin.TopContent = Math.Round(margins.Top / 96.0 * 2.54, 2) + " cm";
                localmargin.RightContent = Math.Round(margins.Right / 96.0 * 2.54, 2) + " cm";
                localmargin.BottomContent = Math.Round(margins.Bottom / 96.0 * 2.54, 2) + " cm";
                localmargin.HeaderContent = Math.Round(header / 96.0 * 2.54, 2) + " cm";
                localmargin.FooterContent = Math.Round(footer / 96.0 * 2.54, 2) + " cm";
            }
            else
            {
                localmargin.LeftContent = Math.Round(margins.Left / 96.0, 2) + "\"";
                localmargin.TopContent = Math.Round(margins.Top / 96.0, 2) + "\"";
                localmargin.RightContent = Math.Round(margins.Right / 96.0, 2) + "\"";
                localmargin.BottomContent = Math.Round(margins.Bottom / 96.0, 2) + "\"";
                localmargin.HeaderContent = Math.Round(header / 96.0, 2) + "\"";
                localmargin.FooterContent = Math.Round(footer / 96.0, 2) + "\"";
            }
        }
    }
}
