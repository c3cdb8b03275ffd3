using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Edits the cell in a combo box that offers <see cref="Items"/>; the cell shows its value as
    /// text like any other cell.
    /// </summary>
    public class ComboBoxCellType : CellTypeBase
    {
        internal static readonly Guid ComboBoxCellTypeKey = new Guid("fb957cb5-e27d-42f5-ba5c-49ca63ed77fb");

        /// <summary>
        /// The keys the editor keeps for itself while it handles navigation keys.
        /// </summary>
        private static readonly Key[] NavigationKeys = new Key[] { Key.Left, Key.Right, Key.Up, Key.Down };

        private ObservableCollection<string> items = new ObservableCollection<string>();

        public ComboBoxCellType()
        {
        }

        private ComboBoxCellType(ComboBoxCellType source)
        {
            this.items = new ObservableCollection<string>(source.items);
        }

        /// <summary>
        /// The choices the drop-down list offers.
        /// </summary>
        public ObservableCollection<string> Items
        {
            get
            {
                return this.items;
            }
        }

        protected override Guid UniqueKey
        {
            get
            {
                return ComboBoxCellTypeKey;
            }
        }

        protected override ICellType Clone()
        {
            return new ComboBoxCellType(this);
        }

        /// <summary>
        /// The items are saved in their order, one element each.
        /// </summary>
        protected override bool IsRequiredExport()
        {
            return this.items.Count > 0;
        }

        protected override void Import(XmlReader reader, ImportContext context)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }
            int depth = reader.Depth;
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Item")
                {
                    this.items.Add(reader.GetAttribute("Value") ?? string.Empty);
                }
            }
        }

        protected override void Export(XmlWriter writer, ExportContext context)
        {
            writer.WriteStartElement("cbct");
            foreach (string item in this.items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("Value", item);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public override FrameworkElement GetEditingElement(PaintingContext paintingContext, int row, int column, CellData paintingData, EventArgs triggerArgs)
        {
            ComboBoxEditElement editor = new ComboBoxEditElement();
            editor.CellType = this;
            editor.ItemsSource = this.items;
            // Typed text and Backspace start the editor empty, so the key replaces the cell
            // content; other triggers load the cell's value.
            bool keepValue = !(triggerArgs is TextCompositionEventArgs);
            KeyEventArgs keyArgs = triggerArgs as KeyEventArgs;
            if (keyArgs != null && keyArgs.Key == Key.Back)
            {
                keepValue = false;
            }
            object value = (paintingData == null) ? null : paintingData.Value;
            editor.Text = (keepValue && value != null) ? Convert.ToString(value, CultureInfo.CurrentCulture) : string.Empty;
            ((IEditElement)editor).IsDirty = false;
            return editor;
        }

        /// <summary>
        /// The chosen or typed text, read as a value like typed text; empty text empties the cell.
        /// </summary>
        public override EditingData GetEditingValue(Worksheet worksheet, int row, int column, FrameworkElement editor)
        {
            ComboBoxEditElement element = editor as ComboBoxEditElement;
            if (element == null)
            {
                return base.GetEditingValue(worksheet, row, column, editor);
            }
            string text = element.Text;
            if (string.IsNullOrEmpty(text))
            {
                return EditingData.Empty;
            }
            return EditingData.FromValue(this.Parse(text));
        }

        /// <summary>
        /// Same as <see cref="UpdateInputBinding"/>, for the other combo box editor.
        /// </summary>
        internal static void ApplyProcessNavigationKeys(UIElement editor, ProcessNavigationKeys processNavigationKeys)
        {
            UpdateInputBinding(editor, processNavigationKeys);
        }

        /// <summary>
        /// While the editor handles navigation keys, the arrow keys its text part leaves unhandled
        /// are swallowed, so they do not reach the sheet and end the edit; otherwise they pass to
        /// the sheet.
        /// </summary>
        internal static void UpdateInputBinding(UIElement editor, ProcessNavigationKeys processNavigationKeys)
        {
            for (int index = editor.InputBindings.Count - 1; index >= 0; index--)
            {
                InputBinding binding = editor.InputBindings[index];
                KeyGesture gesture = binding.Gesture as KeyGesture;
                if (binding.Command == ApplicationCommands.NotACommand && gesture != null
                    && gesture.Modifiers == ModifierKeys.None && Array.IndexOf(NavigationKeys, gesture.Key) >= 0)
                {
                    editor.InputBindings.RemoveAt(index);
                }
            }
            if (processNavigationKeys == ProcessNavigationKeys.Editor)
            {
                foreach (Key key in NavigationKeys)
                {
                    editor.InputBindings.Add(new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(key)));
                }
            }
        }
    }
}
