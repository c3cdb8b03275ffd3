namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The shading variants of the Fill Effects dialog: three per straight direction, one per
    /// corner and one from the centre.
    /// </summary>
    internal enum FillEffect
    {
        Horizontal1,
        Horizontal2,
        Horizontal3,
        Vertical1,
        Vertical2,
        Vertical3,
        DiagonalUp1,
        DiagonalUp2,
        DiagonalUp3,
        DiagonalDown1,
        DiagonalDown2,
        DiagonalDown3,
        FromCorner1,
        FromCorner2,
        FromCorner3,
        FromCorner4,
        FromCenter,
    }

    /// <summary>
    /// The shading styles (directions) the variants are grouped by.
    /// </summary>
    internal enum FillEffectCategory
    {
        Horizontal,
        Vertical,
        DiagonalUp,
        DiagonalDown,
        FromCenter,
    }
}
