// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet.IO.Exchangeable;
using GrapeCity.Spreadsheet.IO.OpenXml;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// The named cell styles of a workbook and the formats cells are drawn with. The Normal style
    /// is the ClosedXML workbook's default style.
    /// </summary>
    public partial class Styles : IStyles, IExtensibleObject<Styles>
    {
        private readonly Workbook _workbook;
        private readonly List<Style> _items = new List<Style>();
        private ExtensionCollection<Styles> _extensions;

        public Styles(Workbook workbook)
        {
            _workbook = workbook;
            foreach (BuiltInStyle builtIn in System.Enum.GetValues(typeof(BuiltInStyle)))
            {
                _items.Add(new Style(this, BuiltInStyles.NameOf(builtIn), true, builtIn == BuiltInStyle.Normal ? null : BuiltInStyles.FormatOf(builtIn)));
            }
        }

        public IStyle this[BuiltInStyle builtIn]
        {
            get { return this[BuiltInStyles.NameOf(builtIn)]; }
        }

        public Workbook Workbook
        {
            get { return _workbook; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public IStyle this[int index]
        {
            get { return _items[index]; }
        }

        public IStyle this[string name]
        {
            get { return _items.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        ExtensionCollection<Styles> IExtensibleObject<Styles>.Extensions
        {
            get { return _extensions ?? (_extensions = new ExtensionCollection<Styles>(this)); }
        }

        /// <summary>Adds a named style with the format of the style named basedOn (or the Normal format).</summary>
        public IStyle Add(string name, string basedOn = null)
        {
            Style source = basedOn == null ? null : this[basedOn] as Style;
            return Add(name, source?.Format);
        }

        private IStyle Add(string name, StyleFormat format)
        {
            if (this[name] != null)
            {
                throw new ArgumentException("A style named '" + name + "' already exists.", nameof(name));
            }
            var style = new Style(this, name, false, format?.Clone() ?? new StyleFormat());
            _items.Add(style);
            return style;
        }

        /// <summary>Adds again a custom style the extension part kept, from what <see cref="Style.ToXml"/> wrote.</summary>
        internal void ReadStyle(XElement element)
        {
            // A built-in style of that name had been deleted before the custom one was made under it.
            (this[(string)element.Attribute("name")] as Style)?.Delete();
            var style = (Style)Add((string)element.Attribute("name"), new StyleFormat
            {
                NumberFormat = (NumberFormat)TableStyleElement.FieldsFromXml(element.Element("numberFormat"), typeof(NumberFormat)),
                Font = (Font)TableStyleElement.FieldsFromXml(element.Element("font"), typeof(Font)),
                Fill = (Fill)TableStyleElement.FieldsFromXml(element.Element("fill"), typeof(Fill)),
                Border = (Border)TableStyleElement.FieldsFromXml(element.Element("border"), typeof(Border)),
                Alignment = (Alignment)TableStyleElement.FieldsFromXml(element.Element("alignment"), typeof(Alignment)),
                Protection = (Protection)TableStyleElement.FieldsFromXml(element.Element("protection"), typeof(Protection)),
            });
            style.IncludeNumber = (bool)element.Attribute("includeNumber");
            style.IncludeFont = (bool)element.Attribute("includeFont");
            style.IncludeAlignment = (bool)element.Attribute("includeAlignment");
            style.IncludeBorder = (bool)element.Attribute("includeBorder");
            style.IncludePatterns = (bool)element.Attribute("includePatterns");
            style.IncludeProtection = (bool)element.Attribute("includeProtection");
        }

        internal void Remove(Style style)
        {
            if (style.BuiltIn && style.Name == "Normal")
            {
                throw new InvalidOperationException("The Normal style cannot be deleted.");
            }
            _items.Remove(style);
            // Its cells keep their format under the Normal style, so a style added later under its name leaves them as they are.
            foreach (Worksheet sheet in _workbook.Worksheets)
            {
                sheet.RestoreStyleNames(sheet.CopyStyleNames().Where(e => e.Name != style.Name).ToList());
            }
        }

        /// <summary>How many built-in styles lead the collection; user styles follow.</summary>
        public int BuiltInVisibleCount
        {
            get { return _items.Count(s => s.BuiltIn); }
        }

        /// <summary>True for a style kept out of style galleries.</summary>
        public static bool IsHidden(IStyle style)
        {
            return style is Style own && own.Hidden;
        }

        /// <summary>Lays the parts set in source (those its Applyment names) over target.</summary>
        public static void Composite(ref StyleFormat target, ref StyleFormat source)
        {
            var result = target?.Clone() ?? new StyleFormat();
            if (source == null)
            {
                target = result;
                return;
            }
            var parts = source.Applyment;
            if ((parts & StyleFormatApplyment.NumberFormat) != 0 && !source.NumberFormat.IsEmpty()) result.NumberFormat = source.NumberFormat;
            if ((parts & StyleFormatApplyment.Alignment) != 0 && !source.Alignment.IsEmpty()) result.Alignment = source.Alignment;
            if ((parts & StyleFormatApplyment.Font) != 0 && !source.Font.IsEmpty()) result.Font = result.Font.Merge(source.Font);
            if ((parts & StyleFormatApplyment.Border) != 0 && !source.Border.IsEmpty()) result.Border = source.Border;
            if ((parts & StyleFormatApplyment.Interior) != 0 && !source.Fill.IsEmpty()) result.Fill = source.Fill;
            if ((parts & StyleFormatApplyment.Protection) != 0 && !source.Protection.IsEmpty()) result.Protection = source.Protection;
            target = result;
        }

        /// <summary>Lays a conditional format's fill over a cell fill: only the colors it sets replace.</summary>
        public static void CompositeCfFill(ref Fill target, Fill source)
        {
            if (source.IsEmpty())
            {
                return;
            }
            if (source.HasGradientEffect || target.IsEmpty() || source.PatternType != PatternType.None)
            {
                target = source;
                return;
            }
            var result = target;
            if (!source.BackgroundColor.IsEmpty()) result.BackgroundColor = source.BackgroundColor;
            if (!source.PatternColor.IsEmpty()) result.PatternColor = source.PatternColor;
            target = result;
        }

        /// <summary>Changes a named style's format (adding the style when it is new) and gives it to the cells that use it.</summary>
        public void Modify(string name, StyleFormat format, bool builtIn)
        {
            var style = this[name] as Style;
            if (style == null)
            {
                style = (Style)Add(name, format);
            }
            else
            {
                style.SetFormat(format.Clone());
            }
            foreach (var sheet in _workbook.Worksheets)
            {
                ((Worksheet)sheet).ReapplyStyle(style);
            }
        }

        /// <summary>The workbook's default format, which unformatted cells show.</summary>
        public StyleFormat NormalStyle
        {
            get
            {
                var format = XlStyles.ToStyleFormat(_workbook.Xl.Style);
                format.StyleName = "Normal";
                return format;
            }
        }

        /// <summary>Pixels one indent level moves text.</summary>
        public int PixelsPerIndent
        {
            get { return 9; }
        }

        /// <summary>
        /// The format a cell (row -1: a column's, column -1: a row's) is drawn with; false when it
        /// is the Normal format.
        /// </summary>
        public bool GetRenderStyle(Worksheet worksheet, int row, int column, CellRenderOptions options, out CfExecutedResult result)
        {
            IXLStyle style;
            if (row < 0 && column < 0)
            {
                style = worksheet.Xl.Style;
            }
            else if (row < 0)
            {
                style = worksheet.Xl.Column(column + 1).Style;
            }
            else if (column < 0)
            {
                style = worksheet.Xl.Row(row + 1).Style;
            }
            else
            {
                style = worksheet.Xl.Cell(row + 1, column + 1).Style;
            }
            var format = XlStyles.ToStyleFormat(style);
            if (row >= 0 && column >= 0 && worksheet.GetGradient(row, column) != null)
            {
                format.Fill = new Fill(worksheet.GetGradient(row, column));
            }
            if (row >= 0 && column >= 0)
            {
                format.NumberFormat = new NumberFormat(format.NumberFormat.FormatCode) { CellType = worksheet.GetCellType(row, column) };
                format.StyleName = worksheet.GetStyleName(row, column);
            }
            result = new CfExecutedResult { Format = format, Icon = CfIcon.NoIcon };
            if (row >= 0 && column >= 0 && (options & CellRenderOptions.IgnoreConditionalFormats) == 0)
            {
                ApplyConditions(worksheet, row, column, ref result);
            }
            return !SameAsNormal(result.Format);
        }

        /// <summary>
        /// Lays the formats of the sheet's matching conditional-format rules over the cell's, the
        /// first-added rule last so that it wins; an icon-set rule gives its icon.
        /// </summary>
        private static void ApplyConditions(Worksheet worksheet, int row, int column, ref CfExecutedResult result)
        {
            var conditions = worksheet.FormatConditionList;
            for (int i = conditions.Count - 1; i >= 0; i--)
            {
                FormatCondition condition = conditions[i];
                if (!condition.AppliesToCell(row, column))
                {
                    continue;
                }
                if (condition.Type == FormatConditionType.IconSet)
                {
                    CfIcon icon = condition.GetIcon(row, column);
                    if (icon != CfIcon.NoIcon)
                    {
                        result.Icon = icon;
                        result.IconSetRule = new IconSetCfRule { ShowIconOnly = condition.ShowIconOnly };
                    }
                }
                else if (condition.Type == FormatConditionType.ColorScale)
                {
                    Color? color = condition.GetColorScaleColor(row, column);
                    if (color.HasValue)
                    {
                        StyleFormat format = result.Format.Clone();
                        format.Fill = new Fill(PatternType.Solid, Color.Empty, color.Value);
                        result.Format = format;
                    }
                }
                else if (condition.Type == FormatConditionType.DataBar)
                {
                    if (worksheet.Xl.Cell(row + 1, column + 1).Value.IsUnifiedNumber)
                    {
                        result.DatabarRule = new DatabarCfRule
                        {
                            ShowValue = !condition.ShowBarOnly,
                            Ratio = condition.GetDatabarRatio(row, column),
                            Color = condition.BarColor.Color,
                        };
                    }
                }
                else if (condition.Matches(row, column))
                {
                    StyleFormat format = result.Format.Clone();
                    StyleFormat cf = condition.Format ?? StyleFormat.Empty;
                    if (!cf.Font.IsEmpty()) format.Font = format.Font.Merge(cf.Font);
                    if (!cf.NumberFormat.IsEmpty()) format.NumberFormat = cf.NumberFormat;
                    if (!cf.Border.IsEmpty()) format.Border = cf.Border;
                    Fill fill = format.Fill;
                    CompositeCfFill(ref fill, cf.Fill);
                    format.Fill = fill;
                    result.Format = format;
                }
            }
        }

        private bool SameAsNormal(StyleFormat format)
        {
            var normal = NormalStyle;
            return format.NumberFormat.FormatCode == normal.NumberFormat.FormatCode && format.NumberFormat.CellType == null && format.Font == normal.Font
                && format.Fill == normal.Fill && format.Border == normal.Border && format.Alignment == normal.Alignment;
        }

        /// <summary>
        /// The format shared by every cell of a block; isCommon is false when the cells differ
        /// (the first cell's format is given then).
        /// </summary>
        public static StyleFormat GetCommonStyle(Worksheet worksheet, int row, int column, int row2, int column2, out bool? isCommon, bool includeCellType)
        {
            var first = XlStyles.ToStyleFormat(worksheet.Xl.Cell(row + 1, column + 1).Style);
            isCommon = true;
            long count = (long)(row2 - row + 1) * (column2 - column + 1);
            var cells = worksheet.Xl.Range(row + 1, column + 1, row2 + 1, column2 + 1).Cells(count > 65536);
            foreach (var cell in cells.Take(65536))
            {
                var format = XlStyles.ToStyleFormat(cell.Style);
                if (format.Font != first.Font || format.Fill != first.Fill || format.Border != first.Border || format.Alignment != first.Alignment
                    || format.NumberFormat.FormatCode != first.NumberFormat.FormatCode)
                {
                    isCommon = false;
                    break;
                }
            }
            if (includeCellType)
            {
                first.NumberFormat = new NumberFormat(first.NumberFormat.FormatCode) { CellType = worksheet.GetCellType(row, column) };
            }
            return first;
        }

        /// <summary>The format a named style gives.</summary>
        public StyleFormat GetStyleFormat(IStyle style)
        {
            return (style as Style)?.Format.Clone() ?? new StyleFormat();
        }

        /// <summary>Fills the parts a format leaves unset from the Normal style.</summary>
        public void Normalize(ref StyleFormat format)
        {
            var result = new CfExecutedResult { Format = format };
            Normalize(ref result);
            format = result.Format;
        }

        /// <summary>Fills the parts a render result leaves unset from the Normal style.</summary>
        public void Normalize(ref CfExecutedResult result)
        {
            var normal = NormalStyle;
            var format = result.Format?.Clone() ?? new StyleFormat();
            if (format.Font.IsEmpty()) format.Font = normal.Font;
            else format.Font = normal.Font.Merge(format.Font);
            if (format.Fill.IsEmpty()) format.Fill = normal.Fill;
            if (format.Border.IsEmpty()) format.Border = normal.Border;
            if (format.NumberFormat.IsEmpty()) format.NumberFormat = normal.NumberFormat;
            if (format.Protection.IsEmpty()) format.Protection = normal.Protection;
            result.Format = format;
        }

        /// <summary>True when the fill draws like the Normal style's (nothing or the same pattern).</summary>
        public bool IsSameAsNormalFill(ref Fill fill)
        {
            return fill.IsEmpty() || fill.IsNoFill() || fill == NormalStyle.Fill;
        }

        public Fill CreateGradientFill(GradientFillEffect effect)
        {
            return new Fill(effect);
        }

        public GradientFillEffect GetGradientEffect(Fill fill)
        {
            return fill.GradientEffect;
        }

        /// <summary>A table style name not yet used in the workbook: the name, else the name with 1, 2, ...</summary>
        public string GenerateUniqueTableStyleName(string baseName)
        {
            var names = new HashSet<string>(_workbook.TableStyles.Select(s => s.Name), StringComparer.OrdinalIgnoreCase);
            if (!names.Contains(baseName))
            {
                return baseName;
            }
            for (int i = 1; ; i++)
            {
                if (!names.Contains(baseName + i))
                {
                    return baseName + i;
                }
            }
        }

        /// <summary>The pen width in pixels a border line style is drawn with.</summary>
        public static float GetBorderLineWidth(BorderLineStyle style)
        {
            switch (style)
            {
                case BorderLineStyle.None:
                case BorderLineStyle.Empty:
                    return 0f;
                case BorderLineStyle.Medium:
                case BorderLineStyle.MediumDashed:
                case BorderLineStyle.MediumDashDot:
                case BorderLineStyle.MediumDashDotDot:
                case BorderLineStyle.SlantedDashDot:
                    return 2f;
                case BorderLineStyle.Thick:
                case BorderLineStyle.Double:
                    return 3f;
                default:
                    return 1f;
            }
        }

        /// <summary>The height in pixels an auto-fitted row needs for a font, as the view measures it.</summary>
        internal int GetAutoFitRowHeight(Font font)
        {
            return GetPreferredRowHeight(ref font, true);
        }

        /// <summary>Height in pixels a row needs for a font; the base gives 4/3 of the point size plus padding.</summary>
        protected virtual int GetPreferredRowHeight(ref Font font, bool autoFit = false)
        {
            double size = font.Size > 0 ? font.Size : 11;
            return (int)Math.Ceiling(size * 96.0 / 72.0 * 1.25);
        }

        /// <summary>Width in pixels of the row header when nothing else decides it.</summary>
        protected virtual int GetDefaultRowHeaderWidth()
        {
            return 35;
        }

        /// <summary>Makes the extension a saved package names by key; the base knows none.</summary>
        protected virtual IExtension<Styles> CreateExtension(XmlReader reader, ImportContext context, Guid key)
        {
            return null;
        }

        /// <summary>The extension of a key read from a saved package, made by <see cref="CreateExtension"/>.</summary>
        internal IExtension<Styles> CreateExtensionFor(XmlReader reader, ImportContext context, Guid key)
        {
            return CreateExtension(reader, context, key);
        }

        public IEnumerator<IStyle> GetEnumerator()
        {
            return _items.Cast<IStyle>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Brings in the styles of another workbook. A style this workbook lacks is added; one of
        /// the same name is replaced (Yes), kept (No), or the merge stops there (Cancel).
        /// </summary>
        public void Merge(IWorkbook source, YesNoCancel whenSameName)
        {
            foreach (Style style in source.Styles._items.ToList())
            {
                if (this[style.Name] != null)
                {
                    if (whenSameName == YesNoCancel.Cancel)
                    {
                        return;
                    }
                    if (whenSameName == YesNoCancel.No)
                    {
                        continue;
                    }
                }
                Modify(style.Name, style.Format, style.BuiltIn);
                var own = (Style)this[style.Name];
                own.Hidden = style.Hidden;
                own.IncludeNumber = style.IncludeNumber;
                own.IncludeFont = style.IncludeFont;
                own.IncludeAlignment = style.IncludeAlignment;
                own.IncludeBorder = style.IncludeBorder;
                own.IncludePatterns = style.IncludePatterns;
                own.IncludeProtection = style.IncludeProtection;
            }
        }
    }
}
