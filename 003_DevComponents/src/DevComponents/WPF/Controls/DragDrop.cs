using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using DevComponents.WPF.Controls;
using System.ComponentModel;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Provides logic that implement drag operation.
    /// </summary>
    public abstract class DragHandler
    {
        #region Private variables

        private EventHandler _DragCompleteEvent;
        private DropHandler _ActiveDropHandler;
        private bool _DragCanceled = false;
        private IDragDropAdorner _DragAdorner = null;
        private Point _InitialPosition;
        private DependencyObject _OriginalDragSource;
        private UIElement _DragSource;

        #endregion

        #region Public events

        /// <summary>Occurs when drag operation is complete and source object has been moved (if drop was success.)</summary>
        public event EventHandler DragComplete
        {
            // Lock-free subscription: the combined delegate is stored only if the field still
            // holds the value it was built from, otherwise it retries with the new value.
            add
            {
                EventHandler handler2;
                EventHandler handler = _DragCompleteEvent;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _DragCompleteEvent, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler handler = _DragCompleteEvent;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _DragCompleteEvent, handler3, handler2);
                }
                while (handler != handler2);
            }
        }
        #endregion

        #region Protected properties

        /// <summary>
        /// Gets or sets drag adorner object.
        /// </summary>
        protected IDragDropAdorner DragAdorner
        {
            get { return _DragAdorner; }
            set { _DragAdorner = value; }
        }

        /// <summary>
        /// Gets or sets initial mouse position.
        /// </summary>
        protected internal Point InitialPosition
        {
            get { return _InitialPosition; }
            internal set { _InitialPosition = value; }
        }

        /// <summary>
        /// Gets the original source of the drag operation.
        /// </summary>
        protected DependencyObject OriginalDragSource
        {
            get { return _OriginalDragSource; }
            private set { _OriginalDragSource = value; }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the active drop handler.
        /// </summary>
        public virtual DropHandler ActiveDropHandler
        {
            get { return _ActiveDropHandler; }
            // The Dropped subscription moves to the new handler, so only the current drop handler
            // can trigger removal of data from the source.
            set
            {
                if (_ActiveDropHandler != null)
                {
                    _ActiveDropHandler.Dropped -= _ActiveDropHandler_Dropped;
                }
                _ActiveDropHandler = value;
                if (_ActiveDropHandler != null)
                {
                    _ActiveDropHandler.Dropped += _ActiveDropHandler_Dropped;
                }
            }
        }

        /// <summary>
        /// Returns data being dragged. Usually derived classes return items user has selected for drag operation.
        /// </summary>
        public abstract object Data { get; }

        /// <summary>
        /// Gets or sets UIElement that is being dragged.
        /// </summary>
        public virtual UIElement DragSource
        {
            get { return _DragSource; }
            private set { _DragSource = value; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Provides static method that can be used to create instance of the drag handler.
        /// </summary>
        /// <param name="element">UIElement that is potential drag source</param>
        /// <param name="e">MouseEventArgs</param>
        /// <returns></returns>
        internal static DragHandler CreateFor(UIElement element, MouseEventArgs e)
        {
            // A handler attached to the element takes priority over the built-in choice. The type
            // checks are ordered from most to least specific, since the more specific controls are
            // tested before ItemsControl.
            DragHandler handler = DragDrop.GetDragHandler(element);
            if (handler == null)
            {
                if (element is AdvTree)
                    handler = new AdvTreeDragHandler();
                else if (element is ColumnsPresenter)
                    handler = new ColumnsPresenterDragHandler();
                else if (element is System.Windows.Controls.ItemsControl)
                {
                    handler = new ItemsControlDragHandler();
                }
            }
            // Null means the element gets no drag support. The start position is in element
            // coordinates, so OnMouseMove compares positions in the same space.
            if (handler != null)
            {
                handler.InitialPosition = e.GetPosition(element);
                handler.OriginalDragSource = (DependencyObject)e.OriginalSource;
                handler.DragSource = element;
                handler.Prepare();
            }
            return handler;
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Prepare drag handler by attaching event handlers.
        /// </summary>
        protected virtual void Prepare()
        {
            _DragCanceled = false;
            AttachEventHandlers(DragSource);
        }

        /// <summary>
        /// Requests removal of data from the drag source.
        /// </summary>
        protected virtual void RemoveDataFromSource()
        {
        }

        /// <summary>
        /// Can be used to abort drag operation.
        /// </summary>
        public void Abort()
        {
            // Completion runs at most once per drag while _DragCanceled stays true.
            if (!_DragCanceled)
                OnDragComplete();
        }

        /// <summary>
        /// Creates instance of drag adorner.
        /// </summary>
        /// <returns>Returns created instance or null</returns>
        /// <remarks>
        /// DragSource property must be set for this method to work.
        /// </remarks>
        protected virtual IDragDropAdorner CreateAdorner()
        {
            if (DragSource == null)
                return null;

            DataTemplate template = DragDrop.GetDragAdornerTemplate(DragSource);
            if (template != null)
            {
                TemplatedDragDropAdorner adorner = new TemplatedDragDropAdorner(DragSource, template, this.Data);
                // The adorner is drawn slightly to the right of and below the cursor so it does
                // not sit under the pointer.
                adorner.PositionOffset = new Point(2, 15);
                return adorner;
            }
            return null;
        }

        /// <summary>
        /// Called when drag operation completes. Default implementation detaches visual cues and raises DragComplete event.
        /// </summary>
        protected virtual void OnDragComplete()
        {
            // Set first so Abort and the finally block in DoDrag do not run completion again.
            _DragCanceled = true;
            Mouse.OverrideCursor = null;
            // DragSource is cleared only after its handlers are detached, because
            // DetachEventHandlers needs the element.
            DetachEventHandlers(DragSource);
            this.DragSource = null;
            RemoveAdorner();
            // The drop handler is aborted before ActiveDropHandler is cleared, so its adorner and
            // target handlers are removed and its Dropped subscription goes away.
            if (ActiveDropHandler != null)
                ActiveDropHandler.Abort();

            ActiveDropHandler = null;
            if (_DragCompleteEvent != null)
                _DragCompleteEvent(this, new EventArgs());
        }

        /// <summary>
        /// Shows drag adorner. One is created if not already assigned.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void ShowAdorner(DragEventArgs e)
        {
            if (DragAdorner == null)
                DragAdorner = CreateAdorner();
            if (DragAdorner != null)
            {
                Point position = e.GetPosition(DragSource);
                DragAdorner.SetPosition(position);
            }
        }

        /// <summary>
        /// Removes drag adorner.
        /// </summary>
        protected void RemoveAdorner()
        {
            if (DragAdorner != null)
            {
                DragAdorner.Detach();
                DragAdorner = null;
            }
        }
        #endregion

        #region Private methods
        #region Event Handlers

        /// <summary>
        /// While a drag adorner is shown and the drop is allowed, the default drag cursors are
        /// replaced by a plain arrow; OnDragComplete clears the override.
        /// </summary>
        private void OnDragSourceGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (DragAdorner != null && e.Effects != DragDropEffects.None)
            {
                e.UseDefaultCursors = false;
                Mouse.OverrideCursor = Cursors.Arrow;
                e.Handled = true;
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point pos = e.GetPosition(DragSource);

            // Check if mouse has moved enough from initial press to start drag operation
            bool dragRequested = (Math.Abs(pos.X - this.InitialPosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(pos.Y - this.InitialPosition.Y) >= SystemParameters.MinimumVerticalDragDistance);

            // Capture the mouse if the drag should occur
            if (dragRequested && e.LeftButton == MouseButtonState.Pressed)
            {
                DoDrag(e);
            }
            else if (e.LeftButton != MouseButtonState.Pressed) //clean up is mouse up has been missed
            {
                this.Abort();
            }
        }

        private void DoDrag(MouseEventArgs e)
        {
            // Initiate the drag operation
            _DragCanceled = false;
            // With nothing to drag there is no drag; Abort detaches the mouse handlers so no later
            // move starts one.
            if (Data == null)
            {
                this.Abort();
                return;
            }

            // Any mouse capture is released before DoDragDrop so the OLE drag loop receives the
            // mouse input.
            if (Mouse.Captured != null)
                Mouse.Captured.ReleaseMouseCapture();

            Window parentWindow = null;
            bool originalAllowDrop = false;

            DragAdorner = CreateAdorner();
            // The window hooks exist only to move the drag adorner, so they are attached only
            // when an adorner was created. If DragSource is not in a Window, parentWindow is
            // null and no window hooks are attached.
            if (DragAdorner != null)
                parentWindow = Window.GetWindow(DragSource);
            if (parentWindow != null)
            {
                // The window's AllowDrop is saved so the finally block can restore it; without
                // AllowDrop the window would get no drag events to move the adorner with.
                originalAllowDrop = parentWindow.AllowDrop;
                parentWindow.AllowDrop = true;
                // PreviewDragEnter and PreviewDragOver both go to ContainerWindow_DragEnter, so
                // the adorner follows the cursor on every move anywhere in the window.
                parentWindow.PreviewDragEnter += ContainerWindow_DragEnter;
                parentWindow.PreviewDragOver += ContainerWindow_DragEnter;
                parentWindow.DragLeave += ContainerWindow_DragLeave;
                // The bubbling DragEnter and DragOver reach the window only when no drop target
                // marked the event handled, so they set the effect to None and hide any drop
                // adorner.
                parentWindow.DragEnter += ContainerWindow_DragOver;
                parentWindow.DragOver += ContainerWindow_DragOver;
            }
            // Data is wrapped under the format name from DragDrop.DataFormat; drop targets read it
            // back by that name.
            DataObject data = new DataObject(DragDrop.DataFormat.Name, Data);
            try
            {
                // Blocks until the drop finishes or is cancelled; only Move is offered, so a
                // target that reports only Copy gets no drop effect.
                System.Windows.DragDrop.DoDragDrop(DragSource, data, DragDropEffects.Move);
            }
            catch
            {
                // Just ignore any drag exceptions (possibly an I/O error or similar)
            }
            finally
            {
                // Every handler attached above is detached and AllowDrop restored even if
                // DoDragDrop threw, so the window is not left accepting drops.
                if (parentWindow != null)
                {
                    parentWindow.AllowDrop = originalAllowDrop;
                    parentWindow.PreviewDragEnter -= ContainerWindow_DragEnter;
                    parentWindow.PreviewDragOver -= ContainerWindow_DragEnter;
                    parentWindow.DragLeave -= ContainerWindow_DragLeave;
                    parentWindow.DragEnter -= ContainerWindow_DragOver;
                    parentWindow.DragOver -= ContainerWindow_DragOver;
                }
                // If the DragOver event is not raised (e.g. dragging from a window to another application)
                // the drag operation won't be completed. Make sure that it completes here.
                if (!_DragCanceled)
                    OnDragComplete();
            }
        }

        void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Abort();
        }
        #endregion

        private void ContainerWindow_DragEnter(object sender, DragEventArgs e)
        {
            ShowAdorner(e);
        }

        private void ContainerWindow_DragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
            e.Effects = DragDropEffects.None;
            if (ActiveDropHandler != null)
                ActiveDropHandler.RemoveAdorner();
        }

        private void ContainerWindow_DragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
        }

        /// <summary>
        /// Called after a DropHandler's DoDrop. A drop back onto the same element is a reorder
        /// within the source, so data is removed only when the target differs and the source's drop
        /// action is Move.
        /// </summary>
        private void _ActiveDropHandler_Dropped(object sender, EventArgs e)
        {
            DropHandler handler = (DropHandler)sender;
            if (handler.DropTarget != DragSource)
            {
                // Looks like drop happened in dropable object that is not drag source
                // so we remove our data that is being dragged...
                DropAction dropAction = DragDrop.GetDropAction(DragSource);
                if (dropAction == DropAction.Move)
                    RemoveDataFromSource();
            }
        }

        private void DetachEventHandlers(UIElement el)
        {
            el.PreviewMouseMove -= OnMouseMove;
            el.PreviewMouseLeftButtonUp -= OnMouseUp;
            el.GiveFeedback -= OnDragSourceGiveFeedback;
        }

        private void AttachEventHandlers(UIElement el)
        {
            el.PreviewMouseMove += OnMouseMove;
            el.PreviewMouseLeftButtonUp += OnMouseUp;
            el.GiveFeedback += OnDragSourceGiveFeedback;
        }
        #endregion
    }

    /// <summary>
    /// Provides implementation of logic required to perform drop.
    /// </summary>
    public abstract class DropHandler
    {
        #region Private variables

        private UIElement _DropTarget;
        private DragHandler _ActiveDragHandler;
        private EventHandler _DroppedEvent;
        private IDragDropAdorner _DropAdorner = null;
        #endregion

        #region Internal events

        internal event EventHandler Dropped
        {
            add
            {
                EventHandler handler2;
                EventHandler handler = _DroppedEvent;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _DroppedEvent, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler handler = _DroppedEvent;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _DroppedEvent, handler3, handler2);
                }
                while (handler != handler2);
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Returns element that is drop target.
        /// </summary>
        public virtual UIElement DropTarget
        {
            get { return _DropTarget; }
            protected set { _DropTarget = value; }
        }
        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets associated drag handler. ActiveDragHandler can be constructed using CreateFor method.
        /// </summary>
        protected internal DragHandler ActiveDragHandler
        {
            get { return _ActiveDragHandler; }
            set { _ActiveDragHandler = value; }
        }
        #endregion

        #region Protected properties
        /// <summary>
        /// Gets data being dragged.
        /// </summary>
        protected object Data
        {
            get
            {
                if (ActiveDragHandler == null)
                    return null;
                return ActiveDragHandler.Data;
            }
        }
        /// <summary>
        /// Gets instance of the drag drop adorner.
        /// </summary>
        protected IDragDropAdorner DropAdorner
        {
            get { return _DropAdorner; }
            private set { _DropAdorner = value; }
        }
        #endregion

        #region Public Mehtods

        /// <summary>
        /// Aborts drag operation.
        /// </summary>
        public void Abort()
        {
            OnDragComplete();
        }
        #endregion

        #region Abstract methods

        /// <summary>
        /// Returns whether data can be dropped at given mouse position.
        /// </summary>
        /// <param name="mousePosition">Position of the mouse cursor in object coordinates</param>
        protected internal abstract bool CanDrop(Point mousePosition);

        /// <summary>
        /// Performs the drop at given mouse position.
        /// </summary>
        /// <param name="mousePosition">Position of the mouse cursor in object coordinates</param>
        protected abstract void DoDrop(Point mousePosition);

        /// <summary>
        /// Updates the drop adorner for given mouse position.
        /// </summary>
        /// <param name="mousePosition">Position of the mouse cursor in object coordinates</param>
        protected abstract void UpdateAdorner(Point mousePosition);
        #endregion

        #region Protected methods

        /// <summary>
        /// Updates visual cue(s) based on mouse position. Default implementation updates drag adorner.
        /// </summary>
        /// <param name="mousePosition">Position of the mouse cursor in object coordinates</param>
        /// <returns>Returns possible values of DragDropEffects that would occur if mouse was released.</returns>
        protected virtual DragDropEffects UpdateVisualCue(Point mousePosition)
        {
            // Scroll the parent if required
            this.DoScroll(mousePosition);
            // The adorner is shown only where a drop is allowed, and is removed otherwise so no
            // stale marker remains.
            bool canDrop = this.CanDrop(mousePosition);
            if (canDrop)
                ShowAdorner(mousePosition);
            else
                RemoveAdorner();

            if (!canDrop)
                return DragDropEffects.None;

            // Scroll is included so the drag can keep auto-scrolling the target while over it.
            return DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll;
        }

        /// <summary>
        /// Creates visual cue adorner.
        /// </summary>
        /// <returns>Returns created instance of the adorner or null.</returns>
        /// <remarks>
        /// DropTarget property must be set for this method to create adorner.
        /// </remarks>
        protected virtual IDragDropAdorner CreateAdorner()
        {
            DataTemplate template = DragDrop.GetDropAdornerTemplate(DropTarget);
            if (template != null)
            {
                return new TemplatedDragDropAdorner(this.DropTarget, template, this.Data);
            }
            return null;
        }

        /// <summary>
        /// Shows adorner or creates one if not created yet.
        /// </summary>
        /// <param name="position">Position in DropTarget to show adorner at.</param>
        protected void ShowAdorner(Point position)
        {
            // Update the adorner
            if (DropAdorner == null)
                DropAdorner = CreateAdorner();
            if (DropAdorner != null)
            {
                this.UpdateAdorner(position);
            }
        }

        /// <summary>
        /// Removes adorner.
        /// </summary>
        protected internal void RemoveAdorner()
        {
            if (DropAdorner != null)
            {
                DropAdorner.Detach();
                DropAdorner = null;
            }
        }

        /// <summary>
        /// Performs scroll based on mouse position. Default implementation doesn't do anything.
        /// </summary>
        /// <param name="mousePosition">Mouse position.</param>
        /// <returns>Returns true if scroll was done otherwise false.</returns>
        protected virtual bool DoScroll(Point mousePosition)
        {
            return false;
        }

        /// <summary>
        /// Called to perform cleanup when drag operation completes. Clean up visual cues and detaches event handlers.
        /// </summary>
        protected virtual void OnDragComplete()
        {
            // DropTarget is null after the first completion, so repeated Abort calls do nothing.
            // ActiveDragHandler must be set here; setting its ActiveDropHandler to null
            // unsubscribes Dropped.
            if (DropTarget == null)
                return;
            RemoveAdorner();
            DetachEventHandlers(DropTarget);
            this.DropTarget = null;
            ActiveDragHandler.ActiveDropHandler = null;
        }

        /// <summary>
        /// Provides method that can be used to implement drop. 
        /// This method is triggered from Preview event so that logic can block the DropTarget, for example in multiple selection drop case.
        /// You should not call this method and instead use OnDropped in derived class.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnDropping(DragDropRoutedEventArgs args)
        {
            DropTarget.RaiseEvent(args);
        }

        /// <summary>
        /// Triggered after drag operation has been performed.
        /// </summary>
        /// <param name="args">Event arguments</param>
        protected virtual void OnDropped(DragDropRoutedEventArgs args)
        {
            DropTarget.RaiseEvent(args);
        }
        #endregion

        #region Private Methods
        #region Event Handlers
        private void OnDropTargetDrop(object sender, DragEventArgs e)
        {
            // Handled at the Preview stage so the bubbling Drop does not reach other handlers.
            e.Handled = true;
            // We do the actual drop here
            Point pos = e.GetPosition(DropTarget);

            DragDropRoutedEventArgs args = new DragDropRoutedEventArgs(DragDrop.DroppingEvent, Data, DropTarget, pos);
            OnDropping(args);
            // A Dropping handler that marks the args handled cancels the drop: no DoDrop, no
            // Dropped, and no cleanup here.
            if (args.Handled == true)
                return;

            DoDrop(pos);

            // Raise the Dropped event if an event handler exists. This lets
            // the DragHandler do additional cleanup
            // if necessary (i.e. removing the data from the drag source).
            if (_DroppedEvent != null)
                _DroppedEvent(this, new EventArgs());

            // Data and DropTarget are read before OnDragComplete clears DropTarget.
            OnDropped(new DragDropRoutedEventArgs(DragDrop.DroppedEvent, Data, DropTarget, pos));
            OnDragComplete();
        }
        private void OnDropTargetPreviewDragOver(object sender, DragEventArgs e)
        {
            // Call the handler's method for updating visual cues. This method
            // returns the drag drop effects that apply to the current drop target.
            Point mousePosition = MousePositionExtension.TrueCursorPosition(DropTarget);
            // The position is taken from the real cursor instead of the event args and is in
            // DropTarget coordinates.
            e.Effects = UpdateVisualCue(mousePosition);
            e.Handled = true;
        }

        private void OnDropTargetPreviewDragLeave(object sender, DragEventArgs e)
        {
            e.Handled = true;

            Point mousePosition = MousePositionExtension.TrueCursorPosition(DropTarget);
            // DragLeave also fires when moving over child elements, so the drop is aborted only
            // when the cursor is outside the target's bounds.
            if (mousePosition.X < 0 || mousePosition.Y < 0 || mousePosition.X > DropTarget.RenderSize.Width || mousePosition.Y > DropTarget.RenderSize.Height)
                Abort();
        }

        /// <summary>
        /// Also handles DragEnter. Marking the event handled keeps it from bubbling to the window
        /// handler, which would set the effect to None.
        /// </summary>
        private void OnDropTargetDragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
            e.Effects = DragDropEffects.Move;
        }
        #endregion

        private void DetachEventHandlers(UIElement el)
        {
            el.DragOver -= OnDropTargetDragOver;
            el.DragEnter -= OnDropTargetDragOver;
            el.PreviewDragOver -= OnDropTargetPreviewDragOver;
            el.PreviewDrop -= OnDropTargetDrop;
            el.PreviewDragLeave -= OnDropTargetPreviewDragLeave;
        }

        private void AttachEventHandlers(UIElement el)
        {
            el.DragOver += OnDropTargetDragOver;
            el.DragEnter += OnDropTargetDragOver;
            el.PreviewDragOver += OnDropTargetPreviewDragOver;
            el.PreviewDrop += OnDropTargetDrop;
            el.PreviewDragLeave += OnDropTargetPreviewDragLeave;
        }
        #endregion

        #region Internal Methods

        #region Internal Static Methods
        /// <summary>
        /// Provides static method that can be used to construct instance of the DropHandler derived class based on element and active drag handler.
        /// </summary>
        /// <param name="element">Element that should have drop</param>
        /// <param name="dragHandler">Active DragHandler</param>
        /// <returns>Returns constructed instance or null.</returns>
        internal static DropHandler CreateFor(UIElement element, DragHandler dragHandler)
        {
            // Like DragHandler.CreateFor: an attached handler first, then AdvTree,
            // ColumnsPresenter, then any ItemsControl. Initialize ignores a null handler.
            DropHandler handler = DragDrop.GetDropHandler(element);
            if (handler == null)
            {
                if (element is AdvTree)
                    handler = new AdvTreeDropHandler();
            }
            if (handler == null)
            {
                if (element is ColumnsPresenter)
                    handler = new ColumnsPresenterDropHandler();
            }
            if (handler == null)
            {
                if (element is System.Windows.Controls.ItemsControl)
                    handler = new ItemsControlDropHandler();
            }
            Initialize(handler, element, dragHandler);
            return handler;
        }
        /// <summary>
        /// Initializes instance of DropHandler for the element.
        /// </summary>
        /// <param name="handler">Handler to initialize</param>
        /// <param name="element">Element to initialize handler for</param>
        /// <param name="dragHandler">Drag handler</param>
        internal static void Initialize(DropHandler handler, UIElement element, DragHandler dragHandler)
        {
            // With no handler for the element there is nothing to attach, and the element gets no
            // drop handling.
            if (handler == null)
                return;
            handler.DropTarget = element;
            handler.ActiveDragHandler = dragHandler;
            handler.AttachEventHandlers(element);
        }
        #endregion

        #endregion
    }
}
