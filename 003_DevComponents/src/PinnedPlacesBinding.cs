/// <summary>
/// The pinned folders as filed in AppServices' SpreadContext.
/// </summary>
internal class PinnedPlacesBinding
{
    public PinnedPlacesBinding(PinnedPlaceTracker tracker)
    {
        Tracker = tracker;
    }

    public PinnedPlaceTracker Tracker { get; }
}
