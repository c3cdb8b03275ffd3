using System.Collections.ObjectModel;

/// <summary>
/// The recent folders of the file menu. Like RecentFileList, a folder opened again moves to the
/// front and at most MaxRecentPlaces are kept; folders are matched by exact path.
/// </summary>
internal class RecentPlaceTracker
{
    public const int MaxRecentPlaces = 10;

    protected ObservableCollection<RecentDirectory> places = new ObservableCollection<RecentDirectory>();

    public ObservableCollection<RecentDirectory> Places => places;

    public virtual void Insert(RecentDirectory directory)
    {
        DeleteCurrent(directory.DirectoryPath);
        if (places.Count >= MaxRecentPlaces)
        {
            places.RemoveAt(places.Count - 1);
        }
        places.Insert(0, directory);
    }

    public void DeleteCurrent(string directoryPath)
    {
        for (int i = 0; i < places.Count; i++)
        {
            if (places[i].DirectoryPath == directoryPath)
            {
                places.RemoveAt(i);
                return;
            }
        }
    }

    public void Clear()
    {
        places.Clear();
    }
}
