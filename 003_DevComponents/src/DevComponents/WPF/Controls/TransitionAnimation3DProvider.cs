using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Base of the 3D transitions: the views are painted (through visual brushes) on the quads of a
    /// Rectangle3D laid over the Container, the quads are animated, and afterwards the scene is hidden
    /// and the views shown again.
    /// </summary>
    public abstract class TransitionAnimation3DProvider : TransitionAnimationProvider
    {
        private Rectangle3D _rectangle3D;
        private Storyboard _activeStoryboard;
        private readonly List<UIElement> _hiddenTargets = new List<UIElement>();

        /// <summary>
        /// The 3D scene the views are animated in; created by Initialize.
        /// </summary>
        public Rectangle3D Rectangle3D
        {
            get { return _rectangle3D; }
        }

        /// <summary>
        /// Adds the (hidden) scene to the Container when it is a panel.
        /// </summary>
        public override void Initialize()
        {
            Panel panel = Container as Panel;
            if (panel == null)
                return;
            if (_rectangle3D != null && _rectangle3D.Parent is Panel)
                ((Panel)_rectangle3D.Parent).Children.Remove(_rectangle3D);
            _rectangle3D = new Rectangle3D();
            _rectangle3D.Visibility = Visibility.Collapsed;
            _rectangle3D.IsHitTestVisible = false;
            Panel.SetZIndex(_rectangle3D, int.MaxValue);
            panel.Children.Add(_rectangle3D);
        }

        public override Storyboard PrepareEnteringViewStoryboard(UIElement target, TransitionAnimationFlags flags = TransitionAnimationFlags.None)
        {
            if (!EnsureScene())
                return null;
            _activeStoryboard = GetEnteringViewStoryboard(PaintOn(0, target), flags);
            return _activeStoryboard;
        }

        public override Storyboard PrepareLeavingViewStoryboard(UIElement target, TransitionAnimationFlags flags = TransitionAnimationFlags.None)
        {
            if (!EnsureScene())
                return null;
            _activeStoryboard = GetLeavingViewStoryboard(PaintOn(0, target), flags);
            return _activeStoryboard;
        }

        public override Storyboard PrepareSimultaneousStoryboard(UIElement targetEntering, UIElement targetLeaving, TransitionAnimationFlags flags = TransitionAnimationFlags.None)
        {
            if (!EnsureScene())
                return null;
            Viewport2DVisual3D entering = PaintOn(0, targetEntering);
            Viewport2DVisual3D leaving = targetLeaving != null ? PaintOn(1, targetLeaving) : null;
            _activeStoryboard = GetSimultaneousStoryboard(entering, leaving, flags);
            return _activeStoryboard;
        }

        /// <summary>
        /// Shows the scene over the views and runs the prepared storyboard.
        /// </summary>
        public override void Animate()
        {
            if (_activeStoryboard == null)
            {
                RestoreTargets();
                OnAnimationComplete();
                return;
            }
            _rectangle3D.Visibility = Visibility.Visible;
            foreach (UIElement target in _hiddenTargets)
                target.Opacity = 0;
            _activeStoryboard.Completed += HandleStoryboardCompleted;
            _activeStoryboard.Begin(Container);
        }

        protected abstract Storyboard GetEnteringViewStoryboard(Viewport2DVisual3D target, TransitionAnimationFlags flags = TransitionAnimationFlags.None);

        protected abstract Storyboard GetLeavingViewStoryboard(Viewport2DVisual3D target, TransitionAnimationFlags flags = TransitionAnimationFlags.None);

        protected abstract Storyboard GetSimultaneousStoryboard(Viewport2DVisual3D targetEntering, Viewport2DVisual3D targetLeaving, TransitionAnimationFlags flags = TransitionAnimationFlags.None);

        private bool EnsureScene()
        {
            if (_rectangle3D == null)
                Initialize();
            return _rectangle3D != null && Container != null;
        }

        /// <summary>
        /// Paints target on quad index of the scene (through a visual brush, so the view keeps its
        /// place in the tree) and remembers it to be hidden while the scene plays.
        /// </summary>
        private Viewport2DVisual3D PaintOn(int index, UIElement target)
        {
            Viewport2DVisual3D viewport = _rectangle3D[index];
            FrameworkElement element = target as FrameworkElement;
            Rectangle surface = new Rectangle();
            surface.Width = element != null ? element.ActualWidth : target.RenderSize.Width;
            surface.Height = element != null ? element.ActualHeight : target.RenderSize.Height;
            surface.Fill = new VisualBrush(target);
            viewport.Visual = surface;
            DiffuseMaterial material = new DiffuseMaterial(Brushes.White);
            Viewport2DVisual3D.SetIsVisualHostMaterial(material, true);
            viewport.Material = material;
            viewport.Transform = Transform3D.Identity;
            if (!_hiddenTargets.Contains(target))
                _hiddenTargets.Add(target);
            return viewport;
        }

        private void HandleStoryboardCompleted(object sender, EventArgs e)
        {
            _activeStoryboard.Completed -= HandleStoryboardCompleted;
            _activeStoryboard = null;
            _rectangle3D.Visibility = Visibility.Collapsed;
            RestoreTargets();
            OnAnimationComplete();
        }

        private void RestoreTargets()
        {
            foreach (UIElement target in _hiddenTargets)
                target.ClearValue(UIElement.OpacityProperty);
            _hiddenTargets.Clear();
        }
    }
}
