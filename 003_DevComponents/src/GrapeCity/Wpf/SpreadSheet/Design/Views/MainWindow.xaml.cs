using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Resource;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// The designer's main window: the ribbon, the formula bar (showing the spread's active cell)
    /// and the design surface holding the spread. It opens the workbook the application was started with and asks, through
    /// DocumentManager, whether to save a changed workbook before it closes.
    /// </summary>
    partial class MainWindow
    {
        private readonly SpreadSheetDesignerViewModel viewModel;
        private bool isDirtied;
        private Visibility formulaBarVisibility = Visibility.Visible;

        public MainWindow()
        {
            // Filed before the views are built, so the file menu and DocumentManager can reach
            // this window from the moment they exist.
            AppServices.Services.SpreadContext.SetValue(new ApplicationInstance(this));
            viewModel = new SpreadSheetDesignerViewModel();
            DataContext = viewModel;

            InitializeComponent();
            formulaBar.formulaBar.Spread = MainSpread;
            // The name box, the ribbon's states and its contextual tabs follow the active cell; they
            // are brought up to date once the move is over, as Enter moves while the edit it
            // commits is still being closed.
            MainSpread.EnterCell += (sender, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateWorkbookToWindow();
                ribbonView.UpdateContextualTabs(MainSpread);
            }), DispatcherPriority.Background);
            // Edits, pastes, fills, formats, undo and redo, dialogs' changes, and sheets added or
            // renamed on the tabs, mark the document changed; moving the active cell does not.
            // The contextual tabs follow each change too (a table undone or turned back into a
            // range takes its tab along), once the command has set its selection. A selected chart
            // refreshes its tab from its own changes (ShapeChanged), so a change of the cells
            // leaves the user on the tab they picked.
            MainSpread.WorkbookChanged += (sender, e) => ribbonView.homeTabItem.SetDirty(true);
            MainSpread.WorkbookChanged += (sender, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MainSpread.Workbook.ActiveChart == null)
                    ribbonView.UpdateContextualTabs(MainSpread);
            }), DispatcherPriority.Background);

            // The view model's file commands and their keys (Ctrl+N, Ctrl+O, Ctrl+S, Ctrl+P) run
            // the File page's own actions; Print opens its Print page.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.New, ribbonView.NewButton_Click));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, ribbonView.OpenButton_Click));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, ribbonView.SaveButton_Click, (sender, e) => e.CanExecute = ribbonView.SaveButton.IsEnabled));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, ribbonView.SaveAsButton_Click));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, ribbonView.ExitButton_Click));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, AfterEditing((sender, e) =>
            {
                ribbonView.mainMenuBackstage.IsOpen = true;
                ribbonView.printItem.IsSelected = true;
            })));

            // Started by the host with its marker, the designer edits the host's file as a template:
            // Apply and Apply & Exit show, and saving writes back to that file.
            var app = Application.Current as App;
            ribbonView.IsActive = app != null && app.IsVsixActivation && !string.IsNullOrEmpty(app.FileName);

            // Adding, changing, selecting or unselecting a shape or chart updates the ribbon and
            // shows or hides its contextual tabs.
            MainSpread.ShapeChanged += ribbonView.HandleShapeChanged;
            MainSpread.ShapeChanged += (sender, e) => ribbonView.UpdateContextualTabs(MainSpread);

            Title = string.Format(ResourceHelper.GetString("File_GcDesigner", false), string.Empty);
            RestorePlacement();
            WindowOwnerHelper.SetOwner(this);

            Loaded += OnLoaded;
            Closing += OnClosing;
            Closed += OnClosed;
        }

        /// <summary>
        /// The spread at the top of the design surface, the one every command works on.
        /// </summary>
        internal BelnoRex MainSpread => designSurface.TopSpread;

        /// <summary>
        /// True once the workbook has changes that are not saved. Changes raised while a workbook
        /// is being loaded do not count.
        /// </summary>
        internal bool IsDirtied
        {
            get { return isDirtied; }
            set
            {
                var service = AppServices.Services.SpreadContext.GetValue<SpreadService>();
                if (value && service != null && service.IsLoading)
                {
                    return;
                }
                isDirtied = value;
            }
        }

        /// <summary>
        /// Set while one of the ribbon's drop-downs is open.
        /// </summary>
        internal bool HasDropDownOpened { get; set; }

        /// <summary>
        /// The view model the file menu binds to.
        /// </summary>
        internal SpreadSheetDesignerViewModel ViewModel => viewModel;

        internal static Uri UriRibbonResource()
        {
            return DesignResources.Ribbon;
        }

        internal static Uri GetDesignResourceUri()
        {
            return DesignResources.Design;
        }

        /// <summary>
        /// Brings the ribbon in line with the spread: its tabs are enabled unless a cell is being
        /// edited.
        /// </summary>
        internal void RefreshRibbon()
        {
            UpdateRibbonContent(!MainSpread.IsEditing);
        }

        internal void UpdateRibbonContent(bool bUpdate)
        {
            ribbonView.RefreshRibbon(bUpdate, MainSpread);
        }

        /// <summary>
        /// After a new workbook: the style galleries reload from it.
        /// </summary>
        internal void ResetStyles()
        {
            ribbonView.ResetHomeTab();
        }

        /// <summary>
        /// After a workbook was opened: the name box and the ribbon show the new workbook.
        /// </summary>
        internal void UpdateWorkbookToWindow()
        {
            formulaBar.UpdateLocationText(MainSpread);
            RefreshRibbon();
        }

        /// <summary>
        /// After a workbook was opened from a recent place.
        /// </summary>
        internal void RefreshAfterOpen()
        {
            ribbonView.homeTabItem.RefreshStyles();
            UpdateWorkbookToWindow();
            ribbonView.UpdateContextualTabs(MainSpread);
        }

        /// <summary>
        /// The runtime tab previews the sheet as its users see it, without the formula bar.
        /// </summary>
        internal void ShowRuntime()
        {
            formulaBarVisibility = formulaBar.Visibility;
            formulaBar.Visibility = Visibility.Collapsed;
        }

        internal void HideRuntime()
        {
            formulaBar.Visibility = formulaBarVisibility;
        }

        /// <summary>
        /// Disables the window while a modeless dialog works on the spread.
        /// </summary>
        internal void SetEnabledState(bool enabled)
        {
            IsEnabled = enabled;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            var app = Application.Current as App;
            if (app == null || string.IsNullOrEmpty(app.FileName))
            {
                return;
            }
            if (ribbonView.IsActive)
            {
                DocumentManager.Instance.OpenDocument(app.FileName, false, false, isTempFile: true);
            }
            DocumentManager.Instance.OpenPath(app.FileName, ribbonView.IsActive);
            RefreshAfterOpen();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // A pending edit ends first, so the question and the save take the typed value; a
            // refused entry keeps the window open.
            if (!EndEditing())
            {
                e.Cancel = true;
                return;
            }
            DocumentManager.Instance.ConfirmClose(e);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            RegistrySettings.SaveWindowState(WindowState == WindowState.Minimized ? WindowState.Normal : WindowState);
            RegistrySettings.SaveLastSize(new Size(RestoreBounds.Width, RestoreBounds.Height));
            RegistrySettings.SaveLastLocation(new Point(RestoreBounds.Left, RestoreBounds.Top));
            WindowOwnerHelper.ReleaseOwner(this);
        }

        /// <summary>
        /// A file key's action runs once a pending cell edit and sheet-tab rename have ended, as the
        /// ribbon ends them before its File page opens; while either goes on (the entry was
        /// refused), the key does nothing.
        /// </summary>
        private ExecutedRoutedEventHandler AfterEditing(RoutedEventHandler action)
        {
            return (sender, e) =>
            {
                if (EndEditing())
                {
                    action(sender, e);
                }
            };
        }

        /// <summary>
        /// Ends a pending cell edit and sheet-tab rename, as the ribbon does before its File page
        /// opens; false while either goes on (the entry was refused).
        /// </summary>
        internal bool EndEditing()
        {
            BelnoRex spread = MainSpread;
            try
            {
                if (spread.IsEditing)
                    BuiltInCommands.StopEditing.Execute(null, spread);

                if (BuiltInCommands.StopSheetTabEditing.CanExecute(false, spread))
                    BuiltInCommands.StopSheetTabEditing.Execute(false, spread);
            }
            catch
            {
                // As on the ribbon, the state left afterwards decides.
            }
            return !spread.IsEditing && !BuiltInCommands.StopSheetTabEditing.CanExecute(false, spread);
        }

        /// <summary>
        /// Size, place and state come from the last session; a saved place off every screen is not
        /// used.
        /// </summary>
        private void RestorePlacement()
        {
            Size size = RegistrySettings.LoadLastSize();
            Width = size.Width;
            Height = size.Height;
            Point? location = RegistrySettings.LoadLastLocation();
            if (location.HasValue
                && location.Value.X >= SystemParameters.VirtualScreenLeft
                && location.Value.Y >= SystemParameters.VirtualScreenTop
                && location.Value.X < SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth
                && location.Value.Y < SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = location.Value.X;
                Top = location.Value.Y;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            WindowState = RegistrySettings.LoadWindowState();
        }
    }
}
