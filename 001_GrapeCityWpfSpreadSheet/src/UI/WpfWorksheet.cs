using System;
using GrapeCity.CalcEngine;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.Controls.Sheet;
using GrapeCity.Wpf.SpreadSheet.Shapes;


#if GC
using SRCategoryAttribute = System.ComponentModel.CategoryAttribute;
using SRDescriptionAttribute = System.ComponentModel.DescriptionAttribute;
#endif

namespace GrapeCity.Wpf.SpreadSheet.UI
{
    internal sealed class WpfWorksheet : Worksheet
    {
        PaintingContext _fittingContext;
        
        public WpfWorksheet(string name, WorksheetType sheetType, Factory factory)
            : base(name, sheetType, factory)
        {
        }

        protected override int GetPreferredCellSize(int row, int column, ref CfExecutedResult cfResult, object cellValue, double fixedSize, bool preferHeight)
        {
            WpfWorkbook workbook = (WpfWorkbook)Workbook;
            CellTypeBase cellType = cfResult.Format.NumberFormat.CellType as CellTypeBase;
            if (cellType == null)
            {
                // a cell type that is not one of ours is not measured.
                if (cfResult.Format.NumberFormat.CellType != null)
                    return 0;
                cellType = workbook.UniversalCellType;
            }

            const double EPSILON = 1.0;
            int result;
            if (preferHeight)
            {
                if (cellValue == null)
                {
                    if (cfResult.Format.Alignment.TextRotation != 0)
                        return 0;

                    cellValue = "1Ag";
                }

                result = cellType.GetPreferredHeight(_fittingContext, cellValue, ref cfResult, fixedSize - EPSILON) + 1;
                if (result < 17)
                {
                    Tables tables = Tables;
                    if (tables.Count > 0)
                    {
                        Table table = tables.Find(row, column);
                        if (table is not null)
                        {
                            if(!(table.ShowAutoFilterDropDown && table.Range.Row == row))
                                goto Done;
                            // Original Excel might have a bug. Autofit when TextRotation is 90 or 270 does not consider AutoFilter-Button,
                            // but it considers the button when TextRotation is 255.
                            // This corresponds to such bug.
                            result = 17;
                        }
                    }
                    AutoFilter autoFilter = AutoFilter;
                    if(autoFilter is not null)
                    {
                        var range = autoFilter.Range;
                        if (range.Row >= 0 && range.Row == row && range.Column <= column && column <= range.Column2)
                            result = 17;
                    }
                }
            }
            else
            {
                // ignore only "IconOnly", but Excel DataBar show the bar(I guess, due to that the size is so large).
                // So, hide only "ShowValue".
                IconSetCfRule rule = cfResult.Format.Alignment.TextRotation != 0 ? null : cfResult.IconSetRule;
                if (rule != null && rule.ShowIconOnly)
                {
                    return 0;
                }
                DatabarCfRule dbRule = cfResult.DatabarRule;
                if(dbRule != null && !dbRule.ShowValue)
                {
                    return 0;
                }

                result = cellType.GetPreferredWidth(_fittingContext, cellValue, ref cfResult, fixedSize - EPSILON);

                bool isUserCellType = (cellType != workbook.UniversalCellType) && !(cellType is UniversalCellType);
                if(result > 0)
                {
                    result++;
                    if(isUserCellType && cfResult.IconSetRule != null)
                    {
                        if(cfResult.Icon.IconSet < IconSetStyles.Three_TrafficLights1)
                        {
                            // in Icon width + padding + space + padding of GetPreferredWidth
                            double cfIconWidth = _fittingContext.Spread.SharedObjects.GetCfIconWidth(_fittingContext, cfResult.Format.Font.Size, isInLinearWidth: true) / _fittingContext.ZoomScale;
                            result += (int)(Math.Ceiling(cfIconWidth));
                        }
                    }
                }

                var alignment = cfResult.Format.Alignment;
                bool adjust = isUserCellType;
                if (!adjust)
                {
                    if (alignment.HAlignment == HorizontalAlignment.General)
                    {
                        if (alignment.TextRotation == 0)
                        {
                            if (CalcHelper.IsNumericValue(cellValue))
                            {
                                var formatter = cfResult.Format.NumberFormat.GetFormatter(Workbook, WorkbookSet.Culture);
                                if (cellValue is CalcError)
                                {
                                    if(formatter == null || formatter.IsGeneral())
                                    {
                                        adjust = true;
                                        alignment.HAlignment = HorizontalAlignment.Center;
                                    }
                                }
                                else if(formatter == null || !formatter.IsGeneral())
                                {
                                    adjust = true;
                                }

                            }
                            else
                            {
                                adjust = true;
                                // specific case for the type bool. bool doesn't ignore Autofilter-button.
                                if (cellValue is bool)
                                    alignment.HAlignment = HorizontalAlignment.Center;
                            }
                        }
                        else if (alignment.TextRotation != 90)
                        {
                            adjust = true;
                        }
                    }
                    else if (alignment.HAlignment != HorizontalAlignment.Right)
                    {
                        adjust = true;
                    }
                }

                if (adjust)
                {
                    Tables tables = Tables;
                    if (tables.Count > 0)
                    {
                        Table table = tables.Find(row, column);
                        if(table is not null)
                        {
                            if(!(table.ShowAutoFilterDropDown && table.Range.Row == row))
                                goto Done;
                            result = AdjustWithFilterButton(ref alignment, result);
                            goto Done;
                        }
                    }
                    AutoFilter autoFilter = AutoFilter;
                    if (autoFilter is not null)
                    {
                        var range = autoFilter.Range;
                        if (range.Row >= 0 && range.Row == row && range.Column <= column && column <= range.Column2)
                            result = AdjustWithFilterButton(ref alignment, result);
                    }
                }
            }
        Done:
            return result;
        }

        // autofit with AutofilterButton
        int AdjustWithFilterButton(ref Alignment alignment, int size)
        {
            switch (alignment.HAlignment)
            {
                case HorizontalAlignment.Center:
                case HorizontalAlignment.Fill:
                case HorizontalAlignment.Justify:
                case HorizontalAlignment.Distributed:
                    return size + 34;

                case HorizontalAlignment.General:
                    if(alignment.TextRotation == 255)
                        return size + 34;
                    break;
            }

            return size + 17;
        }

        protected override bool AutoFitRow(int row, int row2, bool includeCustomSize, bool includeHidden = true)
        {
            _fittingContext = new PaintingContext(((WpfWorkbook)Workbook).Spread, this);

            bool calculated = base.AutoFitRow(row, row2, includeCustomSize, includeHidden);

            _fittingContext = null;

            return calculated;
        }

        protected override bool AutoFitColumn(int column, int column2, bool includeCustomSize, bool includeHidden = true)
        {
            _fittingContext = new PaintingContext(((WpfWorkbook)Workbook).Spread, this);

            bool calculated = base.AutoFitColumn(column, column2, includeCustomSize, includeHidden);

            _fittingContext = null;

            return calculated;
        }
        
    }
}
