namespace GrapeCity.Windows.Text
{
    /// <summary>
    /// What happens to a value that falls outside the range or is canceled.
    /// </summary>
    public enum ChangeSource
    {
        Keep,
        AdjustToMinMax,
        Restore,
        Clear,
        CancelInput,
        _vk = Keep,
        _fth = AdjustToMinMax,
        _fti = Restore,
    }
}
