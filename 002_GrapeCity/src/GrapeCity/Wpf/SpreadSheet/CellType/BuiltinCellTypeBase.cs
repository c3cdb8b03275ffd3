using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// The base of the cell types this library ships: their settings are kept by name, so a
    /// setting left alone reads its default and is not saved; attributes of a saved cell type that
    /// no setting reads are kept and written back.
    /// </summary>
    public abstract class BuiltinCellTypeBase : CellTypeBase
    {
        /// <summary>
        /// The key that stands for the mask cell type in saved files.
        /// </summary>
        internal static readonly Guid MaskCellTypeKey = new Guid("3c5a8f1e-9d27-4b6a-a0e4-71f2c6b95d38");

        /// <summary>
        /// The pixels a measured cell content needs beyond its own size: the grid line the cell
        /// shares with its neighbour, which the content never covers.
        /// </summary>
        internal const double GridLineWidth = 1d;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private Dictionary<string, string> unknownAttributes;

        protected BuiltinCellTypeBase()
        {
        }

        /// <summary>
        /// Lets the control make the cell types this library ships from the keys a saved file
        /// names them by, so they come back when the file is opened.
        /// </summary>
        internal static void RegisterCellTypes()
        {
            BelnoRex.RegisterExtension(ButtonCellType.ButtonCellTypeKey, spread => new ButtonCellType());
            BelnoRex.RegisterExtension(CheckBoxCellType.CheckBoxCellTypeKey, spread => new CheckBoxCellType());
            BelnoRex.RegisterExtension(ComboBoxCellType.ComboBoxCellTypeKey, spread => new ComboBoxCellType());
            BelnoRex.RegisterExtension(DateTimeCellType.DateTimeCellTypeKey, spread => new DateTimeCellType());
            BelnoRex.RegisterExtension(ImageCellType.ImageCellTypeKey, spread => new ImageCellType());
            BelnoRex.RegisterExtension(MaskCellTypeKey, spread => new MaskCellType());
            BelnoRex.RegisterExtension(NumberCellType.NumberCellTypeKey, spread => new NumberCellType());
            BelnoRex.RegisterExtension(TextCellType.TextCellTypeKey, spread => new TextCellType());
        }

        /// <summary>
        /// A copy keeps the source's settings and its kept attributes.
        /// </summary>
        private protected BuiltinCellTypeBase(BuiltinCellTypeBase source)
        {
            foreach (KeyValuePair<string, object> pair in source.values)
            {
                this.values[pair.Key] = pair.Value;
            }
            if (source.unknownAttributes != null)
            {
                this.unknownAttributes = new Dictionary<string, string>(source.unknownAttributes);
            }
        }

        /// <summary>
        /// The setting of that name, or defaultValue when it was never set.
        /// </summary>
        internal object GetValue(string name, object defaultValue)
        {
            object value;
            if (this.values.TryGetValue(name, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Stores a setting and tells the cell type its settings changed.
        /// </summary>
        internal void SetValue(string name, object value)
        {
            this.values[name] = value;
            this.OnEditEventRaised(EventArgs.Empty);
        }

        /// <summary>
        /// Whether the setting of that name was set (and so is saved).
        /// </summary>
        internal bool IsValueSet(string name)
        {
            return this.values.ContainsKey(name);
        }

        /// <summary>
        /// Called when a setting changed; a cell type that keeps elements built from its settings
        /// refreshes them here.
        /// </summary>
        internal virtual void OnEditEventRaised(EventArgs e)
        {
        }

        /// <summary>
        /// Gives an element the settings the map names: a set setting goes to its property, an
        /// unset one clears the property back to the element's own default.
        /// </summary>
        internal void ApplyValues(Dictionary<string, DependencyProperty> map, DependencyObject element)
        {
            foreach (KeyValuePair<string, DependencyProperty> pair in map)
            {
                object value;
                if (this.values.TryGetValue(pair.Key, out value))
                {
                    element.SetValue(pair.Value, value);
                }
                else
                {
                    element.ClearValue(pair.Value);
                }
            }
        }

        /// <summary>
        /// Copies the property's local value from source to target; a property source leaves
        /// unset stays unset on target.
        /// </summary>
        internal static void CopyLocalValue(DependencyObject source, DependencyObject target, DependencyProperty property)
        {
            object value = source.ReadLocalValue(property);
            if (value != DependencyProperty.UnsetValue)
            {
                target.SetValue(property, value);
            }
        }

        /// <summary>
        /// The attributes read from a file that no setting took (name to text), or null when
        /// there are none.
        /// </summary>
        internal IDictionary<string, string> GetUnknownAttributes()
        {
            return this.unknownAttributes;
        }

        /// <summary>
        /// Reads the attribute the reader stands on when the cell type's own reading did not know
        /// it: the base keeps it, so it is written back when the cell type is saved. Namespace
        /// declarations are the writer's business and are not kept.
        /// </summary>
        internal virtual void ReadAttribute(XmlReader reader)
        {
            if (((reader.Prefix == "xmlns") 
                        || (reader.Name == "xmlns")))
            {
                return;
            }
            if (this.unknownAttributes == null)
            {
                this.unknownAttributes = new Dictionary<string, string>();
            }
            this.unknownAttributes[reader.Name] = reader.Value;
        }

        /// <summary>
        /// Writes the attributes of the base's own settings and the kept attributes into the
        /// element being written.
        /// </summary>
        internal virtual void WriteAttributes(XmlWriter writer)
        {
            if (this.unknownAttributes != null)
            {
                foreach (KeyValuePair<string, string> pair in this.unknownAttributes)
                {
                    writer.WriteAttributeString(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Commands a cell type gives back for a key it reserves.
        /// </summary>
        internal static class ReservedKeyCommands
        {
            /// <summary>
            /// Leaves the key to the cell's editor: the command never runs, so the spreadsheet
            /// stops handling the key and the editor gets it.
            /// </summary>
            internal static readonly ICellTypeCommand LeaveToEditor = new EditorKeyCommand();
        }

        private sealed class EditorKeyCommand : ICellTypeCommand
        {
            event EventHandler ICommand.CanExecuteChanged
            {
                add
                {
                }
                remove
                {
                }
            }

            public bool CanExecute(object parameter)
            {
                return false;
            }

            public void Execute(object parameter)
            {
            }
        }
    }
}
