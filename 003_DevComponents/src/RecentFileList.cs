/*
 * Keeps recent files newest-first in an ObservableCollection so bound WPF views see each change.
 * Insert drops any entry with the same FilePath, trims the oldest when full, then puts the new one
 * at index 0; RaiseFileOpened just passes a name to FileOpened subscribers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

internal class RecentFileList
{
    //最大开启记录数
    public const int MaxRecentFiles = 10;

    //事件委托
    public event CommandEventHandler FileOpened;

    //文件信息列表
    protected ObservableCollection<RecentFileInfo> recentFiles;

    //触发文件打开事件
    public void RaiseFileOpened(string strBoarName)
    {
        if (FileOpened != null)
        {
            FileOpened(this, new FileOpenedEventArgs(strBoarName));
        }
    }

    //创建 文件信息列表 属性
    public ObservableCollection<RecentFileInfo> RecentFiles { get { return recentFiles; } }

    public virtual void Insert(RecentFileInfo fileInfo)
    {
        // Reopening a file thus moves it to the top instead of adding a duplicate.
        DeleteCurrent(fileInfo.FilePath);

        if (recentFiles.Count >= MaxRecentFiles)
        {
            // At 10 entries, index 9 is the oldest; removing it before inserting keeps the count
            // at 10.
            recentFiles.RemoveAt(9);
        }
        recentFiles.Insert(0, fileInfo);
    }

    public void DeleteCurrent(string strFilePath)
    {
        RecentFileInfo item = null;
        foreach (RecentFileInfo f in recentFiles)
        {
            if (f.FilePath == strFilePath)
            {
                item = f;
                break;
            }
        }
        if (item != null)
        {
            recentFiles.Remove(item);
        }
    }

    public void DeleteLast()
    {
        if (recentFiles.Count > 0)
        {
            recentFiles.RemoveAt(recentFiles.Count - 1);
        }
    }

    public void Clear()
    {
        recentFiles.Clear();
    }

    //构造函数
    public RecentFileList()
    {
        recentFiles = new ObservableCollection<RecentFileInfo>();
    }
}
