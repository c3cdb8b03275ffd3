/*
 * Implements the font page of a cell-format dialog. The user picks a font name, style, size,
 * colour, underline and effects, and a small spreadsheet preview shows the result. Each control
 * handler writes its choice into a shared FormatCellStyleInfo, whose _styleFormat.Font is
 * reapplied to the preview cell after every edit. A single _isChangingProperty flag lets one
 * handler change other controls without their handlers writing back or looping. Three flags
 * (conditional format, differential format, header/footer) decide which controls are enabled,
 * which underline choices are offered, and whether the Clear and normal-font controls appear. The
 * constructor must set those flags before InitResources and Init read them.
 */
using GrapeCity.Wpf.SpreadSheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.Services;
using GrapeCity.Wpf.SpreadSheet.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    using GrapeCity.Spreadsheet;
    using Point = System.Windows.Point;

    /// <summary>
    /// Interaction logic for FontView.xaml
    /// </summary>
    internal partial class FontView : UserControl, IDialogControl
    {
        /// <summary>
        /// Preset point sizes shown in the size list. Typed sizes are matched against these strings
        /// exactly, so "11" selects an entry but "11.0" does not.
        /// </summary>
        private static readonly string[] FontSizes;

        /// <summary>
        /// Family names of every system font, gathered once by the static constructor and shared by
        /// all instances as the name list's items source.
        /// </summary>
        private static readonly List<string> FontNames;

        /// <summary>
        /// True for conditional formatting. The name, size and script controls are then disabled,
        /// their handlers are never attached, and the preview starts from a fixed base font.
        /// </summary>
        private bool _isCF;
        /// <summary>
        /// True for a differential format. Name, size and script controls are disabled, the
        /// description text changes, and the Regular style is not preselected when neither bold nor
        /// italic is on.
        /// </summary>
        private bool _isDxf;

        /// <summary>
        /// True when editing header/footer text. The underline list then has only three entries, so
        /// accounting underlines are shown as their plain counterparts.
        /// </summary>
        private bool _isHeaderFooterSetting;

        private BelnoRex _spread;

        /// <summary>
        /// Cells being formatted. When null, the normal-font box is hidden (outside header/footer
        /// mode) and IsClearPreview never blanks the preview.
        /// </summary>
        private IRange _range;

        /// <summary>
        /// Pending edits. Every handler writes here, and UpdateFontPreview renders its
        /// _styleFormat.Font, so the preview always shows what would be applied.
        /// </summary>
        private FormatCellStyleInfo CellStyleInfo { get; set; }

        private System.Resources.ResourceManager resourceManager => UI.ResourceManagers.FontView;

        /// <summary>
        /// Set by any user edit and read through IsChanged.
        /// </summary>
        private bool _isChanged;

        internal bool IsChanged() { return _isChanged; }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Font passed to Init. It is the fallback when the size text is empty or unparsable, and
        /// when no style entry matches.
        /// </summary>
        private Font _originalFont;

        /// <summary>
        /// Re-entrancy guard. Each handler returns at once while it is true, so changes made by
        /// code (Init, Clear, another handler) do not write back into CellStyleInfo or fire a chain
        /// of handlers.
        /// </summary>
        private bool _isChangingProperty;

        /// <summary>
        /// Default English style labels. InitResources replaces them with localized text, and the
        /// list entries are compared with these strings.
        /// </summary>
        private string _Regular = "Regular";
        private string _Italic = "Italic";
        private string _Bold = "Bold";
        private string _BoldItalic = "Bold Italic";

        private FontView()
        {
            InitializeComponent();
        }

        static FontView()
        {
            // Sizes are kept as strings because the size list and text box compare text, not
            // numbers.
            FontSizes = new string[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };
            FontNames = new List<string>();
            foreach (var src in Fonts.SystemFontFamilies)
            {
                // FontFamily.ToString yields the family name, which is what the name list and text
                // box compare against.
                FontNames.Add(src.ToString());
            }
        }

        /// <summary>
        /// fontStyle carries the starting font and receives every edit. The three flags pick the
        /// dialog mode and may combine.
        /// </summary>
        public FontView(BelnoRex spread, IRange range, FormatCellStyleInfo fontStyle, bool isCF, bool isDxf = false, bool isHeaderFooterSetting = false)
        {
            // Fields are assigned before InitializeComponent and InitResources because
            // InitResources reads the mode flags to build the underline list and the Clear button.
            CellStyleInfo = fontStyle;

            _isCF = isCF;
            _isDxf = isDxf;

            _isHeaderFooterSetting = isHeaderFooterSetting;

            _spread = spread;
            _range = range;

            InitializeComponent();

            InitResources();

            this.foregroundComboBox.AttachSpread(spread, true);
            if (_spread != null)
            {
                // Gives the preview sheet the workbook's normal-style font as a base, so
                // attributes not in the edited font still look like the workbook.
                spreadSample.Workbook.ActiveSheet.Cells.Font.ApplyFont(((Workbook)_spread.Workbook).Styles.NormalStyle.Font);
            }

            // Init fills many controls. The guard keeps that from counting as user edits, and most
            // handlers are attached only after this point anyway.
            _isChangingProperty = true;
            this.Init(fontStyle._styleFormat.Font);
            _isChangingProperty = false;

            this.Loaded += FontView_Loaded;

            this.fontSizeListBox.SelectionChanged += FontSizeListBox_SelectionChanged;
            this.fontSizeTextBox.TextChanged += FontSizeTextBox_TextChanged;
            this.foregroundComboBox.SelectedColorChanged += foregroundComboBox_SelectedColorChanged;
            this.chkStrikethrough.Checked += strikethroughCheckBox_Checked;
            this.chkStrikethrough.Unchecked += strikethroughCheckBox_Unchecked;
            this.chkStrikethrough.Indeterminate += ChkStrikethrough_Indeterminate;
            this.fontStyleTextBox.PreviewTextInput += FontStyleTextBox_PreviewTextInput;
            this.fontStyleListBox.SelectionChanged += FontStyleListBox_SelectionChanged;
            // Differential formats cannot change name, size or script position, so those controls
            // are emptied and disabled. The size text is cleared so no inherited size shows.
            if (isDxf)
            {
                fontNameTextBox.IsEnabled = false;
                fontSizeTextBox.Text= string.Empty;
                this.fontSizeListBox.IsEnabled = false;
                chkSuperscript.IsChecked = false;
                chkSuperscript.IsEnabled = false;
                chkSubscript.IsChecked = false;
                chkSubscript.IsEnabled = false;
                fontSizeTextBox.Text = string.Empty;
                this.fontSizeTextBox.IsEnabled = false;
                this.fontNameListBox.IsEnabled = false;
                this.fontSizeListBox.IsEnabled = false;
            }

            // In conditional-format mode these controls are disabled and their handlers are not
            // attached, so name and super/subscript edits can never reach CellStyleInfo.
            if (isCF)
            {
                labelFontName.IsEnabled = fontNameTextBox.IsEnabled = fontNameListBox.IsEnabled = false;
                lableFontSize.IsEnabled = fontSizeTextBox.IsEnabled = fontSizeListBox.IsEnabled = false;
                chkSuperscript.IsEnabled = chkSubscript.IsEnabled = false;
            }
            else
            {
                this.fontNameTextBox.TextChanged += FontNameTextBox_TextChanged;
                this.fontNameListBox.SelectionChanged += FontNameListBox_SelectionChanged;
                this.chkSuperscript.Indeterminate += ChkSuperscript_Indeterminate;
                this.chkSuperscript.Checked += chkSuperscript_Checked;
                this.chkSuperscript.Unchecked += chkSuperscript_Unchecked;
                this.chkSubscript.Checked += chkSubscript_Checked;
                this.chkSubscript.Unchecked += chkSubscript_Unchecked;
            }

            this.cmbUnderline.SelectionChanged += CmbUnderline_SelectionChanged;

            // Clear starts enabled only when the starting font has something set. The later edit
            // handlers turn it back on.
            btnClear.IsEnabled = !this.CellStyleInfo._styleFormat.Font.IsEmpty();
            btnClear.Click += BtnClear_Click;
        }

        private void InitResources()
        {
            // Fills every label and list from the FontView resource set. Because lists are rebuilt
            // from localized text, list indexes rather than text carry the meaning.
            this.labelFontName.Content = resourceManager.GetString("lblFont.Text");
            this.labelFontStyle.Content = resourceManager.GetString("lblFontStyle.Text");
            this.lableFontSize.Content = resourceManager.GetString("lblSize.Text");
            this.labelColor.Content = resourceManager.GetString("FontView.lblColor.Text");
            this.lblUnderline.Content = resourceManager.GetString("lblUnderline.Text");
            this.effects.Header = resourceManager.GetString("gpbEffects.Text");
            this.chkStrikethrough.Content = resourceManager.GetString("chkStrikethrough.Text");
            this.chkSuperscript.Content = resourceManager.GetString("chkSuperscript.Text");
            this.chkSubscript.Content = resourceManager.GetString("chkSubcript.Text");
            this.normalFontCheckBox.Content = resourceManager.GetString("chkNormalFont.Text");
            this.groupBoxPreview.Header = resourceManager.GetString("gpbPreview.Text");
            this.textBlockDescription.Text = _isDxf ? resourceManager.GetString("FontView_Description_dxf") : resourceManager.GetString("FontView_Description");
            this._Regular = resourceManager.GetString("lstFontStyle.Items");
            this._Italic = resourceManager.GetString("lstFontStyle.Items1");
            this._Bold = resourceManager.GetString("lstFontStyle.Items2");
            this._BoldItalic = resourceManager.GetString("lstFontStyle.Items3");
            // Entry order Regular, Italic, Bold, Bold Italic must match indexes 0–3 used by Init,
            // SetFontStyle and FontStyleToInt.
            this.fontStyleListBox.Items.Clear();
            this.fontStyleListBox.Items.Add(this._Regular);
            this.fontStyleListBox.Items.Add(this._Italic);
            this.fontStyleListBox.Items.Add(this._Bold);
            this.fontStyleListBox.Items.Add(this._BoldItalic);
            // Indexes 0–4 must match CmbUnderline_SelectionChanged and UnderlineStyleToInt: none,
            // single, double, then the two accounting styles.
            this.cmbUnderline.Items.Clear();
            this.cmbUnderline.Items.Add(resourceManager.GetString("cmbUnderline.Items"));
            this.cmbUnderline.Items.Add(resourceManager.GetString("cmbUnderline.Items1"));
            this.cmbUnderline.Items.Add(resourceManager.GetString("cmbUnderline.Items2"));
            // The two accounting entries (indexes 3 and 4) exist only for plain cell formatting.
            // Conditional, differential and header/footer modes get three entries.
            if (!_isCF && !_isDxf && !_isHeaderFooterSetting)
            {
                this.cmbUnderline.Items.Add(resourceManager.GetString("cmbUnderline.Items3"));
                this.cmbUnderline.Items.Add(resourceManager.GetString("cmbUnderline.Items4"));
            }
            // Clear appears only in conditional or differential mode. Elsewhere it is collapsed,
            // though its enabled state is still updated.
            this.btnClear.Visibility = (_isCF || _isDxf) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.btnClear.Content = resourceManager.GetString("FillView.Clear.Text");
    }

        /// <summary>
        /// Builds a 3×3 view-only sheet whose centre cell B2 holds the sample text. Column A and
        /// row 1 are 2 units wide/high, leaving a thin margin around the 196×58 cell. Scrollbars,
        /// tabs, headers, gridlines, outline and borders are all hidden.
        /// </summary>
        private void InitPreview()
        {
            spreadSample.Workbook.Theme = this._spread.Workbook.Theme;
            spreadSample.Workbook.ShowHorizontalScroll = false;
            spreadSample.Workbook.ShowVerticalScroll = false;
            spreadSample.Workbook.ShowSheetTabs = false;
            spreadSample.ViewMode = ViewMode.ViewOnly;

            var sheet = spreadSample.Workbook.ActiveSheet;
            var range = sheet.Cells["B2"];
            range.Value = "AaBbCcYyZz";
            range.HorizontalAlignment = GrapeCity.Spreadsheet.HorizontalAlignment.Center;
            range.VerticalAlignment = GrapeCity.Spreadsheet.VerticalAlignment.Center;
            // Both counts are set to 3 in one chained assignment.
            sheet.ColumnCount = spreadSample.Workbook.ActiveSheet.RowCount = 3;
            spreadSample.ActiveSheet.Cells[0, 0, spreadSample.ActiveSheet.RowCount - 1, spreadSample.ActiveSheet.ColumnCount - 1].Borders.ApplyBorder(Border.NoBorder);
            // Conditional formats are previewed over a fixed Calibri 11 regular black base font
            // instead of the workbook's normal font.
            if (_isCF)
            {
                var f = new Font("Calibri", 11, GrapeCity.Spreadsheet.FontStyle.Regular, Color.FromArgb(0, 0, 0), (UnderlineStyle)255, (VerticalTextAlignment)255, (ThemeFont)255);
                spreadSample.ActiveSheet.Cells[0, 0, spreadSample.ActiveSheet.RowCount - 1, spreadSample.ActiveSheet.ColumnCount - 1].Font.ApplyFont(f);
            }
            spreadSample.ActiveSheet.Cells[0, 0, spreadSample.ActiveSheet.RowCount - 1, spreadSample.ActiveSheet.ColumnCount - 1].Orientation = 0;
			
            sheet.RowHeader.Visible = sheet.ColumnHeader.Visible = false;

            sheet.Columns[0].ColumnWidth = sheet.Rows[0].RowHeight = 2;
            sheet.Columns[1].ColumnWidth = 196;
            sheet.Rows[1].RowHeight = 58;

            var view = sheet.View;
            view.DisplayGridlines = false;
            view.DisplayOutline = false;
        }

        /// <summary>
        /// Copies the starting font into every control, then renders the preview. An attribute that
        /// is not set leaves its control blank, indeterminate or unselected, so an undecided value
        /// is never shown as a real one.
        /// </summary>
        private void Init(Font font)
        {
            InitPreview();
            _originalFont = font;
            var normalStyle = ((Workbook)_spread.Workbook).Styles.NormalStyle;
            // Ticks the normal-font box when the edited font equals the workbook's normal-style
            // font.
            bool normalSet = normalStyle.Font.Equals(this.CellStyleInfo._styleFormat.Font);

            this.fontNameListBox.ItemsSource = FontNames;
            this.fontSizeListBox.ItemsSource = FontSizes;

            // A set strikethrough gives a two-state box. An unset one gives a three-state box
            // showing indeterminate (null).
            if (font.IsSet(FontAttributes.Strikethrough))
            {
                this.chkStrikethrough.IsChecked = font.Strikethrough;
                this.chkStrikethrough.IsThreeState = false;
            }
            else
            {
                this.chkStrikethrough.IsThreeState = true;
                this.chkStrikethrough.IsChecked = null;
            }

            int index = -1;
            if (font.IsSet(FontAttributes.Name))
            {
                // A name not among the system fonts leaves the list unselected but still appears
                // in the text box.
                index = this.fontNameListBox.Items.IndexOf(font.Name);
                if (index > -1)
                {
                    this.fontNameListBox.SelectedIndex = index;
                }
                this.fontNameTextBox.Text = font.Name;
            }

            if (font.IsSet(FontAttributes.Size))
            {
                // Size is matched as text, so 11 selects "11" while 10.5 gives "10.5", which is
                // not a preset and selects nothing.
                string fontSize = font.Size.ToString();
                index = this.fontSizeListBox.Items.IndexOf(fontSize);
                if (index > -1)
                {
                    this.fontSizeListBox.SelectedIndex = index;
                }
                this.fontSizeTextBox.Text = fontSize;
            }

            // Picks the style entry. For example, Bold set true and Italic unset gives 2 (Bold).
            // Only the Regular case (0) ignores whether the attributes are set, and it is skipped
            // for differential formats and empty fonts.
            if (font.IsSet(FontAttributes.Bold) && font.IsSet(FontAttributes.Italic) && font.Bold && font.Italic)
            {
                index = 3;
            }
            else if (font.IsSet(FontAttributes.Bold) && font.Bold)
            {
                index = 2;
            }
            else if (font.IsSet(FontAttributes.Italic) && font.Italic)
            {
                index = 1;
            }
            else if (!font.Bold && !font.Italic && !_isDxf && !font.IsEmpty())
            {
                index = 0;
            }
            else
            {
                index = -1;
            }

            this.fontStyleListBox.SelectedIndex = index;
            // The style text box mirrors the selected entry, or is cleared when none is selected.
            fontStyleTextBox.Text = fontStyleListBox.SelectedItem != null ? fontStyleListBox.SelectedItem.ToString() : null;

            if (font.IsSet(FontAttributes.Underline))
            {
                var ul = (int)(font.Underline);
                // The header/footer list has only three entries, so the accounting underlines are
                // shown as Single (1) and Double (2).
                if (_isHeaderFooterSetting)
                {
                    if (font.Underline == UnderlineStyle.SingleAccounting)
                    {
                        ul = 1;
                    }
                    else if (font.Underline == UnderlineStyle.DoubleAccounting)
                    {
                        ul = 2;
                    }
                }
                // Math.Min clamps the index to the last entry in the list.
                this.cmbUnderline.SelectedIndex = Math.Min(ul, this.cmbUnderline.Items.Count - 1);
            }
            else
            {
                this.cmbUnderline.SelectedIndex = -1;
            }

            // The underline held by CellStyleInfo then decides the final selection: its value is
            // mapped through UnderlineStyleToInt, and null leaves the combo unselected.
            var underline = CellStyleInfo.Underline;
            if (underline != null)
            {
                this.cmbUnderline.SelectedIndex = this.UnderlineStyleToInt(underline.Value);
            }
            else
            {
                this.cmbUnderline.SelectedIndex = -1;
            }

            // Only a set colour is shown. Otherwise the combo shows Auto.
            if (font.IsSet(FontAttributes.Color))
            {
                this.foregroundComboBox.SelectedColor = CellStyleInfo.Foreground;
            }
            else
            {
                this.foregroundComboBox.SelectedColor = Color.Auto;
            }

            // Only the superscript box's three-state mode is switched here. Subscript and
            // superscript are each ticked to match the stored vertical alignment, and Baseline
            // clears both.
            if (font.IsSet(FontAttributes.VerticalTextAlignment))
            {
                this.chkSuperscript.IsThreeState = false;
                switch (CellStyleInfo.VerticalAlign)
                {
                    case VerticalTextAlignment.Subscript:
                        {
                            this.chkSubscript.IsChecked = true;
                            break;
                        }
                    case VerticalTextAlignment.Superscript:
                        {
                            this.chkSuperscript.IsChecked = true;
                            break;
                        }
                    case VerticalTextAlignment.Baseline:
                        {
                            this.chkSubscript.IsChecked = false;
                            this.chkSuperscript.IsChecked = false;
                            break;
                        }
                }
            }
            else
            {
                this.chkSuperscript.IsThreeState = true;
                this.chkSuperscript.IsChecked = null;
            }
            this.normalFontCheckBox.IsChecked = normalSet;
            // The normal-font box needs a target range. It is hidden in differential and
            // conditional modes and when there is no range, but always shown for header/footer
            // editing.
            this.normalFontCheckBox.Visibility = ((_range == null || _isDxf || _isCF) && !_isHeaderFooterSetting) ? Visibility.Collapsed : Visibility.Visible;
            UpdateFontPreview();
        }

        /// <summary>
        /// Blanks the preview text when any three-state box is indeterminate or no underline is
        /// chosen, so an undecided attribute is not drawn as if applied. This only happens for
        /// plain cell formatting with a range.
        /// </summary>
        private bool IsClearPreview()
        {
            if(_range != null)
            {
                if (!_isDxf && !_isCF)
                {
                    bool val = chkSuperscript.IsThreeState && chkSuperscript.IsChecked == null ||
                        chkSubscript.IsThreeState && chkSubscript.IsChecked == null||
                        chkStrikethrough.IsThreeState && chkStrikethrough.IsChecked == null||
                        cmbUnderline.SelectedIndex == -1;

                    return val;
                }
            }
            return false;
        }


        /// <summary>
        /// Scroll the selected list items into view when the control is loaded.
        /// </summary>
        private void FontView_Loaded(object sender, RoutedEventArgs e)
        {

            if (this.fontNameListBox.SelectedItem != null)
                this.fontNameListBox.ScrollIntoView(this.fontNameListBox.SelectedItem);
            if (this.fontSizeListBox.SelectedItem != null)
                this.fontSizeListBox.ScrollIntoView(this.fontSizeListBox.SelectedItem);
            if (this.fontStyleListBox.SelectedItem != null)
                this.fontStyleListBox.ScrollIntoView(this.fontStyleListBox.SelectedItem);
        }

        /// <summary>
        /// Set back the default value
        /// </summary>     
        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Resets every control and the pending font. The guard stops the control resets from
            // firing their own handlers.
            if (_isChangingProperty) return;
            _isChanged = true;
            _isChangingProperty = true;

            this.fontNameTextBox.Text = null;
            this.fontSizeTextBox.Text = null;
            this.fontStyleTextBox.Text = null;
            this.fontStyleListBox.SelectedIndex = -1;
            this.cmbUnderline.SelectedIndex = -1;

            // Conditional formats clear the colour to null. Other modes use Color.Empty.
            if (_isCF)
            {
                this.foregroundComboBox.SelectedColor = null;
            }
            else
            {
                this.foregroundComboBox.SelectedColor = Color.Empty;
            }

            this.chkStrikethrough.IsChecked = null;
            this.chkSubscript.IsChecked = false;
            this.chkSubscript.IsEnabled = false;
            this.chkSuperscript.IsEnabled = false;
            // The preview is first shown with the normal font, then the font is cleared and the
            // preview refreshed again, so the final preview shows the cleared font.
            this.CellStyleInfo.FontToNormal();
            this.UpdateFontPreview();
            this.CellStyleInfo.ClearFont();
            this.btnClear.IsEnabled = false;
            this.UpdateFontPreview();
            _isChangingProperty = false;
        }

        /// <summary>
        /// Maps the underline index straight to a style (order as built in InitResources). Index -1
        /// matches no case and leaves the stored underline unchanged.
        /// </summary>
        private void CmbUnderline_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isChangingProperty) return;
            _isChangingProperty = true;

            switch (this.cmbUnderline.SelectedIndex)
            {
                case 0:
                    this.CellStyleInfo.Underline = UnderlineStyle.None;
                    break;
                case 1:
                    this.CellStyleInfo.Underline = UnderlineStyle.Single;
                    break;
                case 2:
                    this.CellStyleInfo.Underline = UnderlineStyle.Double;
                    break;
                case 3:
                    this.CellStyleInfo.Underline = UnderlineStyle.SingleAccounting;
                    break;
                case 4:
                    this.CellStyleInfo.Underline = UnderlineStyle.DoubleAccounting;
                    break;
            }
            // Any edit unticks the normal-font box, since the font may no longer match the normal
            // style.
            Update_ChkNormalFont();
            UpdateFontPreview();
            _isChanged = true;
            btnClear.IsEnabled = true;
            _isChangingProperty = false;
        }

        /// <summary>
        /// Double-clicking a list closes the hosting window. Its dialog result is whether
        /// IsValidData accepts the current input.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        private void lbxs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var win = (Window)PresentationSource.FromVisual(this).RootVisual;
            win.DialogResult = this.IsValidData();
            win.Close();
        }

        /// <summary>
        /// Picking a name copies it into the text box. That fires the text handler while the guard
        /// is up, so it returns at once. Picking a name also clears any theme font, so the explicit
        /// name takes effect.
        /// </summary>
        private void FontNameListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isChangingProperty) return;
            
            _isChangingProperty = true;
                if (this.fontNameListBox.SelectedIndex >= 0)
                {
                    this.fontNameTextBox.Text = (string)(this.fontNameListBox.SelectedItem);
                    this.CellStyleInfo.ThemeFont = ThemeFont.None;
                    this.CellStyleInfo.FontName = this.fontNameTextBox.Text;
                }

                this.Update_ChkNormalFont();
                this.UpdateFontPreview();
                _isChanged = true;
                _isChangingProperty = false;
                e.Handled = true;
        }

        private void FontNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The work is deferred to Input priority so the text box has finished applying the
            // keystroke before the list and pending font are updated.
            if (_isChangingProperty) return;

            this.Dispatcher.BeginInvoke(new Action(() =>
           {
               _isChangingProperty = true;

               string fontName = fontNameTextBox.Text;

               if (!string.IsNullOrEmpty(fontName))
               {
                   int index = -1;
                   // Case-insensitive match against system fonts. For example, "arial" selects
                   // "Arial", while an unknown name clears the list selection but is still stored
                   // as the font name.
                   for (int i = 0, n = FontNames.Count; i < n; i++)
                   {
                       if (FontNames[i].Equals(fontName, StringComparison.OrdinalIgnoreCase))
                       {
                           index = i;
                           break;
                       }
                   }
                   fontNameListBox.SelectedIndex = index;
                   fontNameListBox.ScrollIntoView(fontNameListBox.SelectedItem);
                   this.CellStyleInfo.ThemeFont = ThemeFont.None;
                   this.CellStyleInfo.FontName = fontName;
               }

               this.Update_ChkNormalFont();
               this.UpdateFontPreview();
               // Focus returns to the text box because the list selection and scrolling above can
               // move it.
               fontNameTextBox.Focus();
               _isChanged = true;
               _isChangingProperty = false;
           }), System.Windows.Threading.DispatcherPriority.Input, null);
        }

        /// <summary>
        /// Click different item in the listbox.
        /// </summary>
        private void FontSizeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;
                if (this.fontSizeListBox.SelectedIndex >= 0)
                {
                    this.fontSizeTextBox.Text = (string)(this.fontSizeListBox.SelectedItem);
                }

                // Empty size text restores the original font's size. Unparsable text leaves the
                // stored size as it was.
                if (!string.IsNullOrEmpty(this.fontSizeTextBox.Text))
                {
                    double selectedValue = -1;
                    if (double.TryParse(this.fontSizeTextBox.Text, out selectedValue))
                    {
                        this.CellStyleInfo.FontSize = selectedValue;
                    }
                }
                else
                    this.CellStyleInfo.FontSize = this._originalFont.Size;
                this.Update_ChkNormalFont();
                this.UpdateFontPreview();
                _isChanged = true;
                _isChangingProperty = false;
                e.Handled = true;
        }

        /// <summary>
        /// Text changed in size box.
        /// </summary>
        private void FontSizeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isChangingProperty) return;

            // Deferred like the name box. The clamping below rewrites the text while the guard is
            // up, so that rewrite does not queue another update.
            this.Dispatcher.BeginInvoke(new Action(() =>
           {
               _isChangingProperty = true;

               string fontSize = fontSizeTextBox.Text;
               double selectedValue;
               // Sizes are clamped to 1–409. For example, "500" stores 409 and shows "409", and
               // "0.5" stores 1. "12" stores 12 and selects preset index 4, while "13" stores 13
               // and clears the list selection.
               if (double.TryParse(fontSize, out selectedValue) && !double.IsNaN(selectedValue))
               {
                   int index = FontSizes.ToList<string>().IndexOf(fontSize);
                   if (selectedValue < 1)
                   {
                       this.CellStyleInfo.FontSize = 1;
                       fontSizeTextBox.Text = "1";
                   }
                   else if (selectedValue > 409)
                   {
                       this.CellStyleInfo.FontSize = 409;
                       fontSizeTextBox.Text = "409";
                   }
                   else
                   {
                       this.CellStyleInfo.FontSize = selectedValue;
                       fontSizeListBox.SelectedIndex = index;
                       fontSizeListBox.ScrollIntoView(fontSizeListBox.SelectedItem);
                   }
               }
               else
               {
                   // Unparsable text, including an empty box, falls back to the original font's
                   // size and clears the list selection.
                   this.CellStyleInfo.FontSize = this._originalFont.Size;
                   fontSizeListBox.SelectedIndex = -1;
               }
               this.Update_ChkNormalFont();
               this.UpdateFontPreview();
               fontSizeTextBox.Focus();
               _isChanged = true;
               _isChangingProperty = false;
           }), System.Windows.Threading.DispatcherPriority.Input, null);
        }

        /// <summary>
        /// Maps style indexes 0–3 to bold/italic pairs. For -1 (typed text matching no entry), only
        /// a bold or italic that the original font had switched on is written back.
        /// </summary>
        private void SetFontStyle(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case 0:
                    this.SetFontStyle(false, false);
                    break;
                case 1:
                    this.SetFontStyle(false, true);
                    break;
                case 2:
                    this.SetFontStyle(true, false);
                    break;
                case 3:
                    this.SetFontStyle(true, true);
                    break;
                default:
                    if (_originalFont.Bold)
                        this.CellStyleInfo.Bold = _originalFont.Bold;
                    if (_originalFont.Italic)
                        this.CellStyleInfo.Itatlic = _originalFont.Italic;
                    break;
            }
        }

        /// <summary>
        /// Sets bold and italic as a style entry has them, each only where the font differs (or
        /// leaves it unset), so that picking Bold leaves italic as each cell has it.
        /// </summary>
        private void SetFontStyle(bool bold, bool italic)
        {
            Font font = this.CellStyleInfo._styleFormat.Font;
            if (!font.IsSet(FontAttributes.Bold) || font.Bold != bold)
                this.CellStyleInfo.Bold = bold;
            if (!font.IsSet(FontAttributes.Italic) || font.Italic != italic)
                this.CellStyleInfo.Itatlic = italic;
        }

        /// <summary>
        /// PreviewTextInput fires before the typed character enters the box, so the lookup uses the
        /// text as it was before this keystroke.
        /// </summary>
        private void FontStyleTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (_isChangingProperty) return;
            _isChangingProperty = true;
            // Text matching no entry gives -1, which clears the list selection and takes the
            // fallback branch of SetFontStyle.
            int selectedIndex = this.fontStyleListBox.Items.IndexOf(this.fontStyleTextBox.Text);
            this.fontStyleListBox.SelectedIndex = selectedIndex;
            this.SetFontStyle(selectedIndex);
            this.fontStyleListBox.ScrollIntoView(this.fontStyleListBox.SelectedItem);
            this.Update_ChkNormalFont();
            this.UpdateFontPreview();
            _isChanged = true;
            btnClear.IsEnabled = true;
            fontStyleTextBox.Focus();
            _isChangingProperty = false;
        }

        private void FontStyleListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;
                if (this.fontStyleListBox.SelectedIndex >= 0)
                {
                    // Copying the entry text into the style box keeps IsValidData from warning
                    // about it.
                    this.fontStyleTextBox.Text = (string)(this.fontStyleListBox.SelectedItem);
                    this.SetFontStyle(this.fontStyleListBox.SelectedIndex);
                }


                this.btnClear.IsEnabled = true;
                _isChanged = true;
                this.Update_ChkNormalFont();
                this.UpdateFontPreview();
                _isChangingProperty = false;
                e.Handled = true;
        }

        /// <summary>
        /// Selected a color in the color box.
        /// </summary>
        private void foregroundComboBox_SelectedColorChanged(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;
                // GetGCSelectedColor converts the combo's choice into the spreadsheet colour type
                // stored in the pending font.
                this.CellStyleInfo.Foreground = this.foregroundComboBox.GetGCSelectedColor();
                this.btnClear.IsEnabled = true;
                this.Update_ChkNormalFont();
                this.UpdateFontPreview();

                _isChanged = true;
                _isChangingProperty = false;
                e.Handled = true;
        }

        /// <summary>
        /// Update the status of box for normal font.
        /// </summary>
        private void Update_ChkNormalFont()
        {
            // Unticks only a box that is currently ticked. Because callers hold the guard,
            // unticking here is not treated as a separate user edit.
            if (this.normalFontCheckBox.IsChecked != null)
                if ((bool)this.normalFontCheckBox.IsChecked)
                {
                    this.normalFontCheckBox.IsChecked = false;
                }
        }

        /// <summary>
        /// Copies the workbook's normal-style font into every control under the guard, so their
        /// handlers do not write partial values. FontToNormal then changes the pending font in one
        /// step.
        /// </summary>
        private void normalFontCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;
            _isChangingProperty = true;
            var normalStyle = ((Workbook)_spread.Workbook).Styles.NormalStyle;
            // Selects the normal font's name only if it is a system font. Otherwise the list is
            // cleared but the text box still shows the name.
            if (this.fontNameListBox.Items.Contains(normalStyle.Font.Name))
            {
                this.fontNameListBox.SelectedItem = normalStyle.Font.Name;
            }
            else
            {
                this.fontNameListBox.SelectedIndex = -1;
            }
            this.fontNameListBox.ScrollIntoView(this.fontNameListBox.SelectedItem);
            this.fontNameTextBox.Text = normalStyle.Font.Name;

            fontStyleListBox.SelectedIndex = this.FontStyleToInt(normalStyle.Font);
            fontStyleListBox.ScrollIntoView(fontStyleListBox.SelectedItem);
            this.fontStyleTextBox.Text = fontStyleListBox.SelectedItem != null ? fontStyleListBox.SelectedItem.ToString() : null;
            string fontSize = normalStyle.Font.Size.ToString();
            // Selecting by value picks the preset only when the size text matches one, such as
            // "11".
            this.fontSizeListBox.SelectedValue = fontSize;
            this.fontSizeListBox.ScrollIntoView(this.fontSizeListBox.SelectedItem);
            this.fontSizeTextBox.Text = fontSize;
            this.foregroundComboBox.SelectedColor = normalStyle.Font.Color;

            this.chkStrikethrough.IsChecked = normalStyle.Font.Strikethrough;
            this.chkSubscript.IsChecked = normalStyle.Font.VerticalAlign == VerticalTextAlignment.Subscript;
            this.chkSuperscript.IsChecked = normalStyle.Font.VerticalAlign == VerticalTextAlignment.Superscript;

            this.cmbUnderline.SelectedIndex = this.UnderlineStyleToInt(normalStyle.Font.Underline);
            // Re-ticks the box, since updating the other controls could have unticked it.
            this.normalFontCheckBox.IsChecked = true;
            this.CellStyleInfo.FontToNormal();
            this.UpdateFontPreview();
            _isChanged = true;
            _isChangingProperty = false;
        }

        private void strikethroughCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;
                this.CellStyleInfo.Strikethrough = true;
                this.Update_ChkNormalFont();
                this.UpdateFontPreview();
                _isChanged = true;
                this.btnClear.IsEnabled = true;
                _isChangingProperty = false;
        }

        /// <summary>
        /// Indeterminate stores null, so the pending font leaves strikethrough unset.
        /// </summary>
        private void ChkStrikethrough_Indeterminate(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;
                this.CellStyleInfo.Strikethrough = null;
                this.btnClear.IsEnabled = true;
                _isChanged = true;
                this.UpdateFontPreview();
                _isChangingProperty = false;
        }

        private void strikethroughCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;
                this.CellStyleInfo.Strikethrough = false;
                this.btnClear.IsEnabled = true;
                this.Update_ChkNormalFont();
                this.UpdateFontPreview();
                _isChanged = true;
                _isChangingProperty = false;
        }

        /// <summary>
        /// Superscript going indeterminate also unticks subscript and stores a null vertical
        /// alignment.
        /// </summary>
        private void ChkSuperscript_Indeterminate(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;
            this.chkSubscript.IsChecked = false;
            this.UpdateFontPreview();
            this.Update_ChkNormalFont();
            this.CellStyleInfo.VerticalAlign = null;
            _isChanged = true;
            _isChangingProperty = false;
        }

        private void chkSuperscript_Checked(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;

            // Subscript is unticked under the guard, so its Unchecked handler does not store
            // Baseline over the superscript chosen next.
            this.chkSubscript.IsChecked = false;
            this.Update_ChkNormalFont();
            this.CellStyleInfo.VerticalAlign = VerticalTextAlignment.Superscript;

            this.UpdateFontPreview();
            _isChanged = true;
            _isChangingProperty = false;
        }

        private void chkSuperscript_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;
            this.Update_ChkNormalFont();
            // Unticking either script box stores Baseline rather than leaving the alignment unset.
            this.CellStyleInfo.VerticalAlign = VerticalTextAlignment.Baseline;
            this.UpdateFontPreview();
            _isChanged = true;
            _isChangingProperty = false;
        }

        private void chkSubscript_Checked(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;

            // Unticks superscript under the guard, which keeps the two boxes mutually exclusive
            // without triggering its handler.
            this.chkSuperscript.IsChecked = false;
            this.CellStyleInfo.VerticalAlign = VerticalTextAlignment.Subscript;
            this.UpdateFontPreview();
            this.Update_ChkNormalFont();
            _isChanged = true;
            _isChangingProperty = false;
        }

        private void chkSubscript_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;

            _isChangingProperty = true;

            this.CellStyleInfo.VerticalAlign = VerticalTextAlignment.Baseline;
            this.UpdateFontPreview();
            this.Update_ChkNormalFont();
            _isChanged = true;
            _isChangingProperty = false;
        }

        private bool IsValidData()
        {
            // Returns true while a change is in progress. Otherwise it rejects style text that
            // matches no list entry, warns the user and selects the text for retyping.
            if (_isChangingProperty) return true;

            if (!string.IsNullOrEmpty(this.fontStyleTextBox.Text) && this.fontStyleListBox.SelectedIndex == -1)
            {
                MessageBox.Show(this.resourceManager.GetString("IsFontStyleNotExist"), "Spread", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.fontStyleTextBox.SelectAll();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Converts an underline style to its combo index (0–4). Any other value gives 0.
        /// </summary>
        private int UnderlineStyleToInt(UnderlineStyle underlineStyle)
        {
            int value = 0;
            switch (underlineStyle)
            {
                case UnderlineStyle.None:
                    value = 0;
                    break;
                case UnderlineStyle.Single:
                    value = 1;
                    break;
                case UnderlineStyle.Double:
                    value = 2;
                    break;
                case UnderlineStyle.SingleAccounting:
                    value = 3;
                    break;
                case UnderlineStyle.DoubleAccounting:
                    value = 4;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Builds one or two underline decorations. Each offset is the line thickness times the
        /// given multiplier, in pixels, and the second line is added only when isSignle is false.
        /// The collection is frozen so it can be shared across threads and cannot be changed
        /// afterwards.
        /// </summary>
        private TextDecorationCollection CreateUnderlineDouble(double underlineThickness, int aboveOffset, int belowOffset, bool isSignle = true)
        {
            var collection = new TextDecorationCollection();
            var aboveLine = new TextDecoration()
            {
                Location = TextDecorationLocation.Underline,
                PenOffset = underlineThickness * aboveOffset,
                PenOffsetUnit = TextDecorationUnit.Pixel,
                PenThicknessUnit = TextDecorationUnit.FontRecommended
            };
            collection.Add(aboveLine);

            if (!isSignle)
            {
                var belowLine = new TextDecoration()
                {
                    Location = TextDecorationLocation.Underline,
                    PenOffset = underlineThickness * belowOffset,
                    PenOffsetUnit = TextDecorationUnit.Pixel,
                    PenThicknessUnit = TextDecorationUnit.FontRecommended
                };
                collection.Add(belowLine);
            }
            collection.Freeze();
            return collection;
        }
        /// <summary>
        /// Scales the font's underline thickness by emSize and rounds it to the nearest half pixel,
        /// with a minimum of 1. For example, 0.07 × 20 = 1.4; doubled that is 2.8, which rounds to
        /// 3, so the thickness is 1.5. With 0.05 × 15, 1.5 rounds to 2, so the thickness is 1.
        /// </summary>
        public TextDecorationCollection GetUnderlineDouble(Typeface typeface, double emSize, int aboveOffset, int belowOffset, bool isSignle = true)
        {
            var fontUnderlineThickness = typeface.UnderlineThickness;

            var underlineThickness = Math.Max(1,
                Math.Round(fontUnderlineThickness * emSize * 2, MidpointRounding.AwayFromZero) / 2);
            return CreateUnderlineDouble(underlineThickness, aboveOffset, belowOffset, isSignle);
        }

        private void UpdateFontPreview()
        {
            // Sets the sample text first (blank when IsClearPreview says so), then applies the
            // whole pending font to B2, so the preview reflects every stored attribute at once.
            this.spreadSample.Workbook.ActiveSheet.Cells["B2"].Value = IsClearPreview() ? "" : "AaBbCcYyZz";
            this.spreadSample.Workbook.ActiveSheet.Cells["B2"].Font.ApplyFont(CellStyleInfo._styleFormat.Font);
        }

        /// <summary>
        /// Returns null when the text does not parse as a double.
        /// </summary>
        private double? ConvertToDouble(string str)
        {
            double result;
            if (double.TryParse(str, out result))
            {
                return result;
            }
            return null;
        }
      
        /// <summary>
        /// Maps a font's bold/italic pair to a style index without checking whether the attributes
        /// are set. For example, a font with bold and italic both off gives 0 (Regular).
        /// </summary>
        private int FontStyleToInt(Font font)
        {
            int index = -1;
            if (font.Bold && font.Italic)
            {
                index = 3;
            }
            else if (font.Bold)
            {
                index = 2;
            }
            else if (font.Italic)
            {
                index = 1;
            }
            else if (!font.Bold && !font.Italic)
            {
                index = 0;
            }
            else
            {
                index = -1;
            }
            return index;
        }

        /// <summary>
        /// Reports success without further work. The pending edits live in CellStyleInfo for the
        /// caller to read.
        /// </summary>
        public bool Execute()
        {
            return true;
        }

        /// <summary>
        /// Runs the same style-text check used on double-click.
        /// </summary>
        public bool ValidateValue()
        {
            return IsValidData();
        }
        #region IDialogControl implemented
        /// <summary>
        /// Empty implementations. This control needs no setup from the dialog window and no
        /// handling on closing or when shown.
        /// </summary>
        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
        }

        void IDialogControl.OnClosing()
        {
        }

        public void OnShown()
        {
        }
        #endregion // IDialogControl implemented

        /// <summary>
        /// Selecting all the text on focus lets typing replace the current name. This is skipped
        /// while the guard is up, so focus restored by a handler does not select the text.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        private void fontNameTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_isChangingProperty) return;

            var textbox = sender as TextBox;
            textbox.SelectAll();
        }

        /// <summary>
        /// Up and Down move the name list selection instead of the caret. The list handler then
        /// copies the new name into the box and the pending font. Up at index 0 and Down at the
        /// last entry stay put, and from no selection Down moves to index 0.
        /// </summary>
        private void fontNameTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    if (fontNameListBox.SelectedIndex > 0)
                    {
                        fontNameListBox.SelectedIndex--;
                    }
                    e.Handled = true;
                    break;
                case Key.Down:
                    if (fontNameListBox.SelectedIndex < fontNameListBox.Items.Count - 1)
                    {
                        fontNameListBox.SelectedIndex++;
                    }
                    e.Handled = true;
                    break;
            }
            if (e.Handled)
            {
                fontNameListBox.ScrollIntoView(fontNameListBox.SelectedItem);
                fontNameTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Arrow keys step through the four style entries. The list handler updates the text box
        /// and the pending bold/italic, and the text is then selected so typing replaces it.
        /// </summary>
        private void fontStyleTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    if (fontStyleListBox.SelectedIndex > 0)
                    {
                        fontStyleListBox.SelectedIndex--;
                    }
                    _isChanged = true;
                    e.Handled = true;
                    break;
                case Key.Down:
                    if (fontStyleListBox.SelectedIndex < fontStyleListBox.Items.Count - 1)
                    {
                        fontStyleListBox.SelectedIndex++;
                    }
                    _isChanged = true;
                    e.Handled = true;
                    break;
            }

            if (e.Handled)
            {

                fontStyleListBox.ScrollIntoView(fontStyleListBox.SelectedItem);
                fontStyleTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Arrow keys step through the preset sizes. The list handler writes the chosen size into
        /// the text box and the pending font.
        /// </summary>
        private void fontSizeTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    if (fontSizeListBox.SelectedIndex > 0)
                    {
                        fontSizeListBox.SelectedIndex--;
                    }
                    _isChanged = true;
                    e.Handled = true;
                    break;
                case Key.Down:
                    if (fontSizeListBox.SelectedIndex < fontSizeListBox.Items.Count - 1)
                    {
                        fontSizeListBox.SelectedIndex++;
                    }
                    _isChanged = true;
                    e.Handled = true;
                    break;
            }

            if (e.Handled)
            {

                fontSizeListBox.ScrollIntoView(fontSizeListBox.SelectedItem);
                fontSizeTextBox.SelectAll();
            }
        }
    }
}
