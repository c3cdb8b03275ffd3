namespace GrapeCity.Windows.Media.TextFormatting
{
    /// <summary>
    /// A piece of text: Index is where it starts, Index2 how many characters it has.
    /// </summary>
    internal struct Chunk
    {
        internal Chunk(int index, int index2)
        {
            Index = index;
            Index2 = index2;
        }

        internal int Index { get; }

        internal int Index2 { get; }
    }

    /// <summary>
    /// Cuts text into lines at line breaks (CR, LF or CR LF), and a line of vertical text into
    /// columns of at most a given number of characters.
    /// </summary>
    internal unsafe sealed class TextLineBreaker
    {
        private readonly char* _text;
        private readonly int _length;
        private readonly bool _noWrap;
        private readonly bool _skipLineBreaks;
        private int _position;

        /// <param name="text">The characters.</param>
        /// <param name="length">How many there are.</param>
        /// <param name="noWrap">When set a line is never cut into columns.</param>
        /// <param name="skipLineBreaks">When set the line break characters belong to no line.</param>
        internal TextLineBreaker(char* text, int length, bool noWrap, bool skipLineBreaks)
        {
            _text = text;
            _length = length;
            _noWrap = noWrap;
            _skipLineBreaks = skipLineBreaks;
        }

        /// <summary>
        /// The start of the next line that has characters and (out) its length (without the line
        /// break when breaks are skipped); -1 after the last line. Empty lines are passed over, as
        /// they give no column.
        /// </summary>
        internal int MoveToNextLine(out int length)
        {
            while (_position < _length)
            {
                int start = _position;
                int end = start;
                while (end < _length && _text[end] != '\r' && _text[end] != '\n')
                {
                    end++;
                }
                int next = end;
                if (end < _length)
                {
                    // CR LF counts as one break.
                    next += _text[end] == '\r' && end + 1 < _length && _text[end + 1] == '\n' ? 2 : 1;
                }
                _position = next;
                if (end > start)
                {
                    length = _skipLineBreaks ? end - start : next - start;
                    return start;
                }
            }
            length = 0;
            return -1;
        }

        /// <summary>
        /// For vertical text: from currentIndex in a line of the given remaining length, the next
        /// column holds at most maximumLines characters (all of them without wrapping). Returns the
        /// index after that column; lengthInLine gets its length.
        /// </summary>
        internal int MoveToNextBreakInLineVertical(char* text, ref int currentIndex, int maximumLines, int length, out int lengthInLine)
        {
            if (_noWrap || maximumLines <= 0 || length <= maximumLines)
            {
                lengthInLine = length;
            }
            else
            {
                lengthInLine = maximumLines;
            }
            return currentIndex + lengthInLine;
        }
    }
}
