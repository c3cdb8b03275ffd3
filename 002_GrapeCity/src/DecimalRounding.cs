using System;

/// <summary>
/// Decimal rounding helper of the number formatters.
/// </summary>
internal static class DecimalRounding
{
    /// <summary>
    /// Rounds value to the given number of fraction digits, halves away from zero (as the
    /// custom numeric format strings round), e.g. 2.45 with 1 gives 2.5 and -12.5 with 0 gives -13.
    /// </summary>
    public static decimal RoundAwayFromZero(decimal value, int decimals)
    {
        return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
    }
}
