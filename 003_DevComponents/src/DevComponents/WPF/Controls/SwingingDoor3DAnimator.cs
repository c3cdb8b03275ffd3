using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Swinging door 3D transition animator
    /// </summary>
    public class SwingingDoor3DAnimator : TransitionAnimation3DProvider
    {
        #region Overrides
        /// <summary>
        /// Gets the transition animation storyboard for entering view.
        /// </summary>
        /// <param name="target">Target item</param>
        /// <param name="flags">Transition animation flags.</param>
        /// <returns>Newly instantiated storyboard.</returns>
        protected override Storyboard GetEnteringViewStoryboard(Viewport2DVisual3D target, TransitionAnimationFlags flags = TransitionAnimationFlags.None)
        {
            // The entering door starts swung open (±120 degrees) and the storyboard closes it to
            // 0.
            SetupOpeningDoor(target, false);
            return GetEnteringViewStoryboardInternal();
        }

        /// <summary>
        /// Gets the transition animation storyboard for leaving view.
        /// </summary>
        /// <param name="target">Target item</param>
        /// <param name="flags">Transition animation flags.</param>
        /// <returns>Newly instantiated storyboard.</returns>
        protected override Storyboard GetLeavingViewStoryboard(Viewport2DVisual3D target, TransitionAnimationFlags flags = TransitionAnimationFlags.None)
        {
            // The leaving door starts closed at 0 and the storyboard swings it to ±120 degrees.
            SetupOpeningDoor(target, true);
            return GetLeavingViewStoryboardInternal();
        }

        /// <summary>
        /// Gets the transition animation storyboard for simultaneous entering and leaving views.
        /// </summary>
        /// <param name="targetEntering">Entering view target item</param>
        /// <param name="targetLeaving">Leaving view target item</param>
        /// <param name="flags">Transition animation flags.</param>
        /// <returns>Newly instantiated storyboard.</returns>
        protected override Storyboard GetSimultaneousStoryboard(Viewport2DVisual3D targetEntering, Viewport2DVisual3D targetLeaving, TransitionAnimationFlags flags = TransitionAnimationFlags.None)
        {
            // Only the entering view is animated; the leaving target is passed on but this setup
            // never uses it.
            SetupOpeningDoor(targetEntering, false, targetLeaving);
            return GetEnteringViewStoryboardInternal();
        }
        #endregion
        #region Private Methods
        private Storyboard GetLeavingViewStoryboardInternal()
        {
            // No From is set, so the swing continues from the current angle, 0 after setup.
            DoubleAnimation da = new DoubleAnimation()
            {
                To = this.Side == Dock.Left ? 120 : -120,
                Duration = this.Duration
            };
            // Resolved through the name scope registered in SetupOpeningDoor, which must run
            // first.
            Storyboard.SetTargetName(da, "angleRotation");
            Storyboard.SetTargetProperty(da, new PropertyPath("Angle"));
            Storyboard sb = new Storyboard();
            sb.Children.Add(da);
            return sb;
        }
        private Storyboard GetEnteringViewStoryboardInternal()
        {
            DoubleAnimation da = new DoubleAnimation()
            {
                To = 0,
                Duration = this.Duration
            };
            Storyboard.SetTargetName(da, "angleRotation");
            Storyboard.SetTargetProperty(da, new PropertyPath("Angle"));
            Storyboard sb = new Storyboard();
            sb.Children.Add(da);
            return sb;
        }
        private void SetupOpeningDoor(Viewport2DVisual3D target, bool leaving, Viewport2DVisual3D otherTarget = null)
        {
            // Left side opens to +120 degrees, right side to -120; a leaving door starts at 0.
            var angle = 0;
            if (!leaving)
                angle = this.Side == Dock.Left ? 120 : -120;

            // Rotates about the vertical Y axis. CenterX sits on the geometry's X bound, mirrored
            // for the right side, so the panel swings around one edge like a hinge.
            RotateTransform3D rtandleLeft = new RotateTransform3D()
            {
                CenterX = this.Side == Dock.Left ? target.Geometry.Bounds.X : -target.Geometry.Bounds.X,
                Rotation = new AxisAngleRotation3D
                {
                    Angle = angle,
                    Axis = new Vector3D(0, 1, 0)
                }
            };
            // Replaces any transform the target already had.
            target.Transform = rtandleLeft;
            // A fresh name scope per call drops names from earlier transitions, so "angleRotation"
            // always refers to this target's rotation.
            NameScope.SetNameScope(Container, new NameScope());
            Container.RegisterName("angleRotation", rtandleLeft.Rotation);
        }

        #endregion
    }
}
