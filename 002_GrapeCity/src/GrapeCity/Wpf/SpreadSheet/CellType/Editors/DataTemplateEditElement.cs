/*
 * Provides a ContentControl whose content is a ValueContext, so a data template can show and edit
 * one value together with its worksheet, row and column. The control listens to the context's
 * PropertyChanged and raises ValueChanged for each notification, and ValueContext in turn
 * re-raises notifications from a value that implements INotifyPropertyChanged, so changes inside
 * the value also reach ValueChanged. A mouse press inside the control moves the sheet's active
 * cell to the cell under the pointer, after ending any cell or sheet-tab edit in progress. Focus
 * goes to EditHostBinder.HandleFocus when this control is EditHostBinder's focused element at
 * template, load or got-focus time, and the optional PART_BindingUpdateHelper is kept out of the
 * tab order until RestoreFocus turns it back on.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Common;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{

    [TemplatePart(Name = "PART_BindingUpdateHelper", Type = typeof(Control))]
    internal class DataTemplateEditElement : ContentControl
    {
        ValueContext _value;
        /// <summary>
        /// Static, so setting it affects every instance; while it is true, RestoreFocus does
        /// nothing.
        /// </summary>
        internal static bool SuppressFocusRestore = false;
        bool _isDirty = false;
        EventHandler _valueChanged;
        Control _bindingUpdateHelper;

        public DataTemplateEditElement()
        {
            _value = new ValueContext();
            _value.PropertyChanged += new PropertyChangedEventHandler(_value_PropertyChanged);

            Content = _value;
            this.Loaded += DataTemplateEditElement_Loaded;
            base.DefaultStyleKey = typeof(DataTemplateEditElement);
        }

        /// <summary>
        /// Base handling runs first; nothing else happens unless a BelnoRex ancestor exists and
        /// GetCell returns a reference that has a worksheet.
        /// </summary>
        protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            var spreadSheet = TreeHelper.FindVisualParrent<GrapeCity.Wpf.SpreadSheet.BelnoRex>(this);
            if (spreadSheet != null)
            {
                int row;
                int column;
                var refer = spreadSheet.GetCell(this, e, true, out row, out column);
                if (refer.Worksheet != null)
                {
                    var refa = refer.Range;
                    // Builds a Reference from the range's Row and Column followed by the row and
                    // column that GetCell returned through its out parameters.
                    var refN = new WorksheetReference(refer.Worksheet, new GrapeCity.Spreadsheet.Reference(refa.Row, refa.Column, row, column));

                    if (spreadSheet.IsEditing)
                    {
                        // A press on the cell that is already being edited leaves that edit alone.
                        if (spreadSheet.EditingRow == refa.Row && spreadSheet.EditingColumn == refa.Column)
                            return;
                        // If StopEditing cannot run, or the sheet is still editing after it runs,
                        // the press is ignored and the active cell does not move.
                        if (BuiltInCommands.StopEditing.CanExecute(null, spreadSheet))
                        {
                            BuiltInCommands.StopEditing.Execute(null, spreadSheet);
                            if (spreadSheet.IsEditing)
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (spreadSheet.ProcessingAction == ProcessingAction.SheetTabEditing)
                    {
                        // A sheet-tab edit in progress is ended the same way; if it cannot be
                        // stopped or is still active afterwards, the press is ignored.
                        if (BuiltInCommands.StopSheetTabEditing.CanExecute(null, spreadSheet))
                        {
                            BuiltInCommands.StopSheetTabEditing.Execute(null, spreadSheet);
                            if (spreadSheet.ProcessingAction == ProcessingAction.SheetTabEditing)
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    // The selection is queued at ContextIdle priority instead of being done now,
                    // so it runs after the current input and any pending work of higher priority.
                    spreadSheet.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (BuiltInCommands.SelectActiveCell.CanExecute(refN, spreadSheet))
                        {
                            BuiltInCommands.SelectActiveCell.Execute(refN, spreadSheet);
                        }
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
            }
        }

        internal ValueContext Context
        {
            get
            {
                return _value;
            }
        }

        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                _isDirty = value;
            }
        }



        public event EventHandler ValueChanged
        {
            add
            {

                _valueChanged += value;
            }
            remove
            {
                _valueChanged -= value;
            }
        }
        protected virtual void OnValueChanged(EventArgs e)
        {
            if (_valueChanged != null)
                _valueChanged(this, e);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Focus is passed on only when it lands on this control itself rather than a child,
            // and only when EditHostBinder reports this control as the focused element.
            if (e.OriginalSource == this && EditHostBinder.GetFocusedElement() == this)
            {
                EditHostBinder.HandleFocus(this);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _bindingUpdateHelper = GetTemplateChild("PART_BindingUpdateHelper") as Control;
            // The helper part is made non-focusable each time the template is applied, so tabbing
            // skips it until RestoreFocus enables it again.
            DisableTabStop();
            if (EditHostBinder.GetFocusedElement() == this)
            {
                EditHostBinder.HandleFocus(this);
            }
        }

        private void DataTemplateEditElement_Loaded(object sender, RoutedEventArgs e)
        {
            if (EditHostBinder.GetFocusedElement() == this)
            {
                EditHostBinder.HandleFocus(this);
            }
        }

        public object GetValue()
        {
            return _value.Value;
        }

        void _value_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnValueChanged(EventArgs.Empty);
        }

        internal void DisableTabStop()
        {
            if (_bindingUpdateHelper != null)
            {
                _bindingUpdateHelper.IsTabStop = false;
                _bindingUpdateHelper.Focusable = false;
            }
        }

        /// <summary>
        /// Acts only when enable is false, the helper part exists and SuppressFocusRestore is off;
        /// the helper then becomes a focusable tab stop and takes focus.
        /// </summary>
        internal void RestoreFocus(bool enable)
        {
            if (!enable && _bindingUpdateHelper != null && !DataTemplateEditElement.SuppressFocusRestore)
            {
                _bindingUpdateHelper.IsTabStop = true;
                _bindingUpdateHelper.Focusable = true;
                _bindingUpdateHelper.Focus();
            }

        }

    }

    /// <summary>
    /// Holds a cell value together with the worksheet, row, column and printing flag set by
    /// Initialize; only the Value setter raises change notifications.
    /// </summary>
    public class ValueContext : INotifyPropertyChanged
    {
        object _value;
        bool _isPrinting;
        IWorksheet _worksheet;
        int _row;
        int _column;
        internal ValueContext()
        { }

        internal void Initialize(IWorksheet worksheet, int row, int column, bool isPrinting)
        {
            Worksheet = worksheet;
            Row = row;
            Column = column;
            IsPrinting = isPrinting;
        }

        public object Value
        {
            get { return _value; }
            set
            {
                // Assigning the same reference is ignored. Because != on object compares
                // references, assigning a newly boxed 5 over a boxed 5 still counts as a change.
                // The handler moves from the old value to the new one, so a replaced value stops
                // forwarding notifications.
                if (_value != value)
                {
                    if (_value is INotifyPropertyChanged)
                    {
                        (_value as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(_value_PropertyChanged);
                    }
                    _value = value;
                    if (_value is INotifyPropertyChanged)
                    {
                        (_value as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(_value_PropertyChanged);
                    }
                    OnPropertyChanged(new PropertyChangedEventArgs("Value"));
                }
            }
        }

        public bool IsPrinting
        {
            get
            {
                return _isPrinting;
            }
            internal set
            {
                _isPrinting = value;
            }
        }

        public IWorksheet Worksheet
        {
            get
            {
                return _worksheet;
            }
            internal set
            {
                _worksheet = value;
            }
        }

        public int Row
        {
            get
            {
                return _row;
            }
            internal set
            {
                _row = value;
            }
        }

        public int Column
        {
            get
            {
                return _column;
            }
            internal set
            {
                _column = value;
            }
        }

        /// <summary>
        /// Notifications from the held value are re-raised with their original arguments and this
        /// context as sender, so listeners see the inner property name and not "Value".
        /// </summary>
        void _value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        /// <summary>
        /// A null Value gives an empty string.
        /// </summary>
        public override string ToString()
        {
            if (Value != null)
            {
                return Value.ToString();
            }
            else
            {
                return "";
            }

        }
    }
}
