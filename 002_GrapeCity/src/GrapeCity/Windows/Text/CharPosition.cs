using System;

namespace GrapeCity.Windows.Text
{
    /// <summary>
    /// A caret position in segmented text: the segment index and the offset inside that segment.
    /// Positions order by segment, then offset; Empty (-1, -1) is before every real position.
    /// </summary>
    [Serializable]
    internal struct CharPosition : IComparable<CharPosition>, IEquatable<CharPosition>
    {
        public static readonly CharPosition Empty = new CharPosition(-1, -1);

        private int _segmentIndex;
        private int _offset;

        public CharPosition(int segmentIndex, int offset)
        {
            _segmentIndex = segmentIndex;
            _offset = offset;
        }

        public int SegmentIndex
        {
            get
            {
                return _segmentIndex;
            }
            set
            {
                _segmentIndex = value;
            }
        }

        public int Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return _segmentIndex < 0;
            }
        }

        public int CompareTo(CharPosition other)
        {
            if (_segmentIndex != other._segmentIndex)
            {
                return _segmentIndex.CompareTo(other._segmentIndex);
            }
            return _offset.CompareTo(other._offset);
        }

        public bool Equals(CharPosition other)
        {
            return _segmentIndex == other._segmentIndex && _offset == other._offset;
        }

        public override bool Equals(object obj)
        {
            return obj is CharPosition && Equals((CharPosition)obj);
        }

        public override int GetHashCode()
        {
            return (_segmentIndex << 16) ^ _offset;
        }

        public override string ToString()
        {
            return _segmentIndex + ":" + _offset;
        }

        /// <summary>
        /// The offset of the position in the whole text: the lengths of the visible segments
        /// before it, plus its offset. A negative segment index stands for the offset itself.
        /// </summary>
        public static int GetAbsoluteOffset(CharPosition position, ActionTarget target)
        {
            if (position.SegmentIndex < 0)
            {
                return Math.Max(0, Math.Min(position.Offset, target.Length));
            }

            int offset = 0;
            for (int i = 0; i < position.SegmentIndex && i < target.Fields.Count; i++)
            {
                if (target.Fields[i].Visible)
                {
                    offset += target.Fields[i].Length;
                }
            }

            return offset + position.Offset;
        }

        /// <summary>
        /// The position of an offset into the whole text; an offset at a boundary stays at the end
        /// of the segment before it.
        /// </summary>
        public static CharPosition FromAbsoluteOffset(int offset, ActionTarget target)
        {
            int last = -1;
            for (int i = 0; i < target.Fields.Count; i++)
            {
                if (!target.Fields[i].Visible)
                {
                    continue;
                }

                int length = target.Fields[i].Length;
                if (offset <= length)
                {
                    return new CharPosition(i, Math.Max(0, offset));
                }

                offset -= length;
                last = i;
            }

            return last == -1 ? new CharPosition(0, 0) : new CharPosition(last, target.Fields[last].Length);
        }

        public static bool operator ==(CharPosition left, CharPosition right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CharPosition left, CharPosition right)
        {
            return !left.Equals(right);
        }

        public static bool operator <(CharPosition left, CharPosition right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator >(CharPosition left, CharPosition right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator <=(CharPosition left, CharPosition right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >=(CharPosition left, CharPosition right)
        {
            return left.CompareTo(right) >= 0;
        }
    }
}
