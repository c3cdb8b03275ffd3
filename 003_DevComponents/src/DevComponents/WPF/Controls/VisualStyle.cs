namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Visual styles a control can be shown in.
    /// </summary>
    public enum VisualStyle
    {
        Default,
        Office2010Blue,
        Office2010Silver,
        Office2010Black,
        VisualStudio2010,
        WindowsExplorer
    }
}
