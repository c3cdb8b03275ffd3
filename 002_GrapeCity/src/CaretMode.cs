/// <summary>
/// Where an edit action leaves the caret and selection once it is applied.
/// </summary>
internal enum CaretMode
{
    Preserve,
    AfterContent,
    SelectContent,
    Start,
    End,
    Explicit,
}
