/*
 * Keeps the formula bar's height in step with its expanded state. Dragging the resize border sets
 * Height within MinHeight and MaxHeight, each size change updates the inner bar's Expanded flag,
 * and toggling Expanded either restores a remembered height or collapses to MinHeight. On the
 * first Loaded event it shows the active cell's address from the main window's spread in the name
 * box, sets the name box tooltip, and registers a FormulaBarValueProvider with the spread context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// FormulaBar.xaml の相互作用ロジック
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class FormulaBar : UserControl
    {
        private bool _loaded;
        /// <summary>
        /// The height to restore when the bar is expanded again; it holds 23 until a size change
        /// reports a real previous height.
        /// </summary>
        private double _previousHeight = 23d;
        private Point _dragStartPoint;
        private bool _isDragging;
        private double _dragStartHeight;

        public FormulaBar()
        {
            InitializeComponent();
        }

        private void MyFormulaBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised more than once in WPF, so this flag keeps setup and provider
            // registration to a single run.
            if (!_loaded)
            {
                _loaded = true;
                if (Window.GetWindow(this) is MainWindow mainWindow)
                {
                    UpdateLocationText(mainWindow.MainSpread);
                }
                LocalizeNameBox();
                AppServices.Services.SpreadContext.SetValue(new FormulaBarValueProvider(this));
            }
        }

        internal void UpdateLocationText(BelnoRex spread)
        {
            GrapeCity.Spreadsheet.IWorksheet sheet = spread.Workbook.ActiveSheet;
            if (sheet == null)
            {
                return;
            }
            // The address follows the workbook set's reference style; with no active cell the name
            // box text becomes null.
            LocationTextBlock.Text = sheet.ActiveCell?.Address(false, false, spread.Workbook.WorkbookSet.CalculationEngine.ReferenceStyle, false, null);
        }

        public void LocalizeNameBox()
        {
            LocationTextBlock.ToolTip = Properties.Resources.FormulaBar_NameBox;
        }

        private void MyFormulaBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first SizeChanged reports a previous height of 0, which must not overwrite the
            // remembered height.
            if (e.PreviousSize.Height > 0)
            {
                _previousHeight = e.PreviousSize.Height;
            }
            // Collapsed exactly at MinHeight, expanded above it; for example, dragging down to
            // MinHeight clears Expanded.
            if (formulaBar.Expanded)
            {
                if (ActualHeight == MinHeight)
                {
                    formulaBar.Expanded = false;
                }
            }
            else if (ActualHeight > MinHeight)
            {
                formulaBar.Expanded = true;
            }
        }

        private void ResizeBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to the root element, so it stays stable while the
            // border itself moves with the changing height.
            _dragStartPoint = e.GetPosition(null);
            _isDragging = true;
            _dragStartHeight = Height;
            (sender as Border).CaptureMouse();
        }

        private void ResizeBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                Point position = e.GetPosition(null);
                // Example: a start height of 23 and a drag of 40 px downward gives 63, then it is
                // clamped to MaxHeight.
                Height = Math.Min(MaxHeight, Math.Max(MinHeight, _dragStartHeight + position.Y - _dragStartPoint.Y));
            }
        }

        private void ResizeBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
            (sender as Border).ReleaseMouseCapture();
        }

        private void formulaBar_ExpandChanged(object sender, EventArgs e)
        {
            GcFormulaBar bar = (GcFormulaBar)sender;
            if (bar.Expanded)
            {
                // A bar that is already taller than MinHeight keeps its size; only a collapsed one
                // is restored to the remembered height.
                if (ActualHeight <= MinHeight)
                {
                    Height = _previousHeight;
                }
            }
            else
            {
                Height = MinHeight;
            }
        }
    }
}
