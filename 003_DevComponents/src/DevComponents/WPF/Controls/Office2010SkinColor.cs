namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Colour variants of the Office 2010 visual style; Unknown for a style that is not Office 2010.
    /// </summary>
    public enum Office2010SkinColor
    {
        Unknown,
        Blue,
        Silver,
        Black
    }
}
