using System.Linq;

/// <summary>
/// The pinned folders: kept sorted by name, without a cap, and a folder already pinned is not
/// added again.
/// </summary>
internal class PinnedPlaceTracker : RecentPlaceTracker
{
    public override void Insert(RecentDirectory directory)
    {
        if (places.Any(p => p.DirectoryPath == directory.DirectoryPath))
        {
            return;
        }
        var sorted = places.Concat(new[] { directory }).OrderBy(p => p.DirectoryName).ToList();
        // Rebuilt in place so bound views keep the same collection instance.
        places.Clear();
        foreach (var place in sorted)
        {
            places.Add(place);
        }
    }
}
