namespace GrapeCity.Windows.Text
{
    /// <summary>
    /// One editable piece of segmented text.
    /// </summary>
    internal interface ISegment
    {
        bool Visible { get; set; }

        string Text { get; }

        int Length { get; }

        int CurrentLength { get; }

        int MaximumLength { get; }

        char PromptChar { get; set; }

        bool AutoConvert { get; set; }

        bool IsOver { get; }

        SegmentStatus Status { get; }

        int SelectionStart { get; }

        int SelectionEnd { get; }

        string SelectedText { get; }

        int DefaultSelection { get; }

        void SetSelection(int selectionStart, int selectionEnd);

        OperationResult Insert(ref string text);

        OperationResult Replace2(ref string text);

        OperationResult Remove();

        OperationResult SetText(ref string text);

        void Clear();
    }
}
