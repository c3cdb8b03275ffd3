using System;
namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Options that modify how a transition animation runs.
    /// </summary>
    [Flags]
    public enum TransitionAnimationFlags
    {
        None = 0,
        SuccessiveRepeat = 1
    }
}
