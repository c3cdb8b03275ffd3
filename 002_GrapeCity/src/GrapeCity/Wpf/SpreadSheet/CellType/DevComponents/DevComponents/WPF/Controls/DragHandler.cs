/*
 * Runs the drag side of a drag-drop, set up from the mouse press that may start it. It watches the
 * source's mouse moves until the pointer passes the system drag distance, then wraps Data in a
 * DataObject and runs the blocking System.Windows.DragDrop.DoDragDrop. While a drag adorner
 * exists, it follows the cursor across the top window, which is made to accept drags during the
 * drag and restored afterwards. The active DropHandler is tracked so that a drop onto another
 * element with a Move action can remove the data from the source. OnDragComplete unhooks
 * everything and raises DragComplete once per drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.DevComponents.DevComponents.WPF.Controls
{
    /// <summary>
    /// Provides the drag source for the DragDrop behavior.
    /// </summary>
    public abstract class DragHandler
    {
        /// <summary>
        /// A handler set through the DragHandler attached property wins. Otherwise the first
        /// matching source type picks one, and an element of none of these types gets no handler,
        /// so no drag starts. The chosen handler is reset for this press, which matters when an
        /// attached handler is reused.
        /// </summary>
        internal static DragHandler GetDragHandlerFor(UIElement dragSource, MouseEventArgs initiatingEventArgs)
        {
            DragHandler handler = DragDrop.GetDragHandler(dragSource);

            if (handler == null)
            {
                if (dragSource is AdvTree)
                    handler = new AdvTreeDragHandler();
                else if (dragSource is ColumnsPresenter)
                    handler = new ColumnsPresenterDragHandler();
                else if (dragSource is ItemsControl)
                    handler = new ItemsControlDragHandler();
            }

            if (handler != null)
            {
                handler.InitialPosition = initiatingEventArgs.GetPosition(dragSource);
                handler.OriginalDragSource = initiatingEventArgs.OriginalSource as DependencyObject;
                handler.DragSource = dragSource;
                handler.Prepare();
            }

            return handler;
        }

        /// <summary>
        /// A null value aborts the drag before it begins.
        /// </summary>
        public abstract object Data { get;  }

        public event EventHandler DragComplete;

        protected DragHandler()
        {
        }

        protected internal Point InitialPosition { get; internal set; }
        protected DependencyObject OriginalDragSource { get; private set; }
        protected IDragDropAdorner DragAdorner { get; set; }

        /// <summary>
        /// Moves the Dropped subscription to the new handler, so only the current drop target can
        /// trigger removal from the source.
        /// </summary>
        public virtual DropHandler ActiveDropHandler
        {
            get { return _ActiveDropHandler; }
            set
            {
                if (_ActiveDropHandler != null)
                    _ActiveDropHandler.Dropped -= HandleDropHandlerDropped;

                _ActiveDropHandler = value;

                if (_ActiveDropHandler != null)
                    _ActiveDropHandler.Dropped += HandleDropHandlerDropped;
            }
        }

        public virtual UIElement DragSource { get; private set; }

        protected virtual void Prepare()
        {
            _DragCompleted = false;
            AddDragSourceEventHandlers(DragSource);
        }

        /// <summary>
        /// Does nothing here; it is called after a Move drop onto another element.
        /// </summary>
        protected virtual void RemoveDataFromSource()
        {
        }

        /// <summary>
        /// Does nothing once the drag has completed, so repeated calls are harmless.
        /// </summary>
        public void Abort()
        {
            if (!_DragCompleted)
                OnDragComplete();
        }

        /// <summary>
        /// Yields a drag adorner only when the source has a DragAdornerTemplate; the offset places
        /// it below and right of the cursor.
        /// </summary>
        protected virtual IDragDropAdorner CreateAdorner()
        {
            if (DragSource == null) return null;

            DataTemplate adornerDataTemplate = DragDrop.GetDragAdornerTemplate(DragSource);
            if (adornerDataTemplate != null)
            {
                TemplatedDragDropAdorner ddAdorner = new TemplatedDragDropAdorner(DragSource, adornerDataTemplate, Data);
                ddAdorner.PositionOffset = new Point(2, 15);
                return ddAdorner;
            }

            return null;
        }

        /// <summary>
        /// The flag is set first, so any Abort reached from the steps below returns at once. The
        /// source handlers must be removed before DragSource is cleared. Clearing ActiveDropHandler
        /// drops its Dropped subscription before DragComplete lets DragDrop accept a new drag.
        /// </summary>
        protected virtual void OnDragComplete()
        {
            _DragCompleted = true;

            Mouse.OverrideCursor = null;
            RemoveDragSourceEventHandlers(DragSource);
            DragSource = null;
            RemoveAdorner();
            if (ActiveDropHandler != null)
                ActiveDropHandler.Abort();
            ActiveDropHandler = null;

            if (DragComplete != null)
                DragComplete(this, new EventArgs());
        }

        /// <summary>
        /// Creates the adorner on demand, so it comes back after DragLeave removed it, and
        /// positions it relative to the source.
        /// </summary>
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

        protected void RemoveAdorner()
        {
            if (DragAdorner != null)
            {
                DragAdorner.Detach();
                DragAdorner = null;
            }
        }

        /// <summary>
        /// While an adorner is shown, the system drag cursor is replaced by an arrow;
        /// OnDragComplete clears that override.
        /// </summary>
        private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (DragAdorner == null) return;
            if(e.Effects != DragDropEffects.None)
            {
                e.UseDefaultCursors = false;
                Mouse.OverrideCursor = Cursors.Arrow;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts the drag once the pointer moves far enough with the left button down, and aborts
        /// when a move arrives with the button already up.
        /// </summary>
        private void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(DragSource);
            // The drag starts when either axis passes the system minimum. For example, with a
            // minimum of 4, moving from (10, 10) to (12, 15) passes on Y.
            bool showDrag = Math.Abs(position.X - InitialPosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                            Math.Abs(position.Y - InitialPosition.Y) >= SystemParameters.MinimumVerticalDragDistance;
            if (showDrag && e.LeftButton == MouseButtonState.Pressed)
            {
                DoDrag(e);
            }
            else if(e.LeftButton != MouseButtonState.Pressed)
                Abort();
        }

        private void DoDrag(MouseEventArgs e)
        {
            _DragCompleted = false;
            if (Data == null)
            {
                Abort();
                return;
            }

            // Frees the mouse so the drag-drop loop can track it.
            if (Mouse.Captured != null) Mouse.Captured.ReleaseMouseCapture();

            Window w = null;
            bool dragAllowed = false;

            DragAdorner = CreateAdorner();
            if (DragAdorner != null)
            {
                w = Window.GetWindow(DragSource);
                if (w != null)
                {
                    // The window's AllowDrop is saved and forced on so drag events arrive anywhere
                    // over it for the adorner; the finally block restores the saved value.
                    dragAllowed = w.AllowDrop;
                    w.AllowDrop = true;
                    w.PreviewDragEnter += TopWindow_PreviewDrag;
                    w.PreviewDragOver += TopWindow_PreviewDrag;
                    w.DragLeave += TopWindow_DragLeave;
                    w.DragEnter += TopWindow_Drag;
                    w.DragOver += TopWindow_Drag;
                }
            }

            DataObject cellTypeData = new DataObject(DragDrop.DataFormat.Name, Data);

            try
            {
                // Blocks until the drop or cancel; an exception here ends the drag through the
                // finally block, the same as a normal return.
                System.Windows.DragDrop.DoDragDrop(DragSource, cellTypeData, DragDropEffects.Move);
            }
            catch
            {
            }
            finally
            {
                if (w != null)
                {
                    w.AllowDrop = dragAllowed;
                    w.PreviewDragEnter -= TopWindow_PreviewDrag;
                    w.PreviewDragOver -= TopWindow_PreviewDrag;
                    w.DragLeave -= TopWindow_DragLeave;
                    w.DragEnter -= TopWindow_Drag;
                    w.DragOver -= TopWindow_Drag;
                }
                // Completes the drag unless it was already completed during the loop.
                if (!_DragCompleted)
                    OnDragComplete();
            }
        }

        private void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Abort();
        }

        private void TopWindow_PreviewDrag(object sender, DragEventArgs e)
        {
            ShowAdorner(e);
        }

        /// <summary>
        /// A bubbling DragEnter or DragOver reaches the window only if no drop target handled it.
        /// That means the cursor is over no accepting element, so the drag shows no-drop and the
        /// drop handler's marker is hidden.
        /// </summary>
        private void TopWindow_Drag(object sender, DragEventArgs e)
        {
            e.Handled = true;
            e.Effects = DragDropEffects.None;

            if (ActiveDropHandler != null)
                ActiveDropHandler.RemoveAdorner();
        }

        /// <summary>
        /// The drag adorner is removed on leaving the window, and ShowAdorner rebuilds it on
        /// return.
        /// </summary>
        private void TopWindow_DragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
        }

        /// <summary>
        /// Dropping back on the source, as when reordering, keeps the data there.
        /// </summary>
        private void HandleDropHandlerDropped(object sender, EventArgs e)
        {
            DropHandler handler = (DropHandler)sender;
            if (handler.DropTarget != DragSource)
            {
                DropAction action = DragDrop.GetDropAction(DragSource);
                if (action == DropAction.Move)
                    RemoveDataFromSource();
            }
        }

        private void RemoveDragSourceEventHandlers(UIElement source)
        {
            source.PreviewMouseMove -= DragSource_PreviewMouseMove;
            source.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
            source.GiveFeedback -= DragSource_GiveFeedback;
        }

        private void AddDragSourceEventHandlers(UIElement source)
        {
            source.PreviewMouseMove += DragSource_PreviewMouseMove;
            source.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
            source.GiveFeedback += DragSource_GiveFeedback;
        }

        private DropHandler _ActiveDropHandler;
        /// <summary>
        /// Set by OnDragComplete and reset when preparing or starting a drag; it keeps Abort and
        /// the finally block in DoDrag from running completion twice.
        /// </summary>
        private bool _DragCompleted;
    }
}
