namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Animation StateAnimationControl plays when its content changes.
    /// </summary>
    public enum eStateAnimationType
    {
        None,
        ScrollFromRightToLeft,
        ScrollFromLeftToRight,
        ScrollUpwards,
        ScrollDownards,
        SlideFromRightToLeft,
        SlideFromLeftToRight,
        FadeIn
    }
}
