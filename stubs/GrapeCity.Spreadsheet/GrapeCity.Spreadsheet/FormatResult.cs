// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A value formatted for display: its text, color, alignment class and fill character.</summary>
    public partial class FormatResult
    {
        private readonly int[] _dynamicSpacePositions;

        public FormatResult(string text, DisplayValueStyle displayStyle, FormatColorEnum color, char repeatChar = '\0', int repeatIndex = -1, int[] dynamicSpacePositions = null, bool success = true)
        {
            UnformattedText = text ?? string.Empty;
            DisplayStyle = displayStyle;
            Color = color;
            RepeatChar = repeatChar;
            RepeatIndex = repeatIndex;
            _dynamicSpacePositions = dynamicSpacePositions ?? new int[0];
            Success = success;
        }

        public static FormatResult Create(string text, DisplayValueStyle displayStyle, FormatColorEnum color)
        {
            return new FormatResult(text, displayStyle, color);
        }

        /// <summary>The text without the fill character.</summary>
        public string UnformattedText { get; }

        /// <summary>The text with one fill character at its place.</summary>
        public string Text
        {
            get { return RepeatIndex >= 0 && RepeatIndex <= UnformattedText.Length ? UnformattedText.Insert(RepeatIndex, RepeatChar.ToString()) : UnformattedText; }
        }

        public DisplayValueStyle DisplayStyle { get; }

        /// <summary>The color the format asks for ([Red] ...), or NonUsed.</summary>
        public FormatColorEnum Color { get; }

        public bool Success { get; }

        /// <summary>The character repeated to fill the cell ("*x" in the format).</summary>
        public char RepeatChar { get; private set; }

        /// <summary>Where in UnformattedText the fill goes, or -1.</summary>
        public int RepeatIndex { get; private set; }

        /// <summary>Indexes of the spaces that stand for the width of a character ("_x" in the format).</summary>
        public int[] GetDynamicSpacePositions()
        {
            return _dynamicSpacePositions;
        }

        public void RemoveRepeatChar()
        {
            RepeatChar = '\0';
            RepeatIndex = -1;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
