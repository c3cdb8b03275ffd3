/*
 * Builds swinging door transitions that combine a rotation about the Y axis with a sideways slide
 * and a camera move along Z. SetupOpeningDoor puts a transform group on the target and registers
 * its parts, and the camera if present, by name in a new NameScope on Container. The storyboards
 * then address those names, so setup must run before each storyboard is built and started. In the
 * simultaneous case the entering view swings in while the leaving view only slides slightly
 * sideways.
 */
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Swinging door 3D transition animator
    /// </summary>
    public class SwingingDoorFading3DAnimator : SwingingDoor3DAnimator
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
            // Setup comes first because the storyboard resolves its targets through the names that
            // setup registers.
            SetupOpeningDoor(target, false);
            return GetEnteringViewStoryboardInternal(target);
        }

        /// <summary>
        /// Gets the transition animation storyboard for leaving view.
        /// </summary>
        /// <param name="target">Target item</param>
        /// <param name="flags">Transition animation flags.</param>
        /// <returns>Newly instantiated storyboard.</returns>
        protected override Storyboard GetLeavingViewStoryboard(Viewport2DVisual3D target, TransitionAnimationFlags flags = TransitionAnimationFlags.None)
        {
            // The rotation starts at 0 after setup; the storyboard sets explicit From values, so
            // the same setup serves both directions.
            SetupOpeningDoor(target, true);
            return GetLeavingViewStoryboardInternal(target);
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
            // Passing the leaving target makes setup register its own translate under
            // translateTransform2.
            SetupOpeningDoor(targetEntering, false, targetLeaving);
            Storyboard sb = GetEnteringViewStoryboardInternal(targetEntering);
            // The leaving view shifts 3 units, positive when Side is Left and negative otherwise.
            // With no From, it starts from the current offset, which is 0 after setup.
            DoubleAnimation da = new DoubleAnimation
            {
                Duration = this.Duration,
                To = this.Side == Dock.Left ? 3 : -3,
            };
            // This name is registered only when setup received a leaving target.
            Storyboard.SetTargetName(da, "translateTransform2");
            Storyboard.SetTargetProperty(da, new PropertyPath("OffsetX"));
            sb.Children.Add(da);
            return sb;
        }
        #endregion
        #region Private Methods
        private Storyboard GetLeavingViewStoryboardInternal(Viewport2DVisual3D target)
        {
            // Swings the door from flat (0) out to 120 degrees, or -120 when Side is not Left.
            DoubleAnimation da = new DoubleAnimation()
            {
                To = this.Side == Dock.Left ? 120 : -120,
                From = 0,
                Duration = this.Duration
            };
            Storyboard.SetTargetName(da, "angleRotation");
            Storyboard.SetTargetProperty(da, new PropertyPath("Angle"));

            // No From is set, so the camera moves from wherever it currently is to (0, 0, 20).
            Point3DAnimation p3da = new Point3DAnimation
            {
                To = new Point3D(0, 0, 20),
                Duration = this.Duration
            };
            
            Storyboard.SetTargetName(p3da, "camera");
            Storyboard.SetTargetProperty(p3da, new PropertyPath("Position"));

            // Slides three times the geometry's left bound; for example, Bounds.X of -2 gives -6
            // when Side is Left and 6 otherwise.
            DoubleAnimation ta = new DoubleAnimation
            {
                To = this.Side == Dock.Left ? target.Geometry.Bounds.X * 3 : -target.Geometry.Bounds.X * 3,
                From = 0,
                Duration = this.Duration
            };

            Storyboard.SetTargetName(ta, "translateTransform");
            Storyboard.SetTargetProperty(ta, new PropertyPath("OffsetX"));

            // All three animations share Duration, so rotation, slide and camera move finish
            // together.
            Storyboard sb = new Storyboard();
            sb.Children.Add(da);
            sb.Children.Add(ta);
            sb.Children.Add(p3da);
            return sb;
        }
        private Storyboard GetEnteringViewStoryboardInternal(Viewport2DVisual3D target)
        {
            // Mirrors the leaving swing, bringing the door from 120 (or -120) back to flat.
            DoubleAnimation da = new DoubleAnimation()
            {
                To = 0,
                From = this.Side == Dock.Left ? 120 : -120,
                Duration = this.Duration
            };
            Storyboard.SetTargetName(da, "angleRotation");
            Storyboard.SetTargetProperty(da, new PropertyPath("Angle"));

            // With From set and no To, the camera animates from (0, 0, 20) back to its
            // non-animated Position.
            Point3DAnimation p3da = new Point3DAnimation
            {
                From = new Point3D(0, 0, 20),
                Duration = this.Duration
            };

            Storyboard.SetTargetName(p3da, "camera");
            Storyboard.SetTargetProperty(p3da, new PropertyPath("Position"));

            // Slides in from three times the left bound to rest at 0.
            DoubleAnimation ta = new DoubleAnimation
            {
                To = 0,
                From = this.Side == Dock.Left ? target.Geometry.Bounds.X * 3 : -target.Geometry.Bounds.X * 3,
                Duration = this.Duration
            };

            Storyboard.SetTargetName(ta, "translateTransform");
            Storyboard.SetTargetProperty(ta, new PropertyPath("OffsetX"));

            Storyboard sb = new Storyboard();
            sb.Children.Add(da);
            sb.Children.Add(ta);
            sb.Children.Add(p3da);
            return sb;
        }
        private void SetupOpeningDoor(Viewport2DVisual3D target, bool leaving, Viewport2DVisual3D otherTarget = null)
        {
            // The hinge sits at Bounds.X for Side Left and at its negation otherwise, which is the
            // opposite edge when the geometry is centred on the origin. The angle starts at its
            // default of 0.
            RotateTransform3D rt = new RotateTransform3D()
            {
                CenterX = this.Side == Dock.Left ? target.Geometry.Bounds.X : -target.Geometry.Bounds.X,
                Rotation = new AxisAngleRotation3D
                {
                    Axis = new Vector3D(0, 1, 0)
                }
            };

            // Listed after the rotation in the group, so the slide applies along the world X axis
            // after the door has turned.
            TranslateTransform3D translateTransform3D = new TranslateTransform3D();
            Transform3DGroup group = new Transform3DGroup
            {
                Children = new Transform3DCollection {
                    rt ,translateTransform3D
                }
            };

            target.Transform = group;
            // A fresh NameScope on each call discards the names registered by the previous
            // transition.
            NameScope.SetNameScope(Container, new NameScope());
            Container.RegisterName("angleRotation", rt.Rotation);
            Container.RegisterName("translateTransform", translateTransform3D);
            // The camera is registered only when Rectangle3D and its Camera both exist.
            if (this.Rectangle3D != null && this.Rectangle3D.Camera != null)
                Container.RegisterName("camera", this.Rectangle3D.Camera);

            if (otherTarget != null)
            {
                TranslateTransform3D translateTransform2 = new TranslateTransform3D()
                {
                    OffsetX = 0
                };
                // This group replaces any earlier transform on the leaving target.
                Transform3DGroup group2 = new Transform3DGroup
                {
                    Children = new Transform3DCollection {
                        translateTransform2
                    }
                };
                otherTarget.Transform = group2;
                Container.RegisterName("translateTransform2", translateTransform2);
            }

        }
        #endregion
    }
}
