using System.Diagnostics;

/// <summary>
/// Debug-only checks of states that should not happen.
/// </summary>
internal static class AssertHelper
{
    [Conditional("DEBUG")]
    public static void Assert(bool condition)
    {
        Debug.Assert(condition);
    }
}
