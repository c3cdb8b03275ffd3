using System.IO;

/// <summary>
/// Edits the four file-menu lists filed in AppServices' SpreadContext and writes each changed list
/// back to the registry settings. Every method does nothing while its list is not filed yet.
/// </summary>
internal class RecentLists
{
    /// <summary>
    /// Puts the file at the front of the recent files and its folder at the front of the recent
    /// places.
    /// </summary>
    public static void AddFile(string path)
    {
        AddRecentFile(path);
        AddRecentPlace(Path.GetDirectoryName(Path.GetFullPath(path)));
    }

    /// <summary>Adds the file to the pinned files.</summary>
    public static void AddPinnedFile(string path)
    {
        var list = AppServices.Services.SpreadContext.GetValue<PinnedFilesBinding>()?.FileList;
        if (list != null)
        {
            list.Insert(CreateFileInfo(path));
            RegistrySettings.SaveRecentFiles(list.RecentFiles, true);
        }
    }

    /// <summary>Removes the file from the pinned files.</summary>
    public static void RemovePinnedFile(string path)
    {
        var list = AppServices.Services.SpreadContext.GetValue<PinnedFilesBinding>()?.FileList;
        if (list != null)
        {
            list.DeleteCurrent(path);
            RegistrySettings.SaveRecentFiles(list.RecentFiles, true);
        }
    }

    /// <summary>Removes the file from the recent files.</summary>
    public static void RemoveFile(string path)
    {
        var list = AppServices.Services.SpreadContext.GetValue<RecentFilesBinding>()?.FileList;
        if (list != null)
        {
            list.DeleteCurrent(path);
            RegistrySettings.SaveRecentFiles(list.RecentFiles, false);
        }
    }

    /// <summary>Puts the file at the front of the recent files.</summary>
    public static void AddRecentFile(string path)
    {
        var list = AppServices.Services.SpreadContext.GetValue<RecentFilesBinding>()?.FileList;
        if (list != null)
        {
            list.Insert(CreateFileInfo(path));
            RegistrySettings.SaveRecentFiles(list.RecentFiles, false);
        }
    }

    /// <summary>Adds the folder to the pinned places.</summary>
    public static void AddPinnedPlace(string path)
    {
        var tracker = AppServices.Services.SpreadContext.GetValue<PinnedPlacesBinding>()?.Tracker;
        if (tracker != null)
        {
            tracker.Insert(CreateDirectory(path));
            RegistrySettings.SaveRecentPlaces(tracker.Places, true);
        }
    }

    /// <summary>Removes the folder from the recent places.</summary>
    public static void RemovePlace(string path)
    {
        var tracker = AppServices.Services.SpreadContext.GetValue<RecentPlacesBinding>()?.Tracker;
        if (tracker != null)
        {
            tracker.DeleteCurrent(path);
            RegistrySettings.SaveRecentPlaces(tracker.Places, false);
        }
    }

    /// <summary>Removes the folder from the pinned places.</summary>
    public static void RemovePinnedPlace(string path)
    {
        var tracker = AppServices.Services.SpreadContext.GetValue<PinnedPlacesBinding>()?.Tracker;
        if (tracker != null)
        {
            tracker.DeleteCurrent(path);
            RegistrySettings.SaveRecentPlaces(tracker.Places, true);
        }
    }

    /// <summary>Puts the folder at the front of the recent places.</summary>
    public static void AddRecentPlace(string path)
    {
        var tracker = AppServices.Services.SpreadContext.GetValue<RecentPlacesBinding>()?.Tracker;
        if (tracker != null && !string.IsNullOrEmpty(path))
        {
            tracker.Insert(CreateDirectory(path));
            RegistrySettings.SaveRecentPlaces(tracker.Places, false);
        }
    }

    /// <summary>Empties the pinned files or the recent files.</summary>
    public static void ClearFiles(bool pinned)
    {
        RecentFileList list = pinned
            ? AppServices.Services.SpreadContext.GetValue<PinnedFilesBinding>()?.FileList
            : AppServices.Services.SpreadContext.GetValue<RecentFilesBinding>()?.FileList;
        if (list != null)
        {
            list.Clear();
            RegistrySettings.SaveRecentFiles(list.RecentFiles, pinned);
        }
    }

    /// <summary>Empties the pinned places or the recent places.</summary>
    public static void ClearPlaces(bool pinned)
    {
        RecentPlaceTracker tracker = pinned
            ? AppServices.Services.SpreadContext.GetValue<PinnedPlacesBinding>()?.Tracker
            : AppServices.Services.SpreadContext.GetValue<RecentPlacesBinding>()?.Tracker;
        if (tracker != null)
        {
            tracker.Clear();
            RegistrySettings.SaveRecentPlaces(tracker.Places, pinned);
        }
    }

    private static RecentFileInfo CreateFileInfo(string path)
    {
        return new RecentFileInfo(Path.GetFileName(path), path, Path.GetDirectoryName(path), DocumentManager.GetFileIcon(path));
    }

    private static RecentDirectory CreateDirectory(string path)
    {
        var info = new DirectoryInfo(path);
        return new RecentDirectory(info.Name, info.FullName);
    }
}
