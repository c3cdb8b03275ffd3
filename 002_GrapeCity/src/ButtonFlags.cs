/// <summary>
/// Mouse buttons pressed, and the input problems an edit reported.
/// </summary>
[System.Flags]
public enum ButtonFlags
{
    None = 0,
    InvalidChar = 0x01,
    HasInvalid = 0x02,
    HasUnprocessedInput = 0x04,
    LessThanLowerBound = 0x08,
    GreaterThanUpperBound = 0x10,
    Overflow = 0x20,
    _nj = 0x100,
    _ni = 0x200,
    _nk = 0x400,
    _nl = 0x800,
}
