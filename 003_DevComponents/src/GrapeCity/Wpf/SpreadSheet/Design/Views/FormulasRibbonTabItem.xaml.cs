/*
 * Localizes the Formulas ribbon tab's labels and screen tips from resource strings. Its button
 * clicks then act on the main window's spread: switching between automatic and manual calculation,
 * recalculating the workbook or the active sheet, toggling the dynamic-array calc feature, and
 * opening the define-name and name-manager dialogs. Changes to settings mark the main window dirty
 * at once, while the dialogs do so on close according to the value they return. Every handler
 * reaches the spread through the host window, so the tab must sit inside a MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fluent;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// FormulasRibbonTabItem.xaml の相互作用ロジック
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class FormulasRibbonTabItem : RibbonTabItem
    {
        public FormulasRibbonTabItem()
        {
            InitializeComponent();
            // Runs in the constructor, so every header and tooltip is set before the tab is first
            // shown.
            InitLanguage();
        }

        private BelnoRex Spread
        {
            get
            {
                // Resolves the host window on each access instead of caching it, so this is only
                // valid once the tab is hosted in a MainWindow.
                return ((MainWindow)Window.GetWindow(this)).MainSpread;
            }
        }
        private void InitLanguage()
        {
            this.grpDefinedNames.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_DefinedNames");
            this.grpDefinedNames.ToolTip = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_DefinedNames");
            this.btnFormulasNameMgr.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_NameManager");
            // Only a ToolTip declared as a ScreenTip gets a title and text; any other tooltip is
            // left as declared.
            if (this.btnFormulasNameMgr.ToolTip is ScreenTip s)
            {
                s.Title = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_NameManagerTooltipTitle");
                s.Text = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_NameManagerTooltipText");
            }
            this.btnFormulasDefineName.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_DefineName");
            if (this.btnFormulasDefineName.ToolTip is ScreenTip s2)
            {
                s2.Title = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_DefineName");
                s2.Text = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_DefineNameTooltipText");
            }
            this.grpFormulaCalculation.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_Calculation");
            this.grpFormulaCalculation.ToolTip = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_Calculation");
            this.btnCalculationOptions.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationOptions");
            if (this.btnCalculationOptions.ToolTip is ScreenTip s3)
            {
                s3.Title = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationOptions");
                s3.Text = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationOptionsTooltipText");
            }
            this.btnbtnCalculationAuto.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationAuto");
            this.btnCalculationManual.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationManual");
            this.btnCalculationNow.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationNow");
            if (this.btnCalculationNow.ToolTip is ScreenTip s4)
            {
                s4.Title = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationNowTooltipTitle");
                s4.Text = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationNowTooltipText");
            }
            this.btnCalculationSheet.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationSheet");
            if (this.btnCalculationSheet.ToolTip is ScreenTip s5)
            {
                s5.Title = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationSheetTooltipTitle");
                s5.Text = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationSheetTooltipText");
            }

            this.grpFormulaCalculationEngine.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationEngine");
            this.grpFormulaCalculationEngine.ToolTip = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationEngine");
            this.btnDynamicArray.Header = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationDynamicArray");
            if (this.btnDynamicArray.ToolTip is ScreenTip s6)
            {
                s6.Title = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationDynamicArray");
                s6.Text = Common.ResourceHelper.GetResourceString("Ribbon_Formulas_CalculationDynamicArrayTooltipText");
            }
        }
        private void btnbtnCalculation_Click(object sender, RoutedEventArgs e)
        {
            // A checked auto button selects Automatic; any other state selects Manual. The change
            // applies to the whole workbook set's calculation engine.
            Spread.Workbook.WorkbookSet.CalculationEngine.Calculation = btnbtnCalculationAuto.IsChecked ? GrapeCity.Spreadsheet.Calculation.Automatic : GrapeCity.Spreadsheet.Calculation.Manual;
            ((MainWindow)Window.GetWindow(Spread)).IsDirtied = true;
        }

        private void btnCalculationNow_Click(object sender, RoutedEventArgs e)
        {
            // Recalculates the entire workbook, while the sheet button below recalculates only the
            // active sheet.
            Spread.Workbook.Calculate();
        }

        private void btnCalculationSheet_Click(object sender, RoutedEventArgs e)
        {
            Spread.Workbook.ActiveSheet.Calculate();
        }

        private void btnDynamicArray_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so an indeterminate (null) state is treated as unchecked and
            // clears the feature.
            if (btnDynamicArray.IsChecked.GetValueOrDefault())
            {
                // Sets or clears only the DynamicArray bit, leaving every other CalcFeatures flag
                // as it was.
                Spread.Workbook.WorkbookSet.CalculationEngine.CalcFeatures |= GrapeCity.Spreadsheet.CalcFeatures.DynamicArray;
            }
            else
            {
                Spread.Workbook.WorkbookSet.CalculationEngine.CalcFeatures &= ~GrapeCity.Spreadsheet.CalcFeatures.DynamicArray;
            }
            ((MainWindow)Window.GetWindow(Spread)).IsDirtied = true;
        }

        private void btnFormulasDefineName_Click(object sender, RoutedEventArgs e)
        {
            // The active sheet's current selection is passed to the dialog; when the factory
            // returns null, nothing is shown.
            IDialog dialog = BuiltInDialogs.DefinedName(Spread, null, GrapeCity.Spreadsheet.CellReference.Empty, Spread.Workbook.ActiveSheet.Selection);
            if (dialog != null)
            {
                ((Window)dialog).Closed += new EventHandler(this.dialog_DefineNameClosed);
                dialog.Show(double.NaN, double.NaN);
            }
        }

        private void btnFormulasNameMgr_Click(object sender, RoutedEventArgs e)
        {
            IDialog dialog = BuiltInDialogs.NameManager(Spread);
            if (dialog != null)
            {
                // Only the name manager is given an owner window here; the define-name dialog is
                // shown without one.
                dialog.Owner = Window.GetWindow(this);
                ((Window)dialog).Closed += new EventHandler(this.dialog_DefineNameClosed);
                dialog.Show(double.NaN, double.NaN);
            }
        }

        private void dialog_DefineNameClosed(object sender, EventArgs e)
        {
            // Both dialogs share this handler. A bool Value is used directly, and any other
            // non-null Value counts as a change. For example, true or an object marks the window
            // dirty, while false or null leaves it unchanged.
            bool isDirty = ((GrapeCity.Wpf.SpreadSheet.Dialogs.IDialog)sender).Value is bool a ? a :
                (((GrapeCity.Wpf.SpreadSheet.Dialogs.IDialog)sender).Value != null);
            MainWindow window = (MainWindow)Window.GetWindow(Spread);
            if (isDirty)
            {
                // This can only set the dirty flag and never clears a dirty state set earlier.
                window.IsDirtied |= isDirty;
            }
            // Brings the main window back to the front once the dialog closes, before the handler
            // detaches itself from the dialog.
            window.Activate();
            ((Window)sender).Closed -= new EventHandler(dialog_DefineNameClosed);
        }
    }
}
