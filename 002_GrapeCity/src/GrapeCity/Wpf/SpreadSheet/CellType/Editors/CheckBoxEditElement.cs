/*
 * A check box used as a cell editor that turns user toggles into cell edit commands on the hosting
 * BelnoRex control. A left press stores the control and cell in Tag, ends any open edit and
 * selects that cell. A left release takes that stored pair (or finds it again) and runs an
 * assigned Command if it accepts. Otherwise it works out the next state with NextCheckState and
 * writes it through a cell edit command, leaving IsChecked for the cell to decide. Check events
 * reach HandleCheckEvent, which either commits them or reloads IsChecked from the worksheet. When
 * there is no host, or editing is on, CheckState follows IsChecked and UpdateContent picks the
 * label for it.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Border = System.Windows.Controls.Border;
using CellLocation = GrapeCity.Wpf.SpreadSheet.SpreadsheetLocation;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    [DesignTimeVisible(false)]
    internal sealed class CheckBoxEditElement : CheckBox, IEditElement, IFormulaEditor
    {
        /// <summary>
        /// All four content properties default to null; GetContentFor falls back to DefaultContent
        /// when the content for a state is null or an empty string.
        /// </summary>
        public static readonly DependencyProperty DefaultContentProperty =
            DependencyProperty.Register(
                nameof(DefaultContent),
                typeof(object),
                typeof(CheckBoxEditElement),
                new PropertyMetadata(null));

        public static readonly DependencyProperty TrueContentProperty =
            DependencyProperty.Register(
                nameof(TrueContent),
                typeof(object),
                typeof(CheckBoxEditElement),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FalseContentProperty =
            DependencyProperty.Register(
                nameof(FalseContent),
                typeof(object),
                typeof(CheckBoxEditElement),
                new PropertyMetadata(null));

        public static readonly DependencyProperty IndeterminateContentProperty =
            DependencyProperty.Register(
                nameof(IndeterminateContent),
                typeof(object),
                typeof(CheckBoxEditElement),
                new PropertyMetadata(null));

        public CheckBoxEditElement()
        {
            DefaultStyleKey = typeof(CheckBoxEditElement);
            // CheckState starts as false, so before any check event the content shown is the
            // unchecked content.
            CheckState = false;

            Cursor = Cursors.Arrow;
        }

        #region Template

        internal Border checkBoxBorder;

        internal ContentPresenter contentPresenter;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts are looked up by name; if a part is missing or has another type, its
            // field stays null.
            checkBoxBorder = GetTemplateChild("checkBoxBorder") as Border;
            contentPresenter = GetTemplateChild("contentPresenter") as ContentPresenter;
        }

        #endregion

        #region DefaultContent

        public object DefaultContent
        {
            get => GetValue(DefaultContentProperty);
            set => SetValue(DefaultContentProperty, value);
        }

        #endregion DefaultContent

        #region TrueContent

        public object TrueContent
        {
            get => GetValue(TrueContentProperty);
            set => SetValue(TrueContentProperty, value);
        }

        #endregion TrueContent

        #region FalseContent

        public object FalseContent
        {
            get => GetValue(FalseContentProperty);
            set => SetValue(FalseContentProperty, value);
        }

        #endregion FalseContent

        #region IndeterminateContent

        public object IndeterminateContent
        {
            get => GetValue(IndeterminateContentProperty);
            set => SetValue(IndeterminateContentProperty, value);
        }

        #endregion IndeterminateContent

        /// <summary>
        /// Gives the state that follows a click. Checked becomes null in three-state mode,
        /// otherwise false. Unchecked always becomes true. Null becomes false in three-state mode,
        /// otherwise true. So three-state cycles true, null, false, true, and two-state alternates
        /// true and false.
        /// </summary>
        internal static bool? NextCheckState(bool? isChecked, bool isThreeState)
        {
            if (isChecked ?? false)
            {
                isChecked = isThreeState ? null : false;
            }
            else
            {
                isChecked = isThreeState && !isChecked.HasValue ? false : true;
            }

            return isChecked;
        }

        #region BuiltInCommand

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            BelnoRex gsc = TreeHelper.FindVisualParrent<BelnoRex>(this);
            if (gsc != null)
            {
                // While a formula reference is being picked, the press is left alone and no cell
                // is selected.
                if (gsc.IsFormulaSelecting)
                    return;
                var location = gsc.GetCell(this, out var RowViewportIndex, out var ColViewportIndex);
                if (location.Area == SpreadsheetAreas.Cells)
                {
                    // Keeping the host and cell here lets OnMouseLeftButtonUp act on the same cell
                    // that was pressed, without finding it again.
                    Tag = new Tuple<BelnoRex, CellLocation>(gsc, location);
                    if (gsc.IsEditing)
                    {
                        if (BuiltInCommands.StopEditing.CanExecute(null, gsc))
                            BuiltInCommands.StopEditing.Execute(null, gsc);
                        // The edit could not be ended, so the press is swallowed and no toggle
                        // follows.
                        if (gsc.IsEditing)
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                    var ws = gsc.Workbook.ActiveSheet as GrapeCity.Spreadsheet.Worksheet;
                    // The reference carries the viewport indices, so SelectActiveCell selects the
                    // cell in the pane where the click landed.
                    var parameter = new WorksheetReference((IWorksheet)ws, new Reference(location.Row, location.Column, RowViewportIndex, ColViewportIndex));
                    BuiltInCommands.SelectActiveCell.Execute(parameter, gsc);
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            CellLocation location;
            BelnoRex? gsc;
            // Tag is used once and then cleared; a release without a stored press falls back to
            // searching the visual tree.
            if (Tag is Tuple<BelnoRex, CellLocation> savedData)
            {
                gsc = savedData.Item1;
                location = savedData.Item2;
                Tag = null;
                if (gsc.IsEditing)
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                gsc = TreeHelper.FindVisualParrent<BelnoRex>(this);
                if (gsc == null)
                {
                    ReleaseMouseCapture();
                    e.Handled = true;
                    return;
                }
                location = gsc.GetCell(this, out var RowViewportIndex, out var ColViewportIndex);
            }
            if (gsc.IsFormulaSelecting)
                return;
            // An assigned Command takes priority: if it accepts the sheet, cell and
            // CommandParameter, it runs and no toggle is written.
            if (Command != null && Command.CanExecute(new CellCommandParameter(gsc.Workbook.ActiveSheet, location.Row, location.Column, CommandParameter)))
            {
                Command.Execute(new CellCommandParameter(gsc.Workbook.ActiveSheet, location.Row, location.Column, CommandParameter));
                ReleaseMouseCapture();
                return;
            }
            if (location.Area == SpreadsheetAreas.Cells)
            {
                // IsChecked itself is not changed here, and the base release handler is not
                // called; the new value reaches the check box only through the cell. For example,
                // a two-state box that is checked gives false, and the edit command writes false
                // to the cell.
                bool? CheckVal = NextCheckState(IsChecked, IsThreeState);
                ReleaseMouseCapture();
                // The indeterminate state is written to the cell as null.
                var command = gsc.CreateCellEditCommand(CheckVal.HasValue ? CheckVal.Value : (Object?)null, null);
                if (command != null)
                    gsc.Workbook.WorkbookSet.CommandManager.Execute(command, gsc.Workbook, true);
                e.Handled = true;

                // Gives keyboard focus back to the sheet once the edit has been committed.
                if (Keyboard.FocusedElement == this && !gsc.IsEditing)
                    Keyboard.Focus(gsc);
            }
            else
            {
                // Outside the cell area, the normal CheckBox release behavior runs.
                base.OnMouseLeftButtonUp(e);
            }
        }

        #endregion

        #region Commands

        #region CommandParameter

        private object _customCommandParameter;

        /// <summary>
        /// Hides the inherited CommandParameter with a plain field that only code in this assembly
        /// can set; the handlers here read this one.
        /// </summary>
        public new object CommandParameter { get => _customCommandParameter; internal set => _customCommandParameter = value; }

        #endregion

        #region Command

        private ICommand _commandAssigned;

        /// <summary>
        /// Hides the inherited Command with a plain field, so the base class's command binding
        /// never sees it; the handlers here run it themselves.
        /// </summary>
        public new ICommand Command
        {
            get => _commandAssigned;
            set => _commandAssigned = value;
        }

        #endregion

        #endregion

        #region IEditElement

        public bool IsDirty { get; set; }

        public event EventHandler DirtyStateChanged;

        /// <summary>
        /// Always marks the element dirty before notifying listeners.
        /// </summary>
        protected void RaiseDirtyStateChanged(EventArgs e)
        {
            IsDirty = true;
            DirtyStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Returns the current IsChecked: true, false or null.
        /// </summary>
        public object GetValue()
        {
            return IsChecked;
        }

        #endregion IEditElement

        #region OnCheckChanged

        /// <summary>
        /// Set while IsChecked is reloaded from the worksheet, so the Checked or Unchecked event
        /// that follows returns at once instead of running again.
        /// </summary>
        bool handledCheckChanged;

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            HandleCheckEvent(e);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            HandleCheckEvent(e);
        }

        protected override void OnIndeterminate(RoutedEventArgs e)
        {
            base.OnIndeterminate(e);
            HandleCheckEvent(e);
        }

        private void HandleCheckEvent(RoutedEventArgs e)
        {
            if (handledCheckChanged)
                return;

            IsDirty = true;
            BelnoRex gsc = TreeHelper.FindVisualParrent<BelnoRex>(this);
            if ((gsc != null) && !gsc.IsEditing)
            {
                GrapeCity.Spreadsheet.Worksheet ws = (GrapeCity.Spreadsheet.Worksheet)gsc.Workbook.ActiveSheet;
                CellLocation location = gsc.GetCell(this, out int RowViewportIndex, out int ColViewportIndex);
                var onKeyPressCommand = Command;
                bool commandExecuted = false;
                // Unlike the release handler, this passes the sheet's active cell, not the cell
                // under the element, to the Command.
                if (onKeyPressCommand != null)
                {
                    ws.View.GetActiveCell(out int activeRow, out int activeColumn);
                    var cpa = new CellCommandParameter(ws, activeRow, activeColumn, CommandParameter);
                    if (onKeyPressCommand.CanExecute(cpa))
                    {
                        onKeyPressCommand.Execute(cpa);
                        commandExecuted = true;
                    }
                }

                if (!commandExecuted)
                {
                    // When this runs from OnChecked, OnUnchecked or OnIndeterminate, IsChecked
                    // already holds the state the event reports.
                    var oldValue = IsChecked;

                    RaiseDirtyStateChanged(EventArgs.Empty);

                    if (location.Area == SpreadsheetAreas.Cells)
                    {
                        // Three-state keeps null as null; two-state maps anything other than true
                        // to false, so null becomes false.
                        object? newValue = IsThreeState
                            ? (oldValue.HasValue ? oldValue.Value : (object?)null)
                            : oldValue == true;
                        var command = gsc.CreateCellEditCommand(newValue, null);
                        // A null command or CancelCommand falls through to reloading the value
                        // from the cell.
                        if (command != null && command != CellTypeBase.CancelCommand)
                        {
                            // CheckState is recorded and the method returns without reloading from
                            // the cell, so the check box state comes from what the command writes.
                            CheckState = oldValue;
                            gsc.Workbook.WorkbookSet.CommandManager.Execute(command, null, true);
                            gsc.ScrollToActiveCell();

                            return;
                        }
                    }
                }

                // Reached when the Command ran or no edit was committed. IsChecked is reloaded
                // from the worksheet value, which undoes the local toggle unless the cell already
                // matches it.
                handledCheckChanged = true;
                if (location.Area == SpreadsheetAreas.Cells)
                {
                    IsChecked = CheckBoxCellType.IsCheckedValue(ws.GetValue(location.Row, location.Column));
                }
                handledCheckChanged = false;
            }
            else
            {
                // With no host control, or while editing, the state stays local: the content is
                // refreshed and TextChanged subscribers are notified.
                CheckState = IsChecked;
                UpdateContent();
                UpdateArgs?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Holds the state used to pick content, kept apart from IsChecked, which the cell can
        /// overwrite.
        /// </summary>
        internal bool? CheckState { get; set; }

        #endregion

        #region UpdateContent

        private object _content;

        internal void UpdateContent()
        {
            object content = GetContentFor(CheckState);
            // Compares references, so Content is set only when a different object is picked.
            if (content != _content)
            {
                _content = content;
                Content = _content;
            }
        }

        /// <summary>
        /// For example, with TrueContent set to an empty string, a true state returns
        /// DefaultContent. A null state in a two-state box is treated as false. A non-string or
        /// null IndeterminateContent ends up as DefaultContent when it is null.
        /// </summary>
        internal object GetContentFor(bool? isChecked)
        {
            if (!isChecked.HasValue && !IsThreeState)
                isChecked = false;
            object content = null;
            if (isChecked == true)
            {
                string trueContent = TrueContent as string;
                if (trueContent != null)
                    content = string.IsNullOrEmpty(trueContent) ? DefaultContent : TrueContent;
                else
                    content = TrueContent == null ? DefaultContent : TrueContent;
            }
            else if (isChecked == false)
            {
                string falseContent = FalseContent as string;
                if (falseContent != null)
                    content = string.IsNullOrEmpty(falseContent) ? DefaultContent : FalseContent;
                else
                    content = FalseContent == null ? DefaultContent : FalseContent;
            }
            else if (!isChecked.HasValue)
            {
                string indeterminateContent = IndeterminateContent as string;
                if (indeterminateContent != null)
                    content = string.IsNullOrEmpty(indeterminateContent) ? DefaultContent : indeterminateContent;
                else
                    content = IndeterminateContent;
            }
            if (content == null)
                content = DefaultContent;
            return content;
        }

        #endregion

        #region FormulaEditor

        #region Properties

        /// <summary>
        /// Formula editing is not supported: these members return fixed values, and their setters
        /// ignore input.
        /// </summary>
        bool IFormulaEditor.IsSupportedFormula => false;
        Brush IFormulaEditor.Foreground => null;
        int IFormulaEditor.CurrentPosition => -1;

        int IFormulaEditor.SelectionStart { get => -1; set { } }
        int IFormulaEditor.SelectionLength => 0;
        bool IFormulaEditor.FormulaAsRelative => false;
        bool IFormulaEditor.IsAppendingMode { get => false; set { } }
        bool IFormulaEditor.IncludeReferenceSource => false;
        bool IFormulaEditor.FocusOnWorkingSheet => false;
        bool IFormulaEditor.CanChangeReferenceSource => false;
        bool IFormulaEditor.IncludeStructureObjectReference => false;
        bool IFormulaEditor.StartWithEqualSign => true;

        #endregion

        #region Events

        /// <summary>
        /// TextChanged subscribers are stored here and raised only from the local branch of
        /// HandleCheckEvent.
        /// </summary>
        private event EventHandler UpdateArgs;
        event EventHandler IFormulaEditor.TextChanged
        {
            add => UpdateArgs += value;
            remove => UpdateArgs -= value;
        }

        event EventHandler IFormulaEditor.FormulaChanged { add { } remove { } }
        event EventHandler<KeyEventArgs> IFormulaEditor.OnKeyDown { add { } remove { } }
        event EventHandler IFormulaEditor.Clicked { add { } remove { } }

        #endregion

        #region Methods

        /// <summary>
        /// Reading gives the string form of IsChecked, or null when the state is indeterminate;
        /// writing turns the text into a check state through CheckBoxCellType.IsCheckedValue.
        /// </summary>
        string IFormulaEditor.Text
        {
            get => GetValue()?.ToString();
            set => this.IsChecked = CheckBoxCellType.IsCheckedValue(value);
        }

        /// <summary>
        /// No text to select, so this and ApplyStyleForRange do nothing.
        /// </summary>
        void IFormulaEditor.SelectEntireText()
        {
        }

        void IFormulaEditor.ApplyStyleForRange(int start, int length, Brush brush)
        {
        }

        #endregion

        #endregion
    }
}
