namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A field the editor's spin can step: the editor hands it the increment when a spin lands
    /// on it.
    /// </summary>
    internal interface ISpinTarget
    {
        /// <summary>
        /// The field's own step.
        /// </summary>
        int SpinIncrement { get; }

        void OnSpinned(int increment, bool actualSelection);

        // The date editor spins a field through this; the second argument says whether the
        // value wraps at the ends.
        void SpinBy(int increment, bool wrap)
        {
            OnSpinned(increment, wrap);
        }
    }
}
