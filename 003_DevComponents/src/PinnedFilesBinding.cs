/// <summary>
/// The pinned files list as filed in AppServices' SpreadContext.
/// </summary>
internal class PinnedFilesBinding
{
    public PinnedFilesBinding(SortedRecentFileList fileList)
    {
        FileList = fileList;
    }

    public SortedRecentFileList FileList { get; }

    public SortedRecentFileList Source => FileList;
}
