using System.Collections;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// An enumerator over nothing, for elements with no logical children.
    /// </summary>
    internal sealed class EmptyEnumerator : IEnumerator
    {
        public static readonly EmptyEnumerator Instance = new EmptyEnumerator();

        private EmptyEnumerator()
        {
        }

        public object Current
        {
            get { throw new System.InvalidOperationException(); }
        }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }
    }
}
