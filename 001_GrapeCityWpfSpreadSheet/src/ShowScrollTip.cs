namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Which scroll bars show the row or column they will scroll to while their thumb is dragged.
    /// </summary>
    public enum ShowScrollTip
    {
        None,
        Horizontal,
        Vertical,
        Both,
    }
}
