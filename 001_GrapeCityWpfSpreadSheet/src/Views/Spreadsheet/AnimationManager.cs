using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Starts looping animations of the selection layer, such as the marching border of a copied
    /// range, on a shared storyboard.
    /// </summary>
    internal static class AnimationManager
    {
        /// <summary>
        /// Animates a double property of target from one value to another over the given
        /// milliseconds, forever, and returns the timeline so it can be removed from the
        /// storyboard again.
        /// </summary>
        internal static Timeline Animate(Storyboard storyboard, DependencyObject target, DependencyProperty property, double from, double to, int milliseconds)
        {
            var animation = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(milliseconds)))
            {
                RepeatBehavior = RepeatBehavior.Forever,
            };
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(property));
            storyboard.Children.Add(animation);
            storyboard.Begin();
            return animation;
        }
    }
}
