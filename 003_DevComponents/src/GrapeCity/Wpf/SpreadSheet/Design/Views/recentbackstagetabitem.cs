/*
 * Drives the recent-files and recent-places pane of a backstage view, with four lists: pinned
 * files, unpinned files, pinned places and unpinned places. Row buttons and context menus in these
 * lists open, pin, unpin, remove or clear entries through the shared RecentLists store and
 * DocumentManager. Each change updates the store first, then recomputes which section lines are
 * visible from the store's counts, then queues a Background-priority callback that moves keyboard
 * focus once the lists have caught up. Focus goes to the touched entry by its Tag, else to the
 * first tab stop in RecentFileGrid, else to RecentNavigateButton. Element fields and event
 * handlers are wired while InitializeComponent loads the XAML, so it must run before anything
 * reads them.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;
using UserControl = System.Windows.Controls.UserControl;

internal static class VisualChildFinder
{
    /// <summary>
    /// Depth-first search below parent for the first descendant of type T, optionally also matching
    /// FrameworkElement.Name; a null parent or no match returns null.
    /// </summary>
    public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
    {
        if (parent == null) return null;
        T found = null;
        for (int count = VisualTreeHelper.GetChildrenCount(parent), index = 0; index < count; index = index + 1)
        {
            DependencyObject child = VisualTreeHelper.GetChild(parent, index) as DependencyObject;
            T typedChild = child as T;
            // A child that is not a T is searched recursively; a T whose Name differs is passed
            // over without searching beneath it, and an empty or null childName accepts the first
            // T met.
            if (typedChild == null)
            {
                found = FindChild<T>(child, childName);
                if (found != null) break;
            }
            else if (!string.IsNullOrEmpty(childName))
            {
                FrameworkElement frameworkElement = child as FrameworkElement;
                if (frameworkElement != null && frameworkElement.Name == childName)
                {
                    found = (T)child; break;
                }
            }
            else
            {
                found = (T)child; break;
            }
        }
        return found;
    }
}


namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
	/// <summary>
	/// Code-behind for the recent pane; its list contents come from bindings in the XAML, while
	/// this class handles clicks, section visibility and focus.
	/// </summary>
	[DesignTimeVisible(false)]
	internal class RecentBackstageTabItem : UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
	{
		/// <summary>
		/// These element fields stay null until InitializeComponent runs, because they are filled
		/// by IComponentConnector.Connect during LoadComponent.
		/// </summary>
		internal RecentBackstageTabItem recentBackstageItem;
		internal Grid RecentFileGrid;
		internal System.Windows.Controls.Button RecentNavigateButton;
		internal Label labelRecentFiles;
		internal Grid PinnedRecentFilesLine;
		internal System.Windows.Controls.ItemsControl PinnedRecentFiles;
		internal Grid UnPinnedRecentFilesLine;
		internal System.Windows.Controls.ItemsControl UnPinnedRecentFiles;
		internal Label labelRecentPlaces;
		internal Grid PinnedRecentPlacesLine;
		internal System.Windows.Controls.ItemsControl PinnedRecentPlaces;
		internal Grid UnPinnedRecentPlacesLine;
		internal System.Windows.Controls.ItemsControl UnPinnedRecentPlaces;
		/// <summary>
		/// Guards InitializeComponent so that the XAML is loaded at most once per instance.
		/// </summary>
		private bool _contentLoaded;

		/// <summary>
		/// Yields null whenever DataContext is not a SpreadSheetDesignerViewModel.
		/// </summary>
		private global::SpreadSheetDesignerViewModel ViewModel => base.DataContext as global::SpreadSheetDesignerViewModel;
		/// <summary>
		/// Context-menu captions, read from the resource helper on each access rather than cached.
		/// </summary>
		public static string Open => global::GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("Ribbon_File_Recent_ContextMenu_Open", false);
		public static string PinnedToList => global::GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("Ribbon_File_Recent_ContextMenu_PinnedToList", false);
		public static string UnpinFromList => global::GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("Ribbon_File_Recent_ContextMenu_UnpinFromList", false);
		public static string RemoveFromList => global::GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("Ribbon_File_Recent_ContextMenu_RemoveFromList", false);
		public static string ClearAll => global::GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("Ribbon_File_Recent_ContextMenu_ClearAll", false);
		/// <summary>
		/// InitializeComponent must come first, since InitializeLabels and the visibility checks
		/// dereference fields that only the XAML load assigns.
		/// </summary>
		public RecentBackstageTabItem()
		{
			InitializeComponent();
			InitializeLabels();
			// Pinned section lines start in their XAML state and are made visible here only when
			// the shared pinned store already holds entries.
			if (global::AppServices.Services.SpreadContext.GetValue<global::PinnedFilesBinding>().FileList.RecentFiles.Count > 0) PinnedRecentFilesLine.Visibility = System.Windows.Visibility.Visible;
			if (global::AppServices.Services.SpreadContext.GetValue<global::PinnedPlacesBinding>().Tracker.Places.Count > 0) PinnedRecentPlacesLine.Visibility = System.Windows.Visibility.Visible;
			// The DataContext is taken from the application's main window, so construction assumes
			// that window exists and is a MainWindow.
			base.DataContext = ((MainWindow)global::AppServices.Services.SpreadContext.GetValue<global::ApplicationInstance>().MainWindow).ViewModel;
		}
		/// <summary>
		/// The button's Tag holds the file path; the pinned handler passes true as OpenPath's
		/// second argument and the unpinned one false, and both reset the home-tab toggle before
		/// opening.
		/// </summary>
		private void OpenPinnedFile_Click(object sender, RoutedEventArgs e) { SelectedHomeTab(); Fluent.Button button = sender as Fluent.Button; global::DocumentManager.Instance.OpenPath(button.Tag as string, true); }
		private void OpenUnpinnedFile_Click(object sender, RoutedEventArgs e) { SelectedHomeTab(); Fluent.Button button = sender as Fluent.Button; global::DocumentManager.Instance.OpenPath(button.Tag as string, false); }
		/// <summary>
		/// After the open dialog, the main window's RefreshAfterOpen is called; the menu-item variants of this
		/// action do not make that call.
		/// </summary>
		private void OpenPinnedPlace_Click(object sender, RoutedEventArgs e) { SelectedHomeTab(); Fluent.Button button = sender as Fluent.Button; global::DocumentManager.Instance.OpenFromDialog(button.Tag as string, true); ((MainWindow)global::AppServices.Services.SpreadContext.GetValue<global::ApplicationInstance>().MainWindow).RefreshAfterOpen(); }
		private void OpenUnpinnedPlace_Click(object sender, RoutedEventArgs e) { SelectedHomeTab(); Fluent.Button button = sender as Fluent.Button; global::DocumentManager.Instance.OpenFromDialog(button.Tag as string, false); ((MainWindow)global::AppServices.Services.SpreadContext.GetValue<global::ApplicationInstance>().MainWindow).RefreshAfterOpen(); }
		/// <summary>
		/// Button and menu variants only differ in where the path comes from: the button's Tag, or
		/// the RecentFileInfo that is the menu item's DataContext.
		/// </summary>
		private void UnpinFileButton_Click(object sender, RoutedEventArgs e) { Fluent.Button button = sender as Fluent.Button; UnpinFile(button.Tag as string); }
		private void UnpinFileMenuItem_Click(object sender, RoutedEventArgs e) { MenuItem menuItem = sender as MenuItem; global::RecentFileInfo fileInfo = menuItem.DataContext as global::RecentFileInfo; UnpinFile(fileInfo.FilePath); }

		/// <summary>
		/// Moves a file from the pinned store to the recent store, refreshes section visibility,
		/// then returns focus to that file in the unpinned list.
		/// </summary>
		private void UnpinFile(string filePath)
		{
			// The context object carries this control and the path into the deferred callback
			// queued below.
			var context = new UnpinnedFileContext();
			context.Owner = this;
			context.FilePath = filePath;
			global::RecentLists.RemovePinnedFile(context.FilePath);
			global::RecentLists.AddRecentFile(context.FilePath);
			// Both visibility checks read the store counts, so they must run after the two store
			// calls above have taken effect.
			HidePinnedFilesLineIfEmpty();
			ShowUnpinnedFilesLine();
			// Background priority queues the focus search behind pending layout and rendering
			// work, so the unpinned list can show the moved entry before its button is looked up
			// by Tag.
			UnPinnedRecentFiles.Dispatcher.BeginInvoke(new System.Action(context.LoadUnpinnedFiles), DispatcherPriority.Background);
		}

		private void PinFileButton_Click(object sender, RoutedEventArgs e) { Fluent.Button button = sender as Fluent.Button; PinFile(button.Tag as string); }
		private void PinFileMenuItem_Click(object sender, RoutedEventArgs e) { MenuItem menuItem = sender as MenuItem; global::RecentFileInfo fileInfo = menuItem.DataContext as global::RecentFileInfo; PinFile(fileInfo.FilePath); }

		/// <summary>
		/// Mirror of UnpinFile: adds to the pinned store, drops from the recent store, then focuses
		/// the entry in the pinned list.
		/// </summary>
		private void PinFile(string filePath)
		{
			var context = new PinnedFileContext();
			context.Owner = this;
			context.FilePath = filePath;
			global::RecentLists.AddPinnedFile(context.FilePath);
			global::RecentLists.RemoveFile(context.FilePath);
			// ShowPinnedFilesLine must precede HideUnpinnedFilesLineIfEmpty, which only hides when
			// the pinned line is already Visible; pinning the last recent file therefore shows the
			// pinned line and then collapses the unpinned one.
			ShowPinnedFilesLine();
			HideUnpinnedFilesLineIfEmpty();
			PinnedRecentFiles.Dispatcher.BeginInvoke(new System.Action(context.LoadPinnedFiles), DispatcherPriority.Background);
		}

		private void UnpinPlaceButton_Click(object sender, RoutedEventArgs e) { Fluent.Button button = sender as Fluent.Button; UnpinPlace(button.Tag as string); }
		private void UnpinPlaceMenuItem_Click(object sender, RoutedEventArgs e) { MenuItem menuItem = sender as MenuItem; global::RecentDirectory directory = menuItem.DataContext as global::RecentDirectory; UnpinPlace(directory.DirectoryPath); }

		/// <summary>
		/// Same sequence as UnpinFile, applied to directories and the place lists.
		/// </summary>
		private void UnpinPlace(string directoryPath)
		{
			var context = new UnpinnedPlaceContext();
			context.Owner = this;
			context.DirectoryPath = directoryPath;
			global::RecentLists.RemovePinnedPlace(context.DirectoryPath);
			global::RecentLists.AddRecentPlace(context.DirectoryPath);
			HidePinnedPlacesLineIfEmpty();
			ShowUnpinnedPlacesLine();
			UnPinnedRecentPlaces.Dispatcher.BeginInvoke(new System.Action(context.LoadUnpinnedPlaces), DispatcherPriority.Background);
		}

		private void PinPlaceButton_Click(object sender, RoutedEventArgs e) { Fluent.Button button = sender as Fluent.Button; PinPlace(button.Tag as string); }
		private void PinPlaceMenuItem_Click(object sender, RoutedEventArgs e) { MenuItem menuItem = sender as MenuItem; global::RecentDirectory directory = menuItem.DataContext as global::RecentDirectory; PinPlace(directory.DirectoryPath); }

		/// <summary>
		/// Same sequence as PinFile, applied to directories; the show-then-hide order matters for
		/// the same reason.
		/// </summary>
		private void PinPlace(string directoryPath)
		{
			var context = new PinnedPlaceContext();
			context.Owner = this;
			context.DirectoryPath = directoryPath;
			global::RecentLists.AddPinnedPlace(context.DirectoryPath);
			global::RecentLists.RemovePlace(context.DirectoryPath);
			ShowPinnedPlacesLine();
			HideUnpinnedPlacesLineIfEmpty();
			PinnedRecentPlaces.Dispatcher.BeginInvoke(new System.Action(context.LoadPinnedPlaces), DispatcherPriority.Background);
		}

		/// <summary>
		/// Menu variant of opening a file; it calls OpenDocument with fixed flags, where the third
		/// argument is true for pinned entries and false for unpinned ones, rather than calling
		/// OpenPath.
		/// </summary>
		private void OpenPinnedFileMenuItem_Click(object sender, RoutedEventArgs e) { SelectedHomeTab(); MenuItem menuItem = sender as MenuItem; global::RecentFileInfo fileInfo = menuItem.DataContext as global::RecentFileInfo; global::DocumentManager.Instance.OpenDocument(fileInfo.FilePath, false, true, false, false); }
		/// <summary>
		/// Removing a pinned file may leave the pinned store empty, so the unpinned line is
		/// re-evaluated as well; the deferred callback then refocuses within the pinned list or
		/// beyond it.
		/// </summary>
		private void RemovePinnedFileMenuItem_Click(object sender, RoutedEventArgs e) { MenuItem menuItem = sender as MenuItem; global::RecentFileInfo fileInfo = menuItem.DataContext as global::RecentFileInfo; global::RecentLists.RemovePinnedFile(fileInfo.FilePath); HidePinnedFilesLineIfEmpty(); ShowUnpinnedFilesLine(); RecentFileGrid.Dispatcher.BeginInvoke(new System.Action(AfterPinnedFileRemoved), DispatcherPriority.Background); }
		/// <summary>
		/// The pinned line is collapsed without checking counts, and the unpinned line is re-shown
		/// if the store now allows it.
		/// </summary>
		private void ClearPinnedFilesMenuItem_Click(object sender, RoutedEventArgs e) { global::RecentLists.ClearFiles(true); PinnedRecentFilesLine.Visibility = System.Windows.Visibility.Collapsed; ShowUnpinnedFilesLine(); RecentFileGrid.Dispatcher.BeginInvoke(new System.Action(AfterPinnedFilesCleared), DispatcherPriority.Background); }
		private void OpenUnpinnedFileMenuItem_Click(object sender, RoutedEventArgs e) { SelectedHomeTab(); MenuItem menuItem = sender as MenuItem; global::RecentFileInfo fileInfo = menuItem.DataContext as global::RecentFileInfo; global::DocumentManager.Instance.OpenDocument(fileInfo.FilePath, false, false, false, false); }
		/// <summary>
		/// Removing an unpinned file only affects the unpinned line, which collapses solely when
		/// the recent store is empty and the pinned line is showing.
		/// </summary>
		private void RemoveUnpinnedFileMenuItem_Click(object sender, RoutedEventArgs e) { MenuItem menuItem = sender as MenuItem; global::RecentFileInfo fileInfo = menuItem.DataContext as global::RecentFileInfo; global::RecentLists.RemoveFile(fileInfo.FilePath); HideUnpinnedFilesLineIfEmpty(); RecentFileGrid.Dispatcher.BeginInvoke(new System.Action(AfterUnpinnedFileRemoved), DispatcherPriority.Background); }
		private void ClearUnpinnedFilesMenuItem_Click(object sender, RoutedEventArgs e) { global::RecentLists.ClearFiles(false); HideUnpinnedFilesLineIfEmpty(); RecentFileGrid.Dispatcher.BeginInvoke(new System.Action(AfterUnpinnedFilesCleared), DispatcherPriority.Background); }
		/// <summary>
		/// Menu variants of opening a place; unlike the button handlers they do not call the main
		/// window's RefreshAfterOpen afterwards.
		/// </summary>
		private void OpenPinnedPlaceMenuItem_Click(object sender, RoutedEventArgs e) { SelectedHomeTab(); MenuItem menuItem = sender as MenuItem; global::RecentDirectory directory = menuItem.DataContext as global::RecentDirectory; global::DocumentManager.Instance.OpenFromDialog(directory.DirectoryPath, true); }
		private void RemovePinnedPlaceMenuItem_Click(object sender, RoutedEventArgs e) { MenuItem menuItem = sender as MenuItem; global::RecentDirectory directory = menuItem.DataContext as global::RecentDirectory; global::RecentLists.RemovePinnedPlace(directory.DirectoryPath); HidePinnedPlacesLineIfEmpty(); ShowUnpinnedPlacesLine(); RecentFileGrid.Dispatcher.BeginInvoke(new System.Action(AfterPinnedPlaceRemoved), DispatcherPriority.Background); }
		private void ClearPinnedPlacesMenuItem_Click(object sender, RoutedEventArgs e) { global::RecentLists.ClearPlaces(true); PinnedRecentPlacesLine.Visibility = System.Windows.Visibility.Collapsed; ShowUnpinnedPlacesLine(); RecentFileGrid.Dispatcher.BeginInvoke(new System.Action(AfterPinnedPlacesCleared), DispatcherPriority.Background); }
		private void OpenUnpinnedPlaceMenuItem_Click(object sender, RoutedEventArgs e) { SelectedHomeTab(); MenuItem menuItem = sender as MenuItem; global::RecentDirectory directory = menuItem.DataContext as global::RecentDirectory; global::DocumentManager.Instance.OpenFromDialog(directory.DirectoryPath, false); }
		private void RemoveUnpinnedPlaceMenuItem_Click(object sender, RoutedEventArgs e) { MenuItem menuItem = sender as MenuItem; global::RecentDirectory directory = menuItem.DataContext as global::RecentDirectory; global::RecentLists.RemovePlace(directory.DirectoryPath); HideUnpinnedPlacesLineIfEmpty(); RecentFileGrid.Dispatcher.BeginInvoke(new System.Action(AfterUnpinnedPlaceRemoved), DispatcherPriority.Background); }
		private void ClearUnpinnedPlacesMenuItem_Click(object sender, RoutedEventArgs e) { global::RecentLists.ClearPlaces(false); HideUnpinnedPlacesLineIfEmpty(); RecentFileGrid.Dispatcher.BeginInvoke(new System.Action(AfterUnpinnedPlacesCleared), DispatcherPriority.Background); }

		/// <summary>
		/// Section headings come from localized resources and are set once, after the XAML has
		/// assigned the labels.
		/// </summary>
		private void InitializeLabels()
		{
			labelRecentFiles.Content = global::GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("Ribbon_File_Recent_RecentDocuments", false);
			labelRecentPlaces.Content = global::GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper.GetString("Ribbon_File_Recent_RecentPlaces", false);
		}

		/// <summary>
		/// If any of the four lists has items, the navigate button is collapsed and focus goes to
		/// the first tab stop in the grid; otherwise the button is shown and focused.
		/// </summary>
		public void UpdateNavigateButtonVisibility()
		{
			if (PinnedRecentFiles.Items.Count > 0 || UnPinnedRecentFiles.Items.Count > 0 || PinnedRecentPlaces.Items.Count > 0 || UnPinnedRecentPlaces.Items.Count > 0)
			{
				RecentNavigateButton.Visibility = System.Windows.Visibility.Collapsed;
				// Focus is queued at Background priority so that it runs after pending layout work
				// caused by the visibility change.
				RecentFileGrid.Dispatcher.BeginInvoke(new System.Action(FocusRecentFileGrid), DispatcherPriority.Background);
			}
			else
			{
				RecentNavigateButton.Visibility = System.Windows.Visibility.Visible;
				RecentNavigateButton.Dispatcher.BeginInvoke(new System.Action(FocusNavigateButton), DispatcherPriority.Background);
			}
		}

		/// <summary>
		/// Resets the IToggleable command from the command context; each open action calls this
		/// before opening.
		/// </summary>
		private void SelectedHomeTab() => global::AppServices.Services.CommandContext.GetCommand<global::IToggleable>().Reset();

		/// <summary>
		/// Tries the button whose Tag matches; if none is found, it falls back to the first tab
		/// stop anywhere under the fallback grid.
		/// </summary>
		private void FocusItemOrFirst(System.Windows.Controls.ItemsControl itemsControl, string tag, Grid fallback)
		{
			if (!FocusButtonWithTag(itemsControl, tag)) RecentBackstageTabItem.FocusFirstTabStop(fallback);
		}

		/// <summary>
		/// Fallback chain after a single removal: the same list, then the whole grid, then the
		/// navigate button, which is made visible before it is focused.
		/// </summary>
		private void FocusAfterRemove(DependencyObject list)
		{
			if (!RecentBackstageTabItem.FocusFirstTabStop(list) && !RecentBackstageTabItem.FocusFirstTabStop(RecentFileGrid))
			{
				RecentNavigateButton.Visibility = System.Windows.Visibility.Visible;
				RecentNavigateButton.Focus();
			}
		}

		/// <summary>
		/// After a clear, the emptied list is skipped and the search starts from the whole grid.
		/// </summary>
		private void FocusAfterClear()
		{
			if (!RecentBackstageTabItem.FocusFirstTabStop(RecentFileGrid))
			{
				RecentNavigateButton.Visibility = System.Windows.Visibility.Visible;
				RecentNavigateButton.Focus();
			}
		}

		/// <summary>
		/// Depth-first over the visual tree, comparing each Fluent.Button's Tag text with tag; a
		/// button that does not match is still searched beneath.
		/// </summary>
		private bool FocusButtonWithTag(DependencyObject parent, string tag)
		{
			int count = VisualTreeHelper.GetChildrenCount(parent);
			if (count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					DependencyObject child = VisualTreeHelper.GetChild(parent, i);
					if (child is Fluent.Button button && button.Tag.ToString() == tag)
					{
						button.Focus();
						return true;
					}
					if (FocusButtonWithTag(child, tag)) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Depth-first search in visual-tree order for a Control that is a tab stop, focusable and
		/// has its own Visibility set to Visible; a null parent returns false.
		/// </summary>
		static public bool FocusFirstTabStop(DependencyObject parent)
		{
			if (parent == null) return false;
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int index = 0; index < count; index = index + 1)
			{
				DependencyObject child; child = VisualTreeHelper.GetChild(parent, index);
				if (child != null)
				{
					Control control = child as Control;
					// The first such control ends the search at this level and its Focus result is
					// returned, so a refused focus reports false without trying its later
					// siblings.
					if (control != null && control.IsTabStop && control.Focusable && control.Visibility == System.Windows.Visibility.Visible)
						return control.Focus();
				}
				if (FocusFirstTabStop(child)) return true;
			}
			return false;
		}

		/// <summary>
		/// ShowPinned only ever shows the line and HidePinnedIfEmpty only ever hides it, so each
		/// call can change visibility in one direction only.
		/// </summary>
		private void ShowPinnedFilesLine() { if (global::AppServices.Services.SpreadContext.GetValue<global::PinnedFilesBinding>().FileList.RecentFiles.Count > 0) PinnedRecentFilesLine.Visibility = System.Windows.Visibility.Visible; }
		private void HidePinnedFilesLineIfEmpty() { if (global::AppServices.Services.SpreadContext.GetValue<global::PinnedFilesBinding>().FileList.RecentFiles.Count < 1) PinnedRecentFilesLine.Visibility = System.Windows.Visibility.Collapsed; }
		/// <summary>
		/// Keeps at least one file section visible: the unpinned line is hidden only when the
		/// recent store is empty and the pinned line is showing.
		/// </summary>
		private void HideUnpinnedFilesLineIfEmpty() { if (global::AppServices.Services.SpreadContext.GetValue<global::RecentFilesBinding>().FileList.RecentFiles.Count < 1 && PinnedRecentFilesLine.Visibility == System.Windows.Visibility.Visible) UnPinnedRecentFilesLine.Visibility = System.Windows.Visibility.Collapsed; }
		/// <summary>
		/// Shows the unpinned line when it has entries or when nothing is pinned; with both stores
		/// empty the unpinned line stays visible and the pinned one collapses.
		/// </summary>
		private void ShowUnpinnedFilesLine() { if (global::AppServices.Services.SpreadContext.GetValue<global::RecentFilesBinding>().FileList.RecentFiles.Count > 0 || global::AppServices.Services.SpreadContext.GetValue<global::PinnedFilesBinding>().FileList.RecentFiles.Count < 1) UnPinnedRecentFilesLine.Visibility = System.Windows.Visibility.Visible; }
		private void ShowPinnedPlacesLine() { if (global::AppServices.Services.SpreadContext.GetValue<global::PinnedPlacesBinding>().Tracker.Places.Count > 0) PinnedRecentPlacesLine.Visibility = System.Windows.Visibility.Visible; }
		private void HidePinnedPlacesLineIfEmpty() { if (global::AppServices.Services.SpreadContext.GetValue<global::PinnedPlacesBinding>().Tracker.Places.Count < 1) PinnedRecentPlacesLine.Visibility = System.Windows.Visibility.Collapsed; }
		/// <summary>
		/// Place counterparts of the file rules above, reading the Places collections of the place
		/// trackers.
		/// </summary>
		private void HideUnpinnedPlacesLineIfEmpty() { if (global::AppServices.Services.SpreadContext.GetValue<global::RecentPlacesBinding>().Tracker.Places.Count < 1 && PinnedRecentPlacesLine.Visibility == System.Windows.Visibility.Visible) UnPinnedRecentPlacesLine.Visibility = System.Windows.Visibility.Collapsed; }
		private void ShowUnpinnedPlacesLine() { if (global::AppServices.Services.SpreadContext.GetValue<global::RecentPlacesBinding>().Tracker.Places.Count > 0 || global::AppServices.Services.SpreadContext.GetValue<global::PinnedPlacesBinding>().Tracker.Places.Count < 1) UnPinnedRecentPlacesLine.Visibility = System.Windows.Visibility.Visible; }
		/// <summary>
		/// Loads the XAML component; during the load, both Connect methods are called to fill
		/// fields and attach handlers.
		/// </summary>
		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded) return;
			_contentLoaded = true;
			System.Uri resourceLocator = new System.Uri("/SpreadSheetDesigner;component/views/recentbackstagetabitem.xaml", UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}

		/// <summary>
		/// Maps connection ids to the named element fields; ids missing from this switch belong to
		/// template elements handled by the style connector.
		/// </summary>
		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "9.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					this.recentBackstageItem = (RecentBackstageTabItem)target;
					return;
				case 2:
					this.RecentFileGrid = (Grid)target;
					return;
				case 3:
					this.RecentNavigateButton = (System.Windows.Controls.Button)target;
					return;
				case 4:
					this.labelRecentFiles = (Label)target;
					return;
				case 5:
					this.PinnedRecentFilesLine = (Grid)target;
					return;
				case 6:
					this.PinnedRecentFiles = (System.Windows.Controls.ItemsControl)target;
					return;
				case 13:
					this.UnPinnedRecentFilesLine = (Grid)target;
					return;
				case 14:
					this.UnPinnedRecentFiles = (System.Windows.Controls.ItemsControl)target;
					return;
				case 21:
					this.labelRecentPlaces = (Label)target;
					return;
				case 22:
					this.PinnedRecentPlacesLine = (Grid)target;
					return;
				case 23:
					this.PinnedRecentPlaces = (System.Windows.Controls.ItemsControl)target;
					return;
				case 30:
					this.UnPinnedRecentPlacesLine = (Grid)target;
					return;
				case 31:
					this.UnPinnedRecentPlaces = (System.Windows.Controls.ItemsControl)target;
					return;
			}
			this._contentLoaded = true;
		}

		/// <summary>
		/// Attaches Click handlers to buttons and menu items inside item templates, so it can run
		/// once for every generated row.
		/// </summary>
		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "9.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 7:
					((Fluent.Button)target).Click += new System.Windows.RoutedEventHandler(this.OpenPinnedFile_Click);
					return;
				case 8:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.OpenPinnedFileMenuItem_Click);
					return;
				case 9:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.UnpinFileMenuItem_Click);
					return;
				case 10:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.RemovePinnedFileMenuItem_Click);
					return;
				case 11:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.ClearPinnedFilesMenuItem_Click);
					return;
				case 12:
					((Fluent.Button)target).Click += new System.Windows.RoutedEventHandler(this.UnpinFileButton_Click);
					return;
				case 15:
					((Fluent.Button)target).Click += new System.Windows.RoutedEventHandler(this.OpenUnpinnedFile_Click);
					return;
				case 16:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.OpenUnpinnedFileMenuItem_Click);
					return;
				case 17:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.PinFileMenuItem_Click);
					return;
				case 18:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.RemoveUnpinnedFileMenuItem_Click);
					return;
				case 19:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.ClearUnpinnedFilesMenuItem_Click);
					return;
				case 20:
					((Fluent.Button)target).Click += new System.Windows.RoutedEventHandler(this.PinFileButton_Click);
					return;
				case 24:
					((Fluent.Button)target).Click += new System.Windows.RoutedEventHandler(this.OpenPinnedPlace_Click);
					return;
				case 25:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.OpenPinnedPlaceMenuItem_Click);
					return;
				case 26:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.UnpinPlaceMenuItem_Click);
					return;
				case 27:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.RemovePinnedPlaceMenuItem_Click);
					return;
				case 28:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.ClearPinnedPlacesMenuItem_Click);
					return;
				case 29:
					((Fluent.Button)target).Click += new System.Windows.RoutedEventHandler(this.UnpinPlaceButton_Click);
					return;
				case 32:
					((Fluent.Button)target).Click += new System.Windows.RoutedEventHandler(this.OpenUnpinnedPlace_Click);
					return;
				case 33:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.OpenUnpinnedPlaceMenuItem_Click);
					return;
				case 34:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.PinPlaceMenuItem_Click);
					return;
				case 35:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.RemoveUnpinnedPlaceMenuItem_Click);
					return;
				case 36:
					((MenuItem)target).Click += new System.Windows.RoutedEventHandler(this.ClearUnpinnedPlacesMenuItem_Click);
					return;
				case 37:
					((Fluent.Button)target).Click += new System.Windows.RoutedEventHandler(this.PinPlaceButton_Click);
					return;
			}
		}

		/// <summary>
		/// Deferred focus callbacks queued by the remove and clear handlers; each removal refocuses
		/// its own list first.
		/// </summary>
		private void AfterPinnedFileRemoved() { FocusAfterRemove(PinnedRecentFiles); }
		private void AfterPinnedFilesCleared() { FocusAfterClear(); }
		private void AfterUnpinnedFileRemoved() { FocusAfterRemove(UnPinnedRecentFiles); }
		private void AfterUnpinnedFilesCleared() { FocusAfterClear(); }
		private void AfterPinnedPlaceRemoved() { FocusAfterRemove(PinnedRecentPlaces); }
		private void AfterPinnedPlacesCleared() { FocusAfterClear(); }
		private void AfterUnpinnedPlaceRemoved() { FocusAfterRemove(UnPinnedRecentPlaces); }
		private void AfterUnpinnedPlacesCleared() { FocusAfterClear(); }
		/// <summary>
		/// Queued by UpdateNavigateButtonVisibility; the result of the focus search is ignored.
		/// </summary>
		private void FocusRecentFileGrid() { RecentBackstageTabItem.FocusFirstTabStop(RecentFileGrid); }
		private void FocusNavigateButton() => RecentNavigateButton.Focus();
		/// <summary>
		/// Holds the owner and path for a deferred focus call, so that the queued delegate can find
		/// the moved entry in the unpinned file list.
		/// </summary>
		private sealed class UnpinnedFileContext
		{
			public RecentBackstageTabItem Owner;
			public string FilePath;
			internal void LoadUnpinnedFiles() => Owner.FocusItemOrFirst(Owner.UnPinnedRecentFiles, FilePath, Owner.RecentFileGrid);
		}

		/// <summary>
		/// Same role for pinned files, searching PinnedRecentFiles.
		/// </summary>
		private sealed class PinnedFileContext
		{
			public RecentBackstageTabItem Owner;
			public string FilePath;
			internal void LoadPinnedFiles() => Owner.FocusItemOrFirst(Owner.PinnedRecentFiles, FilePath, Owner.RecentFileGrid);
		}

		/// <summary>
		/// Same role for unpinned places, matched by directory path.
		/// </summary>
		private sealed class UnpinnedPlaceContext
		{
			public RecentBackstageTabItem Owner;
			public string DirectoryPath;
			internal void LoadUnpinnedPlaces() => Owner.FocusItemOrFirst(Owner.UnPinnedRecentPlaces, DirectoryPath, Owner.RecentFileGrid);
		}

		/// <summary>
		/// Same role for pinned places, matched by directory path.
		/// </summary>
		private sealed class PinnedPlaceContext
		{
			public RecentBackstageTabItem Owner;
			public string DirectoryPath;
			internal void LoadPinnedPlaces() => Owner.FocusItemOrFirst(Owner.PinnedRecentPlaces, DirectoryPath, Owner.RecentFileGrid);
		}
	}
}
