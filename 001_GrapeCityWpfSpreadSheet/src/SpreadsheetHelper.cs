/*
 * Static helpers for the WPF spreadsheet designer. They load the window icon for the current UI
 * culture, check the text typed into conditional-formatting value fields, and validate an edited
 * cell against its data-validation rule or its bound column type. They also convert boxed numbers,
 * colors and rectangles to the types callers need, and turn a gradient angle into brush start and
 * end points. CheckValidFormula screens the text by value type and passes formula text without its
 * leading '=' to ParseFormula; ThrowInvalidExpression then turns the engine's verdict into a
 * localized ArgumentException. ValidateCell returns its verdict as a MessageBoxResult and may
 * first activate the sheet, change the active pane and set error fields on the workbook's Spread
 * object. GetLinearGradientPoints uses EndPointFromAngle and FindIntersection to clip the angle's
 * direction to the unit square.
 */
using GrapeCity.CalcEngine;
using GrapeCity.Core;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Conditional;
using GrapeCity.Spreadsheet.Data;
using GrapeCity.Spreadsheet.UI;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using static GrapeCity.Wpf.SpreadSheet.UI.ResourceManagers;
using Expression = GrapeCity.CalcEngine.Expression;
using DataValidation = GrapeCity.Spreadsheet.DataValidation;
using Constants = GrapeCity.Wpf.SpreadSheet.UI.ResourceManagers.Constants;
using System.Globalization;
using System.Linq;

namespace GrapeCity.Wpf.SpreadSheet
{
    internal static class SpreadsheetHelper
    {
        /// <summary>
        /// Shorthand for the invariant culture; as a non-readonly static field, any assignment to
        /// it changes what every reader of SpreadsheetHelper.InvariantCulture gets.
        /// </summary>
        internal static CultureInfo InvariantCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Builds the icon from a resource of the SpreadSheetDesigner assembly: app_cn.ico for UI
        /// cultures whose name contains zh, ko or ja, app.ico for all others.
        /// </summary>
        public static BitmapImage GetApplicationIcon()
        {
            var cultureName = Thread.CurrentThread.CurrentUICulture.Name;
            string appIcon = "app.ico";

            // Contains is a substring test on the whole culture name, so zh-CN, zh-TW, ko-KR,
            // ja-JP and the neutral zh all take the alternative icon.
            if (cultureName.Contains("zh") || cultureName.Contains("ko") || cultureName.Contains("ja"))
            {
                appIcon = "app_cn.ico";
            }

            var icon = new BitmapImage();
            string str = "/SpreadSheetDesigner;component/";
            // The relative pack-style URI addresses the assembly's component resources, e.g.
            // /SpreadSheetDesigner;component/app.ico.
            var resourceUri = new Uri(str + appIcon, UriKind.RelativeOrAbsolute);
            var streamInfo = Application.GetResourceStream(resourceUri);
            // StreamSource only takes effect when set between BeginInit and EndInit; EndInit is
            // where the bitmap is built from the stream.
            icon.BeginInit();
            icon.StreamSource = streamInfo.Stream;
            icon.EndInit();
            return icon;
        }

        /// <summary>
        /// Parses bare formula text (callers strip the '=') against a worksheet and a base cell;
        /// expr starts as null so the out parameter is assigned even when Parse produces nothing.
        /// </summary>
        public static void ParseFormula(Worksheet worksheet, string formula, int baseRow, int baseColumn, out Expression expr)
        {
            expr = null;
            var fe = worksheet.Workbook.FormulaEngine;
            // EnterContext and ExitContext bracket Parse; the base cell set here is the position
            // relative references are measured from.
            fe.EnterContext(worksheet, baseRow, baseColumn);
            fe.Parse(formula, out expr, false);
            fe.ExitContext();
        }

        /// <summary>
        /// Checks the text typed for one conditional-formatting value and throws ArgumentException
        /// with a localized message when it is rejected; returning normally means accepted. For
        /// ordinary value types, plain text and a lone '=' pass without parsing, and only longer
        /// text starting with '=' reaches ParseFormula and ThrowInvalidExpression at the end.
        /// </summary>
        public static void CheckValidFormula(Worksheet worksheet, string textValue, int baseRow, int baseColumn, CfValueType type, FormatConditionType cfType, bool ignoreRelative)
        {
            // These value types carry no typed value to check here, so they are accepted before
            // any empty test.
            if (type == CfValueType.Percent || type == CfValueType.NotSpecified || type == CfValueType.Highest || type == CfValueType.Lowest)
            {
                return;
            }
            // An empty percentile is rejected before any type-specific branch.
            if (string.IsNullOrEmpty(textValue) && type == CfValueType.Percentile)
            {
                throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormattingValue.UnaryOrBetween.EnterValueInvalid"));
            }
            // Color scale and data bar stops: a formula is refused outright for ColorScaleDataBar,
            // while for ColorScale it falls through to the formula check at the end.
            if (type == CfValueType.ColorScaleDataBar || type == CfValueType.ColorScale)
            {
                if (textValue.StartsWith("="))
                {
                    if (type == CfValueType.ColorScaleDataBar)
                    {
                        throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormattingValue.ColorScaleDataBar.CannotAddConditionalFormatting"));
                    }
                }
                else
                {
                    IPrimitiveValue value;
                    Expression expr;
                    int error;
                    // ParseInput reads the text as if typed into a cell; only a successful parse
                    // to a Number goes on to the range check.
                    if (UIHelper.ParseInput(worksheet, textValue, null, baseRow, baseColumn, out value, out expr, out error, ParseInputMode.SystemInput) && value != null && value.ValueType == PrimitiveValueType.Number)
                    {
#pragma warning disable CS0618 // 类型或成员已过时
                        if (value.GetNumber(null, true) < 0 || value.GetNumber(null, true) > 100)
                        {
                            throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormattingValue.PercentileType.Exception"));
                        }
#pragma warning restore CS0618 // 类型或成员已过时
                        return;
                    }
                    else
                    {
                        // Non-numeric, non-formula text is refused for ColorScaleDataBar.
                        if (type == CfValueType.ColorScaleDataBar)
                        {
                            throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormattingValue.ColorScaleDataBar.CannotAddConditionalFormatting"));
                        }
                    }
                }
            }
            else
            {
                // Empty text gets one of two messages: the enter-a-valid-value text when
                // ignoreRelative is set and the rule is not a data bar, otherwise the value-empty
                // text.
                if (string.IsNullOrEmpty(textValue))
                {
                    if (ignoreRelative && cfType != FormatConditionType.DataBar)
                    {
                        throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormattingValue.UnaryOrBetween.EnterValueInvalid"));
                    }
                    throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormattingValue.ValueEmpty"));
                }
                // A lone '=' is accepted as it stands, which also keeps Substring(1) below from
                // handing an empty formula to the parser.
                if (textValue.StartsWith("=") && textValue.Length == 1)
                {
                    return;
                }
                else if (!string.IsNullOrEmpty(textValue) && !textValue.StartsWith("="))
                {
                    // Text without a leading '=' is a literal value and needs no formula check;
                    // e.g. 50 or abc are accepted here.
                    return;
                }
                else if ((type == CfValueType.Percentile || type == CfValueType.CellValue) && (!string.IsNullOrEmpty(textValue) && !textValue.StartsWith("=")))
                {
                    return;
                }
            }
            // Reached with text such as =A1*2; the '=' is cut off because ParseFormula expects the
            // bare formula, positioned at baseRow/baseColumn.
            Expression scExpression;
            ParseFormula(worksheet, textValue.Substring(1), baseRow, baseColumn, out scExpression);

            // A null expression means the engine produced nothing for the text, so it is reported
            // as an invalid formula.
            if (scExpression == null)
            {
                throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormattingValue.EnterFormulaInvalid"));
            }
            // A formula that parses can still be refused for what it references or contains.
            ThrowInvalidExpression(worksheet, scExpression, cfType);
        }

        /// <summary>
        /// Walks up the WPF visual tree from obj, testing each ancestor but never obj itself, and
        /// returns the first of type T whose Name equals parentName; a null parentName matches any
        /// T. After the root, GetParent yields null and the null check ends the recursion with
        /// null.
        /// </summary>
        public static T FindFirstVisualParent<T>(DependencyObject obj, string parentName)
            where T : DependencyObject
        {
            if (obj == null)
                return null;

            var parent = VisualTreeHelper.GetParent(obj);
            // The ?? fallback turns a null Name value into an empty string, so ToString is never
            // called on null.
            if (parent != null && parent is T &&
                ((parent.GetValue(FrameworkElement.NameProperty) ?? string.Empty).ToString() == parentName || parentName == null))
                return (T)parent;

            return FindFirstVisualParent<T>(parent, parentName);
        }

        /// <summary>
        /// True only for strings whose first character is '='; null, other types and strings such
        /// as " =A1" with a leading space return false.
        /// </summary>
        public static bool IsFormula(object val)
        {
            return val is string && val.ToString().StartsWith("=");
        }

        #region Data Validation

        /// <summary>
        /// Asks FormatConditions which restriction the parsed expression breaks for this rule type
        /// and throws the matching localized message. DataRestrictions.None returns normally, and
        /// any value not listed gets the generic invalid-formula message.
        /// </summary>
        static void ThrowInvalidExpression(Worksheet worksheet, Expression scExpression, FormatConditionType ruleType)
        {
            var res = FormatConditions.GetDataRestriction(worksheet, scExpression, ruleType);
            switch (res)
            {
                case DataRestrictions.RelativeReference:
                    throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormatting.RelativeReference"));
                case DataRestrictions.ExternalReference:
                    throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormatting.ExternalReference"));
                case DataRestrictions.ArrayOrUnion:
                    throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormatting.ReferenceOperatorsOrArrayConstants"));
                case DataRestrictions.MultiReference:
                    throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormatting.InvalidMultiReference"));
                case DataRestrictions.ConstantError:
                    throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormatting.InvalidReference"));
                case DataRestrictions.UndefiendName:
                    throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormatting.NotFoundNamedRange"));
                case DataRestrictions.Invalid:
                    throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormatting.InvalidFormula"));
                case DataRestrictions.None:
                    return;
                default:
                    throw new ArgumentException(ResourceManagers.ConditionalFormatting.GetString("ConditionalFormatting.InvalidFormula"));
            }
        }

        /// <summary>
        /// Checks the pending value of one cell and returns the verdict: Yes accepts, No rejects,
        /// and Cancel means the user answered a Stop dialog with anything but OK. For Warning and
        /// Information rules the button pressed is returned as is. The cell's built-in rule runs
        /// first; the bound-column type check runs after it when the sheet is data-bound and a
        /// DataValidationTemplate is set. cellValue is passed by ref but only read here.
        /// </summary>
        public static MessageBoxResult ValidateCell(Worksheet worksheet, int row, int column, ref EditingData cellValue)
        {
            var dataValidations = worksheet.DataValidations;
            // The Spread object, reached through the sheet's WpfWorkbook, holds the editing state,
            // pane positions and error fields read and written below.
            UI.WpfWorksheet wpfSheet = worksheet as UI.WpfWorksheet;
            BelnoRex spread = ((UI.WpfWorkbook)wpfSheet.Workbook).Spread;
            var validation = dataValidations[row, column] as BuiltInDataValidation;
            if (validation != null)
            {
                // value is blank but ignoreBlank
                if (validation.IgnoreBlank && (cellValue.Value == null || (cellValue.Value as string) == String.Empty))
                {
                    return MessageBoxResult.Yes;
                }

                // Execute runs the cell's rule; a null value is passed as DataValidation.Null.
                var result = ((ConditionalObjects<DataValidator, DataValidation, DataValidationExecutedResult>)dataValidations).Execute(row, column, cellValue.Value ?? DataValidation.Null);
                // An invalid value with ShowError off is not rejected here; it falls through to
                // the bound-column check.
                if (!result.IsValid && validation != null)
                {
                    // Clears an error left by an earlier bound-column failure before the rule's
                    // own error is shown.
                    spread.editErrorException = null;
                    if (validation.ShowError)
                    {
                        bool changeActiveSheet = false;
                        // The error UI must appear on the sheet being validated, so that sheet is
                        // activated and laid out first; changeActiveSheet records the switch for
                        // the indicator logic below.
                        if (worksheet != spread.ActiveSheet)
                        {
                            worksheet.Activate();
                            spread.UpdateView(true);
                            spread.UpdateLayout();
                            changeActiveSheet = true;
                        }

                        // r and c name the active pane; while editing they are forced to the
                        // editing pane so that GetPane below finds the pane that holds the editor.
                        worksheet.LayoutManager.GetActivePane(out int r, out int c);
                        if (spread.IsEditing)
                        {
                            if (r != spread.EditingPaneRow || c != spread.EditingPaneColumn)
                            {
                                // activepane模式下sheet切换时要设置active pane
                                // 此时定位行列设置为编辑的行列，否则会因GetActivePane无法取到SheetView而抛异常
                                worksheet.LayoutManager.SetActivePane(spread.EditingPaneRow, spread.EditingPaneColumn);
                                (r, c) = (spread.EditingPaneRow, spread.EditingPaneColumn);
                            }
                        }
                        // With a DataValidationTemplate the error is shown inline by the
                        // viewport's DataValidationLayer instead of a message box; only a Stop
                        // rule rejects, Warning and other styles accept.
                        if (spread.DataValidationTemplate != null)
                        {
                            if (spread.IsEditing)
                            {
                                var pane = spread.GetPane(r, c) as SpreadsheetPane;
                                var layer = pane.Viewport.GetLayer<DataValidationLayer>();
                                if (layer != null)
                                {
                                    // After a sheet switch the indicator is hidden and shown again
                                    // so it picks up the new isEditingError value; otherwise the
                                    // layer updates the edit error in place.
                                    if (changeActiveSheet)
                                    {
                                        layer.HideActiveIndicator(false);
                                        // 标志赋值必须在layer.HideActiveIndicator和layer.ShowActiveIndicator之间
                                        spread.isEditingError = validation.AlertStyle == DataValidationErrorStyle.Stop;
                                        layer.ShowActiveIndicator();
                                    }
                                    else
                                    {
                                        layer.UpdateEditError(validation.AlertStyle == DataValidationErrorStyle.Stop, false);
                                    }
                                }
                            }
                            if (validation.AlertStyle == DataValidationErrorStyle.Stop)
                            {
                                return MessageBoxResult.No;
                            }
                            return MessageBoxResult.Yes;
                        }
                        // Message box path: an empty ErrorTitle or ErrorMessage is replaced by the
                        // default title or the localized default message.
                        string title = validation.ErrorTitle;
                        if (string.IsNullOrEmpty(title))
                        {
                            title = Constants.DefaultDialogTitle;
                        }
                        string str = validation.ErrorMessage;
                        if (string.IsNullOrEmpty(str))
                        {
                            str = Strings.GetString("BuiltInDataValidation_DefaultErrorMessage");
                        }
                        MessageBoxButton mbb;
                        MessageBoxImage mbi;
                        MessageBoxResult mbr;
                        // Stop uses OK/Cancel with OK as default, Warning uses Yes/No with No as
                        // default, and any other style uses OK/Cancel with the information icon.
                        switch (validation.AlertStyle)
                        {
                            case DataValidationErrorStyle.Stop:
                                mbb = MessageBoxButton.OKCancel;
                                mbi = MessageBoxImage.Stop;
                                mbr = MessageBoxResult.OK;
                                break;
                            case DataValidationErrorStyle.Warning:
                                mbb = MessageBoxButton.YesNo;
                                mbi = MessageBoxImage.Warning;
                                mbr = MessageBoxResult.No;
                                break;
                            default:
                                mbb = MessageBoxButton.OKCancel;
                                mbi = MessageBoxImage.Information;
                                mbr = MessageBoxResult.OK;
                                break;
                        }
                        var res = MessageBox.Show(str, title, mbb, mbi, mbr);
                        // For Stop, OK turns into No so the value stays rejected, and any other
                        // answer, closing the dialog included, turns into Cancel.
                        if (validation.AlertStyle == DataValidationErrorStyle.Stop)
                        {
                            if (res != MessageBoxResult.OK)
                            {
                                return MessageBoxResult.Cancel;
                            }
                            return MessageBoxResult.No;
                        }
                        // Warning returns Yes or No, and other styles OK or Cancel, straight from
                        // the dialog.
                        return res;
                    }
                }
            }
            // 数据验证下绑定的数据与绑定的数据类型不一致时，显示错误的数据验证提示信息
            if (worksheet.IsBindingData() && spread.DataValidationTemplate != null)
            {
                // Reached when the cell has no built-in rule, the rule passed, or the failed rule
                // has ShowError off.
                var dataManager = worksheet.DataManager;
                var value = cellValue.Value;
                // For a bound column the value is first converted to the column's data type, using
                // the edit's original text and number format, so IsValidValue judges the converted
                // value.
                if (dataManager.IsColumnBound(column))
                {
                    var v = new CellValue();
                    v.SetValue(value);
                    var t = dataManager.GetDataColumnType(column);
                    value = Spreadsheet.Commands.CellEditCommand.TryCorrectValueByColumnType(worksheet, v, t, cellValue.OriginalTex, cellValue.NumberFormatId);
                }
                if (!dataManager.IsValidValue(row, column, value, out var error))
                {
                    // As above, the sheet under validation is activated first, with
                    // PostponeUpdateView cleared before Activate.
                    if (worksheet != spread.ActiveSheet)
                    {
                        spread.PostponeUpdateView = false;
                        worksheet.Activate();
                        spread.UpdateLayout();
                    }
                    worksheet.LayoutManager.GetActivePane(out int r, out int c);
                    if (r != spread.EditingPaneRow || c != spread.EditingPaneColumn)
                    {
                        // activepane模式下sheet切换时要设置active pane
                        // 此时定位行列设置为编辑的行列，否则会因GetActivePane无法取到SheetView而抛异常
                        worksheet.LayoutManager.SetActivePane(spread.EditingPaneRow, spread.EditingPaneColumn);
                    }
                    if (spread.IsEditing)
                    {
                        // Index of the add-new row: RowCount when new rows go at the bottom, 0
                        // when at the top, and -1 when adding is off, which matches no real row.
                        // E.g. with 10 rows and a bottom new row, newRow is 10.
                        int newRow = dataManager.DataAllowAddNew ?
                            dataManager.NewRowPosition == NewRowPosition.Bottom ? worksheet.RowCount : 0 : -1;
                        worksheet.View.GetActiveCell(out int newActiveRow, out int newActiveColumn);
                        // The inline error is drawn only for the cell being edited: the new-row
                        // slot when the new row is selected, otherwise the active cell's row,
                        // always in the active cell's column.
                        bool isActiveCell = (column == newActiveColumn) && ((spread.IsNewRowSelected && row == newRow) ||
                            (!spread.IsNewRowSelected && row == newActiveRow));
                        if (isActiveCell)
                        {
                            worksheet.LayoutManager.GetActivePane(out int paneRow, out int paneCol);
                            var pane = spread.GetPane(paneRow, paneCol) as SpreadsheetPane;
                            spread.editErrorException = error;
                            pane.Viewport.DataValidationLayer.UpdateEditError(true, false);
                        }
                    }
                    // A type mismatch is rejected whether or not the inline error was drawn.
                    return MessageBoxResult.No;
                }
            }
            return MessageBoxResult.Yes;
        }

        #endregion Data Validation


        /// <summary>
        /// True only for a boxed number of one of the listed types that equals zero; null, strings,
        /// bool, char and any other type give false. Each test matches the exact boxed type; -0.0
        /// counts as zero and NaN does not.
        /// </summary>
        internal static bool IsZero(object value)
        {
            if (value is double doubleValue)
            {
                return doubleValue == 0;
            }
            if (value is int intValue)
            {
                return intValue == 0;
            }
            if (value is long longValue)
            {
                return longValue == 0;
            }
            if (value is decimal decimalValue)
            {
                return decimalValue == 0;
            }
            if (value is float floatValue)
            {
                return floatValue == 0;
            }
            if (value is sbyte sbyteValue)
            {
                return sbyteValue == 0;
            }
            if (value is byte byteValue)
            {
                return byteValue == 0;
            }
            if (value is short shortValue)
            {
                return shortValue == 0;
            }
            if (value is ushort ushortValue)
            {
                return ushortValue == 0;
            }
            if (value is uint uintValue)
            {
                return uintValue == 0;
            }
            if (value is ulong ulongValue)
            {
                return ulongValue == 0;
            }
            return false;
        }
        /// <summary>
        /// Widens a boxed number to double, or returns double.NaN for null and non-numeric types,
        /// so callers can test the result with double.IsNaN. long and ulong values above 2^53 and
        /// decimals with many digits are rounded to the nearest double.
        /// </summary>
        internal static double GetNumericValue(object value)
        {
            if (value is double doubleValue)
            {
                return doubleValue;
            }
            if (value is int intValue)
            {
                return intValue;
            }
            if (value is long longValue)
            {
                return longValue;
            }
            if (value is decimal decimalValue)
            {
                return Convert.ToDouble(decimalValue);
            }
            if (value is float floatValue)
            {
                return floatValue;
            }
            if (value is sbyte sbyteValue)
            {
                return sbyteValue;
            }
            if (value is byte byteValue)
            {
                return byteValue;
            }
            if (value is short shortValue)
            {
                return shortValue;
            }
            if (value is ushort ushortValue)
            {
                return ushortValue;
            }
            if (value is uint uintValue)
            {
                return uintValue;
            }
            if (value is ulong ulongValue)
            {
                return ulongValue;
            }
            return double.NaN;
        }

        /// <summary>
        /// Resolves a spreadsheet color to ARGB through the workbook's ColorManager, then builds
        /// the WPF Color from that resolved value.
        /// </summary>
        public static System.Windows.Media.Color ToPlatformColor(this GrapeCity.Spreadsheet.Color color, GrapeCity.Spreadsheet.Workbook workbook)
        {
            color = workbook.WorkbookSet.ColorManager.ToArgbColor(workbook, color);
            // Three resolved values map to the named WPF colors Black, White and Transparent;
            // every other value is rebuilt from the resolved A, R, G and B components.
            switch (color.ToIndexedColor())
            {
                case -16777216: return System.Windows.Media.Colors.Black;
                case -1: return System.Windows.Media.Colors.White;
                case 0: return System.Windows.Media.Colors.Transparent;
                default: return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            }
        }

        /// <summary>
        /// Builds a new solid Fill on each call from the theme's Light1 color and indexed color 56.
        /// </summary>
        public static GrapeCity.Spreadsheet.Fill CreateDefaultCellFill()
        {
            return new GrapeCity.Spreadsheet.Fill(
                Spreadsheet.PatternType.Solid,
                GrapeCity.Spreadsheet.Color.FromThemeColor(ThemeColors.Light1, 0),
                GrapeCity.Spreadsheet.Color.FromIndexedColor(56, 0));
        }

        /// <summary>
        /// Converts a gradient angle in degrees into StartPoint and EndPoint in the unit square of
        /// relative WPF brush coordinates, where y grows downward so larger angles turn clockwise.
        /// The start is the corner the direction leaves from, and the end is where a line from that
        /// corner along the angle meets the far edge. The 45, 135, 225 and 315 thresholds that pick
        /// the edge assume degree lies in 0..360.
        /// </summary>
        internal static void GetLinearGradientPoints(double degree,
                                                     out Point startPoint, out Point endPoint)
        {
            startPoint = new Point(0, 0);
            // The raw direction is the unit vector (cos, sin) of the angle.
            endPoint = EndPointFromAngle(degree);
            // Components within 1e-12 of 0 or ±1 are snapped so the sign tests below see exact
            // values; e.g. at 180 degrees sin is about 1.2e-16, becomes 0, and the Y >= 0 branch
            // is taken.
            if (Math.Abs(endPoint.X) < 1e-12)
                endPoint.X = 0;
            else if (Math.Abs(endPoint.X) > 1 - 1e-12)
                endPoint.X = Math.Sign(endPoint.X);
            if (Math.Abs(endPoint.Y) < 1e-12)
                endPoint.Y = 0;
            else if (Math.Abs(endPoint.Y) > 1 - 1e-12)
                endPoint.Y = Math.Sign(endPoint.Y);
            // Each quadrant starts at the corner opposite the direction and shifts the raw vector
            // onto that corner before clipping.
            if (endPoint.X < 0)
            {
                // 180..270 degrees: start at (1,1), clipped to the left edge up to 225 and to the
                // top edge beyond. E.g. 200 degrees shifts to (0.060, 0.658), and the line meets
                // x=0 at y of about 0.636, giving end (0, 0.636).
                if (endPoint.Y < 0)
                {
                    startPoint = new Point(1, 1);
                    endPoint = new Point(1 + endPoint.X, 1 + endPoint.Y);
                    Point point;
                    if (degree <= 225)
                    {
                        point = FindIntersection(startPoint, endPoint,
                                                 new Point(0, 0), new Point(0, 1));
                    }
                    else
                    {
                        point = FindIntersection(startPoint, endPoint,
                                                 new Point(0, 0), new Point(1, 0));
                    }
                    // A NaN point means the two lines were parallel; the shifted end point is then
                    // kept.
                    if (!double.IsNaN(point.X))
                    {
                        endPoint = point;
                        return;
                    }
                }
                else
                {
                    // 90..180 degrees: start at (1,0), clipped to the bottom edge y=1 up to 135
                    // and to the left edge beyond. E.g. 120 degrees shifts to (0.5, 0.866) and
                    // ends at about (0.423, 1); 180 degrees ends at (0, 0).
                    startPoint = new Point(1, 0);
                    endPoint = new Point(1 + endPoint.X, endPoint.Y);
                    Point point;
                    if (degree <= 135)
                    {
                        point = FindIntersection(startPoint, endPoint,
                                                 new Point(0, 1), new Point(1, 1));
                    }
                    else
                    {
                        point = FindIntersection(startPoint, endPoint,
                                                 new Point(0, 0), new Point(0, 1));
                    }
                    if (!double.IsNaN(point.X))
                    {
                        endPoint = point;
                        return;
                    }
                }
            }
            else
            {
                if (endPoint.Y < 0)
                {
                    // 270..360 degrees: start at (0,1), clipped to the top edge y=0 up to 315 and
                    // to the right edge beyond. E.g. 300 degrees shifts to (0.5, 0.134) and ends
                    // at about (0.577, 0).
                    startPoint = new Point(0, 1);
                    endPoint = new Point(endPoint.X, 1 + endPoint.Y);
                    Point point;
                    if (degree <= 315)
                    {
                        point = FindIntersection(startPoint, endPoint,
                                                 new Point(0, 0), new Point(1, 0));
                    }
                    else
                    {
                        point = FindIntersection(startPoint, endPoint,
                                                 new Point(1, 0), new Point(1, 1));
                    }
                    if (!double.IsNaN(point.X))
                    {
                        endPoint = point;
                        return;
                    }
                }
                else
                {
                    // 0..90 degrees: start at the origin with the unshifted direction, clipped to
                    // the right edge up to 45 and to the bottom edge beyond. E.g. 30 degrees gives
                    // direction (0.866, 0.5) and end about (1, 0.577); 0 degrees ends at (1, 0).
                    startPoint = new Point(0, 0);
                    Point point;
                    if (degree <= 45)
                    {
                        point = FindIntersection(startPoint, endPoint,
                                                 new Point(1, 0), new Point(1, 1));
                    }
                    else
                    {
                        point = FindIntersection(startPoint, endPoint,
                                                 new Point(0, 1), new Point(1, 1));
                    }
                    if (!double.IsNaN(point.X))
                    {
                        endPoint = point;
                    }
                }
            }
        }

        /// <summary>
        /// Converts degrees to radians and returns (cos, sin); e.g. 90 gives about (6e-17, 1),
        /// which is why the caller snaps tiny components.
        /// </summary>
        private static Point EndPointFromAngle(double angle)
        {
            angle = angle * (1 / 180.0) * Math.PI;
            return new Point(Math.Cos(angle), Math.Sin(angle));
        }

        /// <summary>
        /// Intersects the infinite lines through s1-e1 and s2-e2, writing each as a*x + b*y = c and
        /// solving by Cramer's rule, so the point may lie beyond either segment. Parallel or
        /// coincident lines give det 0 and a NaN point. E.g. (0,0)-(0.866,0.5) against (1,0)-(1,1):
        /// a1=0.5, b1=-0.866, c1=0, a2=1, b2=0, c2=1, det=0.866, so x=1 and y=0.577.
        /// </summary>
        private static Point FindIntersection(Point s1, Point e1, Point s2, Point e2)
        {
            double a1 = e1.Y - s1.Y;
            double b1 = s1.X - e1.X;
            double c1 = a1 * s1.X + b1 * s1.Y;

            double a2 = e2.Y - s2.Y;
            double b2 = s2.X - e2.X;
            double c2 = a2 * s2.X + b2 * s2.Y;

            double det = a1 * b2 - a2 * b1;

            if (det != 0)
            {
                var x = (b2 * c1 - b1 * c2) / det;
                var y = (a1 * c2 - a2 * c1) / det;
                return new Point(x, y);
            }
            return new Point(double.NaN, double.NaN);
        }

        /// <summary>
        /// Copies position and size one to one; a negative width or height makes the WPF Rect
        /// constructor throw ArgumentException.
        /// </summary>
        internal static System.Windows.Rect ToWpfRect(this GrapeCity.Drawing.Rectangle rectangle)
        {
            return new System.Windows.Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
    }
}
