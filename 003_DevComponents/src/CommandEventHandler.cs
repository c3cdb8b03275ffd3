/// <summary>
/// Handler for RecentFileList.FileOpened.
/// </summary>
internal delegate void CommandEventHandler(object sender, FileOpenedEventArgs e);
