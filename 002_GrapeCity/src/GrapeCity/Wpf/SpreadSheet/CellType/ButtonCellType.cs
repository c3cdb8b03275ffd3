using System;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using OpenXmlHelper = GrapeCity.Spreadsheet.IO.OpenXml.OpenXmlHelper;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Shows a button in the cell. The button shows <see cref="Content"/>, or the cell's value
    /// when no content is set; pressing it makes its cell the active cell and runs <see cref="Command"/>
    /// with a <see cref="CellCommandParameter"/> for the cell.
    /// </summary>
    public class ButtonCellType : CellTypeBase
    {
        internal static readonly Guid ButtonCellTypeKey = new Guid("a53477a5-4a63-4c97-b287-ade93b61e5d0");

        private object content;

        private ICommand command;

        private object commandParameter;

        public ButtonCellType()
        {
        }

        private ButtonCellType(ButtonCellType source)
        {
            this.content = source.content;
            this.command = source.command;
            this.commandParameter = source.commandParameter;
        }

        /// <summary>
        /// What the button shows; null shows the cell's value.
        /// </summary>
        public object Content
        {
            get
            {
                return this.content;
            }
            set
            {
                this.content = value;
            }
        }

        /// <summary>
        /// What a press of the button runs.
        /// </summary>
        public ICommand Command
        {
            get
            {
                return this.command;
            }
            set
            {
                this.command = value;
            }
        }

        /// <summary>
        /// Handed to <see cref="Command"/> as the <see cref="CellCommandParameter.CustomCommandParameter"/>.
        /// </summary>
        public object CommandParameter
        {
            get
            {
                return this.commandParameter;
            }
            set
            {
                this.commandParameter = value;
            }
        }

        protected override Guid UniqueKey
        {
            get
            {
                return ButtonCellTypeKey;
            }
        }

        protected override ICellType Clone()
        {
            return new ButtonCellType(this);
        }

        /// <summary>
        /// Only the content is saved, as its text; the command lives in the program, not the file.
        /// </summary>
        protected override bool IsRequiredExport()
        {
            return this.content != null;
        }

        protected override void Import(XmlReader reader, ImportContext context)
        {
            string text = reader.GetAttribute("Content");
            if (text != null)
            {
                this.content = text;
            }
            OpenXmlHelper.IgnoreReadingElement(reader);
        }

        protected override void Export(XmlWriter writer, ExportContext context)
        {
            writer.WriteStartElement("bct");
            writer.WriteAttributeString("Content", this.content.ToString());
            writer.WriteEndElement();
        }

        public override UIElement PaintContent(PaintingContext paintingContext, int row, int column, CellData cellData)
        {
            ButtonEditElement button = new ButtonEditElement();
            button.Content = this.content ?? ((cellData == null) ? null : cellData.Value);
            button.Command = this.command;
            button.CustomCommandParameter = this.commandParameter;
            button.CommandParameter = new CellCommandParameter(paintingContext.Worksheet, row, column, this.commandParameter);
            return button;
        }

        /// <summary>
        /// The button is painted in the cell and pressed there, so it is no editor: the cell is
        /// edited as text.
        /// </summary>
        public override FrameworkElement GetEditingElement(PaintingContext paintingContext, int row, int column, CellData paintingData, EventArgs triggerArgs)
        {
            return null;
        }
    }
}
