/*
 * Shows the content of each selected item inside a shared panel from the control template, apart
 * from the item headers, and animates that content in and out through a pluggable
 * TransitionAnimationProvider. Selection changes arrive in OnSelectionChanged. A swap of exactly
 * one item for another goes through switchItemContent, which runs one storyboard moving both items
 * at the same time. Any other change removes and adds content item by item. Each shown content
 * sits in a Border whose ContentPresenter is bound to the item's Content, and is found again later
 * by comparing that Content. All content work returns early until OnApplyTemplate has found the
 * panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
    [TemplatePart(Name = "SelectedContentItem", Type = typeof(Panel))]
    [DesignTimeVisible(false)]
    public class TransitioningSelector : MultiSelector
    {
        #region Static Events
        /// <summary>
        /// Raised only by addItemContent, after an item's entering animation completes; the
        /// one-for-one swap in switchItemContent does not raise it. It bubbles, so ancestors can
        /// handle it.
        /// </summary>
        public static readonly System.Windows.RoutedEvent TransitionIntoViewCompletedEvent = EventManager.RegisterRoutedEvent("TransitionIntoViewCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TransitioningSelector));

        static TransitioningSelector()
        {
            // Points the default style at the theme style keyed by this type, which supplies the
            // template that holds the content panel.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TransitioningSelector), new FrameworkPropertyMetadata(typeof(TransitioningSelector)));
        }
        #endregion  Static Events

        #region Instance Events

        public event RoutedEventHandler TransitionIntoViewCompleted
        {
            add { AddHandler(TransitioningSelector.TransitionIntoViewCompletedEvent, value); }
            remove { RemoveHandler(TransitioningSelector.TransitionIntoViewCompletedEvent, value); }
        }

        /// <summary>
        /// Raised only by removeItemContent, after the leaving animation completes and the content
        /// has been hidden or removed.
        /// </summary>
        public static readonly System.Windows.RoutedEvent TransitionOutOfViewCompletedEvent = EventManager.RegisterRoutedEvent("TransitionOutOfViewCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TransitioningSelector));
        public event RoutedEventHandler TransitionOutOfViewCompleted
        {
            add { AddHandler(TransitioningSelector.TransitionOutOfViewCompletedEvent, value); }
            remove { RemoveHandler(TransitioningSelector.TransitionOutOfViewCompletedEvent, value); }
        }

        #endregion

        #region Static Commands

        /// <summary>
        /// Gets the command that causes the item at the parameter index to be selected.
        /// </summary>
        public static readonly RoutedCommand SelectCommand = new RoutedCommand("SelectCommand", typeof(TransitioningSelector));
        /// <summary>
        /// Gets the command that causes the item at the parameter index to be unselected, without impacting any existing selections.
        /// </summary>
        public static readonly RoutedCommand UnselectCommand = new RoutedCommand("UnselectCommand", typeof(TransitioningSelector));

        #endregion  Static Commands

        #region Static Dependency properties

        /// <summary>
        /// Gets or sets a value indicating whether multiple selections are allowed.
        /// </summary>
        public static readonly DependencyProperty AllowMultipleSelectionProperty = DependencyProperty.Register("AllowMultipleSelection", typeof(bool), typeof(TransitioningSelector), new UIPropertyMetadata(true, (d, e) =>
        {
            // Keeps the base MultiSelector flag in step whenever this property changes. The
            // default of true never fires this callback, so OnApplyTemplate copies the value as
            // well.
            var selector = (d as TransitioningSelector);
            selector.CanSelectMultipleItems = (bool)e.NewValue;
        }));

        /// <summary>
        /// Gets or sets the Duration of the animation used during selection change
        /// </summary>
        public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register("AnimationDuration", typeof(Duration), typeof(TransitioningSelector), new UIPropertyMetadata(new Duration(TimeSpan.FromSeconds(0.2))));

        /// <summary>
        /// Gets or sets the animation determines how items will animate in and out when switched.
        /// </summary>
        public static readonly DependencyProperty AnimatorProperty = DependencyProperty.Register("Animator", typeof(TransitionAnimationProvider), typeof(TransitioningSelector), new UIPropertyMetadata(null, (d, e) =>
        {
            // Only the new value is used: it is attached at once if the template panel already
            // exists, otherwise OnApplyTemplate attaches it later.
            var selector = (d as TransitioningSelector);
            selector.OnAnimatorChanged((TransitionAnimationProvider)e.OldValue, (TransitionAnimationProvider)e.NewValue);
        }));

        /// <summary>
        /// Gets or sets a value indicating wether a content should be unloaded once item unselected.
        /// </summary>
        public static readonly DependencyProperty KeepContentLoadedOnceItemSelectedProperty = DependencyProperty.Register("KeepContentLoadedOnceItemSelected", typeof(bool), typeof(TransitioningSelector), new UIPropertyMetadata(false));
        /// <summary>
        /// Gets or sets the orientation of the selector. Which defines how selector items headers are rendered. Default is Dock.Bottom.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Dock), typeof(TransitioningSelector), new UIPropertyMetadata(Dock.Bottom));
        /// <summary>
        /// Gets or sets the background of the selected content container.
        /// </summary>
        public static readonly DependencyProperty SelectedContentBackgroundProperty = DependencyProperty.Register("SelectedContentBackground", typeof(System.Windows.Media.Brush), typeof(TransitioningSelector), new UIPropertyMetadata(null));

        #endregion  Static Dependency properties

        #region Instance Dependency properties

        /// <summary>
        /// Gets or sets a value indicating whether multiple selections are allowed.
        /// </summary>
        public bool AllowMultipleSelection
        {
            get { return (bool)GetValue(TransitioningSelector.AllowMultipleSelectionProperty); }
            // SetCurrentValue changes the value without replacing a binding or style setter placed
            // on the property.
            set { SetCurrentValue(TransitioningSelector.AllowMultipleSelectionProperty, value); }
        }
        public Duration AnimationDuration
        {
            get { return (Duration)GetValue(TransitioningSelector.AnimationDurationProperty); }
            set { SetCurrentValue(TransitioningSelector.AnimationDurationProperty, value); }
        }
        public TransitionAnimationProvider Animator
        {
            get { return (TransitionAnimationProvider)GetValue(TransitioningSelector.AnimatorProperty); }
            set { SetCurrentValue(TransitioningSelector.AnimatorProperty, value); }
        }
        public bool KeepContentLoadedOnceItemSelected
        {
            get { return (bool)GetValue(TransitioningSelector.KeepContentLoadedOnceItemSelectedProperty); }
            set { SetCurrentValue(TransitioningSelector.KeepContentLoadedOnceItemSelectedProperty, value); }
        }
        public Dock Orientation
        {
            get { return (Dock)GetValue(TransitioningSelector.OrientationProperty); }
            set { SetCurrentValue(TransitioningSelector.OrientationProperty, value); }
        }
        public System.Windows.Media.Brush SelectedContentBackground
        {
            get { return (System.Windows.Media.Brush)GetValue(TransitioningSelector.SelectedContentBackgroundProperty); }
            set { SetCurrentValue(TransitioningSelector.SelectedContentBackgroundProperty, value); }
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Panel from the template that holds one Border per shown content. It is null until
        /// OnApplyTemplate finds it, and every content method does nothing while it is null.
        /// </summary>
        private Panel _selectedContentPanel = null;
        /// <summary>
        /// The last item that addItemContent animated in. It is used to flag SuccessiveRepeat when
        /// the same item enters twice in a row; switchItemContent does not update it.
        /// </summary>
        private object _previouslySelectedItem = null;

        #endregion  Instance Fields

        #region Instance Constructors and Destructors

        public TransitioningSelector()
        {
            // The same binding instances go onto both the control and the window, so Unloaded can
            // remove exactly these from the window's collection.
            var selectCommandBinding = new CommandBinding(TransitioningSelector.SelectCommand, this.OnSelectCommand, this.OnCanSelectCommand);
            var unselectCommandBinding = new CommandBinding(TransitioningSelector.UnselectCommand, this.OnUnselectCommand, this.OnCanUnselectCommand);
            this.CommandBindings.Add(selectCommandBinding);
            this.CommandBindings.Add(unselectCommandBinding);
            // Adding the bindings to the window while loaded lets the commands run from anywhere in
            // the window, not only from inside this control; unloading takes them out again.
            Window window = null;
            this.Loaded += (s, e) =>
            {
                // Loaded can fire again after Unloaded, for example on re-parenting, so the window
                // is looked up afresh each time.
                window = Window.GetWindow(this);
                if (window == null)
                    return;
                window.CommandBindings.Add(selectCommandBinding);
                window.CommandBindings.Add(unselectCommandBinding);
            };
            this.Unloaded += (s, e) =>
            {
                if (window == null)
                    return;
                window.CommandBindings.Remove(selectCommandBinding);
                window.CommandBindings.Remove(unselectCommandBinding);
                // Clearing the captured window makes a second Unloaded without a Loaded in between
                // do nothing.
                window = null;
            };
        }

        #endregion  Instance Constructors and Destructors

        #region Instance Methods

        #region Instance Methods: Public Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Repeated here because the property-changed callback never runs for the default
            // value.
            CanSelectMultipleItems = AllowMultipleSelection;

            // The named part is tried first; the first Grid descendant is used as a fallback.
            _selectedContentPanel = GetTemplateChild("SelectedContentPanel") as Panel;
            if (_selectedContentPanel == null)
                // try to find any grid
                _selectedContentPanel = this.GetFirstDescendent<Grid>();

            // An Animator set before the template was applied was skipped by
            // private_AttachAnimator because the panel was still null, so it is attached now.
            private_AttachAnimator(Animator);
        }

        protected override bool IsItemItsOwnContainerOverride(Object item)
        {
            // Items that are already TransitioningSelectorItem instances serve as their own
            // containers; any other item is wrapped by GetContainerForItemOverride.
            return item is TransitioningSelectorItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TransitioningSelectorItem();
        }

        protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var selectorItem = element as TransitioningSelectorItem;
            // An item declared with IsSelected already set becomes SelectedItem when its container
            // is prepared, so a selection written in markup takes effect.
            if (selectorItem != null && selectorItem.IsSelected)
                SelectedItem = item;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // A single-selection change, such as A replaced by B, has one removed and one added
            // item and gets a cross-transition. A multi-select addition, with one added and none
            // removed, goes through the per-item branch instead.
            if (e.RemovedItems != null && e.RemovedItems.Count == 1 && e.AddedItems != null && e.AddedItems.Count == 1)
                switchItemContent(ItemContainerGenerator.ContainerFromItem(e.RemovedItems[(0)]) as TransitioningSelectorItem, ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]) as TransitioningSelectorItem);
            else
            {
                // Removed items start their leaving animations before added items start entering.
                if (e.RemovedItems != null)
                {
                    foreach (var item in e.RemovedItems)
                        removeItemContent(item);
                }
                if (e.AddedItems != null)
                {
                    foreach (var item in e.AddedItems)
                        addItemContent(item);
                }
            }
        }

        protected virtual void OnTransitionIntoViewCompleted()
        {
            var newEventArgs = new RoutedEventArgs(TransitioningSelector.TransitionIntoViewCompletedEvent, this);
            RaiseEvent(newEventArgs);
        }
        protected virtual void OnTransitionOutOfViewCompleted()
        {
            var newEventArgs = new RoutedEventArgs(TransitioningSelector.TransitionOutOfViewCompletedEvent, this);
            RaiseEvent(newEventArgs);
        }

        #endregion  Instance Methods: Public Methods

        #region Instance Methods: Instance Event Handlers

        private void OnSelectCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The command is marked handled before the index check, so it stops routing even when
            // the index is out of range.
            e.Handled = true;
            // Convert.ChangeType accepts an int or a numeric string, so a XAML CommandParameter of
            // "2" gives index 2.
            int index = (int)Convert.ChangeType(e.Parameter, typeof(int));
            if (Items.Count > index)
            {
                // With multi-selection on and the item not yet selected, it is added next to the
                // others. For example, with items 0 and 2 selected, parameter 1 gives {0, 2, 1}.
                // Otherwise SelectedItem is set, which replaces the selection.
                if (AllowMultipleSelection && !this.SelectedItems.Contains(this.Items[index]))
                    this.SelectedItems.Add(this.Items[index]);
                else
                    SelectedItem = Items[index];
            }
        }

        private void OnCanSelectCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            int index = (int)Convert.ChangeType(e.Parameter, typeof(int));
            // An index at or beyond Items.Count disables the command.
            if (Items.Count > index)
                e.CanExecute = (SelectedItem != Items[index]) && !this.SelectedItems.Contains(this.Items[index]);
            else
                e.CanExecute = false;
        }

        private void OnUnselectCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            int index = (int)Convert.ChangeType(e.Parameter, typeof(int));
            if (Items.Count > index)
            {
                // Multi-select mode drops the item from SelectedItems. The check below then clears
                // SelectedItem when the item still holds it, which covers single-selection mode.
                if (AllowMultipleSelection && this.SelectedItems.Contains(this.Items[index]))
                    this.SelectedItems.Remove(this.Items[index]);

                if (SelectedItem == Items[index])
                    this.SelectedItem = null;
            }
        }
        private void OnCanUnselectCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            int index = (int)Convert.ChangeType(e.Parameter, typeof(int));
            if (Items.Count > index)
                e.CanExecute = (SelectedItem == Items[index]) || this.SelectedItems.Contains(this.Items[index]);
            else
                e.CanExecute = false;
        }

        #endregion  Instance Methods: Instance Event Handlers

        #region Instance Methods: Private Methods

        private void OnAnimatorChanged(TransitionAnimationProvider oldValue, TransitionAnimationProvider newValue)
        {
            private_AttachAnimator(newValue);
        }

        /// <summary>
        /// Needs both an animator and the panel. Container is assigned before Initialize is called,
        /// and Duration follows AnimationDuration through a one-way binding. This is reached from
        /// both OnApplyTemplate and the Animator change callback, whichever runs once both pieces
        /// exist.
        /// </summary>
        private void private_AttachAnimator(TransitionAnimationProvider animator)
        {
            if (animator == null)
                return;
            if (_selectedContentPanel == null)
                return;
            BindingOperations.SetBinding(animator, TransitionAnimationProvider.DurationProperty, new Binding("AnimationDuration") { Source = this, Mode = BindingMode.OneWay });
            animator.Container = _selectedContentPanel;
            animator.Initialize();
        }

        /// <summary>
        /// Either container can be null when the ItemContainerGenerator has not generated it.
        /// </summary>
        private void switchItemContent(TransitioningSelectorItem previousItem, TransitioningSelectorItem currentItem)
        {
            if (_selectedContentPanel == null)
                return;

            // Remove previous item
            if (currentItem == null || currentItem.Content == null)
            {
                // When there is no new content to show, this amounts to a plain leaving animation
                // for the previous item.
                if (previousItem != null)
                    removeItemContent(ItemContainerGenerator.ItemFromContainer(previousItem));
                return;
            }

            // With no previous container, this is just an entering animation.
            if (previousItem == null)
            {
                addItemContent(ItemContainerGenerator.ItemFromContainer(currentItem));
                return;
            }




            FrameworkElement previousContent = private_GetItemContentContainer(previousItem.Content);
            // When the previous item has no Border in the panel, there is nothing to cross-fade
            // out, so the new item simply enters.
            if (previousContent == null)
            {
                addItemContent(ItemContainerGenerator.ItemFromContainer(currentItem));
                return;
            }

            // Re-shows a kept Border, or creates and adds a new one, before the storyboard targets
            // it.
            var currentContent = ensureItemContentContainer(currentItem);
            if (!_selectedContentPanel.Children.Contains(currentContent))
                _selectedContentPanel.Children.Add(currentContent);

            var animator = this.Animator;
            // Without an animator the previous content is hidden or removed at once.
            if (animator == null)
            {
                hideOrRemoveItemContent(previousContent);
                return;
            }

            // The storyboard moves the current content in and the previous content out together.
            // The previous content is hidden or removed only when it completes, so it stays
            // visible during the transition.
            var sb = animator.PrepareSimultaneousStoryboard(currentContent, previousContent, TransitionAnimationFlags.None);
            if (sb != null)
            {
                sb.Completed += (os, oe) =>
                {
                    hideOrRemoveItemContent(previousContent);
                };
                animator.Animate();
            }
        }
        /// <summary>
        /// A caller may pass the container it already knows; otherwise it is looked up through the
        /// item's Content.
        /// </summary>
        private void removeItemContent(object item, FrameworkElement itemContent = null)
        {
            var selectorItem = this.ItemContainerGenerator.ContainerFromItem(item) as TransitioningSelectorItem;
            if (_selectedContentPanel == null || selectorItem == null)
                return;

            if (itemContent == null)
                itemContent = private_GetItemContentContainer(selectorItem.Content);

            if (itemContent == null)
                return;

            var animator = this.Animator;
            if (animator == null)
            {
                // Without an animator the Border is taken out of the panel at once, and no
                // out-of-view event is raised.
                _selectedContentPanel.Children.Remove(itemContent);
                return;
            }

            animator.PrepareLeavingViewStoryboard(itemContent, TransitionAnimationFlags.None);
            EventHandler animationCompleteEvent = null;
            // The handler unsubscribes itself first, so the cleanup runs once per animation and
            // the animator does not keep it for later animations.
            animationCompleteEvent = (s, e) =>
            {
                animator.AnimationComplete -= animationCompleteEvent;

                hideOrRemoveItemContent(itemContent);
                this.OnTransitionOutOfViewCompleted();
            };

            animator.AnimationComplete += animationCompleteEvent;
            animator.Animate();
        }
        private void addItemContent(object item, FrameworkElement itemContent = null)
        {
            var selectorItem = this.ItemContainerGenerator.ContainerFromItem(item) as TransitioningSelectorItem;
            if (_selectedContentPanel == null || selectorItem == null)
                return;

            if (itemContent == null)
                itemContent = ensureItemContentContainer(selectorItem);

            var animator = this.Animator;
            // Without an animator the content simply stays shown; no event is raised and
            // _previouslySelectedItem is left unchanged.
            if (animator == null)
                return;

            // Handle successive-repeated items
            TransitionAnimationFlags flags = TransitionAnimationFlags.None;
            // Example: A is added and animated in, A is unselected, then A is selected again. The
            // second call finds A equal to _previouslySelectedItem and passes SuccessiveRepeat.
            if (item == _previouslySelectedItem)
                flags = TransitionAnimationFlags.SuccessiveRepeat;
            _previouslySelectedItem = item;

            animator.PrepareEnteringViewStoryboard(itemContent, flags);

            EventHandler animationCompleteEvent = null;
            animationCompleteEvent = (s, e) =>
            {
                animator.AnimationComplete -= animationCompleteEvent;
                this.OnTransitionIntoViewCompleted();
            };

            animator.AnimationComplete += animationCompleteEvent;

            animator.Animate();
        }
        /// <summary>
        /// Scans the panel's children and skips any that are not a Border. It returns the first
        /// Border whose ContentPresenter shows this exact Content object, compared by reference
        /// through object ==. It returns null when there is no match or no panel.
        /// </summary>
        private FrameworkElement private_GetItemContentContainer(object content)
        {
            if (_selectedContentPanel == null)
                return null;
            for (int i = 0; i < _selectedContentPanel.Children.Count; i++)
            {
                var border = _selectedContentPanel.Children[i] as Border;
                if (border == null)
                    continue;
                if ((border.Child as ContentPresenter).Content == content)
                    return border;
            }

            return null;
        }
        /// <summary>
        /// Because lookup goes by Content, two items with the same Content object share one Border.
        /// </summary>
        private Border ensureItemContentContainer(TransitioningSelectorItem selectorItem)
        {
            var border = private_GetItemContentContainer(selectorItem.Content) as Border;
            if (border != null)
                border.Visibility = Visibility.Visible;
            else
            {
                // The presenter binds to the item's Content and ContentTemplate, so later changes
                // on the item show up in the panel.
                var contentPresenter = new ContentPresenter();
                contentPresenter.SetBinding(ContentPresenter.ContentProperty, new Binding("Content") { Source = selectorItem });
                contentPresenter.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("ContentTemplate") { Source = selectorItem });
                border = new Border()
                {
                    Child = contentPresenter
                };
                // The background follows SelectedContentBackground on this selector, not on the
                // item.
                border.SetBinding(Border.BackgroundProperty, new Binding("SelectedContentBackground") { Source = this } ); 
                _selectedContentPanel.Children.Add(border);
            }
            return border;
        }
        private void hideOrRemoveItemContent(FrameworkElement itemContent)
        {
            // When false, the Border leaves the panel and is rebuilt on the next selection. When
            // true, it is only hidden, which keeps its visual tree alive.
            if (!this.KeepContentLoadedOnceItemSelected)
            {
                if (_selectedContentPanel.Children.Contains(itemContent))
                    _selectedContentPanel.Children.Remove(itemContent);
            }
            else
            {
                // Hidden, unlike Collapsed, still takes part in layout, so the Border keeps its
                // layout slot while invisible.
                itemContent.Visibility = Visibility.Hidden;
            }
        }

        #endregion Instance Methods: Private Methods

        #endregion  Instance Methods
    }
}
