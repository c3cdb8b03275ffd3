/// <summary>
/// Options of the signed numeric editor that its segments read.
/// </summary>
internal partial class SignedNumericEditor
{
    /// <summary>
    /// When set, one digit typed in front of existing digits replaces the digit at the caret
    /// instead of being added, so the part keeps its length. Nothing turns it on yet.
    /// </summary>
    internal bool _preservIntegerLengthAfterInputDecimalSep;
}
