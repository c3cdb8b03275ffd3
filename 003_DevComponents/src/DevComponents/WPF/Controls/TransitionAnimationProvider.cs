/*
 * Defines the contract for animating between an entering and a leaving view, and a 2D base class
 * that plays it with storyboards. A caller first prepares an entering, leaving or simultaneous
 * storyboard, which the 2D base keeps as its active storyboard. The caller then calls Animate,
 * which starts that storyboard against Container. When it finishes, the storyboard is released and
 * AnimationComplete is raised. Duration and Side are dependency properties, by default 0.4 seconds
 * and Left, that subclasses can read when they build their storyboards.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DevComponents.WPF.Controls
{
    public abstract class TransitionAnimationProvider : DependencyObject
    {
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(Duration), typeof(TransitionAnimationProvider),
                new UIPropertyMetadata(new Duration(TimeSpan.FromSeconds(0.4))));

        public static readonly DependencyProperty SideProperty =
            DependencyProperty.Register("Side", typeof(Dock), typeof(TransitionAnimationProvider),
                new UIPropertyMetadata(Dock.Left));

        private EventHandler _animationComplete;
        private FrameworkElement _container;
        
        public event EventHandler AnimationComplete
        {
            add { _animationComplete = (EventHandler)Delegate.Combine(_animationComplete, value); }
            remove { _animationComplete = (EventHandler)Delegate.Remove(_animationComplete, value); }
        }

        /// <summary>
        /// SetCurrentValue changes the value without removing an existing binding or style setter,
        /// unlike SetValue.
        /// </summary>
        public Duration Duration
        {
            get { return (Duration)GetValue(DurationProperty); }
            set { this.SetCurrentValue(DurationProperty, value); }
        }
        
        public Dock Side
        {
            get { return (Dock)GetValue(SideProperty); }
            set { this.SetCurrentValue(SideProperty, value); }
        }
        
        /// <summary>
        /// A plain field, not a dependency property; Animate passes it to Storyboard.Begin, so it
        /// must be set first.
        /// </summary>
        public FrameworkElement Container
        {
            get { return _container; }
            set { _container = value; }
        }

        /// <summary>
        /// Empty hook that subclasses can override.
        /// </summary>
        public virtual void Initialize()
        {
        }

        public abstract Storyboard PrepareEnteringViewStoryboard(UIElement target,
                                                                 TransitionAnimationFlags flags = TransitionAnimationFlags.None);

        public abstract Storyboard PrepareLeavingViewStoryboard(UIElement target,
                                                                TransitionAnimationFlags flags = TransitionAnimationFlags.None);

        public abstract Storyboard PrepareSimultaneousStoryboard(UIElement targetEntering, UIElement targetLeaving,
                                                                 TransitionAnimationFlags flags = TransitionAnimationFlags.None);

        public abstract void Animate();

        /// <summary>
        /// The delegate is copied to a local so the null check and the call see the same handler
        /// list.
        /// </summary>
        protected virtual void OnAnimationComplete()
        {
            var eventHandler = _animationComplete;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }
    }


    public abstract class TransitionAnimation2DProvider : TransitionAnimationProvider
    {
        /// <summary>
        /// Each Prepare call overwrites this, so Animate plays only the most recently prepared
        /// storyboard; it is reset to null when that storyboard completes.
        /// </summary>
        private Storyboard _activeStoryboard;
        protected Storyboard ActiveStoryboard
        {
            get { return _activeStoryboard; }
            set { _activeStoryboard = value; }
        }


        public override Storyboard PrepareEnteringViewStoryboard(UIElement target, TransitionAnimationFlags flags = TransitionAnimationFlags.None)
        {
            ActiveStoryboard = GetEnteringViewStoryboard(target, flags);
            return ActiveStoryboard;
        }

        public override Storyboard PrepareLeavingViewStoryboard(UIElement target, TransitionAnimationFlags flags = TransitionAnimationFlags.None)
        {
            ActiveStoryboard = GetLeavingViewStoryboard(target, flags);
            return ActiveStoryboard;
        }

        /// <summary>
        /// If the subclass returns null, only an entering storyboard is prepared, and the leaving
        /// target gets no animation.
        /// </summary>
        public override Storyboard PrepareSimultaneousStoryboard(UIElement targetEntering, UIElement targetLeaving, TransitionAnimationFlags flags = TransitionAnimationFlags.None)
        {
            ActiveStoryboard = GetSimultaneousStoryboard(targetEntering, targetLeaving, flags);
            if (ActiveStoryboard == null)
                return PrepareEnteringViewStoryboard(targetEntering, flags);
            return ActiveStoryboard;
        }

        /// <summary>
        /// Requires an earlier Prepare call. Completed is subscribed before Begin so the completion
        /// is not missed, and Container serves as the object against which the storyboard begins.
        /// </summary>
        public override void Animate()
        {
            ActiveStoryboard.Completed += HandleActiveStoryboardCompleted;
            ActiveStoryboard.Begin(Container);
        }

        /// <summary>
        /// Unhooking and clearing happen before the event is raised. A handler can therefore
        /// prepare and start a new transition without it being cleared here.
        /// </summary>
        private void HandleActiveStoryboardCompleted(object sender, EventArgs e)
        {
            ActiveStoryboard.Completed -= HandleActiveStoryboardCompleted;
            ActiveStoryboard = null;
            OnAnimationComplete();
        }

        protected abstract Storyboard GetEnteringViewStoryboard(UIElement target, TransitionAnimationFlags flags = TransitionAnimationFlags.None);

        protected abstract Storyboard GetLeavingViewStoryboard(UIElement target, TransitionAnimationFlags flags = TransitionAnimationFlags.None);

        /// <summary>
        /// Returning null makes PrepareSimultaneousStoryboard fall back to the entering storyboard
        /// alone.
        /// </summary>
        protected abstract Storyboard GetSimultaneousStoryboard(UIElement targetEntering, UIElement targetLeaving, TransitionAnimationFlags flags = TransitionAnimationFlags.None);
    }
}
