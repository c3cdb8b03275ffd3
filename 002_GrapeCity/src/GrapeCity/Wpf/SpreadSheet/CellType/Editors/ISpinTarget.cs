namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A field the editor's spin can step: the editor hands it the increment when a spin lands
    /// on it.
    /// </summary>
    internal interface ISpinTarget
    {
        void OnSpinned(int increment, bool actualSelection);
    }
}
