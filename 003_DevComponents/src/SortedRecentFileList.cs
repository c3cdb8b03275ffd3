/*
 * Variant of the recent list that keeps entries sorted by FileName instead of by recency. Insert
 * ignores a path that is already present; otherwise it builds a copy plus the new entry, sorts it,
 * and refills the shared collection.
 */
using System.Collections.ObjectModel;
using System.Linq;

internal class SortedRecentFileList : RecentFileList
{
    public override void Insert(RecentFileInfo fileInfo)
    {
        bool exist = false;
        foreach (RecentFileInfo f in recentFiles)
        {
            if (f.FilePath == fileInfo.FilePath)
            {
                exist = true;
                break;
            }
        }
        if (!exist)
        {
            ObservableCollection<RecentFileInfo> recentfiles = new ObservableCollection<RecentFileInfo>();
            foreach (RecentFileInfo file in recentFiles)
            {
                recentfiles.Add(new RecentFileInfo(file.FileName, file.FilePath, file.FileDirectory, file.Icon));
            }
            recentfiles.Add(fileInfo);
            // The query is deferred but reads the copy, so clearing recentFiles next does not
            // empty its source.
            var strFiles = from ed in recentfiles orderby ed.FileName select ed;
            recentFiles.Clear();
            foreach (RecentFileInfo file in strFiles)
            {
                recentFiles.Add(new RecentFileInfo(file.FileName, file.FilePath, file.FileDirectory, file.Icon));
            }
        }
    }
}
