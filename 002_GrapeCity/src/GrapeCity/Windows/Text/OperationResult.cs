namespace GrapeCity.Windows.Text
{
    /// <summary>
    /// Outcome of a segment or editor operation; Success is no flag set.
    /// </summary>
    [System.Flags]
    public enum OperationResult
    {
        Success = 0,
        Fail = 0x01,
        HasInvalid = 0x02,
        HasUnprocessedInput = 0x04,
        LessThanLowerBound = 0x08,
        GreaterThanUpperBound = 0x10,
    }
}
