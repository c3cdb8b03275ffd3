/// <summary>
/// The recent (unpinned) folders as filed in AppServices' SpreadContext.
/// </summary>
internal class RecentPlacesBinding
{
    public RecentPlacesBinding(RecentPlaceTracker tracker)
    {
        Tracker = tracker;
    }

    public RecentPlaceTracker Tracker { get; }
}
