/*
 * Attached properties and handlers that wire WPF elements into a drag-drop flow built on
 * DragHandler and DropHandler. Setting IsDragSource makes a left-button press create one shared
 * drag handler. Setting IsDropTarget enables AllowDrop and makes PreviewDragEnter attach a drop
 * handler to that drag. Only one drag exists at a time: the static _DragHandler is set on the
 * press and cleared when the handler raises DragComplete. The other properties let elements supply
 * their own handlers, adorner templates, the drop action and whether an existing mouse capture may
 * be overridden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Provides simple drag-drop support in WPF.
    /// </summary>
    public static class DragDrop
    {
        public static bool GetCapturesMouseOk(DependencyObject obj)
        {
            return (bool) obj.GetValue(CapturesMouseOkProperty);
        }

        public static void SetCapturesMouseOk(DependencyObject obj, bool value)
        {
            obj.SetValue(CapturesMouseOkProperty, value);
        }

        public static DropAction GetDropAction(DependencyObject obj)
        {
            return (DropAction) obj.GetValue(DropActionProperty);
        }
        public static void SetDropAction(DependencyObject obj, DropAction value)
        {
            obj.SetValue(DropActionProperty, value);
        }

        public static bool GetIsDragSource(UIElement obj)
        {
            return (bool) obj.GetValue(IsDragSourceProperty);
        }
        public static void SetIsDragSource(UIElement obj, bool value)
        {
            obj.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(UIElement obj)
        {
            return (bool) obj.GetValue(IsDropTargetProperty);
        }
        public static void SetIsDropTarget(UIElement obj, bool value)
        {
            obj.SetValue(IsDropTargetProperty, value);
        }

        public static DataTemplate GetDragAdornerTemplate(DependencyObject obj)
        {
            return (DataTemplate) obj.GetValue(DragAdornerTemplateProperty);
        }
        public static void SetDragAdornerTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(DragAdornerTemplateProperty, value);
        }

        public static DataTemplate GetDropAdornerTemplate(DependencyObject obj)
        {
            return (DataTemplate) obj.GetValue(DropAdornerTemplateProperty);
        }
        public static void SetDropAdornerTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(DropAdornerTemplateProperty, value);
        }

        public static DragHandler GetDragHandler(DependencyObject obj)
        {
            return (DragHandler) obj.GetValue(DragHandlerProperty);
        }
        public static void SetDragHandler(DependencyObject obj, DragHandler value)
        {
            obj.SetValue(DragHandlerProperty, value);
        }

        public static DropHandler GetDropHandler(DependencyObject obj)
        {
            return (DropHandler) obj.GetValue(DropHandlerProperty);
        }
        public static void SetDropHandler(DependencyObject obj, DropHandler value)
        {
            obj.SetValue(DropHandlerProperty, value);
        }

        /// <summary>
        /// Picks the drop handler for the element the drag enters. When the drag source sits
        /// strictly inside the element raising the event, this returns without handling, leaving
        /// the event for targets nearer the source.
        /// </summary>
        private static void DropTarget_DragEnter(object sender, DragEventArgs e)
        {
            if (_DragHandler == null) return;
            if (_DragHandler.DragSource != e.Source && ((Visual)_DragHandler.DragSource).IsDescendantOf(e.Source as DependencyObject))
                return;

            // Marking the tunneling event handled keeps drop targets deeper in the tree from
            // running this handler, since they subscribe without handledEventsToo.
            e.Handled = true;

            if (_DragHandler.ActiveDropHandler != null)
            {
                // Re-entering the current target keeps its handler.
                if (_DragHandler.ActiveDropHandler.DropTarget == e.Source) return;
                
                // A new target replaces the current one only when it yields a different handler
                // that can drop at the cursor; the old handler is aborted before the swap.
                DropHandler newHandler = DropHandler.CreateFor((UIElement)sender, _DragHandler);

                if(newHandler != null && newHandler != _DragHandler.ActiveDropHandler && newHandler.CanDrop(newHandler.DropTarget.TrueCursorPosition()))
                {
                    _DragHandler.ActiveDropHandler.Abort();
                    _DragHandler.ActiveDropHandler = newHandler;
                }
            }
            else
            {
                // When this element gets no handler, the drag shows the no-drop effect.
                _DragHandler.ActiveDropHandler = DropHandler.CreateFor((UIElement)sender, _DragHandler);
                if (_DragHandler.ActiveDropHandler == null)
                    e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Custom format under which DragHandler wraps the dragged data in its DataObject.
        /// </summary>
        internal static DataFormat DataFormat = DataFormats.GetDataFormat("DevComponentsDragDropDataFormat12252010");

        public static readonly RoutedEvent DroppingEvent = EventManager.RegisterRoutedEvent("Dropping", RoutingStrategy.Bubble, typeof(DragDropEventHandler), typeof(DragDrop));
        public static readonly RoutedEvent DroppedEvent = EventManager.RegisterRoutedEvent("Dropped", RoutingStrategy.Bubble, typeof(DragDropEventHandler), typeof(DragDrop));

        public static readonly DependencyProperty CapturesMouseOkProperty = DependencyProperty.RegisterAttached("CapturesMouseOk", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false));
        /// <summary>
        /// Defaults to Move. On a drop onto another element, DragHandler removes the data from the
        /// source only when the source's action is Move.
        /// </summary>
        public static readonly DependencyProperty DropActionProperty = DependencyProperty.RegisterAttached("DropAction", typeof(DropAction), typeof(DragDrop), new PropertyMetadata(DropAction.Move));
        /// <summary>
        /// Identifies the IsDragSource attached dependency property.
        /// </summary>
        /// To make an arbitrary element a drag source, set this attached value to True.
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, (s, e) =>
            {
                UIElement source = (UIElement)s;
                bool isSource = (bool)e.NewValue;
                // Listens with handledEventsToo set, so a press the element already handled can
                // still start a drag. Removing with a new delegate works because delegates for the
                // same static method compare equal.
                if (isSource)
                    source.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(DragSource_MouseLeftButtonDown), true);
                else
                    source.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(DragSource_MouseLeftButtonDown));
            }));
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached( "IsDropTarget", typeof( bool ), typeof( DragDrop ), new UIPropertyMetadata( false, ( s, e ) =>
        {
            var isTarget = (UIElement)s;
            if( (bool)e.NewValue )
            {
                // SetCurrentValue turns dropping on without replacing a binding or style value,
                // and ClearValue on false removes a local value.
                isTarget.SetCurrentValue( UIElement.AllowDropProperty, true );
                isTarget.PreviewDragEnter += DropTarget_DragEnter;
            }
            else
            {
                isTarget.ClearValue( UIElement.AllowDropProperty );
                isTarget.PreviewDragEnter -= DropTarget_DragEnter;
            }

        }));

        /// <summary>
        /// Identifies the drag adorner's data template attached dependency property.
        /// </summary>
        public static readonly DependencyProperty DragAdornerTemplateProperty = DependencyProperty.RegisterAttached("DragAdornerTemplate", typeof(DataTemplate), typeof(DragDrop));
        public static readonly DependencyProperty DropAdornerTemplateProperty = DependencyProperty.RegisterAttached("DropAdornerTemplate", typeof(DataTemplate), typeof(DragDrop));
        /// <summary>
        /// A handler set here is used instead of the one chosen from the source's type.
        /// </summary>
        public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached("DragHandler", typeof(DragHandler), typeof(DragDrop));
        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached("DropHandler", typeof(DropHandler), typeof(DragDrop));

        private static void DragSource_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses are ignored while a drag is in progress.
            if (_DragHandler != null) return;

            // A drag starts only when nothing holds the mouse, the sender itself holds it, or the
            // capturing element opts in through CapturesMouseOk.
            if(Mouse.Captured == null || Mouse.Captured == sender || GetCapturesMouseOk((DependencyObject)Mouse.Captured))
            {
                _DragHandler = DragHandler.CreateFor((UIElement)sender, e);
                // Clearing the field on completion lets the next press start a new drag.
                if (_DragHandler != null)
                    _DragHandler.DragComplete += (a, b) => _DragHandler = null; 
            }
 
        }

        /// <summary>
        /// The drag in progress, shared by every source and target.
        /// </summary>
        private static DragHandler _DragHandler;
    }
}
