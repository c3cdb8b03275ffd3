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
