/// <summary>
/// The recent (unpinned) files list as filed in AppServices' SpreadContext.
/// </summary>
internal class RecentFilesBinding
{
    public RecentFilesBinding(RecentFileList fileList)
    {
        FileList = fileList;
    }

    public RecentFileList FileList { get; }
}
