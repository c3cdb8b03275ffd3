/*
 * Wraps one character as a converted character set whose enumerator yields exactly one array: the
 * character with its case switched by CharCase. Characters returns the character unchanged, and
 * Character returns CharCase.GetLower of it unless CharCase.IsLower already holds. The enumerator
 * is a Start, Element, End state machine advanced by MoveNext.
 */
using System;

internal class SingleCharElement : ConvertedCharSet
{
    private char _ch;

    public SingleCharElement(char ch)
    {
        this._ch = ch;
    }

    public override char[] Characters
    {
        get
        {
            // A new array is built on each call, so callers may modify it.
            return new char[] { this._ch };
        }
    }

    public override char Character
    {
        get
        {
            if (!CharCase.IsLower(this._ch))
                return CharCase.GetLower(this._ch);
            return this._ch;
        }
    }

    public override ElementEnumerator CreateEnumerator()
    {
        return new SingleCharElement.SingleCharEnumerator(this);
    }

    private class SingleCharEnumerator : ElementEnumerator
    {
        private SingleCharElement _owner;
        /// <summary>
        /// Starts at Start (0), so Current is null until the first MoveNext.
        /// </summary>
        private SingleCharElement.SingleCharEnumerator.SingleCharState state;

        public SingleCharEnumerator(SingleCharElement owner)
        {
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            this._owner = owner;
        }

        public char[] Current
        {
            get
            {
                switch (this.state)
                {
                    case SingleCharElement.SingleCharEnumerator.SingleCharState.Start:
                    case SingleCharElement.SingleCharEnumerator.SingleCharState.End:
                        return null;
                    case SingleCharElement.SingleCharEnumerator.SingleCharState.Element:
                        // Lower-case characters go through GetUpper, and all others through
                        // GetLower.
                        return new char[1]
                        {
                            CharCase.IsLower(this._owner._ch) ? CharCase.GetUpper(this._owner._ch) : CharCase.GetLower(this._owner._ch)
                        };
                    default:
                        return null;
                }
            }
        }

        public void Reset()
        {
            // Back to Start, so the single element can be enumerated again.
            this.state = SingleCharElement.SingleCharEnumerator.SingleCharState.Start;
        }

        public bool MoveNext()
        {
            // The first call moves Start to Element and returns true. The next reaches End and
            // returns false, and later calls stay at End.
            this.state = this.state + 1;
            if (this.state >= SingleCharElement.SingleCharEnumerator.SingleCharState.End)
            {
                this.state = SingleCharElement.SingleCharEnumerator.SingleCharState.End;
                return false;
            }
            return true;
        }

        private enum SingleCharState
        {
            Start = 0,
            Element = 1,
            End = 2,
        }
    }
}
