namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Tab strip styles of SuperTabControl.
    /// </summary>
    public enum eTabStyle
    {
        Office2007,
        OneNote2007
    }
}
