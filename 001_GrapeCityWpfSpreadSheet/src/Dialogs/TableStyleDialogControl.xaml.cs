/*
 * Lets the user build or edit a table style on a private preview spreadsheet, and writes nothing
 * to the real workbook until Execute runs. The constructor fills a fixed 13-entry element list and
 * builds a small preview sheet with one table. Assigning TableStyle then creates or derives the
 * preview style and binds each list entry to its element. The Format and Clear buttons and the
 * stripe-size combo box all write to _tableStylePreview, then refresh the preview table and the
 * summary text. Execute checks the name, collects each element's format and stripe size, and runs
 * a single TableStyleCommand on the real workbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using System.Resources;
using GrapeCity.Wpf.SpreadSheet.UI;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
   internal partial class TableStyleDialogControl : UserControl, IDialogControl
   {
      /// <summary>
      /// The real workbook: names are checked against it, and the final command is run on it.
      /// </summary>
      private IWorkbook _workbook;
      /// <summary>
      /// When true, saving always creates a new style under a name generated from the source
      /// style's local name.
      /// </summary>
      private bool _duplicate;
      /// <summary>
      /// The only table on the preview sheet; its display flags are switched on and off to show
      /// which elements are formatted.
      /// </summary>
      private ITable _previewTable;
      /// <summary>
      /// Host control; Execute uses its workbook to rebuild gradient fills.
      /// </summary>
      BelnoRex _spread;
      private ResourceManager _resource;
      /// <summary>
      /// Style passed in by the caller; null means a brand-new style is being made.
      /// </summary>
      internal ITableStyle _tableStyleSource;
      /// <summary>
      /// The style actually edited here; it belongs to the preview workbook and is the one set on
      /// the preview table.
      /// </summary>
      internal ITableStyle _tableStylePreview;


      public TableStyleDialogControl(BelnoRex spread,ITableStyle tableStyle, bool duplicate = false)
      {
         // The steps below run in a fixed order. The preview table must exist before TableStyle is
         // assigned, because the setter reads Tables[0]. The selection handler is attached last,
         // so setting SelectedIndex to 0 does not run it before _tableStylePreview exists.
         InitializeComponent();
         _spread = spread;
         // Copying the theme makes theme colors in the preview resolve the same way as in the host
         // workbook.
         if (spread.Workbook.Theme != null)
         {
            previewSpread.Workbook.ApplyTheme(spread.Workbook.Theme);
         }
         previewSpread.FormatCellsRecentTab = FormatCellsTabs.Font;
         _duplicate = duplicate;
         _workbook = spread.Workbook;
         _resource = UI.ResourceManagers.TableStyle;

         //添加表格元素到listview，顺序 列表现在的顺序
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.WholeTable });
         // The TableStyle setter reads these entries by position (Items[0] to Items[12]), so this
         // order and the indexes in its switch must change together.
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.FirstColumnStripe });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.SecondColumnStripe });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.FirstRowStripe });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.SecondRowStripe });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.LastColumn });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.FirstColumn });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.HeaderRow });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.TotalRow });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.FirstHeaderCell });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.LastHeaderCell });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.FirstTotalCell });
         tableStyleTypeListView.Items.Add(new TableStyleListViewItem() { ElementType = TableStyleElementType.LastTotalCell });

         //设置默认选中第一个
         tableStyleTypeListView.SelectedIndex = 0;
         
         //预览控件中表格样式生成
         this.previewSpread.ActiveSheet.ColumnHeader.RowCount = 0;
         // With both headers hidden, the preview shows only cells.
         this.previewSpread.ActiveSheet.RowHeader.ColumnCount = 0;
         this.previewSpread.ActiveSheet.RowCount = 10;
         this.previewSpread.ActiveSheet.ColumnCount = 8;
         previewSpread.ViewMode = ViewMode.ViewOnly;
         // The table spans rows 1–7 and columns 1–6. That leaves row 0 and column 0 as a thin
         // blank margin, and likewise row 8 and column 7.
         _previewTable = previewSpread.ActiveSheet.Cells[1, 1, 7, 6].CreateTable(true);
         _previewTable.ShowHeaders = true;
         _previewTable.ShowTableStyleRowStripes = true;
         _previewTable.ShowTableStyleColumnStripes = true;
         // Every cell in the 9×8 block is first shrunk to 3. The next two lines then widen the
         // table columns and raise rows 1–8, so only the margins stay thin.
         previewSpread.ActiveSheet.Cells[0, 0, 8, 7].ColumnWidth = 3;
         previewSpread.ActiveSheet.Cells[0, 0, 8, 7].RowHeight = 3;
         previewSpread.ActiveSheet.Cells[1, 1, 7, 6].ColumnWidth = 16;
         // This range runs to row 8, one row past the table, so a row below the table body also
         // gets the normal height.
         previewSpread.ActiveSheet.Cells[1, 1, 8, 6].RowHeight = 12;
         previewSpread.ActiveSheet.Cells[1, 1, 7, 6].VerticalAlignment = GrapeCity.Spreadsheet.VerticalAlignment.Center;
         previewSpread.ActiveSheet.Cells[1, 1, 7, 6].HorizontalAlignment = GrapeCity.Spreadsheet.HorizontalAlignment.Left;
         previewSpread.ActiveSheet.Cells[1, 1, 7, 6].Font.Size = 4;
         previewSpread.ActiveSheet.Cells[1, 1, 7, 6].Font.Name = "Calibri";
         previewSpread.Workbook.ActiveSheet.View.DisplayGridlines = false;
         // All table cells get the same placeholder text. The header cells in row 1 are then given
         // different amounts of trailing space: column 1 keeps the text above, and columns 2–6 get
         // 4 to 8 trailing spaces. The result is six distinct header texts.
         previewSpread.ActiveSheet.Cells[1, 1, 7, 6].Value = "  >>>>";
         previewSpread.ActiveSheet.Cells[1, 6].Value = "  >>>>   ";
         previewSpread.ActiveSheet.Cells[1, 2].Value = "  >>>>    ";
         previewSpread.ActiveSheet.Cells[1, 3].Value = "  >>>>     ";
         previewSpread.ActiveSheet.Cells[1, 4].Value = "  >>>>      ";
         previewSpread.ActiveSheet.Cells[1, 5].Value = "  >>>>       ";
         lblName.Content = GetResource("NAME");
         lblTableElement.Content = GetResource("TABLE_ELEMENT");
         btnFormat.Content = GetResource("FORMAT");
         btnClear.Content = GetResource("CLEAR");
         lblElementFormatting.Content = GetResource("ELEMENT_FORMATTING");
         lblPreview.Content = GetResource("PREVIEW");
         ckcSetDefault.Content = GetResource("SET_AS_DEFAULT");
         lblStripeSize.Content = GetResource("STRIPE_SIZE");
         // Setting Target lets each label's access key move focus to the control it names.
         lblName.Target = tableStyleName;
         lblTableElement.Target = tableStyleTypeListView;
         lblStripeSize.Target = stripSizeCombobox;
         // The setter creates the preview style, fills the name box and binds every list entry, so
         // the summary line below has an element to read.
         TableStyle = tableStyle;
         UpdateStylePropertiesText( tableStyleTypeListView.SelectedItem as TableStyleListViewItem);
         tableStyleTypeListView.SelectionChanged += tableStyleTypeListView_SelectionChanged;    

         // The default box is only pre-checked when an existing style is edited in place, and only
         // if the workbook's default style has the same Name.
         if (tableStyle != null && !_duplicate)
         {
            ckcSetDefault.IsChecked = _workbook.DefaultTableStyle != null && _workbook.DefaultTableStyle.Name == tableStyle.Name;
         }
      }

      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();
         // Starts with the whole name selected, so typing replaces it.
         tableStyleName.SelectAll();
      }

      private string GetResource(string key)
      {
         // Looks up a localized UI string by key in the table-style resource set.
         return _resource.GetString(key);
      }


      public ITableStyle TableStyle
      {
         // Returns the source style given to the dialog, not the preview copy being edited.
         get { return _tableStyleSource; }
         set
         {
            // A stripe size above 1 counts as "set" even when the element has no formatting, so
            // the list marks it and Clear is enabled.
            bool HasFormat(ITableStyleElement tableStyleElement)
            {
               return tableStyleElement.HasFormat || tableStyleElement.StripeSize > 1;
            }

            _tableStyleSource = value;
            string name;
            // Finds the lowest free numbered name in the real workbook. For example, if the prefix
            // followed by 1 and by 2 both exist, j ends at 3. Only the new-style branch uses it.
            int j = 1;
            string tableStyleName = GetResource("TABLE_STYLE");
            while (_workbook.TableStyles[tableStyleName + j.ToString()] != null)
            {
               j++;
            }
            if (_tableStyleSource == null)   //重新建立Table
            {
               ((ITable)previewSpread.ActiveSheet.Tables[0]).TableStyle = _tableStylePreview = previewSpread.Workbook.TableStyles.Add(tableStyleName + j.ToString());
               name = _tableStylePreview.NameLocal;
            }
            else  //Table已经存在
            {
               ((ITable)previewSpread.ActiveSheet.Tables[0]).TableStyle = _tableStylePreview = ((GrapeCity.Spreadsheet.TableStyle)_tableStyleSource).Clone((Workbook)previewSpread.Workbook).Duplicate("preview");
               name = _tableStyleSource.NameLocal;
            }
            if (_duplicate)
            {
               // In duplicate mode the name box gets a generated unique name based on the source's
               // local name, in place of the name just chosen.
               this.tableStyleName.Text = ((Workbook)_workbook).Styles.GenerateUniqueTableStyleName(_tableStyleSource.NameLocal);
            }
            else
            {
               this.tableStyleName.Text = name;
            }
            TableStyleListViewItem tableStyleListViewItem = null;
            // Binds each list entry to its preview element and sets its "set" flag from HasFormat.
            // After each entry, it refreshes the preview table so totals and first/last column
            // display match the loaded style.
            foreach (TableStyleElementType type in Enum.GetValues(typeof(TableStyleElementType)))
            {
               switch (type)
               {
                  case TableStyleElementType.WholeTable:
                     tableStyleListViewItem = tableStyleTypeListView.Items[0] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.WholeTable];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.WholeTable]);
                     break;
                  case TableStyleElementType.FirstColumnStripe:
                     tableStyleListViewItem = tableStyleTypeListView.Items[1] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.FirstColumnStripe];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.FirstColumnStripe]);
                     break;
                  case TableStyleElementType.SecondColumnStripe:
                     tableStyleListViewItem = tableStyleTypeListView.Items[2] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.SecondColumnStripe];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.SecondColumnStripe]);
                     break;
                  case TableStyleElementType.FirstRowStripe:
                     tableStyleListViewItem = tableStyleTypeListView.Items[3] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.FirstRowStripe];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.FirstRowStripe]);
                     break;
                  case TableStyleElementType.SecondRowStripe:
                     tableStyleListViewItem = tableStyleTypeListView.Items[4] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.SecondRowStripe];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.SecondRowStripe]);
                     break;
                  case TableStyleElementType.LastColumn:
                     tableStyleListViewItem = tableStyleTypeListView.Items[5] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.LastColumn];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.LastColumn]);
                     break;
                  case TableStyleElementType.FirstColumn:
                     tableStyleListViewItem = tableStyleTypeListView.Items[6] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.FirstColumn];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.FirstColumn]);
                     break;
                  case TableStyleElementType.HeaderRow:
                     tableStyleListViewItem = tableStyleTypeListView.Items[7] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.HeaderRow];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.HeaderRow]);
                     break;
                  case TableStyleElementType.TotalRow:
                     tableStyleListViewItem = tableStyleTypeListView.Items[8] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.TotalRow];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.TotalRow]);
                     break;
                  case TableStyleElementType.FirstHeaderCell:
                     tableStyleListViewItem = tableStyleTypeListView.Items[9] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.FirstHeaderCell];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.FirstHeaderCell]);
                     break;
                  case TableStyleElementType.LastHeaderCell:
                     tableStyleListViewItem = tableStyleTypeListView.Items[10] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.LastHeaderCell];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.LastHeaderCell]);
                     break;
                  case TableStyleElementType.FirstTotalCell:
                     tableStyleListViewItem = tableStyleTypeListView.Items[11] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.FirstTotalCell];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.FirstTotalCell]);
                     break;
                  case TableStyleElementType.LastTotalCell:
                     tableStyleListViewItem = tableStyleTypeListView.Items[12] as TableStyleListViewItem;
                     tableStyleListViewItem.TableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[TableStyleElementType.LastTotalCell];
                     tableStyleListViewItem.IsSet = HasFormat(_tableStylePreview.TableStyleElements[TableStyleElementType.LastTotalCell]);
                     break;
               }
               UpdatePreviewTable(tableStyleListViewItem.ElementType);
            }
            //更新按钮状态
            var item = tableStyleTypeListView.SelectedItem as TableStyleListViewItem;
            // Clear is only enabled when the currently selected element already has something to
            // clear.
            btnClear.IsEnabled = item.IsSet;

         }
      }

      #region IDialogControl 的实现

      /// <summary>
      /// Part of the dialog-control interface; nothing in this class reads or writes it.
      /// </summary>
      public System.Windows.Input.ICommand Command
      {
         get;
         set;
      }

      public object Value
      {
         get;
         set;
      }
      #endregion

      private void UpdateStyle(TableStyleElementType type, StyleFormat styleFormat, int stripSize = -1, bool privateFormat = true)
      {
         // Writes into the preview style's element. A stripSize of -1 leaves the current stripe
         // size alone.
         TableStyleElement tableStyleElement = ((GrapeCity.Spreadsheet.TableStyle)_tableStylePreview)[type];
         if (stripSize != -1)
         {
            tableStyleElement.StripeSize = stripSize;
         }
         // Only font, fill and border are copied onto the element's formatting; any other parts of
         // that format stay as they were.
         DifferentialFormat format =  tableStyleElement.Formatting;
         format.Font = styleFormat.Font;
         format.Fill = styleFormat.Fill;
         format.Border = styleFormat.Border;
         // Forces the preview to redraw so the new element format shows at once.
         previewSpread.InvalidateLayout();
      }

      private void btnFormat_Click(object sender, RoutedEventArgs e)
      {
         var item = tableStyleTypeListView.SelectedItem as TableStyleListViewItem;
         var styleFormat = item.Format;
         // Taken before the swap: a fill the user leaves alone is stored back as it was.
         var oldFill = styleFormat.Fill;
         // A solid fill has its two colors swapped before it goes to the Format Cells dialog.
         if (styleFormat.Fill.PatternType == PatternType.Solid)
         {
            Fill newFill = styleFormat.Fill;
            newFill.SwapColors();
            styleFormat.Fill = newFill;
         }
         // Opens the Format Cells dialog over the preview spread, starting from the element's
         // current format with its solid fill colors swapped.
         var dialog = BuiltInDialogs.FormatCells(previewSpread, null, styleFormat, previewSpread.FormatCellsRecentTab, 0, null, true);
         if (dialog.ShowDialog())
         {
            var designerDialog = dialog as DesignerDialog;
            var content = designerDialog.DialogControl as FormatCellsControl;
            var _styleFormat = content.StyleFormat;

            // Only the tabs the user actually changed are copied back, so untouched font or border
            // settings keep their earlier values.
            if (content.FontView.IsChanged())
            {
               styleFormat.Font = _styleFormat.Font;
            }
            if (content.BorderView.IsChanged())
            {
               styleFormat.Border = _styleFormat.Border;
            }
            if (content.FillView.IsChanged())
            {
               // The new fill is built from the pre-swap fill, and without a fill change the
               // pre-swap fill is restored, so the colors swapped for the dialog never reach the
               // element.
               styleFormat.Fill = content.FillView.GetFill(oldFill);
            }
            else
            {
               styleFormat.Fill = oldFill;
            }
            UpdateStyle(item.ElementType, styleFormat, -1, false);
            // An element counts as set if it now has any format, or if the stripe combo is past
            // its first entry (stripe size above 1).
            item.IsSet = !item.Format.IsEmpty() || stripSizeCombobox.SelectedIndex > 0;
            btnClear.IsEnabled = item.IsSet;
            UpdatePreviewTable(item.ElementType);
         }
         // Runs whether the dialog was accepted or cancelled, so the summary always matches the
         // element.
         UpdateStylePropertiesText(item);
      }

      private void UpdatePreviewTable(TableStyleElementType tableStyleElementType)
      {
         // True when any of the three total-row elements has formatting; the preview only shows a
         // totals row in that case.
         bool HasFormatTotalRange()
         {
            return _tableStylePreview[TableStyleElementType.LastTotalCell].HasFormat ||
                 _tableStylePreview[TableStyleElementType.TotalRow].HasFormat ||
                 _tableStylePreview[TableStyleElementType.FirstTotalCell].HasFormat;
         }

         void ShowTotalRange(bool show)
         {
            // Hiding turns totals off and gives the table's last row the normal height of 12
            // again.
            if (!show)
            {
               this._previewTable.ShowTotals = false;
               this.previewSpread.Workbook.ActiveSheet.Rows[_previewTable.Range.Row2].RowHeight = 12;
               return;
            }
            // Totals are switched off before Range.Row2 is read, so the row set to height 0 is the
            // range's end row without totals. Only then are totals turned on and the totals range
            // given placeholder text.
            this._previewTable.ShowTotals = false;
            this.previewSpread.Workbook.ActiveSheet.Rows[_previewTable.Range.Row2].RowHeight = 0;
            this._previewTable.ShowTotals = true;
            this._previewTable.TotalsRowRange.Value = " >>>>";
         }

         // For the first/last column and header-cell types, only the total-cell variants change
         // the preview here. The column flags for all types are set after the switch.
         switch (tableStyleElementType)
         {
            case TableStyleElementType.LastColumn:
            case TableStyleElementType.LastHeaderCell:
            case TableStyleElementType.LastTotalCell:
               {
                  if (tableStyleElementType == TableStyleElementType.LastTotalCell)
                  {
                     bool show = HasFormatTotalRange();
                     ShowTotalRange(show);
                  }
                  break;
               }
            case TableStyleElementType.FirstColumn:
            case TableStyleElementType.FirstHeaderCell:
            case TableStyleElementType.FirstTotalCell:
               {
                  if (tableStyleElementType == TableStyleElementType.FirstTotalCell)
                  {
                     bool show = HasFormatTotalRange();
                     ShowTotalRange(show);
                  }
                  break;
               }
            case TableStyleElementType.TotalRow:
               {
                  bool show = HasFormatTotalRange();
                  ShowTotalRange(show);
                  break;
               }
            case TableStyleElementType.FirstColumnStripe:
            case TableStyleElementType.SecondColumnStripe:
               // Stripes are only ever switched on here, never off; both kinds are already on from
               // the constructor.
               this._previewTable.ShowTableStyleColumnStripes = true;
               break;
            case TableStyleElementType.FirstRowStripe:
            case TableStyleElementType.SecondRowStripe:
               this._previewTable.ShowTableStyleRowStripes = true;
               break;
         }

         // Non-short-circuit OR of the three "first" elements. For example, if only FirstTotalCell
         // is formatted, the first-column highlight is still turned on.
         _previewTable.ShowTableStyleFirstColumn = _tableStylePreview[TableStyleElementType.FirstHeaderCell].HasFormat |
                                                                           _tableStylePreview[TableStyleElementType.FirstTotalCell].HasFormat | _tableStylePreview[TableStyleElementType.FirstColumn].HasFormat;
         _previewTable.ShowTableStyleLastColumn = _tableStylePreview[TableStyleElementType.LastHeaderCell].HasFormat |
                                                                          _tableStylePreview[TableStyleElementType.LastTotalCell].HasFormat | _tableStylePreview[TableStyleElementType.LastColumn].HasFormat;
         // Headers stay visible whatever the element type.
         _previewTable.ShowHeaders = true;
      }

      /// <summary>
      /// tableStyleTypeListView的方法
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void tableStyleTypeListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // Nothing is selected while the list is being cleared or rebuilt, so a null item is
         // ignored.
         var item = tableStyleTypeListView.SelectedItem as TableStyleListViewItem;
         if (item == null)
         {
            return;
         }
         UpdateStylePropertiesText(item);
         int stripSize;
         switch (item.ElementType)
         {
            case TableStyleElementType.FirstRowStripe:
            case TableStyleElementType.SecondRowStripe:
            case TableStyleElementType.FirstColumnStripe:
            case TableStyleElementType.SecondColumnStripe:
               stripSizeContainer.Visibility = Visibility.Visible;
               lblStripeSize.Visibility = Visibility.Visible;
               // Stripe size maps to combo index size − 1: size 1 selects index 0 and size 9
               // selects index 8. Any size outside 1–9 leaves the combo with no selection.
               stripSize = _tableStylePreview[item.ElementType].StripeSize - 1;
               if (stripSize >= 0 && stripSize < 9)
                  stripSizeCombobox.SelectedIndex = stripSize;
               else
                  stripSizeCombobox.SelectedIndex = -1;
               break;
            default:
               // Stripe size only applies to the four stripe elements, so its controls are hidden
               // for every other element.
               stripSizeContainer.Visibility = Visibility.Collapsed;
               lblStripeSize.Visibility = Visibility.Collapsed;
               break;
         }
         btnClear.IsEnabled = item.IsSet;
      }

      private void UpdateStylePropertiesText(TableStyleListViewItem item)
      {
         // Builds a one-line summary of the element's font, then borders, then fill, with parts
         // separated by "; ". It does nothing until the preview style exists.
         if (item != null && _tableStylePreview != null)
         {
            StringBuilder sb = new StringBuilder();
            var styleFormat = item.Format;
            if (!styleFormat.Font.IsEmpty())
            {
               var font = styleFormat.Font;
               // A font attribute is listed only if it is both explicitly set and turned on; a
               // stored "off" value adds nothing.
               if (font.IsSet(FontAttributes.Bold) && font.Bold)
               {
                  sb.Append(GetResource("BOLD") + " ");
               }
               if (font.IsSet(FontAttributes.Italic) && font.Italic)
               {
                  sb.Append(GetResource("ITALIC") + " ");
               }
               if (font.IsSet(FontAttributes.Underline) && font.Underline != UnderlineStyle.None)
               {
                  // Any underline style other than Single is described with the double-underline
                  // text.
                  sb.Append(font.Underline == UnderlineStyle.Single ? GetResource("UNDERLINE") + " " : GetResource("DOUBLE_UNDERLINE") + " ");
               }
               if(font.IsSet(FontAttributes.Strikethrough) && font.Strikethrough)
               {
                  sb.Append(GetResource("STRIKETHROUGH") + " ");
               }
               if(font.IsSet(FontAttributes.Color))
               {
                  if(!font.Color.IsNoDefinedColor())
                  {
                     switch (font.Color.Type)
                     {
                        case ColorType.RGB:
                           sb.AppendFormat("RGB({0},{1},{2})", font.Color.R, font.Color.G, font.Color.B);
                           break;
                        case ColorType.ThemeColor:
                           // The resource key is the theme color's enum name.
                           string themeColorTips = GetResource(font.Color.ToThemeColors().ToString());
                           if (font.Color.ToThemeColors().GetHashCode() <= 9)
                           {
                              themeColorTips = themeColorTips.Insert(themeColorTips.Length - 1," ");
                           }
                           sb.Append(themeColorTips);
                           break;
                     }
                     // Tint is shown as a rounded-up percentage. For example, a tint of -0.25
                     // gives Ceiling(25) = 25 with the "darker" text, and 0.399 gives
                     // Ceiling(39.9) = 40 with the "lighter" text.
                     if (font.Color.Tint != 0)
                     {
                        if (font.Color.Tint < 0)
                        {
                           sb.AppendFormat(", " + GetResource("DARKER"), Math.Ceiling(Math.Abs(font.Color.Tint) * 100));
                        }
                        else
                        {
                           sb.AppendFormat(", " + GetResource("LIGHTER"), Math.Ceiling(Math.Abs(font.Color.Tint) * 100));
                        }
                     }
                  }
               }
            }
            if (!styleFormat.Border.IsEmpty())
            {
               if (sb.Length > 0)
               {
                  sb.Append("; ");
               }
               var border = styleFormat.Border;
               // Each side is listed if its style is neither None nor the value 128, and each name
               // is followed by ", ".
               if(border.Left.Style != BorderLineStyle.None)
               {
                  if ((int)border.Left.Style != 128)
                  {
                     sb.Append(GetResource("LEFT") + ", ");
                  }
               }
               if (border.Right.Style != BorderLineStyle.None)
               {
                  if ((int)border.Right.Style != 128)
                  {
                     sb.Append(GetResource("RIGHT") + ", ");
                  }
               }
               if (border.Top.Style != BorderLineStyle.None)
               {
                  if ((int)border.Top.Style != 128)
                  {
                     sb.Append(GetResource("TOP") + ", ");
                  }
               }
               if (border.Bottom.Style != BorderLineStyle.None)
               {
                  if ((int)border.Bottom.Style != 128)
                  {
                     sb.Append(GetResource("BOTTOM") + ", ");
                  }
               }
               if (border.DiagonalDown == true)
               {
                  sb.Append(GetResource("DIAGONAL_DOWN") + ", ");
               }
               if (border.Vertical.Style != BorderLineStyle.None)
               {
                  if ((int)border.Vertical.Style != 128)
                  {
                     sb.Append(GetResource("INSIDE_VERTICAL") + ", ");
                  }
               }
               if (border.Horizontal.Style != BorderLineStyle.None)
               {
                  if ((int)border.Horizontal.Style != 128)
                  {
                     sb.Append(GetResource("INSIDE_HORIZONTAL") + ", ");
                  }
               }
               // When the last text added was a side name, its trailing ", " becomes " " plus the
               // borders word. For example, "Left, Top, " becomes "Left, Top Borders". If no side
               // was listed, the text ends in "; " or is empty, and nothing is replaced.
               if (sb.Length > 0 && sb[sb.Length - 2] == ',')
               {
                  sb.Append("_");
                  sb.Replace(", _", " " + GetResource("BORDERS"));
               }
            }
            if(!styleFormat.Fill.IsEmpty())
            {
               // A no-fill value is only reported when it carries a background or pattern color.
               // Any other fill with a non-zero pattern type is reported as shaded.
               if(styleFormat.Fill.IsNoFill())
               {
                  if(!styleFormat.Fill.BackgroundColor.IsEmpty() || !styleFormat.Fill.PatternColor.IsEmpty())
                  {
                     if (sb.Length > 0)
                     {
                        sb.Append("; ");
                     }
                     sb.Append(GetResource("NO_SHADING"));
                  }
               }
               else if((short)styleFormat.Fill.PatternType != 0)
               {
                  if (sb.Length > 0)
                  {
                     sb.Append("; ");
                  }
                  sb.Append(GetResource("SHADED"));
               }
            }
            elementFormattingProperties.Content = sb.ToString();
         }
      }

      private void btnClear_Click(object sender, RoutedEventArgs e)
      {
         var item = tableStyleTypeListView.SelectedItem as TableStyleListViewItem;
         if(item != null && _tableStylePreview != null)
         {
            // Reached through the preview table's style, which the TableStyle setter made the same
            // style as _tableStylePreview.
            var  element = ((ITable)previewSpread.ActiveSheet.Tables[0]).TableStyle.TableStyleElements[item.ElementType];
            // Fill, borders and font are reset one by one and the stripe size is set back to 1.
            // Then the stored formatting is cleared as a whole.
            element.Interior.ApplyInterior(Fill.NoFill);
            element.Borders.ApplyBorder(GrapeCity.Spreadsheet.Border.Empty);
            element.Font.ApplyFont(Font.Empty);
            element.StripeSize = 1;
            previewSpread.ActiveSheet.Tables[0].TableStyle[item.ElementType].Formatting.Clear();
            // Index 0 is stripe size 1, matching the reset element.
            stripSizeCombobox.SelectedIndex = 0;
            item.IsSet = false;
            UpdatePreviewTable(item.ElementType);
         }
         // These two lines run even when no item is selected, leaving the summary blank and Clear
         // disabled.
         elementFormattingProperties.Content = string.Empty;
         btnClear.IsEnabled = false;
      }

      #region 实现 IDialogControl 接口
      public bool ValidateValue()
      {
         // Always passes; the real checks happen in Execute.
         return true;
      }

      public bool Execute()
      {
         // Each failed check shows a warning and returns false, and nothing is sent to the
         // workbook.
         if(string.IsNullOrEmpty(this.tableStyleName.Text))
         {
            MessageBox.Show(GetResource("MSG_EMPTY_NAME"), UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
         }
         // A new style is created when duplicating or when there was no source; otherwise the
         // existing style is changed.
         bool createNew = _duplicate || _tableStyleSource == null;

         // The duplicate-name check is skipped when an existing style keeps its own Name, so
         // saving under the same name is allowed.
         if (createNew || this.tableStyleName.Text != _tableStyleSource.Name)
         {
            if (_workbook.TableStyles[this.tableStyleName.Text] != null)
            {
               MessageBox.Show(GetResource("MSG_DUP_NAME"), UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
               return false;
            }
         }
         var formatDict = new Dictionary<TableStyleElementType, Tuple<StyleFormat,int>>();

         for (int i = 0; i < tableStyleTypeListView.Items.Count; i++)
         {
            var item = tableStyleTypeListView.Items[i] as TableStyleListViewItem;
            // Unset elements contribute an empty format. Every element still sends the preview's
            // current stripe size.
            StyleFormat sf = item.IsSet ? item.Format : StyleFormat.Empty;
            if (sf.Fill.HasGradientEffect)
            {
               // Gradient fills are rebuilt for the real workbook: the gradient effect is read
               // from the preview workbook's styles, and a matching fill is created in the host
               // workbook's styles.
               GradientFillEffect effect = previewSpread.WorkbookInternal.Styles.GetGradientEffect(sf.Fill);
               sf.Fill = ((Workbook)_spread.Workbook).Styles.CreateGradientFill(effect);
            }
            formatDict.Add(item.ElementType, new Tuple<StyleFormat, int>(sf, _tableStylePreview[item.ElementType].StripeSize));
         }

         // For a new style, the typed name is the style's name. When editing, the source's current
         // Name identifies the style, and the typed name goes in the last argument.
         var command = new TableStyleCommand((Workbook)_workbook, createNew ? this.tableStyleName.Text : _tableStyleSource.Name, formatDict, createNew, ckcSetDefault.IsChecked.GetValueOrDefault(), !createNew ? this.tableStyleName.Text : null);
         ((Workbook)_workbook).WorkbookSet.CommandManager.Execute(command);
         return true;
      }
      #endregion

      #region IDialog 的实现
      public void OnClosing()
      {
      }

      public void OnShown()
      {
      }

      void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
      {
         // The "modify" title is used whenever there is a source style or duplicate mode is on;
         // the "new" title is used otherwise.
         dialog.Title = _duplicate || _tableStyleSource != null ? GetResource("TITLE_MODIFY") : GetResource("TITLE_NEW");
      }
      #endregion

      private void stripSizeCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         TableStyleListViewItem item = tableStyleTypeListView.SelectedItem as TableStyleListViewItem;
         // Index n means stripe size n + 1. Any index other than 0 marks the element as set. Index
         // 0 falls back to whether the element has formatting.
         if (stripSizeCombobox.SelectedIndex != 0)
         {
            item.IsSet = true;
         }else
         {
            item.IsSet = _tableStylePreview.TableStyleElements[item.ElementType].HasFormat;
         }
         // A formatted element is rewritten through UpdateStyle together with the new size. An
         // unformatted one only has its StripeSize changed.
         if (_tableStylePreview.TableStyleElements[item.ElementType].HasFormat)
         {
            UpdateStyle(item.ElementType, item.Format, this.stripSizeCombobox.SelectedIndex + 1);
         }
         else
         {
            _tableStylePreview.TableStyleElements[item.ElementType].StripeSize = this.stripSizeCombobox.SelectedIndex + 1;
         }
         btnClear.IsEnabled = item.IsSet;
      }

      private void previewSpread_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
      {
         // Swallows the wheel so the preview sheet cannot be scrolled.
         e.Handled = true;
      }

      private void Border_PreviewKeyDown(object sender, KeyEventArgs e)
      {
         // Key presses inside this element are marked handled and go no further.
         e.Handled = true;
      }

      private void tableStyleTypeListView_PreviewKeyDown(object sender, KeyEventArgs e)
      {
         var tlv = sender as ListView;
         // Up and Down move the selection by hand and stop at the first and last entries. The key
         // is marked handled so the list does not move a second time.
         switch (e.Key)
         {
            case Key.Up:
               {
                  if (e.Key == Key.Up && tlv.SelectedIndex != 0)
                  {
                     tlv.SelectedIndex--;
                  }
                  tlv.ScrollIntoView(tlv.SelectedItem);
                  e.Handled = true;
                  break;
               }
            case Key.Down:
               {
                  if (e.Key == Key.Down && tlv.SelectedIndex != tlv.Items.Count - 1)
                  {
                     tlv.SelectedIndex++;
                  }
                  tlv.ScrollIntoView(tlv.SelectedItem);
                  e.Handled = true;
                  break;
               }
         }
      }

      private void UserControl_Loaded(object sender, RoutedEventArgs e)
      {
         // Puts the cursor in the name box when the dialog opens, with the existing name selected.
         tableStyleName.Focus();
         tableStyleName.SelectAll();
      }
      /// <summary>
      /// 选中某一项，更改其样式后，防止改变其选中的表格元素
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void TableStyleListViewItem_MouseDown(object sender, MouseButtonEventArgs e)
      {
         // Focus goes to the list first. A click on the entry that is already selected is then
         // marked handled, so it does nothing more.
         tableStyleTypeListView.Focus();
         var tlvItem = sender as ListViewItem;
         if (tlvItem.IsSelected)
         {
            e.Handled = true;
         }
      }
   }
}
