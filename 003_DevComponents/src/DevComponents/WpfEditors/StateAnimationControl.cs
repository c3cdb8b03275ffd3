/*
 * Stacks its children in one shared cell and plays a transition between two states of its first
 * child, using a bitmap snapshot of the old state drawn on top of it. StartStateTransition renders
 * the first child into an Image, adds it as the last child, pushes it on a stack and moves or
 * hides the first child at its starting point. AnimateStateTransition then pops that snapshot and
 * animates the first child into place while the snapshot scrolls out, is wiped away by a shrinking
 * clip, or fades. CancelStateTransition instead pops the snapshot and restores the child. The
 * expected order is Start followed by Animate or Cancel; both of those return at once while no
 * snapshot is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
namespace DevComponents.WpfEditors
{
	/// <summary>Represents the control that provides animation effect for it content while its state changes.</summary>
    [DesignTimeVisible(false)]
	public class StateAnimationControl : Panel
	{
		#region Static Constructor
		/// <summary>
		/// Registers this control's own dependency properties and overrides inherited defaults, so
		/// every instance starts unfocusable, clipped to its bounds and without a focus rectangle.
		/// </summary>
		static StateAnimationControl()
		{
			// Both alignment properties trigger a new measure, arrange and render when changed,
			// because ArrangeOverride reads them to place every child.
			HorizontalContentAlignmentProperty=DependencyProperty.Register("HorizontalContentAlignment",typeof(HorizontalAlignment),typeof(StateAnimationControl),new FrameworkPropertyMetadata(HorizontalAlignment.Stretch,FrameworkPropertyMetadataOptions.AffectsMeasure|FrameworkPropertyMetadataOptions.AffectsArrange|FrameworkPropertyMetadataOptions.AffectsRender));
			VerticalContentAlignmentProperty=DependencyProperty.Register("VerticalContentAlignment",typeof(VerticalAlignment),typeof(StateAnimationControl),new FrameworkPropertyMetadata(VerticalAlignment.Stretch,FrameworkPropertyMetadataOptions.AffectsMeasure|FrameworkPropertyMetadataOptions.AffectsArrange|FrameworkPropertyMetadataOptions.AffectsRender));

            // ScrollFromRightToLeft is the transition used when AnimationType is never set.
            AnimationTypeProperty = DependencyProperty.Register("AnimationType", typeof(eStateAnimationType), typeof(StateAnimationControl), new UIPropertyMetadata(eStateAnimationType.ScrollFromRightToLeft));
            // Milliseconds, turned into a TimeSpan by each animation method; StartStateTransition
            // takes no snapshot when this is zero or negative.
            AnimationDurationProperty = DependencyProperty.Register("AnimationDuration", typeof(double), typeof(StateAnimationControl), new UIPropertyMetadata(300d));
            AnimationEnabledProperty = DependencyProperty.Register("AnimationEnabled", typeof(bool), typeof(StateAnimationControl), new UIPropertyMetadata(true));
            FocusableProperty.OverrideMetadata(typeof(StateAnimationControl), new FrameworkPropertyMetadata(false));
            // Clipping keeps the first child invisible while its transform sits a full width or
            // height outside the panel, and hides the snapshot once it has scrolled out.
            ClipToBoundsProperty.OverrideMetadata(typeof(StateAnimationControl), new FrameworkPropertyMetadata(true));
            FocusVisualStyleProperty.OverrideMetadata(typeof(StateAnimationControl), new FrameworkPropertyMetadata(null));
        }
		#endregion

		#region Dependency Properties
		/// <summary>Identifies the <see cref="HorizontalContentAlignment"/> dependency property.</summary>
		public static readonly DependencyProperty	HorizontalContentAlignmentProperty;
		/// <summary>Identifies the <see cref="VerticalContentAlignment"/> dependency property.</summary>
		public static readonly DependencyProperty	VerticalContentAlignmentProperty;
        /// <summary>Identifies the <see cref="AnimationType"/> dependency property.</summary>
        public static readonly DependencyProperty AnimationTypeProperty;
        /// <summary>Identifies the <see cref="AnimationDuration"/> dependency property.</summary>
        public static readonly DependencyProperty AnimationDurationProperty;
        /// <summary>Identifies the <see cref="AnimationEnabled"/> dependency property.</summary>
        public static readonly DependencyProperty AnimationEnabledProperty;
		#endregion

		#region Public Properties
		/// <summary>Gets or sets the horizontal alignment of the state content. This is a dependency property.</summary>
		/// <value>One of the <see cref="HorizontalAlignment"/> enumeration values enums that represent the horizontal alignment of the content within the parent container. The default value is Stretch.</value>
		public HorizontalAlignment HorizontalContentAlignment
		{
			get {return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty);}
			set {SetValue(HorizontalContentAlignmentProperty,value);}
		}
		/// <summary>Gets or sets the vertical alignment of the state content. This is a dependency property.</summary>
		/// <value>One of the <see cref="VerticalAlignment"/> enumeration values enums that represent the vertical alignment of the content within the parent container. The default value is Stretch.</value>
		public VerticalAlignment VerticalContentAlignment
		{
			get {return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty);}
			set {SetValue(VerticalContentAlignmentProperty,value);}
		}
        /// <summary>
        /// Gets or sets the animation type used by the state animation control. This is a dependency property.
        /// </summary>
        /// <value>One of the <see cref="eStateAnimationType"/> values that selects the animation type. Default value is eStateAnimationType.ScrollFromRightToLeft.</value>
        public eStateAnimationType AnimationType
        {
            get { return (eStateAnimationType)GetValue(AnimationTypeProperty); }
            set { SetValue(AnimationTypeProperty, value); }
        }
        /// <summary>
        /// Gets or sets animation duration in milliseconds. This is a dependency property.
        /// </summary>
        /// <value>Duration of animation in milliseconds. Default value is 300ms. Animation is disabled if value is set to zero.</value>
        public double AnimationDuration
        {
            get { return (double)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets whether control is animated during state transition. This is a dependency property.
        /// </summary>
        /// <value>If value is false animation effect is disabled. Default value is true.</value>
        public bool AnimationEnabled
        {
            get { return (bool)GetValue(AnimationEnabledProperty); }
            set { SetValue(AnimationEnabledProperty, value); }
        }
		#endregion

		#region Base Overrides
		/// <summary>
		/// Measures layout size necessary for child elements.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Every child gets the full available size, so the snapshot Image added during a
			// transition is measured like the real content.
			UIElementCollection myChildren=this.Children;

			Size returnSize=new Size();

			foreach(UIElement element in myChildren)
			{
				element.Measure(availableSize);

				// The desired size is the largest width and the largest height over all children,
				// taken separately: children of 100x20 and 60x40 give 100x40.
				returnSize.Width=Math.Max(returnSize.Width,element.DesiredSize.Width);
				returnSize.Height=Math.Max(returnSize.Height,element.DesiredSize.Height);
			}

			return returnSize;
		}
		/// <summary>
		/// Arranges the layout of child elements.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			UIElementCollection myChildren=this.Children;

			Rect bounds;
			HorizontalAlignment ha=HorizontalContentAlignment;
			VerticalAlignment va=VerticalContentAlignment;
			foreach(UIElement element in myChildren)
			{
				// With both alignments at Stretch, each child fills the whole final rectangle, so
				// all children overlap exactly.
				if(ha==HorizontalAlignment.Stretch && va==VerticalAlignment.Stretch)
				{
					bounds=new Rect(finalSize);
				}
				else
				{
					// Otherwise each child keeps its desired size at the top-left corner, and only
					// Center, Right, Bottom move it; an axis left at Stretch or at Left/Top keeps
					// offset 0 and does not fill.
					bounds=new Rect(element.DesiredSize);

                    switch (ha)
                    {
                        case HorizontalAlignment.Center:
                            // Centers the child in the spare width: with a final width of 200 and
                            // a desired width of 80, X becomes (200 - 80) / 2 = 60.
                            bounds.X = (finalSize.Width - bounds.Width) / 2;
                            break;
                        case HorizontalAlignment.Right:
                            // Aligns the child's right edge with the panel's: for the same 200 and
                            // 80, X becomes 120.
                            bounds.X = finalSize.Width - bounds.Width;
                            break;
                    }
                    switch (va)
                    { 
                        case VerticalAlignment.Center:
                            // Vertical placement follows the same sums with heights, e.g. a height
                            // of 50 in 90 centers at Y = 20 and bottoms at Y = 40.
                            bounds.Y = (finalSize.Height - bounds.Height) / 2;
                            break;
                        case VerticalAlignment.Bottom:
                            bounds.Y = finalSize.Height - bounds.Height;
                            break;
                    }
				}
				element.Arrange(bounds);
			}
			return base.ArrangeOverride(finalSize);
		}
        /// <summary>
        /// Index 0 is taken as the animated content; snapshot Images are appended after it, so they
        /// never take this slot while the first child stays in place.
        /// </summary>
        private UIElement _GetUIElement()
        {
            return this.Children[0];
        }
        /// <summary>
        /// Gets whether the control is animating now.
        /// </summary>
        public bool IsAnimating
        {
            get
            {
                // True while the table of active animations holds any entry; entries are added
                // when an outgoing animation starts and removed by AnimationCompletedHandler.
                int count = _ActiveAnimations.Count;
                return (count > 0);
            }
        }
        /// <summary>
        /// Starts state transition by preparing Image control that provides snapshot of existing content.
        /// </summary>
        public void StartStateTransition()
        {
            // No snapshot is taken when the control has no size yet, is not initialized, has no
            // child, or animation is off by duration or flag, so the stack stays empty and the
            // later Animate or Cancel call does nothing.
            if (this.ActualWidth == 0 || this.ActualHeight == 0 || !this.IsInitialized || this.Children.Count == 0 || AnimationDuration <= 0 || !this.AnimationEnabled)
                return;
            UIElement element = _GetUIElement();

            // The bitmap is the control's actual size truncated to whole pixels at 96 DPI, one
            // pixel per device-independent unit: 150.7 by 40.2 becomes 150 by 40 pixels.
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)this.ActualWidth, (int)ActualHeight, 96d, 96d, PixelFormats.Default);
            renderBitmap.Render(element);
            // Freezing makes the captured bitmap immutable, so later changes to the child cannot
            // alter the picture of the old state.
            renderBitmap.Freeze();

            Image renderImage = new Image();
            renderImage.SnapsToDevicePixels = true;
            renderImage.Source = renderBitmap;
            // Stretch None shows the bitmap at its own pixel size instead of scaling it to the
            // Image's layout slot.
            renderImage.Stretch = System.Windows.Media.Stretch.None;
            // Render image on top of control so transition could be seen during animation
            this.Children.Add(renderImage);
            // Moves the first child a full width or height outside the visible area, on the side
            // it will come in from; with a width of 200, ScrollFromLeftToRight starts it at X =
            // -200. FadeIn makes it transparent instead. Each animation method later animates this
            // TranslateTransform back to 0.
            if (this.AnimationType == eStateAnimationType.ScrollFromLeftToRight || this.AnimationType == eStateAnimationType.SlideFromLeftToRight)
                element.RenderTransform = new TranslateTransform(-element.RenderSize.Width, 0);
            else if (this.AnimationType == eStateAnimationType.ScrollFromRightToLeft || this.AnimationType == eStateAnimationType.SlideFromRightToLeft)
                element.RenderTransform = new TranslateTransform(element.RenderSize.Width, 0);
            else if (this.AnimationType == eStateAnimationType.ScrollUpwards)
                element.RenderTransform = new TranslateTransform(0, element.RenderSize.Height);
            else if (this.AnimationType == eStateAnimationType.ScrollDownards)
                element.RenderTransform = new TranslateTransform(0, -element.RenderSize.Height);
            else if (this.AnimationType == eStateAnimationType.FadeIn)
                element.Opacity = 0;

            // The snapshot waits on the stack until AnimateStateTransition or
            // CancelStateTransition pops it; repeated Start calls stack several snapshots and are
            // paired last-in, first-out.
            _Images.Push(renderImage);
        }
        /// <summary>
        /// Cancels active state transition and it's animation.
        /// </summary>
        public void CancelStateTransition()
        {
            // Without a pending snapshot there is no prepared transition to undo.
            if (_Images.Count == 0) return;
            UIElement element = _GetUIElement();
            // Clearing the transform puts the first child back at its resting position. Opacity
            // set to 0 for FadeIn is restored to 1 here.
            element.RenderTransform = null;
            if (this.AnimationType == eStateAnimationType.FadeIn)
                element.Opacity = 1;
            // Only the most recent snapshot is removed; older ones from earlier Start calls stay
            // on the stack and in Children.
            Image image = _Images.Pop();
            this.Children.Remove(image);
        }
        /// <summary>
        /// Starts animation of state transition with current animation settings.
        /// </summary>
        public void AnimateStateTransition()
        {
            // Returns when StartStateTransition took no snapshot, so the first child is not
            // animated either.
            if (_Images.Count == 0) return;
            eStateAnimationType t = this.AnimationType;
            UIElement element2 = this._GetUIElement();
            // The snapshot leaves the stack here, before animation; from now on only
            // _ActiveAnimations and Children hold it.
            Image image = _Images.Pop();
            // AnimationType is read again here, so the animation chosen matches the offset set up
            // in StartStateTransition only if the type was not changed in between.
            if (t == eStateAnimationType.ScrollFromLeftToRight || t == eStateAnimationType.ScrollFromRightToLeft)
                _AnimateScrollHorizontal(t, element2, image);
            else if (t == eStateAnimationType.ScrollUpwards || t == eStateAnimationType.ScrollDownards)
                _AnimateScrollVertical(t, element2, image);
            else if (t == eStateAnimationType.SlideFromRightToLeft || t == eStateAnimationType.SlideFromLeftToRight)
                _AnimateSlideHorizontal(t, element2, image);
            else if (t == eStateAnimationType.FadeIn)
                _AnimateFadeIn(element2, image);
        }

        /// <summary>
        /// Cross-fades over one duration with the same easing: the first child's opacity goes 0 to
        /// 1 while the snapshot's goes 1 to 0.
        /// </summary>
        private void _AnimateFadeIn(UIElement element, Image renderImage)
        {
            DoubleAnimation animation = new DoubleAnimation();
            _SetAnimationAccelerationAndDeceleration(animation);
            double duration = this.AnimationDuration;
            animation.From = 0;
            animation.To = 1;
            // CompletedHandler on the incoming animation removes the opacity animation and
            // restores opacity 1 on the first child.
            animation.Completed += CompletedHandler;
            
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            element.BeginAnimation(UIElement.OpacityProperty, animation);
            animation = new DoubleAnimation();
            _SetAnimationAccelerationAndDeceleration(animation);
            animation.From = 1;
            animation.To = 0;
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            animation.Completed += AnimationCompletedHandler;
            // The outgoing animation's clock is stored as the key for the snapshot, and
            // AnimationCompletedHandler looks the snapshot up by the event sender to remove it.
            _ActiveAnimations[animation.CreateClock()] = renderImage;
            renderImage.BeginAnimation(UIElement.OpacityProperty, animation);
        }


        /// <summary>
        /// Scrolls both layers vertically together: the first child moves from one height outside
        /// back to 0 while the snapshot moves from 0 to just past the opposite edge.
        /// </summary>
        private void _AnimateScrollVertical(eStateAnimationType anim, UIElement elementNew, Image renderImage)
        {
            DoubleAnimation animation = new DoubleAnimation();
            double duration = this.AnimationDuration;
            // ScrollUpwards brings the new content up from below (positive Y) and ScrollDownards
            // brings it down from above (negative Y), matching the offsets StartStateTransition
            // set.
            if (anim == eStateAnimationType.ScrollUpwards)
            {
                animation.From = elementNew.RenderSize.Height;
                animation.To = 0;
            }
            else
            {
                animation.From = -elementNew.RenderSize.Height;
                animation.To = 0;
            }
            _SetAnimationAccelerationAndDeceleration(animation);
            animation.Completed += CompletedHandler;
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            // Animates the TranslateTransform that StartStateTransition assigned to the first
            // child.
            elementNew.RenderTransform.BeginAnimation(TranslateTransform.YProperty, animation);
            animation = new DoubleAnimation();
            _SetAnimationAccelerationAndDeceleration(animation);
            if (anim == eStateAnimationType.ScrollUpwards)
            {
                animation.From = 0;
                // The extra unit pushes the snapshot completely past the edge: with a height of
                // 100, the child runs 100 to 0 while the snapshot runs 0 to -101.
                animation.To = -(elementNew.RenderSize.Height + 1);
            }
            else
            {
                animation.From = 0;
                animation.To = elementNew.RenderSize.Height + 1;
            }
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            animation.Completed += AnimationCompletedHandler;
            _ActiveAnimations[animation.CreateClock()] = renderImage;
            // We need transform to animate this control...
            renderImage.RenderTransform = new TranslateTransform(0, 0);
            renderImage.RenderTransform.BeginAnimation(TranslateTransform.YProperty, animation);
        }

        /// <summary>
        /// Same scheme as the vertical scroll on the X axis: ScrollFromRightToLeft brings the child
        /// in from +width and sends the snapshot to -(width + 1), and the other direction mirrors
        /// both signs.
        /// </summary>
        private void _AnimateScrollHorizontal(eStateAnimationType anim, UIElement elementNew, Image renderImage)
        {
            DoubleAnimation animation = new DoubleAnimation();
            _SetAnimationAccelerationAndDeceleration(animation);
            double duration = this.AnimationDuration;
            if (anim == eStateAnimationType.ScrollFromRightToLeft)
            {
                animation.From = elementNew.RenderSize.Width;
                animation.To = 0;
            }
            else
            {
                animation.From = -elementNew.RenderSize.Width;
                animation.To = 0;
            }
            animation.Completed += CompletedHandler;
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            elementNew.RenderTransform.BeginAnimation(TranslateTransform.XProperty, animation);

            animation = new DoubleAnimation();
            _SetAnimationAccelerationAndDeceleration(animation);
            if (anim == eStateAnimationType.ScrollFromRightToLeft)
            {
                animation.From = 0;
                // For a width of 200, the child runs 200 to 0 while the snapshot runs 0 to -201,
                // so both move left in step.
                animation.To = -(elementNew.RenderSize.Width+1);
            }
            else
            {
                animation.From = 0;
                animation.To = elementNew.RenderSize.Width+1;
            }
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            animation.Completed += AnimationCompletedHandler;
            _ActiveAnimations[animation.CreateClock()] = renderImage;
            // We need transform to animate this control...
            renderImage.RenderTransform = new TranslateTransform(0, 0);
            renderImage.RenderTransform.BeginAnimation(TranslateTransform.XProperty, animation);
        }
        /// <summary>
        /// With 0.4 and 0.2, the first 40% of the duration accelerates, the last 20% decelerates
        /// and the middle runs at constant speed: for 300 ms that is 120 ms, 120 ms and 60 ms. WPF
        /// requires the two ratios to sum to at most 1.
        /// </summary>
        private static void _SetAnimationAccelerationAndDeceleration(AnimationTimeline animation)
        {
            animation.AccelerationRatio = 0.4;
            animation.DecelerationRatio = 0.2;
        }

        /// <summary>
        /// The first child slides in as in a scroll, but the snapshot does not move; instead its
        /// clip rectangle shrinks toward the edge opposite the incoming side, uncovering the new
        /// content.
        /// </summary>
        private void _AnimateSlideHorizontal(eStateAnimationType anim, UIElement elementNew, Image renderImage)
        {
            DoubleAnimation animation = new DoubleAnimation();
            double duration = this.AnimationDuration;
            if (anim == eStateAnimationType.SlideFromRightToLeft)
            {
                animation.From = elementNew.RenderSize.Width;
                animation.To = 0;
            }
            else
            {
                animation.From = -elementNew.RenderSize.Width;
                animation.To = 0;
            }
            _SetAnimationAccelerationAndDeceleration(animation);
            animation.Completed += CompletedHandler;
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            elementNew.RenderTransform.BeginAnimation(TranslateTransform.XProperty, animation);
            animation = null;
            // A RectAnimation drives the clip geometry's rectangle, using the same easing and
            // duration as the slide.
            RectAnimation wipe = new RectAnimation();
            _SetAnimationAccelerationAndDeceleration(wipe);
            if (anim == eStateAnimationType.SlideFromRightToLeft)
            {
                wipe.From = new Rect(elementNew.RenderSize);
                // For a width of 200 and a height of 50, the clip goes from (0,0,200,50) to
                // (0,0,0,50), so the visible strip of the snapshot narrows toward the left edge
                // while the child comes in from the right.
                wipe.To = new Rect(new Size(0, elementNew.RenderSize.Height));
            }
            else
            {
                wipe.From = new Rect(elementNew.RenderSize);
                // The mirrored case collapses the clip to (200,0,0,50), narrowing the visible
                // strip toward the right edge.
                wipe.To = new Rect(elementNew.RenderSize.Width, 0, 0, elementNew.RenderSize.Height);
            }
            wipe.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
            wipe.Completed += AnimationCompletedHandler;
            _ActiveAnimations[wipe.CreateClock()] = renderImage;
            RectangleGeometry rectGeometry = new RectangleGeometry(new Rect(elementNew.RenderSize));
            // The clip starts at the full child size, so the snapshot is shown whole when the wipe
            // begins.
            renderImage.Clip = rectGeometry;
            // We need transform to animate this control...
            renderImage.RenderTransform = new TranslateTransform(0, 0);
            // The animation runs on the geometry, not on the Image, so the snapshot stays in place
            // while only its visible area changes.
            rectGeometry.BeginAnimation(RectangleGeometry.RectProperty, wipe);
        }

        /// <summary>
        /// Runs when the incoming animation of the first child ends and returns that child to its
        /// resting state.
        /// </summary>
        private void CompletedHandler(object s, EventArgs e)
        {
            UIElement element = this.Children[0];
            // Dropping the animated TranslateTransform places the child at its layout position
            // regardless of where the animation stopped.
            element.RenderTransform = null;
            if (element.HasAnimatedProperties)
            {
                if (this.AnimationType == eStateAnimationType.FadeIn)
                {
                    // Passing null removes the opacity animation; opacity is then set to 1 because
                    // the local value from StartStateTransition is still 0.
                    element.BeginAnimation(UIElement.OpacityProperty, null);
                    element.Opacity = 1;
                }    
                else
                    element.BeginAnimation(UIElement.RenderTransformProperty, null);
            }
        }

        /// <summary>
        /// Runs when the outgoing snapshot animation ends: the entry keyed by the sender is
        /// removed, which lowers the count IsAnimating reads, and the snapshot leaves Children.
        /// </summary>
        private void AnimationCompletedHandler(object s, EventArgs e)
        {
            Image image = _ActiveAnimations[s] as Image;
            _ActiveAnimations.Remove(s);
            this.Children.Remove(image);
        }
        #endregion

        /// <summary>
        /// Maps each outgoing animation clock to the snapshot Image it animates; its count is the
        /// basis of IsAnimating.
        /// </summary>
        private Hashtable _ActiveAnimations=new Hashtable();
        /// <summary>
        /// Snapshots taken by StartStateTransition that AnimateStateTransition or
        /// CancelStateTransition has not yet consumed.
        /// </summary>
        private Stack<Image> _Images=new Stack<Image>();
    }

}
