/*
 * Lays out two content panes in a three-row grid: the top pane, a 20-pixel separator strip and the
 * bottom pane. It switches between three views: a single-pane view, a tabbed view where both panes
 * share row 0 and z-order picks the visible one, and a split view sized by stored star heights.
 * State is set through properties whose setters call RefreshDelay, which queues RefreshProc on the
 * dispatcher. RefreshProc rewrites row heights, rows, columns, styles and z-indices, then calls
 * RefreshProc1 to fix child visibility and focus. Commands, button clicks, double-clicks and a
 * drag on the separator are what change that state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// DesignSurface.xaml の相互作用ロジック
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class DesignSurfaceView : UserControl
    {
        /// <summary>
        /// RefreshProc treats None as the single-pane view and lays out every other value the same
        /// way; the values are told apart only by the CanExecute handlers and RefreshProc1's change
        /// check.
        /// </summary>
        internal enum DesignSurfaceMode
        {
            None = 0,
            Group = 1,
            Split = 2,
            Header = 3,
        }

        private DesignSurfaceMode _targetControlType;
        /// <summary>
        /// Mode seen by the last RefreshProc1 run, compared with the current one to detect a
        /// change.
        /// </summary>
        private DesignSurfaceMode _lastTargetControlType;
        /// <summary>
        /// True selects the tabbed view, with both panes stacked in row 0; false selects the split
        /// view when a mode other than None is set.
        /// </summary>
        private bool _isExpanded;
        /// <summary>
        /// Active-pane value seen by the last RefreshProc1 run.
        /// </summary>
        private bool _lastIsDesignerTabActive;
        /// <summary>
        /// True only between a successful mouse capture on the splitter and the matching
        /// left-button release.
        /// </summary>
        private bool _splitting;
        private RecentLists _recentFileList;
        private DocumentManager _documentManager;

        /// <summary>
        /// True when the first pane is the active one, which sets button backgrounds, z-order and
        /// spread focus.
        /// </summary>
        private bool _isDesignerTabActive = true;
        /// <summary>
        /// Pane order: true puts FirstContent in row 0 and firstButton in column 0; false swaps
        /// both.
        /// </summary>
        private bool _isExpandedMode = true;
        /// <summary>
        /// Star heights for the split view's rows 0 and 2, both 1* by default, overwritten when the
        /// separator is dropped mid-surface.
        /// </summary>
        private GridLength _topHeight = new GridLength(1, GridUnitType.Star);
        private GridLength _buttomHeight = new GridLength(1, GridUnitType.Star);

        /// <summary>
        /// The setter queues a refresh only when the value actually changes, so assigning the
        /// current mode again does nothing.
        /// </summary>
        internal DesignSurfaceMode SurfaceMode
        {
            get { return _targetControlType; }
            set
            {
                if (_targetControlType != value)
                {
                    _targetControlType = value;
                    RefreshDelay();
                }
            }
        }

        /// <summary>
        /// Exposes the spread hosted in spreadView, the element RefreshProc1 keeps visible in the
        /// first pane.
        /// </summary>
        internal BelnoRex TopSpread
        {
            get { return spreadView.spread; }
        }

        private bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RefreshDelay();
                }
            }
        }

        /// <summary>
        /// Backs _isDesignerTabActive; true means the first pane is active.
        /// </summary>
        internal bool IsFirstActive
        {
            get { return _isDesignerTabActive; }
            set
            {
                if (_isDesignerTabActive != value)
                {
                    _isDesignerTabActive = value;
                    RefreshDelay();
                }
            }
        }

        private bool IsExpandedMode
        {
            get { return _isExpandedMode; }
            set
            {
                if (_isExpandedMode != value)
                {
                    _isExpandedMode = value;
                    RefreshDelay();
                }
            }
        }

        /// <summary>
        /// Loaded is hooked last; the first layout pass happens in OnLoaded, because
        /// _needRefreshProc starts true.
        /// </summary>
        public DesignSurfaceView()
        {
            this.InitializeComponent();
            this.SetupResource();
            this.SetupCommand();
            Loaded += this.OnLoaded;           
        }

        /// <summary>
        /// The expand button starts with the collapse tooltip; RefreshProc swaps it to match the
        /// expanded state.
        /// </summary>
        private void SetupResource()
        {
            this.firstButton.Content = Properties.Resources.DesignSurface_Separator_SpreadTabHeader;
            this.firstButton.ToolTip = Properties.Resources.DesignSurface_Separator_SpreadTabHeader_Tooltip;
            this.secondButton.Content = Properties.Resources.DesignSurface_Separator_DesignerTabHeader;
            this.secondButton.ToolTip = Properties.Resources.DesignSurface_Separator_DesignerTabHeader_Tooltip;
            this.splitterButton.ToolTip = Properties.Resources.DesignSurface_Separator_SwapPanes_Tooltip;
            this.ExpandedButton.ToolTip = Properties.Resources.DesignSurface_Separator_CollapsePane_Tooltip;
        }
        private void SetupCommand()
        {
            this._recentFileList = new RecentLists();
            this._documentManager = DocumentManager.Instance;
            // Each command is always executable, and its CanExecute handler also updates the check
            // state of a checkable command parameter. FreezeRows is wired to the handlers that
            // toggle Split mode.
            this.CommandBindings.Add(new CommandBinding(DesignerCommands.GroupDesigner, GroupDesignerExecuted, GroupDesigerCanExecute));
            this.CommandBindings.Add(new CommandBinding(DesignerCommands.FreezeRows, ColumnDesignerExecuted, ColumnDesigerCanExecute));
            this.CommandBindings.Add(new CommandBinding(DesignerCommands.HeaderDesigner, HeaderDesignerExecuted, HeaderDesignerCanExecute));
        }

        /// <summary>
        /// ロード時に表示を更新します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs directly rather than through the dispatcher; it does work because
            // _needRefreshProc is initialised to true.
            this.RefreshProc();
        }


        #region command

        /// <summary>
        /// WPF re-queries CanExecute often, so a menu item passed as an ICheckable parameter keeps
        /// its check mark equal to whether Group mode is set.
        /// </summary>
        private void GroupDesigerCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            var mitem = e.Parameter as ICheckable;
            if (mitem == null) return;
            if (this.SurfaceMode == DesignSurfaceMode.Group)
            {
                mitem.IsChecked= true;
            }
            else
            {
                mitem.IsChecked = false;
            }
        }
        private void GroupDesignerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }
        private void ColumnDesigerCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            var mitem = e.Parameter as ICheckable;
            if (mitem == null) return;
            if (this.SurfaceMode == DesignSurfaceMode.Split)
            {
                mitem.IsChecked = true;
            }
            else
            {
                mitem.IsChecked = false;
            }
        }
        /// <summary>
        /// Toggles Split mode. Entering it also makes the second pane active; leaving it goes back
        /// to None.
        /// </summary>
        private void ColumnDesignerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (SurfaceMode != DesignSurfaceMode.Split)
            {
                SurfaceMode = DesignSurfaceMode.Split;
                IsFirstActive = false;
            }
            else
            {
                SurfaceMode = DesignSurfaceMode.None;
            }
        }
        private void HeaderDesignerCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            var mitem = e.Parameter as ICheckable;
            if (mitem == null) return;
            if (this.SurfaceMode == DesignSurfaceMode.Header)
            {
                mitem.IsChecked = true;
            }
            else
            {
                mitem.IsChecked = false;
            }
        }
        /// <summary>
        /// Toggles Header mode; from Split or Group it switches straight to Header.
        /// </summary>
        private void HeaderDesignerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (SurfaceMode == DesignSurfaceMode.Header)
            {
                SurfaceMode = DesignSurfaceMode.None;
                return;
            }
            SurfaceMode = DesignSurfaceMode.Header;
        }
        #endregion
        /// <summary>
        /// Shared flag that collapses several queued refreshes into one. The first RefreshProc run
        /// clears it and later queued runs return at once.
        /// </summary>
        private bool _needRefreshProc = true;

        /// <summary>
        /// ColumnDesignerExecuted sets SurfaceMode and then IsFirstActive, which queues two
        /// RefreshProc calls. The first one lays out the final state and the second finds the flag
        /// cleared and exits.
        /// </summary>
        private void RefreshDelay()
        {
            _needRefreshProc = true;
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(RefreshProc));

        }


        private void RefreshProc()
        {
            if (!_needRefreshProc) return;

            // Transforms are reset on every pass; the tabbed branch then shifts the column-2
            // element of splitGrid by -10 pixels.
            this.firstButton.RenderTransform = null;
            this.secondButton.RenderTransform = null;

            _needRefreshProc = false;
            // Single-pane view: row 0 gets all the space, and rows 1 and 2 get zero-star height,
            // so the separator and second pane take no space.
            if (SurfaceMode == DesignSurfaceMode.None)
            {
                this.gridRoot.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                this.gridRoot.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Star);
                this.gridRoot.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
                Grid.SetRow(this.FirstContent, 0);
                Grid.SetRow(this.SecondContent, 2);

                RefreshProc1();
                return;
            }
            else
            {
                // Tabbed view: both contents sit in row 0 and row 2 collapses. The splitter button
                // is hidden and z-order decides which pane shows.
                if (IsExpanded)
                {
                    this.gridRoot.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    this.gridRoot.RowDefinitions[1].Height = new GridLength(20, GridUnitType.Pixel);
                    this.gridRoot.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
                    ExpandedButton.IsChecked = true;
                    ExpandedButton.ToolTip = Properties.Resources.DesignSurface_Separator_ExpandPane_Tooltip;
                    this.splitterButton.Visibility = Visibility.Hidden;
                    firstButton.Style = firstButton.FindResource("TabStripButton") as Style;
                    secondButton.Style = secondButton.FindResource("TabStripButton") as Style;
                    this.secondButton.RenderTransform = null;
                    this.firstButton.RenderTransform = null;
                    // First throws if splitGrid has no FrameworkElement in column 2.
                    this.splitGrid.Children.OfType<FrameworkElement>().First(_ => Grid.GetColumn(_) == 2).RenderTransform
                        = new System.Windows.Media.TranslateTransform(-10, 0);

                    Grid.SetRow(this.FirstContent, 0);
                    Grid.SetRow(this.SecondContent, 0);

                    // The active pane and its button get z-index 100 over the other's 0, so they
                    // draw on top in the shared row.
                    if (IsFirstActive)
                    {
                        Panel.SetZIndex(firstButton, 100);
                        Panel.SetZIndex(secondButton, 0);
                        Panel.SetZIndex(FirstContent, 100);
                        Panel.SetZIndex(SecondContent, 0);
                    }
                    else
                    {
                        Panel.SetZIndex(firstButton, 0);
                        Panel.SetZIndex(secondButton, 100);
                        Panel.SetZIndex(FirstContent, 0);
                        Panel.SetZIndex(SecondContent, 100);
                    }
                }
                else
                {
                    // Split view: the stored star heights give the panes their proportion, for
                    // example 200* and 270* splits the free height 200:270.
                    this.gridRoot.RowDefinitions[0].Height = _topHeight;
                    this.gridRoot.RowDefinitions[1].Height = new GridLength(20, GridUnitType.Pixel);
                    this.gridRoot.RowDefinitions[2].Height = _buttomHeight;

                    ExpandedButton.IsChecked = false;
                    ExpandedButton.ToolTip = Properties.Resources.DesignSurface_Separator_CollapsePane_Tooltip;
                    this.splitterButton.Visibility = Visibility.Visible;
                    // IsExpandedMode picks which pane is on top and which button sits at the left
                    // with the TabStripButton style.
                    if (IsExpandedMode)
                    {
                        Grid.SetRow(this.FirstContent, 0);
                        Grid.SetRow(this.SecondContent, 2);
                        Grid.SetColumn(firstButton, 0);
                        Grid.SetColumn(secondButton, 2);
                        firstButton.Style = firstButton.FindResource("TabStripButton") as Style;
                        secondButton.Style = secondButton.FindResource("TabStripButton2") as Style;
                    }
                    else
                    {
                        Grid.SetRow(this.FirstContent, 2);
                        Grid.SetRow(this.SecondContent, 0);
                        Grid.SetColumn(firstButton, 2);
                        Grid.SetColumn(secondButton, 0);
                        firstButton.Style = firstButton.FindResource("TabStripButton2") as Style;
                        secondButton.Style = secondButton.FindResource("TabStripButton") as Style;
                    }
                }
                // The active pane's button is drawn white and the other light gray in both the
                // tabbed and split views.
                if (IsFirstActive)
                {
                    this.firstButton.Background = System.Windows.Media.Brushes.White;
                    this.secondButton.Background = System.Windows.Media.Brushes.LightGray;
                }
                else
                {
                    this.firstButton.Background = System.Windows.Media.Brushes.LightGray;
                    this.secondButton.Background = System.Windows.Media.Brushes.White;
                }
            }

            //Refresh後
            RefreshProc1();
        }


        /// <summary>
        /// When the mode has changed since the last run, only spreadView is shown among
        /// FirstContent's children. Every child of SecondContent is hidden, because secondElem
        /// stays null and matches none of them.
        /// </summary>
        private void RefreshProc1()
        {
            if (_lastTargetControlType != SurfaceMode)
            {
                FrameworkElement firstElem = spreadView;

                FrameworkElement secondElem = null;
                foreach (FrameworkElement ctl in this.FirstContent.Children)
                {
                    if (ctl == firstElem)
                    {
                        ctl.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ctl.Visibility = Visibility.Hidden;
                    }
                }
                foreach (FrameworkElement ctl in this.SecondContent.Children)
                {
                    if (ctl == secondElem)
                    {
                        ctl.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ctl.Visibility = Visibility.Hidden;
                    }
                }
            }
            // The spread gets focus only when the first pane is active and either the mode or the
            // active pane changed, so a refresh with no such change does not move focus.
            if (_lastTargetControlType != SurfaceMode || _lastIsDesignerTabActive != _isDesignerTabActive)
            {
                if (_isDesignerTabActive)
                {
                    this.spreadView.EnsureSpreadFocus();
                }
            }
            // Recording the current values makes the next call skip work unless something changed.
            _lastTargetControlType = SurfaceMode;
            _lastIsDesignerTabActive = _isDesignerTabActive;
        }

        /// <summary>
        /// Swaps which pane is on top; the refresh reassigns rows, columns and styles.
        /// </summary>
        private void OnDesignSurfcaeTypeClicked(object sender, RoutedEventArgs e)
        {
            IsExpandedMode = !IsExpandedMode;
        }

        /// <summary>
        /// Before expanding, the active pane becomes the one currently on top. The field is written
        /// directly so that only the IsExpanded change queues a refresh, which reads the field
        /// anyway.
        /// </summary>
        private void OnExpandedClick(object sender, RoutedEventArgs e)
        {
            if (!IsExpanded)
            {
                if (IsExpandedMode)
                {
                    _isDesignerTabActive = true;
                }
                else
                {
                    _isDesignerTabActive = false;
                }
            }
            IsExpanded = !IsExpanded;

        }

        private void OnFirstButton_Click(object sender, RoutedEventArgs e)
        {
            IsFirstActive = true;
        }

        private void OnSecondButton_Click(object sender, RoutedEventArgs e)
        {
            IsFirstActive = false;
        }

        /// <summary>
        /// Keyboard focus on a tab button activates its pane, like a click.
        /// </summary>
        private void OnFirstButton_GotFocus(object sender, RoutedEventArgs e)
        {
            IsFirstActive = true;
        }

        private void OnSecondButton_GotFocus(object sender, RoutedEventArgs e)
        {
            IsFirstActive = false;
        }

        /// <summary>
        /// Double-clicking the second button in the split view puts the second pane on top,
        /// activates it and expands. In the tabbed view, the same double-click returns to the split
        /// view.
        /// </summary>
        private void OnSecondButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsExpanded)
            {
                this._isExpandedMode = false;
                this._isDesignerTabActive = false;
            }
            this.IsExpanded = !this.IsExpanded;
        }

        /// <summary>
        /// Same as the second button's double-click, but it puts the first pane on top and
        /// activates it.
        /// </summary>
        private void OnFirstButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsExpanded)
            {
                this._isExpandedMode = true;
                this._isDesignerTabActive = true;
            }
            this.IsExpanded = !this.IsExpanded;
        }

        /// <summary>
        /// Translucent bar on previewCanvas that marks where the separator will drop; it exists
        /// only while a drag is past the splitter's edges.
        /// </summary>
        private System.Windows.Controls.Border _previewBorder;

        /// <summary>
        /// Splitting starts only if the splitter actually captured the mouse, so the move and up
        /// handlers keep receiving events outside it.
        /// </summary>
        private void OnSplitterMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as FrameworkElement).CaptureMouse())
            {
                _splitting = true;
            }
        }

        private void OnSplitterMouseMove(object sender, MouseEventArgs e)
        {
            if (_splitting)
            {
                // The preview appears only once the pointer leaves the splitter's vertical bounds,
                // so a plain click shows nothing and later changes no layout.
                if (_previewBorder == null)
                {
                    var f = sender as FrameworkElement;
                    var p = e.GetPosition(f);
                    if (p.Y < 0 || p.Y > f.ActualHeight)
                    {
                        _previewBorder = new System.Windows.Controls.Border();
                        _previewBorder.Height = 5;
                        _previewBorder.Background = System.Windows.Media.Brushes.Gray;
                        _previewBorder.Opacity = 0.6;
                        _previewBorder.Width = previewCanvas.ActualWidth;
                        previewCanvas.Children.Add(_previewBorder);
                    }
                }
                if (_previewBorder != null)
                {
                    var p = e.GetPosition(previewCanvas);
                    // Clamps the bar inside the canvas; with a 400-pixel canvas and the pointer at
                    // 420, y becomes 395.
                    var y = Math.Min(Math.Max(0, p.Y),
                        previewCanvas.ActualHeight - _previewBorder.Height);
                    Canvas.SetTop(_previewBorder, y);
                }
            }
        }

        private void OnSplitterMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_splitting)
            {
                _splitting = false;
                if (_previewBorder != null)
                {
                    var p = e.GetPosition(previewCanvas);

                    // Dropping within 30 pixels of the top expands to the tabbed view, swaps pane
                    // order and activates whichever pane is now on top.
                    if (p.Y < 30)
                    {
                        IsExpanded = true;
                        IsExpandedMode = !IsExpandedMode;
                        if (IsExpandedMode)
                        {
                            IsFirstActive = true;
                        }
                        else
                        {
                            IsFirstActive = false;
                        }
                    }
                    else if (p.Y > previewCanvas.ActualHeight - 40)
                    {
                        // Dropping within 40 pixels of the bottom expands and keeps the order,
                        // activating the pane already on top.
                        IsExpanded = true;
                        if (IsExpandedMode)
                        {
                            IsFirstActive = true;
                        }
                        else
                        {
                            IsFirstActive = false;
                        }
                    }
                    else
                    {
                        // Otherwise the view returns to split and the row heights come from the
                        // drop point. With gridRoot 500 tall and y = 200, h = 500 - 200 - 30 =
                        // 270, giving rows of 200* and 270*.
                        IsExpanded = false;
                        var y = Math.Min(Math.Max(0, p.Y),
                            previewCanvas.ActualHeight - _previewBorder.Height);

                        var h = gridRoot.ActualHeight - y - 30;
                        gridRoot.RowDefinitions[0].Height = _topHeight = new GridLength(y, GridUnitType.Star);
                        gridRoot.RowDefinitions[2].Height = _buttomHeight = new GridLength(h, GridUnitType.Star);
                    }
                    // The preview is removed and cleared so the next drag creates a new one;
                    // capture is released whether or not a preview was shown.
                    previewCanvas.Children.Remove(_previewBorder);
                    _previewBorder = null;
                }
                (sender as FrameworkElement).ReleaseMouseCapture();
            }

        }
    }
}
