using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using OpenXmlHelper = GrapeCity.Spreadsheet.IO.OpenXml.OpenXmlHelper;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// The base of the cell types that edit a cell in an editor control of their own and paint
    /// the cell with a display element of the same kind: it builds both elements, gives them the
    /// cell's font, colour and alignment, and starts an edit where the request says.
    /// </summary>
    public abstract class EditBaseCellType : BuiltinCellTypeBase
    {
        protected EditBaseCellType()
        {
        }

        private protected EditBaseCellType(EditBaseCellType source) :
                base(source)
        {
        }

        public bool IsReadOnly
        {
            get
            {
                return ((bool)(this.GetValue("IsReadOnly", false)));
            }
            set
            {
                this.SetValue("IsReadOnly", value);
            }
        }

        public TextTrimming TextTrimming
        {
            get
            {
                return ((TextTrimming)(this.GetValue("TextTrimming", TextTrimming.None)));
            }
            set
            {
                this.SetValue("TextTrimming", value);
            }
        }

        /// <summary>
        /// A style laid under the cell's own look on the element that paints the cell.
        /// </summary>
        public Style DisplayElementStyle
        {
            get
            {
                return ((Style)(this.GetValue("DisplayElementStyle", ((Style)(null)))));
            }
            set
            {
                this.SetValue("DisplayElementStyle", value);
            }
        }

        /// <summary>
        /// A style laid under the cell's own look on the editor.
        /// </summary>
        public Style EditElementStyle
        {
            get
            {
                return ((Style)(this.GetValue("EditElementStyle", ((Style)(null)))));
            }
            set
            {
                this.SetValue("EditElementStyle", value);
            }
        }

        protected abstract FrameworkElement GenerateEditElement();

        protected abstract FrameworkElement GenerateDisplayElement();

        /// <summary>
        /// The text a value shows as; foreground is the colour it shows in when useColor asks for
        /// one and the value has its own, otherwise null.
        /// </summary>
        internal abstract string RenderValueText(object value, bool useColor, out Brush foreground);

        /// <summary>
        /// The value a text stands for; textIsValid tells whether the text could be read.
        /// </summary>
        protected internal abstract object TextToValue(string text, out bool textIsValid);

        /// <summary>
        /// The text a cell's value shows as in the cell, with its own colour when it has one.
        /// </summary>
        internal string ValueToText(object value, out Brush foreground)
        {
            return this.RenderValueText(value, true, out foreground);
        }

        /// <summary>
        /// A new display element with the cell type's settings.
        /// </summary>
        internal FrameworkElement CreateDisplayElement()
        {
            FrameworkElement element = this.GenerateDisplayElement();
            this.PrepareDisplayElement(element);
            return element;
        }

        /// <summary>
        /// A new editor with the cell type's settings.
        /// </summary>
        internal FrameworkElement CreateEditElement()
        {
            FrameworkElement element = this.GenerateEditElement();
            this.PrepareEditElement(element);
            return element;
        }

        /// <summary>
        /// A display element only paints: it takes no focus.
        /// </summary>
        internal virtual void PrepareDisplayElement(FrameworkElement element)
        {
            element.Focusable = false;
        }

        /// <summary>
        /// The editor of a read-only cell type cannot change the value.
        /// </summary>
        internal virtual void PrepareEditElement(FrameworkElement element)
        {
            EditBase editor = (element as EditBase);
            if ((editor != null))
            {
                editor.IsReadOnly = this.IsReadOnly;
            }
        }

        /// <summary>
        /// Starts the edit the request asks for: typed text goes in at the caret; a double click
        /// puts the caret where the mouse is (once the editor is laid out); any other request
        /// selects the whole text for SelectAll and the active field otherwise. The editor
        /// handles the arrow keys when the request says so.
        /// </summary>
        internal virtual void ConfigureEditActivation(FrameworkElement element, EditRequest request)
        {
            ITextEditor textEditor = (element as ITextEditor);
            if ((textEditor != null))
            {
                textEditor.ProcessNavigationKeys = request.NavigationKeys;
            }
            if (((request.Kind == EditRequestKind.KeyPress) 
                        && (request.Text != null)))
            {
                this.InsertEditText(element, request.Text, request.CaretPosition);
                return;
            }
            if (((request.CaretPosition == EditCaretPosition.MouseLocation) 
                        && (textEditor != null) 
                        && (request.MouseArgs != null)))
            {
                textEditor.MouseEventArgs = request.MouseArgs;
                return;
            }
            this.SelectActiveField(element, (request.CaretPosition == EditCaretPosition.SelectAll));
        }

        /// <summary>
        /// Puts text in place of the editor's selection (of its whole text for SelectAll) and
        /// marks the edit changed.
        /// </summary>
        internal virtual void InsertEditText(FrameworkElement element, string text, EditCaretPosition caretPosition)
        {
            EditBase editor = (element as EditBase);
            if ((editor == null))
            {
                return;
            }
            if ((caretPosition == EditCaretPosition.SelectAll))
            {
                editor.SelectAll();
            }
            editor.SelectedText = text;
            IEditElement editElement = (element as IEditElement);
            if ((editElement != null))
            {
                editElement.IsDirty = true;
            }
        }

        /// <summary>
        /// Selects the editor's whole text, or puts the caret after it.
        /// </summary>
        internal virtual void SelectActiveField(FrameworkElement element, bool selectAll)
        {
            ITextEditor textEditor = (element as ITextEditor);
            if ((textEditor == null))
            {
                return;
            }
            if (selectAll)
            {
                textEditor.SelectAll();
                return;
            }
            string text = textEditor.Text;
            textEditor.Select(((text == null) 
                            ? 0 : text.Length), 0);
        }

        /// <summary>
        /// A value put into the editor is the cell's own, not an edit: the editor starts clean.
        /// </summary>
        protected internal virtual void SetEditValue(FrameworkElement editElement, object value)
        {
            IEditElement editElementValue = (editElement as IEditElement);
            if ((editElementValue != null))
            {
                editElementValue.IsDirty = false;
            }
        }

        /// <summary>
        /// The foreground the element gives its text of its own (set on the element itself), or
        /// null when the text takes the cell's colour.
        /// </summary>
        internal Brush GetOwnForeground(FrameworkElement element)
        {
            return (element.ReadLocalValue(Control.ForegroundProperty) as Brush);
        }

        /// <summary>
        /// Reads the base's own attributes (IsReadOnly, TextTrimming); others are kept.
        /// </summary>
        internal override void ReadAttribute(XmlReader reader)
        {
            switch (reader.Name)
            {
                case "IsReadOnly":
                    this.IsReadOnly = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                    return;
                case "TextTrimming":
                    this.TextTrimming = ((TextTrimming)(int.Parse(reader.Value, CultureInfo.InvariantCulture)));
                    return;
            }
            base.ReadAttribute(reader);
        }

        internal override void WriteAttributes(XmlWriter writer)
        {
            if (this.IsValueSet("IsReadOnly"))
            {
                writer.WriteAttributeString("IsReadOnly", ((this.IsReadOnly == true) 
                                ? "1" : "0"));
            }
            if (this.IsValueSet("TextTrimming"))
            {
                writer.WriteAttributeString("TextTrimming", ((int)(this.TextTrimming)).ToString(CultureInfo.InvariantCulture));
            }
            base.WriteAttributes(writer);
        }

        /// <summary>
        /// Both the editor and the painted cell show the button exactly when the cell type says
        /// Visible; the flag tells which of them asks (true for the editor).
        /// </summary>
        internal static ButtonVisibility ToButtonVisibility(CellButtonVisibility visibility, bool forEditor)
        {
            if ((visibility == CellButtonVisibility.Visible))
            {
                return ButtonVisibility.ShowAlways;
            }
            return ButtonVisibility.NotShown;
        }

        /// <summary>
        /// Scales the cell font by the sheet's zoom, so a measure comes out in zoomed pixels;
        /// true when it scaled (the caller then divides its result by the zoom).
        /// </summary>
        internal static bool ScaleFontSize(PaintingContext paintingContext, ref CfExecutedResult cellFormat)
        {
            double zoom = paintingContext.ZoomScale;
            if (((zoom <= 0) 
                        || (zoom == 1d)))
            {
                return false;
            }
            // The format is copied first: the cell's own format is shared and must keep its size.
            StyleFormat source = (cellFormat.Format ?? new StyleFormat());
            StyleFormat format = new StyleFormat();
            format.NumberFormat = source.NumberFormat;
            format.Fill = source.Fill;
            format.Border = source.Border;
            format.Alignment = source.Alignment;
            format.Protection = source.Protection;
            format.Applyment = source.Applyment;
            format.StyleName = source.StyleName;
            Font font = source.Font;
            if ((font.Size <= 0))
            {
                font.Size = 11d;
            }
            format.Font = font;
            format.ScaleFont(zoom);
            cellFormat.Format = format;
            return true;
        }

        /// <summary>
        /// The style that gives an element the look of the cell: its font, font colour and
        /// decorations, and its alignment (General takes defaultAlignment). The editor also takes
        /// the cell's fill, since it covers the cell; a painted cell stays transparent over the
        /// background painted beneath it. baseStyle, when given, lies under these.
        /// </summary>
        internal static Style CreateCellStyle(bool forEditor, Style baseStyle, CellData data, PaintingContext paintingContext, TextAlignment defaultAlignment)
        {
            Style style = ((baseStyle == null) 
                        ? new Style() : new Style(baseStyle.TargetType, baseStyle));
            CfExecutedResult cellFormat = ((data == null) 
                        ? CfExecutedResult.Empty : data.CellFormatInternal);
            StyleFormat format = (cellFormat.Format ?? new StyleFormat());
            Font font = format.Font;
            double size = ((font.Size > 0) 
                        ? font.Size : 11d);
            style.Setters.Add(new Setter(TextElement.FontFamilyProperty, new FontFamily((string.IsNullOrEmpty(font.Name) 
                                ? "Calibri" : font.Name))));
            style.Setters.Add(new Setter(TextElement.FontSizeProperty, DrawingHelper.PointsToPixels(size)));
            style.Setters.Add(new Setter(TextElement.FontWeightProperty, (font.Bold 
                            ? FontWeights.Bold : FontWeights.Normal)));
            style.Setters.Add(new Setter(TextElement.FontStyleProperty, (font.Italic 
                            ? FontStyles.Italic : FontStyles.Normal)));
            TextDecorationCollection decorations = DrawingHelper.GetTextDecorations(ref font);
            if ((decorations != null))
            {
                style.Setters.Add(new Setter(Inline.TextDecorationsProperty, decorations));
            }
            if (((paintingContext != null) 
                        && (paintingContext.Spread != null)))
            {
                GrapeCity.Spreadsheet.Color color = font.Color;
                if ((color.IsEmpty() == false))
                {
                    Brush foreground = paintingContext.Spread.SharedObjects.GetBrush(ref color);
                    if ((foreground != null))
                    {
                        style.Setters.Add(new Setter(TextElement.ForegroundProperty, foreground));
                    }
                }
            }
            TextAlignment alignment = defaultAlignment;
            switch (format.Alignment.HAlignment)
            {
                case GrapeCity.Spreadsheet.HorizontalAlignment.Left:
                    alignment = TextAlignment.Left;
                    break;
                case GrapeCity.Spreadsheet.HorizontalAlignment.Center:
                case GrapeCity.Spreadsheet.HorizontalAlignment.CenterAcrossSelection:
                    alignment = TextAlignment.Center;
                    break;
                case GrapeCity.Spreadsheet.HorizontalAlignment.Right:
                    alignment = TextAlignment.Right;
                    break;
                case GrapeCity.Spreadsheet.HorizontalAlignment.Justify:
                case GrapeCity.Spreadsheet.HorizontalAlignment.Distributed:
                    alignment = TextAlignment.Justify;
                    break;
            }
            style.Setters.Add(new Setter(Block.TextAlignmentProperty, alignment));
            style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, ((alignment == TextAlignment.Center) 
                            ? System.Windows.HorizontalAlignment.Center : ((alignment == TextAlignment.Right) 
                            ? System.Windows.HorizontalAlignment.Right : System.Windows.HorizontalAlignment.Left))));
            System.Windows.VerticalAlignment vertical = System.Windows.VerticalAlignment.Bottom;
            switch (format.Alignment.VAlignment)
            {
                case GrapeCity.Spreadsheet.VerticalAlignment.Top:
                    vertical = System.Windows.VerticalAlignment.Top;
                    break;
                case GrapeCity.Spreadsheet.VerticalAlignment.Center:
                    vertical = System.Windows.VerticalAlignment.Center;
                    break;
            }
            style.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, vertical));
            Brush background = Brushes.Transparent;
            if (forEditor)
            {
                background = ((data == null) 
                            ? null : data.OverrideBackground);
                Fill fill = format.Fill;
                if (((background == null) 
                            && (fill.IsEmpty() == false) 
                            && (paintingContext != null) 
                            && (paintingContext.Spread != null)))
                {
                    background = paintingContext.Spread.SharedObjects.GetBrush(ref fill);
                }
                if ((background == null))
                {
                    background = Brushes.White;
                }
            }
            style.Setters.Add(new Setter(Control.BackgroundProperty, background));
            return style;
        }

        /// <summary>
        /// Whether the style, or a style it is based on, sets the property.
        /// </summary>
        internal static bool StyleSetsProperty(Style style, DependencyProperty property)
        {
            for (Style current = style; (current != null); current = current.BasedOn)
            {
                foreach (SetterBase setterBase in current.Setters)
                {
                    Setter setter = (setterBase as Setter);
                    if (((setter != null) 
                                && (setter.Property == property)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Decides on a key that would move the focus out of a cell's editor. In a cell
        /// (inCell), the spreadsheet moves between cells itself, so the editor's own move is
        /// cancelled; outside a cell the editor leaves as it would anywhere.
        /// </summary>
        internal static void DecideExitKey(FrameworkElement editor, bool inCell, EditStateInfo state)
        {
            if (((state == null) 
                        || (state.Key == ExitKey.None)))
            {
                return;
            }
            if (inCell)
            {
                state.IsCanceled = true;
            }
        }
    }
}
