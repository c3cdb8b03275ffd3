/// <summary>
/// How an average rule compares a cell with the average of its range.
/// </summary>
internal enum AverageCondition
{
    Above,
    Below,
    /// <summary>Equal to or above the average.</summary>
    _bym,
    /// <summary>Equal to or below the average.</summary>
    _byn,
    /// <summary>One standard deviation above.</summary>
    _byo,
    /// <summary>One standard deviation below.</summary>
    _byp,
    /// <summary>Two standard deviations above.</summary>
    _byq,
    /// <summary>Two standard deviations below.</summary>
    _byr,
    /// <summary>Three standard deviations above.</summary>
    _bys,
    /// <summary>Three standard deviations below.</summary>
    _byt,
}
