/*
 * Provides the body of a dialog that creates or edits a named cell style in the workbook held by
 * the spread control. On load it looks up the style named at construction, falling back to the
 * built-in Normal style. It reads that style's format into a working StyleFormat and proposes or
 * shows a style name. It then fills six include check boxes with text describing the number
 * format, alignment, font, border, fill and protection. The Format button opens the Format Cells
 * dialog, merges the result back into the working format and rebuilds those texts. Validate checks
 * the typed name, and Value packs the working format, the name and the include flags into a
 * NamedStyleSpec.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using SpreadSheetDesigner;
using Border = GrapeCity.Spreadsheet.Border;
using Color = GrapeCity.Spreadsheet.Color;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    using MessageBox = System.Windows.MessageBox;

    /// <summary>
    /// Interaction logic for NamedStyleCreateControl.xaml
    /// </summary>
    internal partial class NamedStyleCreateConrol : UserControl, IDialogControl, IValueProvider
    {
        #region Fields
        /// <summary>
        /// Spread control whose Workbook supplies the style collection, the active selection and
        /// the culture used throughout; set once by the public constructor.
        /// </summary>
        private readonly BelnoRex _spread;

        /// <summary>
        /// Name the dialog was opened with. It is looked up on load, compared with the typed name
        /// in Validate, and passed unchanged into the NamedStyleSpec built by Value.
        /// </summary>
        internal readonly string OriginalStyleName;

        /// <summary>
        /// Style resolved on load: the one named OriginalStyleName, or the built-in Normal style
        /// when that lookup returns null.
        /// </summary>
        private IStyle _cellStyle;
        /// <summary>
        /// Working format of the dialog. It starts as the format of _cellStyle and is merged with
        /// Format Cells results. It is what Value hands out, and InitParameters also ORs applyment
        /// flags into it.
        /// </summary>
        private StyleFormat _useStyle;
        /// <summary>
        /// Mode given at construction. Kind1 edits the existing style under its own name and any
        /// other value proposes a fresh name. The default value also changes the includes caption
        /// and the base of the proposed name.
        /// </summary>
        private StateKind _thisDialogMode;
        /// <summary>
        /// These six fields hold the full description texts for the check boxes.
        /// InitControlTextContent builds them, and HandleCheckBoxClick shows one only while its box
        /// is checked.
        /// </summary>
        private string _includeNumberFormatName;
        private string _includeAlignmentName;
        private string _includeFontName;
        private string _includeBorderName;
        private string _includeFillName;
        private string _includeProtect;
        private ICommand _command;
        #endregion Fields
        /// <summary>
        /// Shared setup for the public constructor: loads the XAML content and defers all
        /// data-dependent work to the Loaded event. Because of the constructor chaining, _spread
        /// and the mode are only assigned after this body runs.
        /// </summary>
        private NamedStyleCreateConrol()
        {
            InitializeComponent();
            Loaded += OnNamedStyleCreateConrolLoaded;
        }

        /// <summary>
        /// Chains to the private constructor first, so the Loaded handler is already subscribed
        /// when these fields are stored; the handler reads them later.
        /// </summary>
        public NamedStyleCreateConrol(BelnoRex spread, StateKind mode, string styleName) : this()
        {
            _spread = spread;
            _thisDialogMode = mode;
            OriginalStyleName = styleName;
        }

        /// <summary>
        /// The six private wrappers below only read and write the description fields:
        /// InitControlTextContent writes them and HandleCheckBoxClick reads them.
        /// </summary>
        private string IncludeNumberFormatName
        {
            get { return this._includeNumberFormatName; }
            set { this._includeNumberFormatName = value; }
        }

        private string IncludeAlignmentName
        {
            get { return this._includeAlignmentName; }
            set { this._includeAlignmentName = value; }
        }

        private string IncludeFontName
        {
            get { return this._includeFontName; }
            set { this._includeFontName = value; }
        }

        private string IncludeBorderName
        {
            get { return this._includeBorderName; }
            set { this._includeBorderName = value; }
        }

        private string IncludeFillName
        {
            get { return this._includeFillName; }
            set { this._includeFillName = value; }
        }

        private string IncludeProtectName
        {
            get { return this._includeProtect; }
            set { this._includeProtect = value; }
        }

        public ICommand Command
        {
            get { return this._command; }
            set { this._command = value; }
        }

        /// <summary>
        /// Builds a new NamedStyleSpec on each read from the working format, the trimmed text of
        /// the name box and OriginalStyleName. Each include flag copies its check box, so the
        /// result reflects the controls at the moment of reading.
        /// </summary>
        public object Value
        {
            get
            {
                var createStyleArgs = new NamedStyleSpec(this._useStyle, this.txtStyleName.Text.Trim(), this.OriginalStyleName);

                createStyleArgs.IncludeNumber = chkIncludeNumber.IsChecked.Value;
                createStyleArgs.IncludeAlignment = chkIncludeAlignment.IsChecked.Value;
                createStyleArgs.IncludeFont = chkIncludeFont.IsChecked.Value;
                createStyleArgs.IncludeBorder = chkIncludeBorder.IsChecked.Value;
                createStyleArgs.IncludeFill = chkIncludeFill.IsChecked.Value;
                createStyleArgs.IncludeProtection = chkIncludeProtect.IsChecked.Value;

                return createStyleArgs;
            }
            // Assigning Value has no effect; the result is only ever produced from the controls.
            set
            {
                //do nothing
            }
        }

        public IDialogControl DialogControl { get; set; }
        
        /// <summary>
        /// Sets the localized captions. The includes caption has two variants: one for the default
        /// mode and one shared by every other mode.
        /// </summary>
        private void InitLabels()
        {
            lblStyleName.Content = ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_StyleName");

            btnFormat.Content = ResourceHelper.GetLocalString("Ribbon_Home_Format_Text");

            lblIncludes.Text = this._thisDialogMode == default(StateKind)
                ? ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_StyleIncludesCreate")
                : ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_StyleIncludes");
        }

        /// <summary>
        /// Proposes a style name not yet present in the workbook's Styles by appending a counter to
        /// a base text and counting up until the lookup returns null. Returns null when no style is
        /// given.
        /// </summary>
        private string GetNameForNewStyle(IStyle style, StateKind mode)
        {
            if (style == null)
            {
                return null;
            }

            var nameNew = string.Empty;
            var styles = this._spread.Workbook.Styles;
            // The default mode starts at 1 and uses the localized generic style text as its base.
            // Other modes start at 2 and use the source style's name, so copying a style named
            // "Heading" tries "Heading 2", then "Heading 3" while each is taken.
            var num = mode == default(StateKind) ? 1 : 2;
            var stylename = string.Format("{0}",
                mode == default(StateKind)
                    ? ResourceHelper.GetLocalString("Ribbon_Style_Text")
                    : style.Name);
            nameNew = string.Format("{0} {1}", stylename, num);

            // Ends at the first free name; each pass costs one lookup in the styles collection.
            while (styles[nameNew] != null)
            {
                num++;
                nameNew = string.Format("{0} {1}", stylename, num);
            }

            return nameNew;
        }

        /// <summary>
        /// Rebuilds the six description texts from a format. Each starts as the bare category
        /// label. When the format is not empty, a detail follows the label: for the number format,
        /// that is the format code, or the General category text when the format equals
        /// NumberFormat.General.
        /// </summary>
        private void InitControlTextContent(StyleFormat styleFormat)
        {
            this.IncludeNumberFormatName = ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Number");
            this.IncludeAlignmentName = ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment");
            this.IncludeFontName = ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Font");
            this.IncludeBorderName = ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Border");
            this.IncludeFillName = ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Fill");
            this.IncludeProtectName = ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Protection");

            if (!styleFormat.IsEmpty())
            {
                this.IncludeNumberFormatName = string.Format("{0}{1}",
                    ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Number"),
                    styleFormat.NumberFormat.Equals(NumberFormat.General)
                        ? ResourceHelper.GetLocalString("HomeRibbonNumberFormat.Category.General")
                        : styleFormat.NumberFormatCode);

                // The alignment detail is "horizontal, vertical" followed by the shrink-to-fit
                // suffix. GetAlignment returns that suffix for a null argument, with its own
                // leading comma, or returns empty text.
                this.IncludeAlignmentName = string.Format("{0}{1}",
                    ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment"),
                    string.Format("{0}, {1}{2}",
                        this.GetAlignment(styleFormat, true),
                        this.GetAlignment(styleFormat, false),
                        this.GetAlignment(styleFormat, null)));

                this.IncludeFontName = string.Format("{0}{1}",
                    ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Font"),
                    this.GetFont(styleFormat.Font));

                this.IncludeBorderName = string.Format("{0}{1}",
                    ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Border"),
                    this.GetBorder(styleFormat.Border));

                // Fill and protection report only a two-way choice: no shading versus shaded, and
                // locked versus no protection.
                this.IncludeFillName = string.Format("{0}{1}",
                    ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Fill"),
                    styleFormat.Fill.IsNoFill()
                        ? ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_NoShading")
                        : ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Shaded"));

                this.IncludeProtectName = string.Format("{0}{1}",
                    ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Protection"),
                    styleFormat.Protection.Locked
                        ? ResourceHelper.GetLocalString("Ribbon_DiagonalDown_Locked")
                        : ResourceHelper.GetLocalString("Ribbon_DiagonalDown_NoProtection")); 
            }
        }

        /// <summary>
        /// Describes one part of the alignment, chosen by the three-state flag. True gives the
        /// horizontal alignment, and false gives the vertical alignment with wrap and rotation
        /// details. Null gives only the shrink-to-fit suffix, or empty text.
        /// </summary>
        private string GetAlignment(StyleFormat styleFormat, bool? isHorizontal = true)
        {
            var numStr = new StringBuilder();
            if (isHorizontal != null && isHorizontal.Value)
            {
                switch (styleFormat.Alignment.HAlignment)
                {
                    case GrapeCity.Spreadsheet.HorizontalAlignment.Left:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Left"));
                        // A left alignment with a positive indent gets the indent in parentheses.
                        // An indent above 1 uses the multi-indent format string with the indent
                        // value as its argument.
                        if (styleFormat.Alignment.Indent > 0)
                        {
                            var str =
                                string.Format(styleFormat.Alignment.Indent > 1
                                    ? ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_MultiIndent")
                                    : ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Left"),
                                    styleFormat.Alignment.Indent);
                            numStr.Append(string.Format("({0})", str));
                        }

                        break;
                    case GrapeCity.Spreadsheet.HorizontalAlignment.Center:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Center"));
                        break;
                    case GrapeCity.Spreadsheet.HorizontalAlignment.Right:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Right"));
                        break;
                    case GrapeCity.Spreadsheet.HorizontalAlignment.Fill:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Fill"));
                        break;
                    case GrapeCity.Spreadsheet.HorizontalAlignment.Justify:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Justify"));
                        break;
                    case GrapeCity.Spreadsheet.HorizontalAlignment.CenterAcrossSelection:
                        numStr.Append(
                            ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_CenterAcrossSelection"));
                        break;
                    case GrapeCity.Spreadsheet.HorizontalAlignment.Distributed:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Distributed"));
                        break;
                    // Any horizontal value not listed above, General included, falls through to
                    // the General text.
                    default:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_General"));
                        break;
                }

                return numStr.ToString();
            }

            if (isHorizontal != null && !isHorizontal.Value)
            {
                // Vertical values not listed here fall to the default case and are shown with the
                // Center text.
                switch (styleFormat.Alignment.VAlignment)
                {
                    case GrapeCity.Spreadsheet.VerticalAlignment.Top:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Top"));
                        break;
                    case GrapeCity.Spreadsheet.VerticalAlignment.Bottom:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Bottom"));
                        break;
                    case GrapeCity.Spreadsheet.VerticalAlignment.Justify:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Justify"));
                        break;
                    case GrapeCity.Spreadsheet.VerticalAlignment.Distributed:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Distributed"));
                        break;
                    default:
                        numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Center"));
                        break;
                }

                // The "aligned" word always follows the vertical text, and wrap text is appended
                // after it in parentheses.
                numStr.Append(string.Format(" {0}", ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_Aligned")));

                if (styleFormat.Alignment.WrapText)
                {
                    numStr.Append(string.Format(" ({0})", ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_WrapText")));
                }

                // A non-zero rotation adds a comma and one of three texts. The value 255 has its
                // own vertical text, positive values use the rotated-up format, and negative
                // values use the rotated-down format with the absolute value, so -45 is shown as
                // 45.
                if (styleFormat.Alignment.TextRotation != 0)
                {
                    numStr.Append(", ");
                    if (styleFormat.Alignment.TextRotation == 255)
                    {
                        numStr.Append(string.Format(
                            ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_RotatedVertical")));
                    }
                    else if (styleFormat.Alignment.TextRotation > 0)
                    {
                        numStr.Append(string.Format(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_RotatedUp"),
                            styleFormat.Alignment.TextRotation));
                    }
                    else
                    {
                        numStr.Append(string.Format(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_RotatedDown"),
                            Math.Abs(styleFormat.Alignment.TextRotation)));
                    }
                }
            }
            else
            {
                // Reached only for a null flag: appends ", " and the shrink-to-fit text when
                // shrink to fit is on, otherwise leaves the text empty.
                if (styleFormat.Alignment.ShrinkToFit)
                {
                    numStr.Append(", ");
                    numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_ShrinkToFit"));
                }
            }
          
            return numStr.ToString();
        }

        /// <summary>
        /// Builds the font detail from the name and size, then optional parts for style, underline,
        /// strikethrough, super/subscript and colour. For example, an 11 point bold font gives its
        /// name, " 11", ", " and the bold text.
        /// </summary>
        private string GetFont(Font font)
        {
            var numStr = new StringBuilder();
            var splitString = ", ";
            numStr.Append(font.Name);
            numStr.Append(" " + font.Size.ToString());

            // Bold and italic together map to one combined text rather than two separate ones.
            if (font.Italic || font.Bold)
            {
                numStr.Append(", ");
                if (font.Italic && font.Bold)
                {
                    numStr.Append(
                        ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_FontStyle_BoldItalic"));
                }
                else if (font.Italic)
                {
                    numStr.Append(
                        ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_FontStyle_Italic"));
                }
                else
                {
                    numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_FontStyle_Bold"));
                }
            }

            // Any underline style other than Single, Double and SingleAccounting falls to the
            // double-accounting text.
            if (font.Underline != UnderlineStyle.None)
            {
                numStr.Append(" ");
                if (font.Underline == UnderlineStyle.Single)
                {
                    numStr.Append(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_FontStyle_Underline"));
                }
                else if (font.Underline == UnderlineStyle.Double)
                {
                    numStr.Append(
                        ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_FontStyle_UnderlineDouble"));
                }
                else if (font.Underline == UnderlineStyle.SingleAccounting)
                {
                    numStr.Append(
                        ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_FontStyle_SingleAccounting"));
                }
                else
                {
                    numStr.Append(
                        ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_FontStyle_DoubleAccounting"));
                }
            }

            if (font.Strikethrough)
            {
                numStr.Append(" " + ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_FontStyle_Strikethrough"));
            }

            if (font.VerticalAlign == VerticalTextAlignment.Superscript)
            {
                numStr.Append(" " + ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_FontStyle_Superscript"));
            }
            else if (font.VerticalAlign == VerticalTextAlignment.Subscript)
            {
                numStr.Append(" " + ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment_FontStyle_Subscript"));
            }

            // An automatic colour adds nothing. A theme colour is shown through the localized
            // string keyed by the colour's ToString, and an indexed colour by its text with square
            // brackets removed. Every other colour is written as " RGB(r, g, b) ".
            if (font.Color.Type != ColorType.Auto)
            {
                if (font.Color.Type == ColorType.Theme || font.Color.Type == ColorType.Indexed)
                {
                    if (font.Color.Type == ColorType.Theme)
                    {
                        numStr.Append(splitString + ResourceHelper.GetLocalString(font.Color.ToString()));
                    }
                    else
                    {
                        numStr.Append(splitString +
                                      Color.FromIndexedColor(font.Color.ToIndexedColor()).ToString()
                                          .Replace("[", "").Replace("]", ""));
                    }

                    // The tint is rounded to two decimals and shown as a percentage, so -0.249
                    // becomes -0.25 and prints the darker text followed by "25%". A tint of
                    // exactly zero adds nothing.
                    if (font.Color.Tint != 0)
                    {
                        var tinValue = Math.Round(font.Color.Tint, 2);
                        if (tinValue > 0)
                        {
                            numStr.Append(splitString + ResourceHelper.GetLocalString("Dialog_Colors_Lighter") + " " +
                                          (tinValue * 100).ToString() + "%");
                        }
                        else
                        {
                            numStr.Append(splitString + ResourceHelper.GetLocalString("Dialog_Colors_Darker") + " " +
                                          (-tinValue * 100).ToString() + "%");
                        }
                    }
                }
                else
                {
                    numStr.Append(string.Format(" RGB({0}, {1}, {2}) ", font.Color.R, font.Color.G, font.Color.B));
                }
            }

            return numStr.ToString();
        }

        /// <summary>
        /// Describes which border sides are drawn. The no-border text is used when every side has
        /// no line and neither diagonal is set, or when the border reports itself empty; the
        /// &amp;&amp; terms bind before the ||.
        /// </summary>
        private string GetBorder(Border border)
        {
            var numStr = new StringBuilder();
            if (border.Left.Style == BorderLineStyle.None && border.Right.Style == BorderLineStyle.None &&
                border.Top.Style == BorderLineStyle.None && border.Bottom.Style == BorderLineStyle.None &&
                !border.DiagonalUp && !border.DiagonalDown || border.IsEmpty())
            {
                numStr.Append(ResourceHelper.GetLocalString("Ribbon_NoBorder_Text"));
            }
            else
            {
                // Each drawn side and each set diagonal appends a space, its localized name and a
                // comma, and increments borderNum. For example, left and top give two such entries
                // and a count of 2.
                var borderNum = 0;
                var borderStyle = new StringBuilder();

                if (border.Left.Style != BorderLineStyle.None)
                    {
                        borderStyle.Append(string.Format(" {0},", ResourceHelper.GetLocalString("Ribbon_Left_Text")));
                        borderNum++;
                    }

                if (border.Right.Style != BorderLineStyle.None)
                {
                    borderStyle.Append(string.Format(" {0},", ResourceHelper.GetLocalString("Ribbon_Right_Text")));
                    borderNum++;
                }

                if (border.Top.Style != BorderLineStyle.None)
                {
                    borderStyle.Append(string.Format(" {0},", ResourceHelper.GetLocalString("Ribbon_Top_Text")));
                    borderNum++;
                }

                if (border.Bottom.Style != BorderLineStyle.None)
                {
                    borderStyle.Append(string.Format(" {0},", ResourceHelper.GetLocalString("Ribbon_Bottom_Text")));
                    borderNum++;
                }

                if (border.DiagonalUp)
                {
                    borderStyle.Append(string.Format(" {0},", ResourceHelper.GetLocalString("Ribbon_DiagonalUp_Text")));
                    borderNum++;
                }

                if (border.DiagonalDown)
                {
                    borderStyle.Append(string.Format(" {0},", ResourceHelper.GetLocalString("Ribbon_DiagonalDown_Text")));
                    borderNum++;
                }

                var content = borderStyle.ToString();
                // Every entry ends with a comma, so dropping the last character removes the
                // trailing one. The list is then followed by the single-border text when exactly
                // one entry was added, and by the plural text otherwise.
                if (content.Length > 0)
                {
                    if (content.LastIndexOf(',') != -1)
                    {
                        content = content.Substring(0, content.Length - 1);
                    }
                }

                numStr.Append(content);
                numStr.Append(string.Format(" {0}", borderNum == 1
                    ? ResourceHelper.GetLocalString("Ribbon_SingleBorder_Text")
                    : ResourceHelper.GetLocalString("Ribbon_Borders_Text")));
            }

            return numStr.ToString();
        }

        /// <summary>
        /// Called with the Format Cells result. For each part that is not empty, it checks the
        /// matching box and ORs the matching applyment flag into _useStyle, so parts edited in the
        /// dialog become included. Boxes for empty parts keep their state, and fill maps to the
        /// Interior flag.
        /// </summary>
        private void InitParameters(ref StyleFormat styleFormat)
        {
            if (!styleFormat.NumberFormat.IsEmpty())
            {
                chkIncludeNumber.IsChecked = true;
                this._useStyle.Applyment |= StyleFormatApplyment.NumberFormat;
            }

            if (!styleFormat.Alignment.IsEmpty())
            {
                chkIncludeAlignment.IsChecked = true;
                this._useStyle.Applyment |= StyleFormatApplyment.Alignment;
            }

            if (!styleFormat.Font.IsEmpty())
            {
                chkIncludeFont.IsChecked = true;
                this._useStyle.Applyment |= StyleFormatApplyment.Font;
            }

            if (!styleFormat.Border.IsEmpty())
            {
                chkIncludeBorder.IsChecked = true;
                this._useStyle.Applyment |= StyleFormatApplyment.Border;
            }

            if (!styleFormat.Fill.IsEmpty())
            {
                chkIncludeFill.IsChecked = true;
                this._useStyle.Applyment |= StyleFormatApplyment.Interior;
            }

            if (!styleFormat.Protection.IsEmpty())
            {
                chkIncludeProtect.IsChecked = true;
                this._useStyle.Applyment |= StyleFormatApplyment.Protection;
            }
        }

        /// <summary>
        /// Updates the text beside one include box, found by comparing Name. A checked box shows
        /// the full description field and an unchecked box only the bare category label. A null
        /// argument is ignored.
        /// </summary>
        private void HandleCheckBoxClick(CheckBox checkBox)
        {
            if (checkBox == null)
            {
                return;
            }

            if (this.chkIncludeNumber.Name.Equals(checkBox.Name))
            {
                this.chkIncludeNumberAccessText.Text = checkBox.IsChecked.Value
                    ? this.IncludeNumberFormatName : string.Format("{0}",
                        ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Number"));
                return;
            }

            if (this.chkIncludeAlignment.Name.Equals(checkBox.Name))
            {
                this.chkIncludeAlignmentAccessText.Text = checkBox.IsChecked.Value
                    ? this.IncludeAlignmentName
                    : string.Format("{0}", ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Alignment"));

                return;
            }

            if (this.chkIncludeFont.Name.Equals(checkBox.Name))
            {
                this.chkIncludeFontAccessText.Text = checkBox.IsChecked.Value ? this.IncludeFontName
                    : string.Format("{0} ", ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Font"));
                return;
            }

            if (this.chkIncludeBorder.Name.Equals(checkBox.Name))
            {
                this.chkIncludeBorderAccessText.Text = checkBox.IsChecked.Value
                    ? this.IncludeBorderName
                    : string.Format("{0}", ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Border"));

                return;
            }

            if (this.chkIncludeFill.Name.Equals(checkBox.Name))
            {
                this.chkIncludeFillAccessText.Text = checkBox.IsChecked.Value
                    ? this.IncludeFillName
                    : string.Format("{0}",
                        ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Fill"));

                return;
            }

            if (this.chkIncludeProtect.Name.Equals(checkBox.Name))
            {
                this.chkIncludeProtectAccessText.Text = checkBox.IsChecked.Value
                    ? this.IncludeProtectName
                    : string.Format("{0}",
                        ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_Protection"));
            }
        }

        /// <summary>
        /// When the name box is enabled, returns false for a blank name or a name already in use.
        /// It then shows a warning and moves focus back to the box. When the box is disabled, no
        /// check runs and true is returned.
        /// </summary>
        public bool Validate()
        {
            if (this.txtStyleName.IsEnabled)
            {
                if (string.IsNullOrWhiteSpace(this.txtStyleName.Text))
                {
                    MessageBox.Show(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_EmptytMsg"),
                        ResourceHelper.GetLocalString("Message_Title"), MessageBoxButton.OK, MessageBoxImage.Warning);

                    this.txtStyleName.Focus();
                    return false;
                }

                // The lookup uses the trimmed name. An existing match is accepted only in Kind1
                // mode when the box text equals OriginalStyleName, which lets a style be saved
                // again under its own name.
                var name = this.txtStyleName.Text.Trim();
                if (this._spread.Workbook.Styles[name] != null)
                {
                    if (this._thisDialogMode != StateKind.Kind1 ||
                        this.OriginalStyleName != this.txtStyleName.Text)
                    {
                        MessageBox.Show(ResourceHelper.GetLocalString("Ribbon_Home_NamedStyle_ExistMsg"),
                            ResourceHelper.GetLocalString("Message_Title"), MessageBoxButton.OK,
                            MessageBoxImage.Warning);

                        this.txtStyleName.Focus();
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies a format onto a style: the alignment, number format code, font, borders, interior
        /// and locked flag. Nothing happens when the format is empty or the style is null.
        /// </summary>
        public static void ApplyStyleFormat(StyleFormat styleFormat, IStyle cellStyle)
        {
            if (!styleFormat.IsEmpty() && (cellStyle != null))
            {
                cellStyle.HorizontalAlignment = styleFormat.Alignment.HAlignment;
                cellStyle.VerticalAlignment = styleFormat.Alignment.VAlignment;
                cellStyle.NumberFormat = styleFormat.NumberFormatCode;
                // The vertical text alignment comes from the target style's current font, not from
                // styleFormat. Superscript is checked last, so it wins when both flags are set.
                var vertionText = VerticalTextAlignment.None;
                if (cellStyle.Font.Subscript)
                {
                    vertionText = VerticalTextAlignment.Subscript;
                }

                if (cellStyle.Font.Superscript)
                {
                    vertionText = VerticalTextAlignment.Superscript;
                }

                cellStyle.Font.ApplyFont(new Font(styleFormat.Font.Name, styleFormat.Font.Size, styleFormat.Font.Style, styleFormat.Font.Color, styleFormat.Font.Underline, vertionText, styleFormat.Font.ThemeFont));

                cellStyle.Borders.ApplyBorder(styleFormat.Border);

                cellStyle.Interior.ApplyInterior(styleFormat.Fill);

                cellStyle.Locked = styleFormat.Protection.Locked;
            }
        }

        /// <summary>
        /// Rebuilds an interior's gradient as a Fill by copying each colour stop with its position
        /// and colour and keeping the gradient degree. The Workbook is cast to
        /// GrapeCity.Spreadsheet.Workbook to reach the Styles method that creates the fill.
        /// </summary>
        public static Fill GetGradientFill(BelnoRex spread, IInterior interior)
        {
            var colorStops = new System.Collections.Generic.List<GradientStop>();
            var gradientFill = GradientFillEffect.Empty;
            var styleColorStops = interior.Gradient.ColorStops;
            for (var i = 0; i < styleColorStops.Count; i++)
            {
                colorStops.Add(new GradientStop(styleColorStops[i].Position, styleColorStops[i].Color));
            }

            gradientFill =
                GradientFillEffect.Create(interior.Gradient.Degree, colorStops.ToArray());

            return ((GrapeCity.Spreadsheet.Workbook)spread.Workbook).Styles.CreateGradientFill(gradientFill);
        }

        #region EventHandler      
        /// <summary>
        /// Setup on load, where each step reads what an earlier one set. It resolves _cellStyle,
        /// reads its format, fills the name box, builds the descriptions, and then sets and
        /// refreshes the check boxes.
        /// </summary>
        private void OnNamedStyleCreateConrolLoaded(object sender, RoutedEventArgs e)
        {
            this.InitLabels();
            var styleName = this.OriginalStyleName;
            this._cellStyle = this._spread.Workbook.Styles[styleName];
            if (this._cellStyle == null)
            {
                this._cellStyle = this._spread.Workbook.Styles[BuiltInStyle.Normal];
            }

            this._useStyle = ((GrapeCity.Spreadsheet.Workbook)this._spread.Workbook).Styles.GetStyleFormat(this._cellStyle);
            // In Kind1 mode the style keeps its own name, and the box is disabled for built-in
            // styles, which also makes Validate skip its checks. In other modes a fresh unused
            // name is proposed.
            if (this._thisDialogMode == StateKind.Kind1)
            {
                this.txtStyleName.IsEnabled = !this._cellStyle.BuiltIn;
                styleName = this._cellStyle.Name;
            }
            else
            {
                this.txtStyleName.IsEnabled = true;
                styleName = this.GetNameForNewStyle(this._cellStyle, this._thisDialogMode);
            }

            this.txtStyleName.Text = styleName;
            // The descriptions must exist before the HandleCheckBoxClick calls below, which copy
            // them into the check box texts.
            this.InitControlTextContent(this._useStyle);
            this.txtStyleName.Focus();
            this.txtStyleName.SelectAll();

            if (this._cellStyle != null)
            {
                // The initial include flags come from the style itself; the fill box maps to
                // IncludePatterns.
                this.chkIncludeNumber.IsChecked = this._cellStyle.IncludeNumber;
                this.chkIncludeAlignment.IsChecked = this._cellStyle.IncludeAlignment;
                this.chkIncludeFont.IsChecked = this._cellStyle.IncludeFont;
                this.chkIncludeBorder.IsChecked = this._cellStyle.IncludeBorder;
                this.chkIncludeFill.IsChecked = this._cellStyle.IncludePatterns;
                this.chkIncludeProtect.IsChecked = this._cellStyle.IncludeProtection;
                this.HandleCheckBoxClick(this.chkIncludeNumber);
                this.HandleCheckBoxClick(this.chkIncludeAlignment);
                this.HandleCheckBoxClick(this.chkIncludeFont);
                this.HandleCheckBoxClick(this.chkIncludeBorder);
                this.HandleCheckBoxClick(this.chkIncludeFill);
                this.HandleCheckBoxClick(this.chkIncludeProtect);
            }
        }

        /// <summary>
        /// Builds a seed format from an empty format, with defaults for the alignment and font
        /// attributes the working format lacks, and combines it with _useStyle. It then opens
        /// Format Cells on the seed. If the dialog is accepted with a non-empty result, that result
        /// is merged into _useStyle and the texts are rebuilt.
        /// </summary>
        private void OnButtonFormatClick(object sender, RoutedEventArgs e)
        {
            var range = this._spread.Workbook.ActiveSheet.Selection;
            CultureInfo culture = ((GrapeCity.Spreadsheet.Workbook)this._spread.Workbook).WorkbookSet.Culture;
            StyleFormat cellstyle = StyleFormat.Empty;
            Alignment alignment = cellstyle.Alignment;
            // alignment is a local copy that is edited step by step and assigned back to cellstyle
            // after each change.
            if (!this._useStyle.Alignment.IsSet(AlignmentAttributes.HorizontalAlignment))
            {
                alignment.HAlignment = GrapeCity.Spreadsheet.HorizontalAlignment.General;
                cellstyle.Alignment = alignment;
            }

            if (!this._useStyle.Alignment.IsSet(AlignmentAttributes.VerticalAlignment))
            {
                // The vertical default depends on the workbook culture: LCID 1041 gets Center, and
                // every other culture gets Bottom.
                alignment.VAlignment = culture.LCID == 1041 ? GrapeCity.Spreadsheet.VerticalAlignment.Center : GrapeCity.Spreadsheet.VerticalAlignment.Bottom;
                cellstyle.Alignment = alignment;
            }

            if (!this._useStyle.Alignment.IsSet(AlignmentAttributes.Orientation))
            {
                alignment.TextRotation = 0;
                cellstyle.Alignment = alignment;
            }

            if (!this._useStyle.Alignment.IsSet(AlignmentAttributes.WrapText))
            {
                alignment.WrapText = false;
                cellstyle.Alignment = alignment;
            }

            if (!this._useStyle.Alignment.IsSet(AlignmentAttributes.ShrinkToFit))
            {
                alignment.ShrinkToFit = false;
                cellstyle.Alignment = alignment;
            }

            if (!this._useStyle.Alignment.IsSet(AlignmentAttributes.Indent))
            {
                alignment.Indent = 0;
                cellstyle.Alignment = alignment;
            }

            Font font = cellstyle.Font;
            if (!font.IsSet(FontAttributes.VerticalAlign))
            {
                font.VerticalAlign = VerticalTextAlignment.None;
                cellstyle.Font = font;
            }

            // Styles.Composite combines the seeded defaults with the working format before the
            // dialog receives it, together with the last-used tab and the active selection's
            // value.
            Styles.Composite(ref cellstyle, ref this._useStyle);
            var dialog =
                BuiltInDialogs.FormatCells(this._spread, null, cellstyle, this._spread.FormatCellsRecentTab, 0,
                    range.Value);
            if (dialog != null && dialog.ShowDialog(double.NaN, double.NaN))
            {
                StyleFormat newFormat = (StyleFormat)dialog.Value;
                if (!newFormat.IsEmpty())
                {
                    this.InitParameters(ref newFormat);
                    // The fill is merged on its own. The current fill is combined with the new one
                    // through CompositeCfFill only when the dialog returned a fill. The result
                    // replaces newFormat.Fill before the general composite, so with no returned
                    // fill, newFormat carries the current fill unchanged.
                    var oldFill = this._useStyle.Fill;
                    if (!newFormat.Fill.IsEmpty())
                    {
                        Styles.CompositeCfFill(ref oldFill, newFormat.Fill);
                    }

                    newFormat.Fill = oldFill;

                    Styles.Composite(ref this._useStyle, ref newFormat);
                    // Every part may have changed, so all descriptions are rebuilt and all six
                    // texts refreshed.
                    this.InitControlTextContent(this._useStyle);
                    this.HandleCheckBoxClick(this.chkIncludeNumber);
                    this.HandleCheckBoxClick(this.chkIncludeAlignment);
                    this.HandleCheckBoxClick(this.chkIncludeFont);
                    this.HandleCheckBoxClick(this.chkIncludeBorder);
                    this.HandleCheckBoxClick(this.chkIncludeFill);
                    this.HandleCheckBoxClick(this.chkIncludeProtect);
                }
            }
        }

        /// <summary>
        /// Shared click handler for the six include boxes; a sender that is not a CheckBox becomes
        /// null and is ignored.
        /// </summary>
        private void OnCheckBoxClick(object sender, RoutedEventArgs e)
        {
            this.HandleCheckBoxClick(sender as CheckBox);
        }
        #endregion EventHandler
    }
}
