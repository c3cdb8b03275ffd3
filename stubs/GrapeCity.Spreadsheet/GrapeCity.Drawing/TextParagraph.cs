// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.Collections.Generic;

namespace GrapeCity.Drawing
{
    /// <summary>A paragraph of shape text: runs of text, each with its own format.</summary>
    public partial class TextParagraph
    {
        private readonly List<KeyValuePair<string, TextFormat>> _runs = new List<KeyValuePair<string, TextFormat>>();

        /// <summary>The format of runs that have none of their own.</summary>
        public TextFormat DefaultFormat { get; }

        /// <summary>The format of the paragraph mark, used when the paragraph is empty.</summary>
        public TextFormat EndParagraphFormat { get; }

        public int TextRunCount
        {
            get { return _runs.Count; }
        }

        /// <summary>The paragraph's text, the runs one after the other.</summary>
        public string Text
        {
            get { return string.Concat(_runs.ConvertAll(r => r.Key)); }
        }

        /// <summary>The format of a run, with where the run starts in the paragraph's text and how long it is.</summary>
        public TextFormat GetRun(int index, out int startIndex, out int length)
        {
            startIndex = 0;
            for (int i = 0; i < index; i++)
            {
                startIndex += _runs[i].Key.Length;
            }
            length = _runs[index].Key.Length;
            return _runs[index].Value;
        }
    }
}
