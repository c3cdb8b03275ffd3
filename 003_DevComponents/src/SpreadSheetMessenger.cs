using GrapeCity.Wpf.SpreadSheet;

/// <summary>
/// The designer's spread, filed in AppServices' SpreadContext beside it.
/// </summary>
internal class SpreadSheetMessenger
{
    public SpreadSheetMessenger(BelnoRex spread)
    {
        Spread = spread;
    }

    public BelnoRex Spread { get; }
}
